using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    /// <summary>
    /// Thrown when the device configuration is missing.
    /// </summary>
    public class DeviceConfigMissingException : Exception
    {
        /// <summary>
        /// Thrown when an operation needs device configuration that has not been loaded.
        /// </summary>
        public DeviceConfigMissingException() : base("Device config missing")
        {
        }
    }
}
