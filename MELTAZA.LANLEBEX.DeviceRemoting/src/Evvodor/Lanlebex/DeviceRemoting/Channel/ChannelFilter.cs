/*
 * Checks addresses and advertising strings against optional filters, each filter with its own
 * compare method; both public checks share one Validate routine.
 */
using System;

namespace Evvodor.Lanlebex.DeviceRemoting.Channel {
	public class ChannelFilter {

		public CompareMethod AddressCompareMethod { get; set; }

		public string AddressFilter { get; set; }

		public CompareMethod AdvertisingCompareMethod { get; set; }

		public string AdvertisingFilter { get; set; }

		public bool ValidateAddress(string address) {

			return Validate(address, AddressFilter, AddressCompareMethod);
		}

		public bool ValidateAdvertising(string advertising) {

			return Validate(advertising, AdvertisingFilter, AdvertisingCompareMethod);
		}

		/// <summary>
		/// A null or empty filter accepts everything, as does a compare method with no matching
		/// case. Otherwise the match is case-sensitive, so filter "Dev" with StartsWith accepts
		/// "Device1" but not "device1" or "MyDevice". A null string to validate with a non-empty
		/// filter throws NullReferenceException.
		/// </summary>
		private bool Validate(String stringToValidate, String filterString, CompareMethod compareMethod) {

			var ret = true;

			if (!String.IsNullOrEmpty(filterString)) {

				switch (compareMethod) {

					case CompareMethod.Contains:

						ret = stringToValidate.Contains(filterString);

						break;

					case CompareMethod.EndsWith:

						ret = stringToValidate.EndsWith(filterString);

						break;

					case CompareMethod.Equals:

						ret = stringToValidate.Equals(filterString);

						break;

					case CompareMethod.StartsWith:

						ret = stringToValidate.StartsWith(filterString);

						break;
				}
			}

			return ret;
		}
	}
}
