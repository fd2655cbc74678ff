using System.Threading;
using System.Threading.Tasks;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;

namespace Evvodor.Lanlebex.Commanding.LogData.SessionHandling
{
    /// <summary>
    /// provides a callback for the driver
    /// </summary>
    public interface IDriverCallback
    {
        /// <summary>
        /// Forwards the command to the driver
        /// </summary>
        /// <param name="command">Command to send</param>
        /// <param name="ct">Cancellation Token so that it is possible to cancel the command</param>
        Task<TCommand> SendCommand<TCommand>(TCommand command, CancellationToken ct) where TCommand : ApplicationLayerCommand, new();
    }
}
