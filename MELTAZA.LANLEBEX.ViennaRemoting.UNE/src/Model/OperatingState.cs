using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public class OperatingState
    {
        /// <summary>
        /// If the device is in Error State, this field will be set.
        /// </summary>
        public DeviceErrorState ErrorState { get; set; }

        /// <summary>
        /// General information about the device's state
        /// The value is device-dependant so you may refer to the appropriate documentation
        /// to find out its meaning
        /// E.g. Meridium: Error = 0x70, Overheating = 0x80, Part prep mode = 0xA0
        /// </summary>
        public int  OpState { get; set; }     

        /// <summary>
        /// Additional optional data for Error State or other states. Supplied only for OpState = 0x70, 0x8A, 0xB0.
        /// maxlength=15
        /// </summary>
        public byte[] OptionalData { get; set; }
    }
}
