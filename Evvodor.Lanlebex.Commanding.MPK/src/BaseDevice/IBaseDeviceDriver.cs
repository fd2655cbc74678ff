/*
 * Exposes the dump-data event, readiness and default command timeout that BaseDevice implements.
 */
using System;

namespace Evvodor.Lanlebex.Commanding.MPK.BaseDevice
{
    public interface IBaseDeviceDriver
    {
        event Action<byte[]> DumpDataReceivingCallback;

        bool IsReady { get; }
        /// <summary>
        /// BaseDevice defaults this to -1, which CancellationTokenSource treats as no timeout.
        /// </summary>
        int DefaultCommandTimeout { get; set; }
    }
}
