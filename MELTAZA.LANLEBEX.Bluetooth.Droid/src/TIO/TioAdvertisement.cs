using MELTAZA.LANLEBEX.Bluetooth.TIO;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.TIO
{
	/// <summary>
	/// Advertisement and scan response data which will be sent by all hygiene sensors.
	/// </summary>
	internal class TioAdvertisement
	{
		#region Fields

		/// <summary>
		/// Flag if connection is requested.
		/// </summary>
		private bool connectionRequested = false;

		/// <summary>
		/// Mode of sensor.
		/// </summary>
		private TioOperationMode operationMode = TioOperationMode.Unknown;

		#endregion
		#region Constructors

		/// <summary>
		/// Initialises the advertisement with the sensor name.
		/// </summary>
		private TioAdvertisement(string localName)
		{
			LocalName = localName;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Name of the sensor.
		/// </summary>
		internal string LocalName { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Returns a string with the important informations of the advertisement.
		/// </summary>
		/// <returns>String containing the infos.</returns>
		public override string ToString()
		{
			return "TIOAdvertisement [" +
					"localName = " + LocalName + "; " +
					"connectionRequested = " + connectionRequested.ToString() + "; " +
					"operationMode = " + operationMode.ToString() +
					"]";
		}

		/// <summary>
		/// Creates a new TIO advertisement instance from scan result.
		/// </summary>
		/// <param name="localName">The name of the sensor.</param>
		/// <param name="manufacturerSpecificData">The manufacturer specific data in Bluetooth advertisement.</param>
		/// <returns>TioAdvertisement instance.</returns>
		internal static TioAdvertisement CreateFromScanRecord(string localName, byte[] manufacturerSpecificData)
		{
			TioAdvertisement advertisement = new TioAdvertisement(localName);
			// The result of EvaluateData is ignored. Unrecognised data still yields an
			// advertisement with the default mode and flag.
			advertisement.EvaluateData(manufacturerSpecificData);

			return advertisement;
		}

		/// <summary>
		/// Checks if the advertisement informations are identical.
		/// </summary>
		/// <param name="advertisement">The advertisement to compare.</param>
		/// <returns>True if advertisements are equal.</returns>
		internal bool Equals(TioAdvertisement advertisement)
		{
			// LocalName must not be null, and neither may the argument. Equality covers exactly
			// the name, the mode and the connection flag.
			if (!LocalName.Equals(advertisement.LocalName))
				return false;

			if (!operationMode.Equals(advertisement.operationMode))
				return false;

			if (connectionRequested != advertisement.connectionRequested)
				return false;

			return true;
		}

		/// <summary>
		/// Gets a string containing the important information of the advertisement.
		/// </summary>
		/// <returns>String containing sensor infos.</returns>
		internal string GetDisplayString()
		{
			// For example, this gives "Name [Mode connection requested]", or "Name [Mode]" when no
			// connection is requested.
			string advertisementString = LocalName + " [" + operationMode.ToString();
			if (connectionRequested)
			{
				advertisementString += " connection requested";
			}
			advertisementString += "]";

			return advertisementString;
		}

		/// <summary>
		/// Evaluates the data in the advertisement.
		/// </summary>
		/// <param name="data">The data in Bluetooth advertisement.</param>
		/// <returns>True if evaluation was successfull.</returns>
		private bool EvaluateData(byte[] data)
		{
			bool success = false;

			// The first four bytes must match a fixed prefix. A length of at least 7 ensures
			// indexes 5 and 6 exist. Data that is shorter or does not match leaves the mode as
			// Unknown and connectionRequested as false.
			if (data.Length >= 7 && (data[0] & 0xff) == 0x8F && (data[1] & 0xff) == 0x00 && (data[2] & 0xff) == 0x09 && (data[3] & 0xff) == 0xB0)
			{
				// Only the exact value 0x01 counts as a connection request. Any other value means
				// no request.
				connectionRequested = data[6] == 0x01;
				operationMode = TioHelper.OperationModeFromValue(data[5]);

				success = true;
			}

			return success;
		}

		#endregion
	}
}
