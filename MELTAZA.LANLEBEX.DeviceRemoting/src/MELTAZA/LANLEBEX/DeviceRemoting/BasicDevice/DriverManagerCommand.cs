/*
 * Extends BasicCommand with driver-manager query codes and a third command byte. GetCommandBytes
 * is not overridden, so ThirdCommandByte is not part of the header it returns.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice
{
    public class DriverManagerCommand : BasicCommand
    {
        #region Enums

        public enum DriverManagerCommands
        {
            GetHardwareVersion = 0xf4,

            GetSublayerVersion = 0xf5,

            GetInterfaceId = 0xf6,

            GetSublayerIndex = 0xfa,

            GetCount = 0xfb,
        }

        #endregion

        #region Properties

        public int ThirdCommandByte { get; set; }

        #endregion
    }
}
