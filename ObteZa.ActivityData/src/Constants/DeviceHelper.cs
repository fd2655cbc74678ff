/*
 * Maps product name strings to device types, accepting two spellings each for Genium and for
 * C-Leg.
 */
namespace ObteZa.ActivityData.Constants
{
	public class DeviceHelper
	{
		public static DeviceTypes GetDeviceTypeFromProductName(string productName)
		{
			switch (productName)
			{
				case "Genium":
				case "GeniumX3":
					return DeviceTypes.Genium;
				case "GeniumX4":
					return DeviceTypes.GeniumX4;
				case "CLeg":
				case "C-Leg":
					return DeviceTypes.CLeg;
				case "AOS":
					return DeviceTypes.Aos;
				default:
					return DeviceTypes.Unknown;
			}
		}

		/// <summary>
		/// Only Genium, GeniumX4 and CLeg can match. Aos, Unknown and any other type return false,
		/// and so does a name outside the listed spellings.
		/// </summary>
		public static bool IsDeviceType(string productName, DeviceTypes deviceType)
		{
			if (deviceType == DeviceTypes.Genium)
			{
				return productName == "Genium" || productName == "GeniumX3";
			}
			else if (deviceType == DeviceTypes.GeniumX4)
			{
				return productName == "GeniumX4";
			}
			else if (deviceType == DeviceTypes.CLeg)
			{
				return productName == "CLeg" || productName == "C-Leg";
			}
			return false;
		}
	}
}
