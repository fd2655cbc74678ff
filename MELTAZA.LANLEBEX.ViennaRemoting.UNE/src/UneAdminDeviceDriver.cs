/*
 * Adds admin operations to the base device driver: setting a slider's actual value, configuring
 * dump bytes and reading a single dump. Each method wraps its arguments, including the optional
 * timeout and cancellation token, in its own device command object. It hands that object to the
 * inherited SendSynced and returns the object's Task, so the caller gets the result through the
 * command rather than from the call.
 */
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE
{
    public class UneAdminDeviceDriver : UneDeviceDriver, IUneAdminDeviceDriver
    {
        #region Public Methods
        public Task<int> SetSliderActualAsync(Slider slider, int value, TimeSpan? timeout = default(TimeSpan?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only slider setting checks for a driver config, throwing before any command is built
            // or sent.
            if (this.DriverConfig == null)
                throw new DeviceConfigMissingException();

            var item = new SetSliderActualDeviceCommand(slider, value, timeout, cancellationToken);
            this.SendSynced(item);
            return item.Task;
        }

        public Task ConfigureDumpBytes(byte[] dumpBytes, TimeSpan? timeout = default(TimeSpan?), CancellationToken cancellationToken = default(CancellationToken))
        {
            var item = new ConfigureDumpBytesDeviceCommand(dumpBytes, timeout, cancellationToken);
            this.SendSynced(item);
            return item.Task;
        }

        public Task<byte[]> ReadSingleDump(TimeSpan? timeout = default(TimeSpan?), CancellationToken cancellationToken = default(CancellationToken))
        {
            var item = new ReadSingleDumpDeviceCommand(timeout, cancellationToken);
            this.SendSynced(item);
            return item.Task;
        }
        #endregion
    }
}
