using System;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE
{
    /// <summary>
    /// Interface for admin device driver implementation
    /// </summary>
    public interface IUneAdminDeviceDriver
    {
        /// <summary>
        /// Pushes patient dump to the device.
        /// </summary>
        /// <param name="dumpBytes"></param>
        /// <param name="timeout"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task ConfigureDumpBytes(byte[] dumpBytes, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reads the contents of a single dump dump.
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<byte[]> ReadSingleDump(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Set a slider's value.
        /// </summary>
        /// <returns>New actual value of <see cref="Slider"/></returns>
        Task<int> SetSliderActualAsync(Slider slider, int value,
            TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
