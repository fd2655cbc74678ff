/*
 * Describes a plug-and-play device by its ids, serial number, vendor, versions, checksum bytes and
 * names, and decides whether another description matches it. CompareTo tests only the fields whose
 * bits are set in this instance's CompareMethod. The instance it is called on therefore acts as
 * the pattern, and the argument is the candidate. Clone makes a separate object by writing this
 * one to XML and reading it back. Only DeviceId raises PropertyChanged when set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using MELTAZA.LANLEBEX.DeviceRemoting.Annotations;

namespace MELTAZA.LANLEBEX.Pnp
{
    /// <summary>
    /// Identifies a PNP device.
    /// Contains the basic information about the device.
    /// </summary>
    public class DeviceInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Bits combine: each set bit in CompareMethod adds one condition that CompareTo checks,
        /// and all of them must hold together. For example, DeviceId | SoftwareVersionGreater
        /// matches only a candidate with the same id and a newer software version.
        /// </summary>
        [Flags]
        public enum DeviceInformationCompareMethod
        {
            None = 0,
            DeviceId = 0x01,
            DeviceClassId = 0x02,
            SerialNumber = 0x04,
            VendorId = 0x08,

            // Hardware version comparison
            HardwareVersionSmaller = 0x10,
            HardwareVersionExact = 0x20,
            HardwareVersionGreater = 0x40,

            // Software version comparison
            SoftwareVersionSmaller = 0x80,
            SoftwareVersionExact = 0x100,
            SoftwareVersionGreater = 0x200,

            /// <summary>
            /// CompareTo does not test these two high bits; DetectWrongDevice is read by PnpDevice
            /// when it validates a connection.
            /// </summary>
            PersistDevice = 0x1000000,
            DetectWrongDevice = 0x2000000
        }

        /// <summary>
        /// One serializer per instance, used only by Clone.
        /// </summary>
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(DeviceInformation));

        public DeviceInformationCompareMethod CompareMethod { get; set; }

        private string deviceId = "Unknown";

        public string DeviceId
        {
            get { return deviceId; }
            set
            {
                deviceId = value;
                OnPropertyChanged();
            }
        }

        public string AppDefinedName { get; set; } = "Undefined";

        public Version BootVersion { get; set; } = new Version(0, 0);

        public byte[] Crc16 { get; set; } = new byte[2];

        public string DeviceClassId { get; set; } = "Unknown";

        public Version HardwareVersion { get; set; } = new Version(0, 0);

        public string Programmer { get; set; } = "Unknown";

        public string SerialNumber { get; set; } = "Unknown";

        public Version SoftwareVersion { get; set; } = new Version(0, 0);

        public string VendorId { get; set; } = "Unknown";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serializes this object to XML in memory, rewinds the stream and deserializes a new
        /// instance from it. Only what XmlSerializer writes for the public read/write properties is
        /// carried over, so event subscriptions are not.
        /// </summary>
        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, this);
            stream.Position = 0;
            return serializer.Deserialize(stream);
        }

        /// <summary>
        /// Starts from true and clears the result on each failed check, so with CompareMethod None
        /// the result is true and other is never read. Version flags compare other against this:
        /// with SoftwareVersionSmaller and this at 2.0, other at 1.5 matches but other at 2.0 does
        /// not. Setting both Smaller and Greater for the same version can never match.
        /// </summary>
        public bool CompareTo(DeviceInformation other)
        {
            bool retVal = true;
            if ((CompareMethod & DeviceInformationCompareMethod.DeviceId) > 0)
                if (other.DeviceId != DeviceId) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.SerialNumber) > 0)
                if (other.SerialNumber != SerialNumber) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.DeviceClassId) > 0)
                if (other.DeviceClassId != DeviceClassId) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.VendorId) > 0)
                if (other.VendorId != VendorId) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.SoftwareVersionSmaller) > 0)
                if (!(other.SoftwareVersion < SoftwareVersion)) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.SoftwareVersionExact) > 0)
                if (other.SoftwareVersion != SoftwareVersion) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.SoftwareVersionGreater) > 0)
                if (!(other.SoftwareVersion > SoftwareVersion)) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.HardwareVersionSmaller) > 0)
                if (!(other.HardwareVersion < HardwareVersion)) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.HardwareVersionExact) > 0)
                if (other.HardwareVersion != HardwareVersion) retVal = false;
            if ((CompareMethod & DeviceInformationCompareMethod.HardwareVersionGreater) > 0)
                if (!(other.HardwareVersion > HardwareVersion)) retVal = false;
            return retVal;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
