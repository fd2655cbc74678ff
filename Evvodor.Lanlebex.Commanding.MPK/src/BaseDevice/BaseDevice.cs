using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Evvodor.Lanlebex.Commanding.Dump;
using Evvodor.Lanlebex.DeviceRemoting.BasicDevice;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.BasicProtocol;

namespace Evvodor.Lanlebex.Commanding.MPK.BaseDevice
{
    public abstract class BaseDevice : BasicDevice, IBaseDeviceDriver
    {
        [Obsolete("Please use Observer Pattern implementation instead!")]
        public new event ProtocolReceivedEventHandler BasicProtocolReceived;

        public const int RESPONSESTATUS_CANCELLED = 253;
        public const int RESPONSESTATUS_CORRUPT_DATA_RECEIVED = 255;
        public const int RESPONSESTATUS_SENDER_OVERLOAD = 252;
        public const int RESPONSESTATUS_TIMED_OUT = 254;

        /// <summary>
        /// The dump command's byte pair is read once from a throwaway DumpLineCommand and kept to
        /// recognise dump frames among incoming data.
        /// </summary>
        private readonly byte _dumpCommandPrimaryByte = (byte)new DumpLineCommand().PrimaryCommandByte;
        private readonly byte _dumpCommandSecondaryByte = (byte)new DumpLineCommand().SecondaryCommandByte;
        /// <summary>
        /// One permit, so at most one command is in flight and every response goes to the callback
        /// of that command.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private Action<MemoryStream> _dataReceivedCallback;
        private bool _isReady;

        public BaseDevice(bool autoLinkChannel, bool autoDeviceTimeoutDetection)
        {
            AutoLinkChannel = autoLinkChannel;
            AutoDeviceTimeoutDetection = autoDeviceTimeoutDetection;
        }

        // We store the base type in the interface for one reason: We want to be able to mock away this base since here so many functions are coupled.
        // There's no other place within the code atm where the interface is changed or even exchanged. Every place is owned by the basedevice the same manner.
        public event Action<byte[]> DumpDataReceivingCallback;

        /// <summary>
        /// Ready needs all three: SetReady was called, an authenticator exists, and it reports a
        /// successful login.
        /// </summary>
        public bool IsReady => _isReady && Authenticator != null && Authenticator.Authenticated;
        /// <summary>
        /// A timeout of -1 means no timeout, as CancellationTokenSource treats -1 as infinite.
        /// </summary>
        public int DefaultCommandTimeout { get; set; } = -1;

        protected override void OnBasicProtocolReceived(BasicProtocolEvent ev)
        {
            if (ev.Data == null)
            {
                return;
            }
            
            // The stream is disposed after dispatch, so callbacks must copy whatever they need
            // before returning.
            using (var data = ev.Data)
            {
                // Dump frames go to the dump subscribers and are never handed to a waiting
                // command.
                if (ReceivingDumpData(data, out var message))
                {
                    DumpDataReceivingCallback?.Invoke(message);
                }
                else
                {
                    _dataReceivedCallback?.Invoke(data);
                }
            }
        }

        public virtual async Task<TApplicationLayerCommand> SendApplicationLayerCommandAsync<TApplicationLayerCommand>(TApplicationLayerCommand command, CancellationToken cancellationToken, int? millisecondsTimeout = null)
            where TApplicationLayerCommand : Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer.ApplicationLayerCommand, new()
        {
            try
            {
                return await QueueApplicationLayerCommandAsync(command, cancellationToken, millisecondsTimeout ?? DefaultCommandTimeout);
            }
            catch (OperationCanceledException)
            {
                // Cancelling while waiting for the queue is reported as sender overload, not as
                // cancelled, and is returned rather than thrown.
                return new TApplicationLayerCommand { ResponseStatus = RESPONSESTATUS_SENDER_OVERLOAD };
            }
        }

        public virtual void SetReady(bool ready = true)
        {
            _isReady = ready;
        }

