using System;
using System.IO;
using System.Linq;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// MELTAZA command which also considers error results.
    /// </summary>
    internal abstract class ErrorAwareDeviceCommand<T> : DeviceCommand<T>
    {
        /// <summary>
        /// Called when receiving a protocol event with correct command respond.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected abstract T OnSuccess(MemoryStream data);

        /// <summary>
        /// CAlled when receiving a protocol event with "Standard Error" results.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected abstract T OnError(MemoryStream data);

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="timeout"></param>
        protected ErrorAwareDeviceCommand(TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
        }

        /// <summary>
        /// Analyzes incoming protocol events.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public override bool OnProtocolEventReceived(ProtocolEvent ev)
        {
            // A finished command ignores further events and reports them as unhandled.
            if (Finished)
                return false;

            try
            {
                // The success match is tried before the error match. Each match leaves the stream
                // positioned just after the command bytes, which the OnSuccess and OnError parsers
                // rely on.
                if (IsCommand(ev))
                {
                    TaskCompletionSource.TrySetResult(OnSuccess(ev.Data));
                    return true;
                }
                if (IsErrorCommand(ev))
                {
                    TaskCompletionSource.TrySetResult(OnError(ev.Data));
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception during parsing faults the task. The method then returns false, so
                // the event is reported as unhandled.
                TaskCompletionSource.TrySetException(ex);
            }
            return false;
        }

        /// <summary>
        /// Indicates whether the given event is a device error signed with "xx" or not.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        private bool IsErrorCommand(ProtocolEvent ev)
        {
            byte[] command = DataConverter.TextToBytes(Command, false);
            // An error reply keeps the first command character and replaces the second with 'x'.
            // For example, "sp" becomes "sx".
            byte[] errorCommand = new[] { command[0], (byte)'x' };

            return IsCommand(errorCommand, ev);
        }

        /// <summary>
        /// Indicates whether the given event has the corresponding command-bytes or not.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        private bool IsCommand(ProtocolEvent ev)
        {
            return IsCommand(DataConverter.TextToBytes(Command, false), ev);
        }

        /// <summary>
        /// Indicates whether the given event data contains certain command bytes.
        /// </summary>
        private bool IsCommand(System.Collections.Generic.IReadOnlyCollection<byte> cmd, ProtocolEvent ev)
        {
            // Data shorter than the command cannot match. Checking the length first stops ReadByte
            // from returning -1 partway through the comparison.
            if (ev.Data == null || ev.Data.Length < cmd.Count)
            {
                return false;
            }
            // Rewinds the stream before each comparison, because the success check will have
            // advanced it before the error check runs.
            ev.Data.Position = 0;
            // All stops at the first mismatch, so on failure the position is left somewhere inside
            // the command bytes.
            return cmd.All(t => t == ev.Data.ReadByte());
        }
    }
}
