/*
 * Turns bytes from an IVirtualDataSource into protocol events. It delivers those events, together
 * with source status changes and channel exceptions, to subscribers on background threads.
 * Incoming bytes are offered to each registered Protocol until one acquires the stream. That
 * protocol then receives every byte until it completes or aborts. Three BlockingCollection queues,
 * each drained by its own long-running task, keep event handlers off the source's thread. The
 * queues are created in StartAsync and closed in StopAsync after the source has stopped.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    using MELTAZA.LANLEBEX.DeviceRemoting.Helpers;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

    using Annotations;

    /// <summary>
    /// Events are not raised on the caller's thread. ProtocolReceived, StatusChange and
    /// ChannelExceptionOccurred each fire from their own listener task. ChannelAccepted and
    /// PropertyChanged for ChannelStatus and Accepted fire on whichever thread sets those
    /// properties.
    /// </summary>
    public class Channel : INotifyPropertyChanged, IChannel
    {
        #region Fields

        /// <summary>
        /// These queues are created anew each time the listeners start and are closed with
        /// CompleteAdding on stop. They stay null until the first StartAsync.
        /// </summary>
        private BlockingCollection<ChannelStatusChange>   statusChanges;
        private BlockingCollection<ProtocolEvent>   receivedProtocols;
        private BlockingCollection<ChannelException>  channelExceptions;

        private bool accepted;
        /// <summary>
        /// The protocol that has acquired the stream and receives every byte until it completes or
        /// aborts. It is null while protocols compete for the next byte.
        /// </summary>
        private Protocol currentProtocol;

        /// <summary>
        /// Bytes kept between calls when BufferSize is positive, trimmed from the front to at most
        /// BufferSize entries.
        /// </summary>
        private readonly List<byte> incomingByteBufferDataList = new List<byte>();
        
        /// <summary>
        /// Index into the byte buffer where scanning resumes on the next pass or the next call.
        /// </summary>
        private int lastPosition;

        /// <summary>
        /// Guards the byte buffer, lastPosition and currentProtocol between the source's receive
        /// callback and the reset methods. C# locks are re-entrant, so ResetChannel can call
        /// ResetProtocols and ResetBuffer while it holds the lock.
        /// </summary>
        private readonly object dataListLockObject = new object();

        private IVirtualDataSource source;
        /// <summary>
        /// A token source is created for each listener start. Its cancelled state is what
        /// StopQueueListener checks to skip a second stop. The listeners themselves end when their
        /// queues are completed, not through this token.
        /// </summary>
        private CancellationTokenSource queueListenerCancellationTokenSource;
        private Task protocolQueueListenerTask;
        private Task statusChangesListenerTask;
        private Task channcelExceptionListenerTask;
        private ChannelStatus channelStatus;
        /// <summary>
        /// Starts as Unavailable until the first status change is processed.
        /// </summary>
        private DataSourceStatus sourceStatus = DataSourceStatus.Unavailable;

        #endregion

        #region Properties

        /// <summary>
        /// Text log that the listeners write to for protocol handler exceptions, channel exceptions
        /// and source status changes.
        /// </summary>
        public ObservableConcurrentQueue<string> ChannelLog { get; set; } = new ObservableConcurrentQueue<string>{Capacity = 100 };

        /// <summary>
        /// Each protocol inserted here gets this channel as its Parent through the ItemInserted
        /// handler wired in the constructor.
        /// </summary>
        public ProtocolCollection Protocols { get; } = new ProtocolCollection();

        #endregion

        #region Constructors

        /// <summary>
        /// BufferSize 0 means unbuffered parsing: received bytes are not kept between calls. A
        /// protocol that has acquired the stream still keeps receiving across calls.
        /// </summary>
        public Channel()
        {
            this.ChannelStatus = ChannelStatus.Stopped;
            this.BufferSize = 0;
            this.Protocols.ItemInserted += this.protocols_OnItemInserted;
        }

        #endregion

        #region  EventHandlers

        #region Events

        public event ChannelAcceptedEventHandler     ChannelAccepted;
        public event ChannelExceptionOccurredEventHandler ChannelExceptionOccurred;
        public event PropertyChangedEventHandler PropertyChanged;
        public event ProtocolReceivedEventHandler    ProtocolReceived;
        public event ChannelStatusChangeEventHandler StatusChange;

        #endregion

        #region Delegates

        public delegate void ChannelAcceptedEventHandler(Channel channel);

        public delegate void ChannelExceptionOccurredEventHandler(Channel channel, ChannelException ex);

        public delegate void ChannelStatusChangeEventHandler(Channel channel, ChannelStatusChange status);

        public delegate void ProtocolReceivedEventHandler(object sender, ProtocolEvent ev);

        #endregion

        #endregion

        /// <summary>
        /// The private setter is used only from OnStatusChange, so PropertyChanged for this
        /// property fires on the status listener thread.
        /// </summary>
        public DataSourceStatus SourceStatus
        {
            get
            {
                return this.sourceStatus;
            }
            private set
            {
                this.sourceStatus = value;
                this.OnPropertyChanged(nameof(this.SourceStatus));
            }
        }

        public ChannelStatus ChannelStatus
        {
            get
            {
                return this.channelStatus;
            }
            set
            {
                this.channelStatus = value;
                this.OnPropertyChanged(nameof(ChannelStatus));
            }
        }

        /// <summary>
        /// Setting true raises ChannelAccepted every time, even when the value was already true,
        /// and then raises PropertyChanged. Setting false raises only PropertyChanged.
        /// </summary>
        public bool Accepted
        {
            get
            {
                return this.accepted;
            }
            set
            {
                this.accepted = value;
                if (this.accepted)
                {
                    this.OnChannelAccepted();
                }
                this.OnPropertyChanged(nameof(this.Accepted));
            }
        }

        /// <summary>
        /// A positive value turns on the retained byte buffer of that size in SourceBytesReceived;
        /// 0 parses each chunk alone.
        /// </summary>
        public int BufferSize { get; set; }

        public IVirtualDataSource Source
        {
            get
            {
                return this.source;
            }
            set {
                // Assigning the same source does nothing. Otherwise the handlers move from the old
                // source to the new one, so at most one source feeds the channel.
                if (value == this.source) return;
                if (this.source != null)
                {
                    this.source.BytesReceived -= this.SourceBytesReceived;
                    this.source.StatusChanged -= this.SourceStatusChanged;
                }

                this.source = value;
                if (this.source != null)
                {
                    this.source.BytesReceived += this.SourceBytesReceived;
                    this.source.StatusChanged += this.SourceStatusChanged;
                }
            }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Counts bytes on which no protocol acquired the stream, plus bytes on which the active
        /// protocol aborted. It is never reset here.
        /// </summary>
        public int UnusedBytes { get; private set; }

        #region Methods

        /// <summary>
        /// Repeated calls while starting or started return at once. The listeners start before the
        /// source, so status changes raised during the source's start already have a queue to go
        /// into.
        /// </summary>
        public virtual async Task StartAsync()
        {
            if (this.ChannelStatus == ChannelStatus.Starting || this.ChannelStatus == ChannelStatus.Started) return;
            
            this.ChannelStatus = ChannelStatus.Starting;

            this.StartQueueListener();

            await this.source.StartAsync();

            this.ChannelStatus = ChannelStatus.Started;
        }

        private void StartQueueListener()
        {
            // If any listener from an earlier start is still running on queues that are still open,
            // those queues stay in use and nothing new is created.
            if ((this.protocolQueueListenerTask != null && !this.protocolQueueListenerTask.IsCompleted || this.statusChangesListenerTask != null && !this.statusChangesListenerTask.IsCompleted || this.channcelExceptionListenerTask != null && !this.channcelExceptionListenerTask.IsCompleted) && !this.receivedProtocols.IsAddingCompleted)
            {
                return;
            }

            // Fresh queues and a fresh token source are needed because a BlockingCollection that
            // has been marked complete cannot accept items again.
            this.queueListenerCancellationTokenSource = new CancellationTokenSource();
            this.receivedProtocols        = new BlockingCollection<ProtocolEvent>();
            this.statusChanges            = new BlockingCollection<ChannelStatusChange>();
            this.channelExceptions        = new BlockingCollection<ChannelException>();

            // LongRunning requests dedicated threads, since each listener blocks in
            // GetConsumingEnumerable for the whole life of its queue.
            this.protocolQueueListenerTask = Task.Factory.StartNew(this.ReadFromReceivedProtocols, this.queueListenerCancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.protocolQueueListenerTask.ConfigureAwait(false);

            this.statusChangesListenerTask = Task.Factory.StartNew(this.ReadFromChannelStatusChanges, this.queueListenerCancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.statusChangesListenerTask.ConfigureAwait(false);

            this.channcelExceptionListenerTask = Task.Factory.StartNew(this.ReadFromChannelExceptions, this.queueListenerCancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            this.channcelExceptionListenerTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Handler exceptions are logged and swallowed, so one failing subscriber does not end the
        /// loop. Every event is disposed after dispatch, so subscribers must not keep it beyond
        /// their handler. A null item throws outside the try block and ends this listener.
        /// </summary>
        private void ReadFromReceivedProtocols()
        {
            foreach (ProtocolEvent received in this.receivedProtocols.GetConsumingEnumerable())
            {
                if (received == null)
                {
                    throw new Exception("Invalid protocol event generator class!");
                }
                try
                {
                    this.OnProtocolReceived(received);
                }
                catch (Exception ex)
                {
                    this.ChannelLog.Enqueue("Protocol handler exception: " + ex.Message);
                }
                finally
                {
                    received.Dispose();
                }
            }
        }

        private void ReadFromChannelStatusChanges()
        {
            foreach (ChannelStatusChange status in this.statusChanges.GetConsumingEnumerable())
            {
                this.OnStatusChange(status);
            }
        }

        private void ReadFromChannelExceptions()
        {
            foreach (ChannelException exception in this.channelExceptions.GetConsumingEnumerable())
            {
                this.OnChannelExceptionOccurred(exception);
            }
        }

        /// <summary>
        /// Completing the queues lets each listener drain what is already queued and then leave its
        /// loop. The cancellation check turns a second call into a no-op.
        /// </summary>
        private void StopQueueListener()
        {
            if (this.queueListenerCancellationTokenSource.IsCancellationRequested) return;
            this.receivedProtocols.CompleteAdding();
            this.statusChanges.CompleteAdding();
            this.channelExceptions.CompleteAdding();
            this.queueListenerCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// The order matters. Parser state and buffered bytes are cleared and Accepted is reset
        /// before the source stops. The queues are closed only after the source has stopped, so
        /// status changes raised while stopping are still delivered.
        /// </summary>
        public virtual async Task StopAsync()
        {
            if (this.ChannelStatus == ChannelStatus.Stopped || this.ChannelStatus == ChannelStatus.Stopping) return;
            
            this.ChannelStatus = ChannelStatus.Stopping;

            this.ResetChannel();
            
            this.Accepted = false;
            await this.source.StopAsync();

            this.StopQueueListener();

            this.ChannelStatus = ChannelStatus.Stopped;
        }

        /// <summary>
        /// Events that arrive after stop are dropped rather than added to the completed queue.
        /// </summary>
        public void CompleteProtocolReceived(ProtocolEvent ev)
        {
            if (!this.receivedProtocols.IsAddingCompleted)
            {
                this.receivedProtocols.Add(ev);
            }
        }

        /// <summary>
        /// Queues the exception for the exception listener, which logs it and raises
        /// ChannelExceptionOccurred. Exceptions raised after stop are dropped.
        /// </summary>
        public void RaiseChannelException(ChannelException ex)
        {
            if (!this.channelExceptions.IsAddingCompleted)
            {
                this.channelExceptions.Add(ex);
            }
        }

        /// <summary>
        /// lastPosition is left as it is. The next buffered receive sets it to 0, because
        /// ResetChannel also clears currentProtocol.
        /// </summary>
        private void ResetBuffer()
        {
            
            lock (this.dataListLockObject)
            {
                incomingByteBufferDataList.Clear();
            }
        }

        /// <summary>
        /// Resets every protocol's receive state, drops buffered bytes and releases the protocol
        /// holding the stream, all under one lock. A concurrent receive therefore sees either the
        /// old state or the fully reset one.
        /// </summary>
        public void ResetChannel()
        {
            lock (this.dataListLockObject)
            {
                this.ResetProtocols();
                this.ResetBuffer();
                this.currentProtocol = null;
            }
        }

        public void ResetProtocols()
        {
            lock (this.dataListLockObject)
            {
                foreach (Protocol protocol in this.Protocols.Values)
                {
                    protocol.ResetReceiving();
                }
            }
        }

        protected virtual void OnChannelAccepted()
        {
            this.ChannelAccepted?.Invoke(this);
        }

        protected virtual void OnChannelExceptionOccurred(ChannelException ex)
        {
            // The message is logged before subscribers are invoked.
            this.ChannelLog.Enqueue("Channel Exception: " + ex.SourceException.Message);
            this.ChannelExceptionOccurred?.Invoke(this, ex);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnProtocolReceived(ProtocolEvent ev)
        {
            this.ProtocolReceived?.Invoke(this, ev);
        }

        /// <summary>
        /// Runs on the status listener thread. It logs the change, updates SourceStatus, which
        /// raises PropertyChanged, and then raises StatusChange.
        /// </summary>
        protected virtual void OnStatusChange(ChannelStatusChange status)
        {
            this.ChannelLog.Enqueue("Channel source status changed to: " + status.SourceStatus);
            this.SourceStatus = status.SourceStatus;
            this.StatusChange?.Invoke(this, status);
        }

        private void protocols_OnItemInserted(Protocol protocol)
        {
            protocol.Parent = this;
        }

        /// <summary>
        /// Parses incoming bytes under the lock. Unbuffered, the chunk is scanned once from index 0
        /// and leftover bytes are dropped. Buffered, bytes are appended to the retained list. After
        /// each completed protocol, the consumed prefix is removed and scanning restarts at index
        /// 0, so several messages in one chunk are all handled. After an abort, scanning restarts
        /// one byte past where the previous pass began, so a false match is skipped.
        /// </summary>
        private void SourceBytesReceived(IVirtualDataSource sender, byte[] data, uint dataSize)
        {
            lock (this.dataListLockObject)
            {
                // A copy keeps parsing independent of later changes to the caller's array; only
                // the first dataSize bytes are used.
                byte[] internalDataBuffer = (byte[])data.Clone();

                if (this.BufferSize > 0)
                {
                    for (int i = 0; i < dataSize; i++)
                    {
                        this.incomingByteBufferDataList.Add(internalDataBuffer[i]);
                    }

                    // Example: with BufferSize 8, 6 retained bytes and 5 new ones give 11, so the
                    // oldest 3 are dropped and lastPosition moves back by 3, but not below 0.
                    if (incomingByteBufferDataList.Count > BufferSize)
                    {
                        int excess = this.incomingByteBufferDataList.Count - this.BufferSize;
                        this.incomingByteBufferDataList.RemoveRange(0, excess);
                        this.lastPosition = Math.Max(0, this.lastPosition - excess);
                    }

                    internalDataBuffer = incomingByteBufferDataList.ToArray();
                    dataSize = (uint)incomingByteBufferDataList.Count;

                    // With no protocol holding the stream, the whole retained buffer is rescanned
                    // from its start.
                    if (currentProtocol == null)
                    {
                        this.lastPosition = 0;
                    }
                }
                else if (this.BufferSize == 0)
                {
                    this.lastPosition = 0;
                }

                while (this.lastPosition < dataSize)
                {
                    // Each buffered pass that starts without an active protocol clears any partial
                    // state the protocols built while scanning earlier offsets.
                    if (this.BufferSize > 0 && currentProtocol == null)
                    {
                        this.ResetProtocols();
                    }

                    bool retry = false;
                    bool aborted = false;
                    int position;

                    for (position = lastPosition; position < dataSize; position++)
                    {
                        if (currentProtocol == null)
                        {
                            // Protocols are offered the byte in collection order. The first to
                            // return Acquire takes the stream, and the rest are not offered this
                            // byte. A protocol that returns Abort is reset, and the others still
                            // get the byte.
                            foreach (Protocol protocol in this.Protocols.Values)
                            {
                                Protocol.StreamControl stopReceiving = protocol.OnByteReceived(sender, internalDataBuffer[position]);

                                if (stopReceiving == Protocol.StreamControl.Abort)
                                {
                                    protocol.ResetReceiving();
                                }

                                if (stopReceiving == Protocol.StreamControl.Acquire)
                                {
                                    currentProtocol = protocol;
                                    break;
                                }
                            }
                            // The byte counts as unused when no protocol acquired on it, even if
                            // some protocol took it as part of a partial match.
                            if (currentProtocol == null) UnusedBytes++;
                        }
                        else
                        {
                            Protocol.StreamControl stopReceiving = currentProtocol.OnByteReceived(sender, internalDataBuffer[position]);
                            bool reset = false;
                            
                            if (stopReceiving == Protocol.StreamControl.Abort)
                            {
                                reset = true;
                                UnusedBytes++;
                                // In buffered mode the abort ends this pass, and the next pass
                                // starts one byte after this pass began. Example: a pass that
                                // began at index 0 and aborted at index 4 is followed by a pass
                                // starting at index 1. Unbuffered, the scan simply continues with
                                // the next byte.
                                if (this.BufferSize > 0)
                                {
                                    this.lastPosition++;
                                    retry = true;
                                    aborted = true;
                                }
                            }
                            else if (stopReceiving == Protocol.StreamControl.Complete)
                            {
                                // The bytes up to and including the last one of the message are
                                // removed from the retained buffer. Example: a message ending at
                                // index 4 of 10 retained bytes removes 5 bytes and leaves 5 for
                                // the next pass.
                                if (this.BufferSize > 0)
                                {
                                    this.incomingByteBufferDataList.RemoveRange(0, position+1);
                                    dataSize = (uint)incomingByteBufferDataList.Count;
                                    internalDataBuffer = incomingByteBufferDataList.ToArray();
                                    
                                    retry = true;
                                }
                                reset = true;
                            }

                            if (reset)
                            {
                                currentProtocol.ResetReceiving();
                                currentProtocol = null;
                                
                            }
                        }
                        if (retry)
                        {
                            break;
                        }
                    }

                    // A protocol still holding the stream here means it needs more bytes, and
                    // position equals dataSize. The next buffered call resumes at the first new
                    // byte, because the earlier ones were already fed to the protocol.
                    if (currentProtocol != null)
                    {
                        this.lastPosition = position;
                        return;
                    }

                    if (retry)
                    {
                        // -1 combines with the increment at the end of the loop, so the next pass
                        // starts at index 0. After an abort, the next pass starts one byte later.
                        lastPosition = aborted ? lastPosition - 1 : -1;
                    }

                    // Unbuffered mode scans each chunk only once, so no pass is repeated.
                    if (this.BufferSize == 0)
                    {
                        return;
                    }

                    this.lastPosition++;
                }
            }
        }

        /// <summary>
        /// Status changes are dropped before the first start, because no queue exists yet, and
        /// after stop, because the queue is completed. Otherwise they are queued for the status
        /// listener thread.
        /// </summary>
        private void SourceStatusChanged(IVirtualDataSource src, DataSourceStatus status)
        {
            if (this.statusChanges == null)
            {
                return;
            }
            if (!this.statusChanges.IsAddingCompleted)
            {
                ChannelStatusChange statusEvent = new ChannelStatusChange
                                                               {
                                                                   Source = src,
                                                                   RaisingChannel = this,
                                                                   SourceStatus = status
                                                               };
                this.statusChanges.Add(statusEvent);
            }
        }

        #endregion
    }
}
