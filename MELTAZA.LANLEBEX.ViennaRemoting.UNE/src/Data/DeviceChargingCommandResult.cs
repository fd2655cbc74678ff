/*
 * Holds the charging query's outcome: a raw device error code and a charging flag, defaulting to 0
 * and false.
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data
{
    public class DeviceChargingCommandResult
    {
        public DeviceChargingCommandResult()
        {
            this.DeviceErrorCode = 0;

            this.IsCharging = false;
        }

        public byte DeviceErrorCode { get; set; }

        /// <summary>
        /// Derived on each read: 0 Ok, 1 Warning, 2 to 127 Error, 128 to 255 SeriousError.
        /// </summary>
        public DeviceErrorState DeviceErrorState
        {
            get
            {
                return DataConverter.GetDeviceErrorStateByCode(this.DeviceErrorCode);
            }
        }

        public bool IsCharging { get; set; }
    }
}