        private async Task<TApplicationLayerCommand> QueueApplicationLayerCommandAsync<TApplicationLayerCommand>(TApplicationLayerCommand command, CancellationToken cancellationToken, int millisecondsTimeout)
            where TApplicationLayerCommand : Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer.ApplicationLayerCommand, new()
        {
            // If the wait is cancelled, the permit is never taken, so nothing needs releasing.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                return await SendApplicationLayerCommandAsyncInternal(command, cancellationToken, millisecondsTimeout);
            }
            finally
            {
                // Release is in a finally block, so an exception from the send does not leave the
                // queue blocked.
                _semaphore.Release();
            }
        }
        
        /// <summary>
        /// False means it's not a dump data. True means it is 'dump data'.
        /// Should we receive dump data then, we must parse the message from it.
        /// The message is then returned by the out-parameter.
        /// </summary>
        private bool ReceivingDumpData(MemoryStream stream, out byte[] data)
        {
            data = null;

            // This means: We have no header in it and do not actually have a command in it at all. Else the command would be at least of 5 bytes (payload length)
            byte[] streamBytes = stream.ToArray();
            // A frame shorter than five bytes cannot carry the instruction and command bytes at
            // offsets 3 and 4.
            if (streamBytes.Length < 5)
            {
                return false;
            }

            byte streamInstructionByte = streamBytes[3];
            byte streamCommandByte = streamBytes[4];

            // A zero byte on the dump command acts as a wildcard, so that position matches any
            // value.
            if ((this._dumpCommandPrimaryByte != 0x00 && streamInstructionByte != this._dumpCommandPrimaryByte)
                || (this._dumpCommandSecondaryByte != 0x00 && streamCommandByte != this._dumpCommandSecondaryByte))
            {
                return false;
            }

            // Bytes from offset 5 on are the dump message; a bare five-byte frame yields an empty
            // array, not null.
            data = new byte[streamBytes.Length - 5];

            if (data.Length != 0)
            {
                for (int i = 5; i < streamBytes.Length; i++)
                {
                    data[i - 5] = streamBytes[i];
                }
            }

            return true;
        }

        private Task<TApplicationLayerCommand> SendApplicationLayerCommandAsyncInternal<TApplicationLayerCommand>(TApplicationLayerCommand command, CancellationToken cancellationToken, int millisecondsTimeout)
            where TApplicationLayerCommand : Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer.ApplicationLayerCommand, new()
        {
            var tcs = new TaskCompletionSource<TApplicationLayerCommand>();

            // Cancellation, timeout and a response all race on one TaskCompletionSource, and
            // TrySetResult makes the first one win.
            cancellationToken.Register(() => tcs.TrySetResult(new TApplicationLayerCommand { ResponseStatus = RESPONSESTATUS_CANCELLED }));

            var timeoutTokenSource = new CancellationTokenSource(millisecondsTimeout);
            timeoutTokenSource.Token.Register(() => tcs.TrySetResult(new TApplicationLayerCommand { ResponseStatus = RESPONSESTATUS_TIMED_OUT }));
            // This replaces the callback of any earlier command, so a late response to that
            // command lands here; its command bytes differ from this command's, so the read
            // fails with the status untouched and the reply is passed over.
            _dataReceivedCallback = (data) =>
            {
                var result = new TApplicationLayerCommand();
                try
                {
                    if (!result.ReadFromProtocolPayload(data) && result.ResponseStatus == Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer.ApplicationLayerCommand.SUCCESS_STATUS) return;
                    tcs.TrySetResult(result);
                }
                catch (Exception)
                {
                    // An unparseable payload becomes a result with status 255 instead of an
                    // exception.
                    result.ResponseStatus = RESPONSESTATUS_CORRUPT_DATA_RECEIVED;
                    tcs.TrySetResult(result);
                }
            };
            // The callback and the timers are set up before sending, so a fast reply is not
            // missed.
            SendCommandPayload(command);

            return tcs.Task;
        }
    }
}
