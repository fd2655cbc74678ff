using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data
{
    /// <summary>
    /// Enum of possible error states returned by "bs" operating state command.
    /// </summary>
    public enum DeviceErrorState
    {
        /// <summary>
        /// Used when the reported error code is not recognised.
        /// </summary>
        Unknown = -1,
        Ok = 0,
        Warning = 1,
        Error = 2,
        SeriousError = 3
    }
}
