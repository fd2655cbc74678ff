using System;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Simple command which awaits a certain result of type <typeparamref name="T"/> and process a response in a specific form.
    /// </summary>
    /// <typeparam name="T">Result to expect.</typeparam>
    internal abstract class SimpleCommand<T> : DeviceCommand<T>
    {
        protected abstract T OnProtocolEventReceived(System.IO.MemoryStream data);

        protected SimpleCommand(TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
        }

        /// <summary>
        /// Implements <see cref="IDeviceCommand.OnProtocolEventReceived"/> and sends events needed to the response
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public sealed override bool OnProtocolEventReceived(ProtocolEvent ev)
        {
            // Events that arrive after completion, and null events, are not consumed, so the
            // caller may pass them on elsewhere.
            if (Finished || ev == null)
                return false;

            // Any event at all is taken as this command's reply, because no command bytes are
            // checked.
            try
            {
                TaskCompletionSource.TrySetResult(OnProtocolEventReceived(ev.Data));
            }
            catch (Exception ex)
            {
                // A parse failure faults the task, but the event still counts as handled.
                TaskCompletionSource.TrySetException(ex);
            }
            return true;
        }
    }
}
