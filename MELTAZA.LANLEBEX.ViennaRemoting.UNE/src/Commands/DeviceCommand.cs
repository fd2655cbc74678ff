/*
 * Base for commands whose outcome is a Task<T> fed by a TaskCompletionSource; the constructor
 * wires a timeout that faults the task with TimeoutException and the caller's token that cancels
 * it, while subclasses implement OnProtocolEventReceived.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    internal abstract class DeviceCommand<T> : IDeviceCommand
    {
        protected CancellationTokenSource CancellationTokenSource { get; }

        protected TaskCompletionSource<T> TaskCompletionSource { get; }

        protected DeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken)
        {
            this.TaskCompletionSource = new TaskCompletionSource<T>();
            this.CancellationTokenSource = new CancellationTokenSource();
            // A null timeout becomes InfiniteTimeSpan, so the timeout path never fires.
            this.CancellationTokenSource.CancelAfter(timeout ?? Timeout.InfiniteTimeSpan);

            this.CancellationTokenSource.Token.Register(() => this.TaskCompletionSource.TrySetException(new TimeoutException()));
            // TrySet calls let whichever of result, timeout or cancellation comes first win; an
            // already canceled token runs its callback at once, during construction.
            cancellationToken.Register(() => this.TaskCompletionSource.TrySetCanceled());
        }

        public abstract bool OnProtocolEventReceived(ProtocolEvent ev);

        public Task<T> Task => this.TaskCompletionSource.Task;

        // the command code
        public string Command { get; set; }

        // the parameter byte array
        public byte[] Parameter { get; set; }

        public bool Finished => Task.IsCanceled || Task.IsCompleted || Task.IsFaulted;
    }
}
