/*
 * Channel connects one IVirtualDataSource to a set of Protocol parsers. It subscribes to the
 * source's byte and status events and offers each received byte to the protocols until one returns
 * Acquire; it then routes the following bytes to that protocol alone until it returns Complete or
 * Abort. Protocol events, source status changes and exceptions go into three blocking queues, each
 * drained by its own background task that raises the matching public event, so subscribers are
 * called off the source's thread. StartAsync builds those queues and tasks before starting the
 * source, and StopAsync resets parsing state, stops the source and then closes the queues.
 * dataListLockObject serialises byte parsing with the reset methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Evvodor.Lanlebex.DeviceRemoting.Annotations;
using Evvodor.Lanlebex.DeviceRemoting.Helpers;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling;
namespace Evvodor.Lanlebex.DeviceRemoting.Channel
{
    /// <summary>
    ///     Channel implementation
    /// </summary>
    public class Channel : INotifyPropertyChanged, IChannel
    {
        /// <summary>
        ///     Private backing fields
        /// </summary>
        private bool accepted;

        private Task channelExceptionListenerTask;
        /// <summary>
        /// channelExceptions, receivedProtocols and statusChanges stay null until the first
        /// StartAsync creates them, so CompleteProtocolReceived and RaiseChannelException need a
        /// channel that has been started; after StopAsync they are completed and further adds are
        /// dropped.
        /// </summary>
        private BlockingCollection<ChannelException> channelExceptions;
        private ChannelStatus channelStatus;
        /// <summary>
        /// Lock taken by SourceBytesReceived, ResetChannel, ResetProtocols and ResetBuffer; it
        /// guards the byte buffer, currentProtocol and the protocols' receive state, and the nested
        /// locking in ResetChannel works because a C# lock is reentrant on the same thread.
        /// </summary>
        protected readonly object dataListLockObject = new object();
        /// <summary>
        /// Holds bytes across calls only when BufferSize is above zero; front bytes are removed
        /// when a protocol completes or aborts, or when the size limit is exceeded.
        /// </summary>
        protected readonly List<byte> incomingByteBufferDataList = new List<byte>();
        /// <summary>
        /// Protocol that returned Acquire and now gets every byte alone; null means each byte is
        /// offered to all protocols in turn.
        /// </summary>
        protected Protocol currentProtocol;
        /// <summary>
        /// Index in the buffer where the next call resumes scanning; it is kept only while
        /// buffering with a current protocol and is otherwise reset to zero at the start of
        /// SourceBytesReceived.
        /// </summary>
        private int lastPosition;
        private Task protocolQueueListenerTask;
        /// <summary>
        /// Recreated on every queue start; StopQueueListener reads its cancellation state to tell
        /// whether the queues were already closed.
        /// </summary>
        private CancellationTokenSource queueListenerCancellationTokenSource;
        private BlockingCollection<ProtocolEvent> receivedProtocols;
        private IVirtualDataSource source;
        /// <summary>
        /// Stays Unavailable until the status listener processes the first change the source
        /// reports.
        /// </summary>
        private DataSourceStatus sourceStatus = DataSourceStatus.Unavailable;
        private BlockingCollection<ChannelStatusChange> statusChanges;

        private Task statusChangesListenerTask;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Channel " /> class.
        /// </summary>
        /// 
        public Channel()
        {
            ChannelStatus = ChannelStatus.Stopped;
            // Zero selects unbuffered parsing, where each SourceBytesReceived call scans only the
            // bytes it was given and keeps nothing but currentProtocol between calls.
            BufferSize = 0;

            // Every protocol inserted into Protocols later gets its Parent set to this channel
            // through protocols_OnItemInserted.
            Protocols.ItemInserted += protocols_OnItemInserted;
        }

        /// <summary>
        ///     Occurs when a channel is beeing accepted.
        /// </summary>
        public event ChannelAcceptedEventHandler ChannelAccepted;

        /// <summary>
        ///     Occurs when an exception was risen in the data source.
        /// </summary>
        public event ChannelExceptionOccurredEventHandler ChannelExceptionOccurred;

        /// <summary>
        ///     Occurs when the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Occurs when an assigned protocol has received a valid protocol from the data source.
        /// </summary>
        public event ProtocolReceivedEventHandler ProtocolReceived;

        /// <summary>
        ///     Occurs when one of the channel status changes
        /// </summary>
        public event ChannelStatusChangeEventHandler StatusChange;

        /// <summary>
        ///     Gets or sets the status of the data source.
        /// </summary>
        /// <value>The status of the Source.</value>
        public DataSourceStatus SourceStatus
        {
            get => sourceStatus;
            private set
            {
                sourceStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the channel log.
        /// </summary>
        /// <value>The channel log.</value>
        public ObservableConcurrentQueue<string> ChannelLog { get; set; } = new ObservableConcurrentQueue<string> { Capacity = 100 };

        /// <summary>
        ///     Gets the protocols which are managed by this channel.
        /// </summary>
        /// <value>The protocols.</value>
        public ProtocolCollection Protocols { get; } = new ProtocolCollection();

        /// <summary>
        ///     Gets or sets the status of the channel.
        /// </summary>
        /// <value>The status of the channel.</value>
        public ChannelStatus ChannelStatus
        {
            get => channelStatus;
            set
            {
                channelStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets if the channel has been accepted.
        /// </summary>
        /// <value>
        ///     <c>true</c> if accepted; <c>false</c> if otherwise
        /// </value>
        public bool Accepted
        {
            get => accepted;
            set
            {
                accepted = value;

                // ChannelAccepted fires on every assignment of true, including repeated ones, and
                // before PropertyChanged; assigning false raises only PropertyChanged.
                if (accepted)
                {
                    OnChannelAccepted();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the size of the buffer in bytes.
        /// </summary>
        /// <value>
        ///     The size of the buffer in bytes.
        /// </value>
        public int BufferSize { get; set; }

        /// <summary>
        ///     Gets or sets the source of the channel.
        /// </summary>
        /// <value>
        ///     The source of the channel.
        /// </value>
        public IVirtualDataSource Source
        {
            get => source;
            set
            {
                // Skipping the same instance keeps the handlers from being attached twice, which
                // would deliver each byte block twice.
                if (value == source)
                    return;

                // Detaching first stops the old source from still feeding bytes and status into
                // this channel.
                if (source != null)
                {
                    source.BytesReceived -= SourceBytesReceived;
                    source.StatusChanged -= SourceStatusChanged;
                }

                source = value;

                if (source != null)
                {
                    source.BytesReceived += SourceBytesReceived;
                    source.StatusChanged += SourceStatusChanged;
                }
            }
        }

        /// <summary>
        ///     Gets or sets an object that is associated with this channel. In most cases this is a reference to the
        ///     DataSource which creates this channel by accepting a client connection
        /// </summary>
        /// <value>
        ///     The tag.
        /// </value>
        public object Tag { get; set; }

        /// <summary>
        ///     Gets the amount of received bytes which are not part of a protocol
        /// </summary>
        public int UnusedBytes { get; protected set; }

        public virtual async Task StartAsync()
        {
            if (ChannelStatus == ChannelStatus.Starting || ChannelStatus == ChannelStatus.Started)
                return;

            ChannelStatus = ChannelStatus.Starting;
            // Queues are created before the source starts so that status changes raised while it
            // starts are queued rather than dropped by the null check in SourceStatusChanged.
            StartQueueListener();
            // Source must have been assigned; it is used here without a null check.
            await source.StartAsync();
            ChannelStatus = ChannelStatus.Started;
        }

        public virtual async Task StopAsync()
        {
            if (ChannelStatus == ChannelStatus.Stopped || ChannelStatus == ChannelStatus.Stopping)
                return;

            ChannelStatus = ChannelStatus.Stopping;
            // Parsing state is cleared before the source stops, so a partly received protocol is
            // discarded.
            ResetChannel();
            Accepted = false;
            await source.StopAsync();
            // Queues close after the source has stopped so that status changes it reports while
            // stopping are still delivered; each listener drains what is left and then ends.
            StopQueueListener();
            ChannelStatus = ChannelStatus.Stopped;
        }

        public void CompleteProtocolReceived(ProtocolEvent ev)
        {
            // After StopAsync the queue refuses new items, so late events are discarded and never
            // raised.
            if (receivedProtocols.IsAddingCompleted)
                return;

            receivedProtocols.Add(ev);
        }


        public void RaiseChannelException(ChannelException ex)
        {
            if (channelExceptions.IsAddingCompleted)
                return;

            channelExceptions.Add(ex);
        }

        /// <summary>
        /// lastPosition is left alone, but clearing currentProtocol makes the next
        /// SourceBytesReceived restart its scan at index zero.
        /// </summary>
        public void ResetChannel()
        {
            lock (dataListLockObject)
            {
                ResetProtocols();
                ResetBuffer();
                currentProtocol = null;
            }
        }

        public void ResetProtocols()
        {
            lock (dataListLockObject)
            {
                // Each protocol drops its partial receive state; SourceBytesReceived also relies
                // on this before it rescans bytes the protocols have already seen.
                foreach (Protocol protocol in Protocols.Values)
                    protocol.ResetReceiving();
            }
        }

        protected virtual void OnChannelAccepted()
        {
            ChannelAccepted?.Invoke(this);
        }

        protected virtual void OnChannelExceptionOccurred(ChannelException ex)
        {
            // Reads ex.SourceException.Message, so each queued ChannelException needs a
            // SourceException.
            ChannelLog.Enqueue($"Channel Exception: {ex.SourceException.Message}");
            ChannelExceptionOccurred?.Invoke(this, ex);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnProtocolReceived(ProtocolEvent ev)
        {
            ProtocolReceived?.Invoke(this, ev);
        }

        /// <summary>
        /// Runs on the status listener task; SourceStatus is updated before StatusChange fires, so
        /// handlers read the new value from the channel.
        /// </summary>
        protected virtual void OnStatusChange(ChannelStatusChange status)
        {
            ChannelLog.Enqueue($"Channel source status changed to: {status.SourceStatus}");
            SourceStatus = status.SourceStatus;
            StatusChange?.Invoke(this, status);
        }

        private void protocols_OnItemInserted(Protocol protocol)
        {
            protocol.Parent = this;
        }

        private void ReadFromChannelExceptions()
        {
            // Blocks until an item arrives and ends once CompleteAdding has been called and the
            // queue is empty, which completes the listener task; the other two readers work the
            // same way.
            foreach (var ex in channelExceptions.GetConsumingEnumerable())
            {
                OnChannelExceptionOccurred(ex);
            }
        }

        private void ReadFromChannelStatusChanges()
        {
            foreach (var status in statusChanges.GetConsumingEnumerable())
            {
                OnStatusChange(status);
            }
        }

        private void ReadFromReceivedProtocols()
        {
            foreach (var ev in receivedProtocols.GetConsumingEnumerable())
            {
                if (!(ev is ProtocolEvent))
                {
                    throw new System.Exception("Invalid protocol event generator class!");
                }

                ProtocolEvent protocolEvent = ev as ProtocolEvent;
                OnProtocolReceived(protocolEvent);
                // The event is disposed as soon as all ProtocolReceived handlers return, so
                // handlers must copy anything they want to keep.
                protocolEvent.Dispose();
            }
        }

        private void ResetBuffer()
        {
            lock (dataListLockObject)
                incomingByteBufferDataList.Clear();
        }

        /// <summary>
        /// Runs on whichever thread the source raises BytesReceived on, under the lock. With
        /// BufferSize zero it makes one pass over the new bytes. With BufferSize above zero it
        /// appends them to a sliding buffer and, while no protocol holds the stream, rescans that
        /// buffer from each start offset in turn, resetting all protocols before each pass, so a
        /// frame can still be found after unmatched leading bytes.
        /// </summary>
        protected virtual void SourceBytesReceived(IVirtualDataSource sender, byte[] data, uint dataSize)
        {
            lock (dataListLockObject)
            {
                // Buffered mode works on this copy, and only the first dataSize bytes are used.
                byte[] incomingBytesBuffer = (byte[])data.Clone();

                if (BufferSize > 0)
                {
                    uint i;
                    for (i = 0; i < dataSize; i++)
                        incomingByteBufferDataList.Add(incomingBytesBuffer[i]);

                    // Removes the oldest bytes so at most BufferSize remain. For example, with
                    // BufferSize 10, 8 bytes held and 5 arriving, 13 bytes become 10.
                    if (incomingByteBufferDataList.Count > BufferSize)
                    {
                        int removed = incomingByteBufferDataList.Count - BufferSize;
                        incomingByteBufferDataList.RemoveRange(0, removed);
                        // Shifts the resume point back by the number of bytes removed, so it still
                        // points at the same byte; it cannot go below zero.
                        lastPosition = Math.Max(0, lastPosition - removed);
                    }

                    incomingBytesBuffer = incomingByteBufferDataList.ToArray();
                    dataSize = (uint)incomingByteBufferDataList.Count;
                }

                // Without a current protocol every call starts from index zero, so in buffered
                // mode the whole retained buffer is scanned again together with the new bytes.
                if (BufferSize == 0 || currentProtocol == null)
                    lastPosition = 0;

                while (lastPosition < dataSize)
                {
                    // A rescan replays bytes the protocols may already have consumed, so their
                    // receive state is cleared first.
                    if (BufferSize > 0 && currentProtocol == null)
                        ResetProtocols();

                    bool reduceBuffer = false;

                    int i;
                    for (i = lastPosition; i < dataSize; i++)
                    {
                        if (currentProtocol == null)
                        {
                            // Protocols are asked in Protocols.Values order; the first one to
                            // return Acquire takes the stream, and the remaining ones don't see
                            // this byte.
                            foreach (Protocol protocol in Protocols.Values)
                            {
                                StreamControl result = protocol.OnByteReceived(sender, incomingBytesBuffer[i]);

                                // An aborting protocol starts fresh on the next byte while the
                                // others keep their state.
                                if (result == StreamControl.Abort)
                                    protocol.ResetReceiving();

                                if (result == StreamControl.Acquire)
                                {
                                    currentProtocol = protocol;
                                    break;
                                }
                            }

                            // Counted once per pass, so in buffered mode a byte that no protocol
                            // claims is counted again on each later pass or call that rescans it.
                            if (currentProtocol == null)
                                ++UnusedBytes;
                        }
                        else
                        {
                            StreamControl result = currentProtocol.OnByteReceived(sender, incomingBytesBuffer[i]);
                            bool reset = false;

                            if (result != StreamControl.Abort)
                            {
                                if (result == StreamControl.Complete)
                                {
                                    if (BufferSize > 0)
                                    {
                                        // Removes the completed frame together with any unclaimed
                                        // bytes before it; for example, completion at i = 4
                                        // removes five bytes, and the scan restarts at the new
                                        // front.
                                        incomingByteBufferDataList.RemoveRange(0, i + 1);
                                        dataSize = (uint)incomingByteBufferDataList.Count;
                                        incomingBytesBuffer = incomingByteBufferDataList.ToArray();
                                        reduceBuffer = true;
                                    }
                                    reset = true;
                                }
                            }
                            else
                            {
                                // In unbuffered mode the aborting byte is counted as unused and
                                // not offered to the other protocols; scanning goes on at the next
                                // byte with no current protocol.
                                reset = true;
                                UnusedBytes++;

                                // Only the front byte is dropped, not the bytes up to i, and
                                // everything left is rescanned from index zero; for example, with
                                // buffer A B C D, a protocol acquiring at A and aborting at C
                                // leaves B C D to be scanned again.
                                if (BufferSize > 0)
                                {
                                    // Drops the front byte so the restarted scan moves forward.
                                    incomingByteBufferDataList.RemoveAt(0);
                                    dataSize = (uint)incomingByteBufferDataList.Count;
                                    incomingBytesBuffer = incomingByteBufferDataList.ToArray();
                                    reduceBuffer = true;
                                }

                            }

                            if (reset)
                            {
                                // The protocol is reset and released, so the next byte is offered
                                // to all protocols again.
                                currentProtocol.ResetReceiving();
                                currentProtocol = null;
                            }
                        }


                        // The buffer contents changed, so index i no longer lines up and the pass
                        // is abandoned for a restart.
                        if (reduceBuffer)
                            break;
                    }

                    // Reached with a protocol still current only when the for loop ran to its end,
                    // since every path that sets reduceBuffer also clears currentProtocol;
                    // lastPosition then equals dataSize. For example, 6 buffered bytes with a
                    // protocol still receiving give lastPosition 6, and after 4 more arrive the
                    // scan starts at index 6.
                    if (currentProtocol != null)
                    {
                        lastPosition = i;
                        break;
                    }

                    // Set to -1 so that the increment below starts the next pass at index zero of
                    // the shortened buffer.
                    if (reduceBuffer)
                        lastPosition = -1;

                    // Unbuffered mode makes a single pass over the call's bytes.
                    if (BufferSize == 0)
                        break;

                    // Buffered with nothing claimed, the next pass starts one byte later; for
                    // example, three unclaimed bytes are scanned from offsets 0, 1 and 2, each
                    // after ResetProtocols, and the loop ends with lastPosition 3.
                    lastPosition++;
                }
            }
        }

        private void SourceStatusChanged(IVirtualDataSource src, DataSourceStatus status)
        {
            // Status changes are dropped before the first StartAsync, because the queue doesn't
            // exist yet, and after StopAsync, because it is closed.
            if (statusChanges == null)
                return;

            if (statusChanges.IsAddingCompleted)
                return;

            var tmp = new ChannelStatusChange
            {
                Source = src,
                RaisingChannel = this,
                SourceStatus = status
            };

            statusChanges.Add(tmp);
        }

        private void StartQueueListener()
        {
            // New queues are created unless a previous listener is still running on an open queue.
            if (protocolQueueListenerTask != null && !protocolQueueListenerTask.IsCompleted && !receivedProtocols.IsAddingCompleted)
                return;

            if (statusChangesListenerTask != null && !statusChangesListenerTask.IsCompleted && !statusChanges.IsAddingCompleted)
                return;

            if (channelExceptionListenerTask != null && !channelExceptionListenerTask.IsCompleted && !channelExceptions.IsAddingCompleted)
                return;

            // Fresh collections are needed because a completed BlockingCollection never accepts
            // items again, and a fresh token source because the old one stays cancelled.
            queueListenerCancellationTokenSource = new CancellationTokenSource();
            receivedProtocols = new BlockingCollection<ProtocolEvent>();
            statusChanges = new BlockingCollection<ChannelStatusChange>();
            channelExceptions = new BlockingCollection<ChannelException>();

            // Receive protocols
            protocolQueueListenerTask = Task.Factory.StartNew(
                ReadFromReceivedProtocols,
                queueListenerCancellationTokenSource.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);

            protocolQueueListenerTask.ConfigureAwait(false);

            // Receive status changes
            statusChangesListenerTask = Task.Factory.StartNew(
                ReadFromChannelStatusChanges,
                queueListenerCancellationTokenSource.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);

            statusChangesListenerTask.ConfigureAwait(false);

            // Receive exceptions
            channelExceptionListenerTask = Task.Factory.StartNew(
                ReadFromChannelExceptions,
                queueListenerCancellationTokenSource.Token);

            channelExceptionListenerTask.ConfigureAwait(false);
        }

        private void StopQueueListener()
        {
            // A cancelled token source means the queues were already completed by an earlier stop.
            if (queueListenerCancellationTokenSource.IsCancellationRequested)
                return;

            // CompleteAdding lets each consuming loop finish the items already queued and then end
            // its task, which StartQueueListener checks through IsCompleted and IsAddingCompleted.
            receivedProtocols.CompleteAdding();
            statusChanges.CompleteAdding();
            channelExceptions.CompleteAdding();
            queueListenerCancellationTokenSource.Cancel();
        }

        /// <summary>
        ///     Protocol received event handler
        /// </summary>
        public delegate void ProtocolReceivedEventHandler(object sender, ProtocolEvent ev);

        /// <summary>
        ///     Channel status change event handler
        /// </summary>
        public delegate void ChannelStatusChangeEventHandler(Channel channel, ChannelStatusChange status);

        /// <summary>
        ///     Channel exception occurred event handler
        /// </summary>
        public delegate void ChannelExceptionOccurredEventHandler(Channel channel, ChannelException ex);

        /// <summary>
        ///     Channel accepted event handler
        /// </summary>
        public delegate void ChannelAcceptedEventHandler(Channel channel);
    }
}
