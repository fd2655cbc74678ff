/*
 * Describes a discovered device by name, type, serial number and authentication-related flags.
 * Every property has a public getter and an internal setter over a private field, so only this
 * assembly fills it in. Two derived properties slice the serial number and return an empty string
 * when it is null or too short.
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public class UneDeviceName
    {
        private string fullName;

        private UneDeviceType deviceType;

        private bool supportsSimpleAuthentication;

        private int bluetoothVersion;

        private string serialNumber;

        private bool customPinCode;

        public string FullName
        {
            get
            {
                return this.fullName;
            }
            internal set
            {
                this.fullName = value;
            }
        }

        public UneDeviceType DeviceType
        {
            get
            {
                return this.deviceType;
            }
            internal set
            {
                this.deviceType = value;
            }
        }

        public bool SupportsSimpleAuthentication
        {
            get
            {
                return this.supportsSimpleAuthentication;
            }
            internal set
            {
                this.supportsSimpleAuthentication = value;
            }
        }

        public int BluetoothVersion
        {
            get
            {
                return this.bluetoothVersion;
            }
            internal set
            {
                this.bluetoothVersion = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            internal set
            {
                this.serialNumber = value;
            }
        }

        public bool CustomPinCode
        {
            get
            {
                return this.customPinCode;
            }
            internal set
            {
                this.customPinCode = value;
            }
        }

        public string ProductionYear
        {
            get
            {
                // The null-conditional makes the comparison false for a null serial; serial
                // "1234567" gives "1234".
                if (this.SerialNumber?.Length >= 4)
                {
                    return this.SerialNumber.Substring(0, 4);
                }

                return string.Empty;
            }
        }

        public string ProductionWeek
        {
            get
            {
                // Needs six characters: "1234567" gives "56", while a five-character serial yields
                // a year but an empty week.
                if (this.SerialNumber?.Length >= 6)
                {
                    return this.SerialNumber.Substring(4, 2);
                }

                return string.Empty;
            }
        }
    }
}
