/*
 * Models one remote device that finds or is given a channel, recognizes itself in received
 * protocols, and then owns that channel until it disconnects. ConnectAsync subscribes to a
 * dedicated channel or to every unused channel in the container and starts the alive and timeout
 * timers. channel_ProtocolReceived asks the subclass hooks whether a protocol belongs to this
 * device; when one does, LinkChannelToDevice claims the channel, moves to Connected and drops the
 * other subscriptions. DisconnectAsync stops and releases the channels. State changes cascade to
 * sub-devices, which also share the linked channel and receive protocols the parent does not
 * claim.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.DeviceRemoting.Annotations;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using GalaSoft.MvvmLight.Command;

namespace MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice
{
	public class VirtualDevice : INotifyPropertyChanged
	{
		/// <summary>
		/// Keeps subscribedChannels in step with the container: a channel removed from it stops
		/// feeding this device's protocol handler.
		/// </summary>
		private void Channels_ItemRemoved(Channel.Channel channel)
		{
			if (subscribedChannels.Contains(channel)) 
			{
			    UnsubscribeFromChannel(channel);
			}
		}

	    private void Channels_ItemInserted(Channel.Channel channel)
	    {
            // A new channel is watched only while a connect is in progress and only if no device
            // has claimed it yet. It is subscribed but not started here, and once the device is
            // Connected, new channels are ignored.
            if (DeviceConnectionState == DeviceConnectionState.Connecting && !channel.Accepted) 
            {
                SubscribeToChannel(channel);
            }
	    }

	    #region ConnectionProperties

        /// <summary>
        /// The alive timer drives SendAliveCommand. The timeout timer ends a connection when it
        /// elapses, and channel_ProtocolReceived resets it on each received protocol.
        /// </summary>
        private readonly OBTimer timerAlive = new OBTimer();
        private readonly OBTimer timerDeviceTimeout = new OBTimer();
        private RelayCommand<Channel.Channel> toggleConnectionCommand;
	    private RelayCommand<Channel.Channel> connectCommand;
	    private RelayCommand disconnectCommand;

	    /// <summary>
	    /// Connected or Connecting disconnects. Any other state connects, preferring the command
	    /// parameter, then the DedicatedChannel kept from an earlier connect, then a scan of unused
	    /// channels.
	    /// </summary>
	    private async Task ToggleConnectionAsync(Channel.Channel channel)
	    {
	        if (DeviceConnectionState == DeviceConnectionState.Connected ||
	            DeviceConnectionState == DeviceConnectionState.Connecting)
	        {
	            await DisconnectAsync();
	        }
	        else if (channel == null)
	        {
                if (DedicatedChannel != null)
                {
                   await ConnectAsync(DedicatedChannel);  
                }
                else
                {
                   await ConnectAsync(); 
                }
	        }
	        else
	        {
	            await ConnectAsync(channel);
	        }
	    }

	    public RelayCommand<Channel.Channel> ToggleConnectionCommand
	    {
	        get
	        {
	            return toggleConnectionCommand ?? (toggleConnectionCommand = new RelayCommand<Channel.Channel>(
	                       async (channel) => { await ToggleConnectionAsync(channel); }));
	        }
	    }

	    public RelayCommand<Channel.Channel> ConnectCommand
	    {
	        get
	        {
	            return connectCommand ?? (connectCommand = new RelayCommand<Channel.Channel>(
	                       async (channel) =>
	                       {
	                           await ConnectAsync(channel);
	                       }));
	        }
	    }

	    public RelayCommand DisconnectCommand
	    {
	        get
	        {
	            return disconnectCommand ?? (disconnectCommand = new RelayCommand(
	                           async () => { await DisconnectAsync(); }));
	        }
	    }

        #endregion ConnectionProperties

        #region SubDevices

        public VirtualDevice ParentDevice { get; set; }
        private DeviceConnectionState deviceConnectionState;

        public DeviceConnectionState DeviceConnectionState 
        {
            get { return deviceConnectionState; }
            // Setting the state does not raise DeviceConnectionStateChanged. It pushes the same
            // value down to every sub-device, recursively through their setters, and notifies both
            // this property and Connected, even when the value is unchanged.
            set
            {
                deviceConnectionState = value;
                foreach (var virtualSubDevice in SubDevices)
                {
                    virtualSubDevice.DeviceConnectionState = value;
                }
                OnPropertyChanged();
                OnPropertyChanged("Connected");
            }
        }
        public event DeviceConnectionStateChangedEventHandler DeviceConnectionStateChanged;
        /// <summary>
        /// The subclass hook sees the new state first, then the field and sub-devices are updated.
        /// External listeners such as DeviceManager are told last, so they already read Connected
        /// as true.
        /// </summary>
        protected virtual void OnDeviceConnectionStateChanged(DeviceConnectionState state)
        {
            OnDeviceConnectionStateInternal(state);
            DeviceConnectionState = state;
            DeviceConnectionStateChanged?.Invoke(this, state);
        }
	    protected virtual void OnDeviceConnectionStateInternal(DeviceConnectionState state)
	    {
	    }

        /// <summary>
        /// When true, a channel reporting Open is linked at once instead of waiting for a protocol
        /// the device recognizes.
        /// </summary>
        public bool AutoLinkChannel { get; set; }
	    public bool IsSubDevice { get; set; }
        public VirtualSubDeviceCollection SubDevices { get; }

        #endregion SubDevices

        #region CheckAliveTimer

        private const int DEFAULT_SEND_ALIVE_COMMAND_INTERVAL_IN_SECONDS = 1;
        private const int DEFAULT_ALIVE_TIMEOUT_INTERVAL_IN_SECONDS = 5;

        private CheckAliveMethod checkAliveMethod = CheckAliveMethod.Continous;

        public CheckAliveMethod CheckAliveMethod
        {
            get { return checkAliveMethod; }
            // Switches the alive timer immediately, whatever the connection state; ConnectAsync
            // applies the same rule again.
            set
            {
                checkAliveMethod = value;
                timerAlive.IsEnabled = checkAliveMethod != CheckAliveMethod.None;

            }
        }

        public bool AutoDeviceTimeoutDetection { get; set; } = true;

        /// <summary>
        /// Only the Connected state counts; Connecting, Disconnecting and Timeout all read as
        /// false.
        /// </summary>
        public bool Connected => deviceConnectionState == DeviceConnectionState.Connected;

        #endregion CheckAliveTimer

	    private ChannelContainer.ChannelContainer container;
		public ChannelContainer.ChannelContainer ChannelContainer {
			get { return container; }
			// Handlers move from the old container to the new one, so the device listens to at
			// most one container. Reassigning the same container unsubscribes and then
			// resubscribes, leaving a single subscription.
			set { 
				if (container != null) {
					container.Channels.ItemInserted -= Channels_ItemInserted;
					container.Channels.ItemRemoved -= Channels_ItemRemoved;
				}
				container = value; 
				if (container != null) {
					container.Channels.ItemInserted += Channels_ItemInserted;
					container.Channels.ItemRemoved += Channels_ItemRemoved;
				}
			}
		}

		/// <summary>
		/// Applies its rules in order. A disconnected device ignores channels that IsValidDevice
		/// rejects. A disconnected device whose linked Channel is already open is marked Connected.
		/// An unclaimed channel is taken only when no Channel is linked yet.
		/// </summary>
		protected void LinkChannelToDevice(IChannel channel)
		{
		    if (!Connected && !IsValidDevice(channel))
		    {
		        return;
		    }
		    if (!Connected && Channel != null && Channel.SourceStatus == DataSourceStatus.Open)
		    {
                OnDeviceConnectionStateChanged(DeviceConnectionState.Connected);   
		    }
            // Claiming drops the dedicated-channel connect handler and sets Accepted before the
            // Connected notification, so listeners already see the channel as taken. It then stops
            // other channels from delivering protocols. Sub-devices get the same Channel; their
            // state has already followed through the setter.
            if (!channel.Accepted && Channel == null)
			{
                if (DedicatedChannel != null)
                {
                    DedicatedChannel.StatusChange -= DedicatedChannelWhileConnecting_StatusChange;   
                }
				Channel = channel;
                Channel.StatusChange += Channel_StatusChange;
                Channel.Accepted = true;
                OnDeviceConnectionStateChanged(DeviceConnectionState.Connected);
				DetachUnusedChannels();
                foreach (var virtualSubDevice in SubDevices)
                {
                    virtualSubDevice.Channel = Channel;
                }
			}
		}

        /// <summary>
        /// Watches the linked channel, and Closed or Lost ends the connection. If the state is
        /// already Disconnecting, DisconnectAsync returns at once, so nothing more happens.
        /// </summary>
        private async void Channel_StatusChange(Channel.Channel channel, ChannelStatusChange status)
        {
            if (AutoLinkChannel && status.SourceStatus == DataSourceStatus.Open)
            {
                LinkChannelToDevice(channel);
            }
            if ((DeviceConnectionState == DeviceConnectionState.Disconnecting ||
                DeviceConnectionState == DeviceConnectionState.Connected) && 
                (status.SourceStatus == DataSourceStatus.Closed ||
                status.SourceStatus == DataSourceStatus.Lost))
            {
                await DisconnectAsync();
            }
        }

	    private void timerDeviceTimeout_Elapsed(object sender, EventArgs e)
	    {
	        TerminateConnectionAfterTimeout();
	    }

        /// <summary>
        /// Acts only while Connected, so a timer elapsing during Connecting cannot end a pending
        /// connect. The timer is disabled so it does not fire again, and the state becomes Timeout,
        /// from which ConnectAsync or DisconnectAsync may still run.
        /// </summary>
        private void TerminateConnectionAfterTimeout()
        {
            if (Connected) {
                timerDeviceTimeout.IsEnabled = false;
                Channel?.ResetChannel();
                OnDeviceConnectionStateChanged(DeviceConnectionState.Timeout);
            }
        }

	    private void timerAlive_Elapsed(object sender, EventArgs e)
		{
			SendAliveCommand();
		}

        /// <summary>
        /// Chooses the target in order. A dedicated channel always wins. While no channel is
        /// linked, every started unused channel in the container is probed, so the device can
        /// answer on any of them. Once a channel is linked, only that Channel is used.
        /// </summary>
        private void SendAliveCommand()
        {
            if (DedicatedChannel != null)
            {
                OnSendAliveCommand(DedicatedChannel);
                return;
            }
			if (Channel == null) {
				foreach (var unusedChannel in ChannelContainer.UnusedChannels) 
				{
				    if (unusedChannel.ChannelStatus == ChannelStatus.Started) 
				    {
				        OnSendAliveCommand(unusedChannel);
				    }
				}
			} else {
				OnSendAliveCommand(Channel);
			}
		}

	    private IChannel localChannel;

		public IChannel Channel
		{
		    get { return localChannel; }
		    private set
		    {
		        localChannel = value;
                OnPropertyChanged();
		    }
		}

        /// <summary>
        /// Set only when ConnectAsync receives an explicit channel and not cleared by
        /// DisconnectAsync, so later parameterless connects through ToggleConnectionAsync or
        /// DeviceManager reuse it.
        /// </summary>
        public Channel.Channel DedicatedChannel { get; private set; }
	    /// <summary>
	    /// Channels whose ProtocolReceived is hooked to this device; DisconnectAsync empties it.
	    /// </summary>
	    private readonly List<Channel.Channel> subscribedChannels = new List<Channel.Channel>();
        public TimeSpan SendAliveInterval
	    {
	        get { return sendAliveInterval; }
	        set
	        {
                sendAliveInterval = value;
                timerAlive.Interval = sendAliveInterval;
                OnPropertyChanged();
	        }
	    }

        /// <summary>
        /// Field initializers run before the constructor calls Init, so the timers start with these
        /// defaults: 1 second for the alive interval and 5 seconds for the timeout interval.
        /// </summary>
        private TimeSpan sendAliveInterval = TimeSpan.FromSeconds(DEFAULT_SEND_ALIVE_COMMAND_INTERVAL_IN_SECONDS);

        public TimeSpan AliveTimeoutInterval
        {
	        get { return aliveTimeoutInterval; }
	        set
	        {
	            aliveTimeoutInterval = value;
	            timerDeviceTimeout.Interval = aliveTimeoutInterval;
                OnPropertyChanged();
	        }
	    }
        private TimeSpan aliveTimeoutInterval = TimeSpan.FromSeconds(DEFAULT_ALIVE_TIMEOUT_INTERVAL_IN_SECONDS);

        /// <summary>
        /// Removes only the protocol handler. The channels stay in subscribedChannels until
        /// DisconnectAsync, whose second removal of an absent handler does nothing.
        /// </summary>
        private void DetachUnusedChannels()
		{
			foreach (var channel in subscribedChannels) 
			{
				if (channel != Channel) 
				{
                    channel.ProtocolReceived -= channel_ProtocolReceived;
				}
			}	
		}

		/// <summary>
		/// Subclass hook for sending the device's alive request on the given channel; the base
		/// sends nothing.
		/// </summary>
		protected virtual void OnSendAliveCommand(IChannel channel)
		{
		}

		/// <summary>
		/// Subclass hook that returns true when the protocol belongs to this device, which triggers
		/// linking its channel. The base claims nothing, so a plain VirtualDevice never links by
		/// protocol.
		/// </summary>
		protected virtual bool OnProtocolReceived(ProtocolEvent ev)
		{
			return false;
		}

		public VirtualDevice()
		{
			// SubDevices must exist before any state is set, because the DeviceConnectionState
			// setter walks it.
			SubDevices = new VirtualSubDeviceCollection(this);
			Init();
		}

		private void Init()
		{
            timerAlive.Interval = sendAliveInterval;
            timerAlive.Elapsed += timerAlive_Elapsed;
            timerDeviceTimeout.Elapsed += timerDeviceTimeout_Elapsed;
            timerDeviceTimeout.Interval = aliveTimeoutInterval;
		}

		/// <summary>
		/// Filter applied by LinkChannelToDevice while not connected; the base accepts every
		/// channel.
		/// </summary>
		protected virtual bool IsValidDevice(IChannel channel)
		{
			return true;
		}

        public virtual void InitializeProtocols(Channel.Channel channel)
        {
        }

        /// <summary>
        /// Every protocol counts as a sign of life. It resets the timeout timer, and while
        /// Connected with WhenNeeded it also resets the alive timer. Events are processed only
        /// while no channel is linked or when they come from the linked one.
        /// </summary>
        private void channel_ProtocolReceived(object sender, ProtocolEvent ev)
        {
            try
            {
                if (Connected && CheckAliveMethod == CheckAliveMethod.WhenNeeded)
                {
                    timerAlive.Reset();
                }
                if (AutoDeviceTimeoutDetection)
                {
                    timerDeviceTimeout.Reset();
                }
                if (Channel == null || ev.Channel == Channel)
                {
                    // If this device recognizes the protocol and it came from a channel other than
                    // the linked one (here, only when none is linked), that channel is claimed.
                    // Otherwise, once connected, sub-devices are offered the event in order until
                    // one returns true.
                    if (OnProtocolReceived(ev))
                    {
                        if (ev.Channel != Channel)
                        {
                            LinkChannelToDevice(ev.Channel);
                        }
                    }
                    else
                    {
                        if (Connected)
                        {
                            foreach (var virtualSubDevice in SubDevices)
                            {
                                if (virtualSubDevice.OnProtocolReceived(ev))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the hooks are reported on the linked channel, or on the event's
                // channel while none is linked; with neither, the exception is dropped.
                var channel = Channel ?? ev.Channel;
                if (channel != null)
                {
                    var channelException = new ChannelException
                    {
                        RaisingChannel = channel,
                        SourceException = e
                    };
                    channel.RaiseChannelException(channelException);
                }
            }
        }

        /// <summary>
        /// Returns at once if Connected or Connecting. Connecting is set before any subscription,
        /// so Channels_ItemInserted picks up channels added during the awaits below.
        /// </summary>
        public async Task ConnectAsync(Channel.Channel channel = null)
        {
            if (DeviceConnectionState == DeviceConnectionState.Connected ||
                DeviceConnectionState == DeviceConnectionState.Connecting) return;
            OnDeviceConnectionStateChanged(DeviceConnectionState.Connecting);
            if (channel != null)
            {
                // A channel already Accepted belongs to another device: the error is raised on
                // that channel and nothing is started.
                if (channel.Accepted)
                {
                    channel.RaiseChannelException(new ChannelException
                    {
                        RaisingChannel = channel,
                        SourceException = new Exception("Channel already in use by another device.")
                    });
                    return;
                }
                DedicatedChannel = channel;
                // Subscribing before StartAsync means the first protocols from the channel are not
                // missed.
                SubscribeToChannel(channel);
                channel.StatusChange += DedicatedChannelWhileConnecting_StatusChange;
                await channel.StartAsync();
            }
            else
            {
                await SubscribeToUnusedChannelsFromChannelContainer();
            }
            // Timers start while still Connecting. SendAliveCommand then probes channels before
            // any is linked, and the timeout cannot end the connection until it is Connected.
            timerDeviceTimeout.IsEnabled = AutoDeviceTimeoutDetection;
            timerAlive.IsEnabled = CheckAliveMethod != CheckAliveMethod.None;
        }

        /// <summary>
        /// Active until LinkChannelToDevice removes it. Open links the channel when AutoLinkChannel
        /// is set, and any status other than Open, Opening or Available aborts the connect.
        /// </summary>
        private async void DedicatedChannelWhileConnecting_StatusChange(Channel.Channel channel, ChannelStatusChange status)
        {
            if (AutoLinkChannel && status.SourceStatus == DataSourceStatus.Open)
            {
                LinkChannelToDevice(channel);
            }
            if (status.SourceStatus != DataSourceStatus.Open &&
                status.SourceStatus != DataSourceStatus.Opening &&
                status.SourceStatus != DataSourceStatus.Available)
            {
                await DisconnectAsync();   
            }
        }

        /// <summary>
        /// Channels are subscribed and started one after another, each one subscribed before it
        /// starts.
        /// </summary>
        private async Task SubscribeToUnusedChannelsFromChannelContainer()
        {
            var unusedChannelsCopy = ChannelContainer.UnusedChannels;
            foreach (var unusedChannel in unusedChannelsCopy)
            {
                SubscribeToChannel(unusedChannel);
                await unusedChannel.StartAsync();
            }
        }

        private void SubscribeToChannel(Channel.Channel channel)
        {
            // InitializeProtocols runs before the handler is hooked, so a subclass configures the
            // channel before events arrive.
            InitializeProtocols(channel);
            channel.ProtocolReceived += channel_ProtocolReceived;
            subscribedChannels.Add(channel);
        }

        private void UnsubscribeFromChannel(Channel.Channel channel)
        {
            channel.ProtocolReceived -= channel_ProtocolReceived;
            // List.Remove drops only the first matching entry.
            subscribedChannels.Remove(channel);
        }

        public async Task DisconnectAsync()
        {
            // Disconnecting is set before any await, so calls re-entering from status events
            // during StopAsync return here.
            if (DeviceConnectionState == DeviceConnectionState.Disconnected ||
                DeviceConnectionState == DeviceConnectionState.Disconnecting)
            {
                return;
            }
            OnDeviceConnectionStateChanged(DeviceConnectionState.Disconnecting);
            timerDeviceTimeout.IsEnabled = false;
            timerAlive.IsEnabled = false;
            if (Channel != null)
            {
                // Unhooked before stopping so the closing status caused by StopAsync does not call
                // back into Channel_StatusChange.
                Channel.StatusChange -= Channel_StatusChange;
                await Channel.StopAsync();
                Channel = null;
            }
            if (DedicatedChannel != null)
            {
                await DedicatedChannel.StopAsync();
            }
            // Drained from index 0 instead of with foreach, because UnsubscribeFromChannel removes
            // from the list being walked.
            while (subscribedChannels.Count > 0)
            {
                UnsubscribeFromChannel(subscribedChannels[0]);
            }
            OnDeviceConnectionStateChanged(DeviceConnectionState.Disconnected);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
