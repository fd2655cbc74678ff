/*
 * Splits a Bluetooth device name into device type, Bluetooth version and serial number, and
 * derives which pairing features the version allows.
 */
using System;
using System.Text.RegularExpressions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser
{
    public class BluetoothNameParser
    {
        /// <summary>
        /// Returns null for a null, empty or non-matching name. For example, "OB_3B1[3]_SN123"
        /// yields type text "3B1", version 3 and serial "123", so both feature flags are true.
        /// "OB_1B1_SN45" has no bracket, so the version is 0 and both flags are false.
        /// </summary>
        public static UneDeviceName ParseBluetoothName(string name)
        {
            if (name == null || name.Equals(""))
                return null;

            // The pattern is not anchored, so text may precede "OB_". Type is matched lazily up to
            // the optional bracketed digit or "_SN". Serial may be empty.
            var regex = new Regex("OB_(?<Type>.*?)(\\[(?<BtVersion>[0-9])\\])*_SN(?<Serial>[0-9]*)");
            var matches = regex.Match(name);

            if (matches.Success)
            {
                var type = matches.Groups["Type"].Value;
                var serial = matches.Groups["Serial"].Value;
                var btVersionString = matches.Groups["BtVersion"].Value;
                // BtVersion holds at most one digit, so int.Parse cannot overflow. An absent group
                // gives "", which becomes 0.
                int btVersion = btVersionString.Equals("") ? 0 : int.Parse(btVersionString);

                var result = new UneDeviceName
                {
                    DeviceType = ParseDeviceType(type),
                    BluetoothVersion = btVersion,
                    SerialNumber = serial,
                    FullName = name,
                    SupportsSimpleAuthentication = btVersion >= 3,
                    CustomPinCode = btVersion >= 2
                };
                return result;
            }

            return null;
        }

        /// <summary>
        /// Prefixes are tested in this order and the first match wins. Any other text maps to
        /// Unknown.
        /// </summary>
        private static UneDeviceType ParseDeviceType(string type)
        {
            if (type.StartsWith("3B1"))
                return UneDeviceType.Genium;

            if (type.StartsWith("3B5"))
                return UneDeviceType.GeniumX3;

            if (type.StartsWith("3C98"))
                return UneDeviceType.CLeg;

            if (type.StartsWith("1B1"))
                return UneDeviceType.Meridium;

            if (type.StartsWith("17KO1"))
                return UneDeviceType.Aos;

            if (type.StartsWith("3C96"))
                return UneDeviceType.CeniorLeg;

            return UneDeviceType.Unknown;
        }
    }
}
