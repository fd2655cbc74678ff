using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Util;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.TIO
{
	/// <summary>
	/// Helper class to parse BLE scan records.
	/// </summary>
	internal class BleScanRecord
	{
		#region Constants

		private const int BLE_SCAN_RECORD_VALUE_TYPE_128_BIT_UUID_LIST = 0x07;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_16_BIT_UUID_LIST = 0x03;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_COMPLETE_LOCAL_NAME = 0x09;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_MANUFACTURER_SPECIFIC_DATA = 0xff;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_MORE_128_BIT_UUIDS = 0x06;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_MORE_16_BIT_UUIDS = 0x02;
		private const int BLE_SCAN_RECORD_VALUE_TYPE_SHORTENED_LOCAL_NAME = 0x08;

		#endregion

		#region Fields

		/// <summary>
		/// List of service UUIDs.
		/// </summary>
		private readonly List<UUID> serviceUuids = new List<UUID>();

		#endregion

		#region Properties

		/// <summary>
		/// The local name in the BLE scan record.
		/// </summary>
		internal string LocalName { get; private set; } = "";
		/// <summary>
		/// The manufacturer specific data in the BLE scan record.
		/// </summary>
		internal byte[] ManufacturerSpecificData { get; private set; } = new byte[0];
		/// <summary>
		/// Returns whether the local name is shortened.
		/// </summary>
		internal bool IsLocalNameShortened { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Creates a BleScanRecord object containing all parsed data.
		/// </summary>
		/// <param name="recordData">The record data sent from LE-Advertisement.</param>
		/// <returns>Returns BleScanRecord object cantaining all data.</returns>
		internal static BleScanRecord CreateFromRecordData(byte[] recordData)
		{
			BleScanRecord scanRecord = new BleScanRecord();
			// On a malformed record the exception is logged, and the fields parsed before the
			// failure stay in the returned record.
			try
			{
				scanRecord.ParseRecordData(recordData);
			}
			catch (Exception e)
			{
				OBTrace.LogException(e, "BTLE_TIO");
			}

			return scanRecord;
		}

		/// <summary>
		/// Returns whether the BLE device contains a certain service uuid.
		/// </summary>
		/// <param name="servieUuid">The service uuid to search for.</param>
		/// <returns>True if the uuid exists.</returns>
		internal bool ContainsServiceUuid(UUID servieUuid)
		{
			foreach (UUID serviceUuid in serviceUuids)
			{
				if (serviceUuid.Equals(servieUuid))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns all service uuids of the scan record.
		/// </summary>
		/// <returns>Array of service uuids.</returns>
		internal UUID[] GetSerivceUuids()
		{
			return serviceUuids.ToArray();
		}

		/// <summary>
		/// Parses a 128 bit uuid from byte array and adds it to the service uuid ist.
		/// </summary>
		/// <param name="data">Byte array containing uuid.</param>
		private void Handle128BitUuid(byte[] data)
		{
			StringBuilder builder = new StringBuilder();
			// Advertised UUIDs are little-endian, so the bytes are read from 15 down to 0. Dashes
			// after bytes 4, 6, 8 and 10 give the 8-4-4-4-12 form that UUID.FromString expects.
			// Only the first 16 bytes are read.
			for (int i = 0; i < 16; i++)
			{
				builder.Append((data[15 - i] & 0xff).ToString("X2"));
				if (i == 3 || i == 5 || i == 7 || i == 9)
					builder.Append('-');
			}

			UUID serviceUuid = UUID.FromString(builder.ToString());
			serviceUuids.Add(serviceUuid);
		}

		/// <summary>
		/// Parses a 16 bit uuid from byte array and adds it to the service uuid ist.
		/// </summary>
		/// <param name="data">Byte array containing uuid.</param>
		private void Handle16BitUuid(byte[] data)
		{
			StringBuilder builder = new StringBuilder();
			// A 16-bit UUID sits in the Bluetooth base UUID. For example, value bytes 0D 18 become
			// 0000180D-0000-1000-8000-00805F9B34FB. Only the first two bytes are read.
			builder.Append("0000");
			for (int i = 0; i < 2; i++)
				builder.Append((data[1 - i] & 0xff).ToString("X2"));

			builder.Append("-0000-1000-8000-00805F9B34FB");
			UUID serviceUuid = UUID.FromString(builder.ToString());
			serviceUuids.Add(serviceUuid);
		}

		/// <summary>
		/// Extracts data from scan record and handles it.
		/// </summary>
		/// <param name="type">Type of the record. (see BLE_SCAN_RECORD_VALUE_TYPE_*).</param>
		/// <param name="data">Data in byte array.</param>
		private void HandleField(int type, byte[] data)
		{
			// The "more" and "complete list" variants of each UUID size are parsed the same way.
			// Types not listed here are skipped.
			switch (type)
			{
				case BLE_SCAN_RECORD_VALUE_TYPE_16_BIT_UUID_LIST:
				case BLE_SCAN_RECORD_VALUE_TYPE_MORE_16_BIT_UUIDS:
					Handle16BitUuid(data);
					break;
				case BLE_SCAN_RECORD_VALUE_TYPE_128_BIT_UUID_LIST:
				case BLE_SCAN_RECORD_VALUE_TYPE_MORE_128_BIT_UUIDS:
					Handle128BitUuid(data);
					break;
				case BLE_SCAN_RECORD_VALUE_TYPE_SHORTENED_LOCAL_NAME:
					HandleLocalName(data, true);
					break;
				case BLE_SCAN_RECORD_VALUE_TYPE_COMPLETE_LOCAL_NAME:
					HandleLocalName(data, false);
					break;
				case BLE_SCAN_RECORD_VALUE_TYPE_MANUFACTURER_SPECIFIC_DATA:
					HandleManufacturerSpecificData(data);
					break;
			}
		}

		/// <summary>
		/// Extracts and saves the local name from scan record.
		/// </summary>
		/// <param name="data">The name in byte array.</param>
		/// <param name="isShortened">Wether name is shortened or complete.</param>
		private void HandleLocalName(byte[] data, bool isShortened)
		{
			try
			{
				// If both name types occur, the later field in the record wins.
				LocalName = Encoding.UTF8.GetString(data);
				IsLocalNameShortened = isShortened;
			}
			catch (Exception e)
			{
				OBTrace.LogException(e, "BTLE_TIO");
			}
		}

		/// <summary>
		/// Extracts and saves the manufacturer specific data from scan record.
		/// </summary>
		/// <param name="data">The data in byte array.</param>
		private void HandleManufacturerSpecificData(byte[] data)
		{
			// The array is kept as given, without a copy. Only the last manufacturer field in the
			// record is kept.
			ManufacturerSpecificData = data;
		}

		/// <summary>
		/// Parses byte array containing scan record.
		/// </summary>
		/// <param name="data">The record in byte array.</param>
		private void ParseRecordData(byte[] data)
		{
			int index = 0;
			while (index < data.Length)
			{
				// Each field is a length byte followed by that many bytes: one type byte, then the
				// value. A zero length ends the significant part. Reading past the last byte ends
				// the loop.
				int length = data[index++];
				if (length == 0x00 || index >= data.Length)
					break;

				// endIndex is one past the field's last byte. The length counts the type byte, so
				// the value is length - 1 bytes. For example, bytes 03 03 0D 18 give length 3,
				// type 0x03 and value 0D 18.
				int endIndex = index + length;
				// A field that would pass the end of the buffer stops parsing, so
				// CopyOfRange never reads beyond the array.
				if (endIndex > data.Length)
					break;

				int type = data[index++] & 0xff;
				var sectionData = Arrays.CopyOfRange(data, index, endIndex);

				HandleField(type, sectionData);
				index = endIndex;
			}
		}
		#endregion
	}
}
