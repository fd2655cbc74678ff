/*
 * Drives a remote device by turning each public request into a command object, sending it through
 * the base device and returning that command's task to the caller. SendSynced keeps at most one
 * command on the wire: the first goes out at once, later ones wait in a FIFO queue, and
 * OnProtocolReceived sends the next one when the current command reports that it handled an event
 * or finished. Most device-specific calls take their command codes from DriverConfig.
 * LoadDeviceConfigAsync builds that configuration from three XML documents read from the device in
 * 64-byte chunks, and SetDeviceConfigFromXML builds it from strings. A connection error or
 * disconnect drops both the current command and the queued ones.
 */
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE
{
    /// <summary>
    /// Calls that read command codes from DriverConfig throw DeviceConfigMissingException until a
    /// configuration is set, and UnknownCommandException when the configuration lacks that command.
    /// The password, authentication, XML count, version, service date, beep, operating state and
    /// activity calls don't check the configuration and can run before it is loaded.
    /// </summary>
    public class UneDeviceDriver : DeviceRemoting.ViennaRemoting.ViennaDevice, IUneDeviceDriver
    {
        /// <summary>
        /// Guards currentDeviceCommand; every read and write of that field in this class happens
        /// under this lock.
        /// </summary>
        private readonly object commandQueueLock = new object();
        private readonly object currentDeviceCommandLock = new object();
        /// <summary>
        /// Holds commands waiting for the wire, in call order. Only SendSynced adds to it, and only
        /// OnProtocolReceived removes from it, one at a time, apart from the clear on disconnect.
        /// </summary>
        private readonly Queue<IDeviceCommand> deviceCommandQueue = new Queue<IDeviceCommand>();
        /// <summary>
        /// Holds the command last passed to SendCommand that has not yet handled an event or
        /// finished. While it is null, the next SendSynced call sends at once instead of queueing.
        /// </summary>
        private IDeviceCommand currentDeviceCommand;

        /// <summary>
        /// Chains to the parameterless constructor, then stores the configuration, so configured
        /// commands work without loading XML from the device.
        /// </summary>
        public UneDeviceDriver(UneDevice config) : this()
        {
            this.DriverConfig = config;
        }

        public UneDeviceDriver() { }

        public bool IsAuthenticated { get; private set; }

        public UneDevice DriverConfig { get; set; }
        /// <summary>
        /// Each of these three reports false when no configuration is loaded, and otherwise whether
        /// the configuration defines the matching state entry.
        /// </summary>
        public bool MuteStateSupportedByDevice => DriverConfig?.MuteState != null;
        public bool HeelheightStateSupportedByDevice => DriverConfig?.HeelheightState != null;
        public bool BluetoothEnabledSupportedByDevice => DriverConfig?.BluetoothToggleState != null;

        /// <summary>
        /// Runs before the base handler. Clearing the current command and the queue means the first
        /// SendSynced after reconnecting goes straight out instead of waiting behind commands from
        /// the old connection. This method does not complete or cancel the tasks of the dropped
        /// commands.
        /// </summary>
        protected override void OnDeviceConnectionStateInternal(DeviceConnectionState state)
        {
            if (state == DeviceConnectionState.DeviceConnectionError || state == DeviceConnectionState.DeviceNotConnected)
            {
                lock (currentDeviceCommandLock)
                {
                    currentDeviceCommand = null;
                }

                lock (commandQueueLock)
                {
                    deviceCommandQueue.Clear();
                }
            }

            base.OnDeviceConnectionStateInternal(state);
        }

        /// <summary>
        /// Like every request method here, it returns the command's task at once, and that command
        /// may still be waiting behind queued commands at that point.
        /// </summary>
        public Task<byte[]> RequestPasswordAsync(TimeSpan? timeout = null,
                                                 CancellationToken cancellationToken = default(CancellationToken))
        {
            var comm = new RequestPasswordDeviceCommand(timeout, cancellationToken);
            SendSynced(comm);
            return comm.Task;
        }

        public Task<bool> AuthenticateAsync(byte[] password, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The callback sets IsAuthenticated to true; no code in this class sets it back to
            // false.
            var comm = new AuthenticateDeviceCommand("be", password, timeout, cancellationToken, () => IsAuthenticated = true);
            SendSynced(comm);
            return comm.Task;
        }

        public Task<int> GetRemoteXmlCount(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new GetRemoteXmlCount(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Reads the two "ba" documents with indexes 0 and 1, then the "sd" document without an
        /// index, one after another. It reports fixed progress steps of 0.33, 0.66, 0.90 and 0.99,
        /// so progress must not be null. A parse failure is rethrown unchanged, and DriverConfig
        /// keeps its previous value because the assignment never runs.
        /// </summary>
        public async Task<UneDevice> LoadDeviceConfigAsync(Action<double> progress, TimeSpan? timeout = null,
                                                           CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each await covers every chunk of one document, so the three documents are never read
            // at the same time.
            var xml0 = await ReadXmlAsync("ba", 0, timeout, cancellationToken);
            progress(0.33);
            var xml1 = await ReadXmlAsync("ba", 1, timeout, cancellationToken);
            progress(0.66);
            var xmlSliders = await ReadXmlAsync("sd", -1, timeout, cancellationToken);
            progress(0.90);

            try
            {
                DriverConfig = XmlParser.CreateFromXml(xml0.ToArray(), xml1.ToArray(), xmlSliders.ToArray());
                progress(0.99);
                return DriverConfig;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// If any of the three strings is null or empty, it returns null without touching
        /// DriverConfig. A parse failure is swallowed, and the method then returns whatever
        /// configuration was already set, which may be null.
        /// </summary>
        public UneDevice SetDeviceConfigFromXML(string xml0, string xml1, string xmlSliders)
        {
            if(String.IsNullOrEmpty(xml0) || String.IsNullOrEmpty(xml1) || string.IsNullOrEmpty(xmlSliders))
            {
                return null;
            }

            try
            {
                DriverConfig = XmlParser.CreateFromXml(xml0, xml1, xmlSliders);
            }
            catch
            {
            }

            return DriverConfig;
        }

        /// <summary>
        /// Builds one document from repeated requests, each asking from an offset equal to the
        /// number of bytes gathered so far; a reply of exactly 64 bytes means more may follow. For
        /// example, a 148-byte document takes three requests at offsets 0, 64 and 128, which return
        /// 64, 64 and 20 bytes. When the length is an exact multiple of 64, the loop stops only
        /// after a shorter reply, such as an empty one.
        /// </summary>
        private async Task<IEnumerable<byte>> ReadXmlAsync(string xmlCommand, int index, TimeSpan? timeout = null,
                                                           CancellationToken cancellationToken = default(CancellationToken))
        {
            var xml = new List<byte>();
            GetXmlDeviceCommand command;
            byte[] result;
            do
            {
                command = new GetXmlDeviceCommand(xmlCommand, CreateXmlParameter(index, xml.Count), timeout, cancellationToken);
                SendSynced(command);
                result = await command.Task;
                // Stops between chunks once cancellation is requested, throwing away the bytes
                // gathered so far.
                cancellationToken.ThrowIfCancellationRequested();
                xml.AddRange(result);
            } while (result.Length == 64);

            return xml;
        }

        /// <summary>
        /// Builds the request parameter: the document index byte, when one is given, followed by
        /// the two bytes of the offset as a ushort in BitConverter order, which puts the low byte
        /// first on little-endian machines. For index 1 and offset 128 that gives 1, 128, 0 there.
        /// An index of -1, used for the "sd" document, leaves out the index byte. Offsets above
        /// 65535 wrap when cast.
        /// </summary>
        private byte[] CreateXmlParameter(int xmlIndex, int beginIndex)
        {
            var beginIndexBytes = BitConverter.GetBytes((ushort)beginIndex);
            if (xmlIndex != -1)
            {
                return new byte[] { (byte)xmlIndex, beginIndexBytes[0], beginIndexBytes[1] };
            }
            return new byte[] { beginIndexBytes[0], beginIndexBytes[1] };
        }

        /// <summary>
        /// Sends the configured mode query code and parameter; the integer result comes from the
        /// command.
        /// </summary>
        public Task<int> GetModeAsync(TimeSpan? timeout = null,
                                      CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.ModesGetCmd == null) throw new UnknownCommandException();
            var command = new GetModeDeviceCommand(DriverConfig.ModesGetCmd.Cmd, DriverConfig.ModesGetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Writes the index into the shared ModesSwitchCmd.Parameter before building the command,
        /// so the configuration keeps the last requested index. The byte cast keeps only the low
        /// byte, so an index of 256 is sent as 0.
        /// </summary>
        public Task<bool> SetModeAsync(int index, TimeSpan? timeout = null,
                                       CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.ModesSwitchCmd == null) throw new UnknownCommandException();
            DriverConfig.ModesSwitchCmd.Parameter = new byte[] { (byte)index };
            var command = new StandardBooleanDeviceCommand(DriverConfig.ModesSwitchCmd.Cmd, DriverConfig.ModesSwitchCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Returns false when no configuration is loaded or when no mode carries this index.
        /// </summary>
        public bool MuteStateSupportedByMode(int modeIndex)
        {
            var mode = GetModeObject(modeIndex);
            return mode != null && mode.Mute;
        }

        /// <summary>
        /// Matches on each mode's Index value, not on the dictionary key, and returns the first
        /// match. It reads DriverConfig once into a local, so a replacement made meanwhile can't
        /// split the null check from the query.
        /// </summary>
        private Mode GetModeObject(int nIndex)
        {
            var device = DriverConfig;
            return device != null ? (from modict in device.Modes where modict.Value.Index == nIndex select modict.Value).FirstOrDefault() : null;
        }

        /// <summary>
        /// Uses the MuteState get command; ToggleMuteStateAsync below sends the reset command of
        /// the same entry instead.
        /// </summary>
        public Task<bool> GetMuteStateAsync(TimeSpan? timeout = null,
                                            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.MuteState == null) throw new UnknownCommandException();
            var command = new GetMuteStateDeviceCommand(DriverConfig.MuteState.GetCmd.Cmd,
                                                        DriverConfig.MuteState.GetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<bool> ToggleMuteStateAsync(TimeSpan? timeout = null,
                                               CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.MuteState == null) throw new UnknownCommandException();
            var command = new StandardBooleanDeviceCommand(DriverConfig.MuteState.ResetCmd.Cmd,
                                                           DriverConfig.MuteState.ResetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// A null timeout passes the check, because comparing a null TimeSpan? with a value yields
        /// false; only values over 16 seconds are rejected. The command takes no code from the
        /// configuration, but a configuration must still be set.
        /// </summary>
        public Task<bool> DeactivateBluetoothAfterLostConnection(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (timeout > TimeSpan.FromSeconds(16)) throw new ArgumentException("Timeout must be smaller than 16 seconds.");
            var command = new DeactivateBluetoothDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Passes the configured code and the slider to the command. Each of the three slider calls
        /// checks its own configured command, so one can be available while another throws.
        /// </summary>
        public Task<bool> GetSliderAdjustmentAsync(Slider slider, TimeSpan? timeout = null,
                                                   CancellationToken cancellationToken = default(CancellationToken)
                                                   )
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.SlidersGetAdjustCmd == null) throw new UnknownCommandException();
            var command = new GetSliderAdjustmentDeviceCommand(DriverConfig.SlidersGetAdjustCmd.Cmd, slider, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<bool> SetSliderAdjustmentAsync(Slider slider, int value, TimeSpan? timeout = null,
                                                   CancellationToken cancellationToken = default(CancellationToken)
                                                   )
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.SlidersSetAdjustCmd == null) throw new UnknownCommandException();
            var command = new SetSliderAdjustmentDeviceCommand(DriverConfig.SlidersSetAdjustCmd.Cmd, slider, value, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<int> GetSliderActualAsync(Slider slider, TimeSpan? timeout = null,
                                              CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.SlidersGetActualCmd == null) throw new UnknownCommandException();
            var command = new GetSliderActualDeviceCommand(DriverConfig.SlidersGetActualCmd.Cmd, slider, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// The send happens while currentDeviceCommandLock is held, so OnProtocolReceived, which
        /// takes the same lock, cannot see a reply before currentDeviceCommand is set. Commands
        /// passed in while one is active go out later, in call order, from OnProtocolReceived.
        /// </summary>
        protected void SendSynced(IDeviceCommand command)
        {
            lock (currentDeviceCommandLock)
            {
                if (currentDeviceCommand == null)
                {
                    currentDeviceCommand = command;
                    SendCommand(command.Command, command.Parameter);
                    return;
                }

                // The queue lock is nested inside the current-command lock here as everywhere
                // else, never the reverse, so the two locks keep a single acquisition order.
                lock (commandQueueLock)
                {
                    deviceCommandQueue.Enqueue(command);
                }
            }
        }

        /// <summary>
        /// Requires a loaded configuration even though the command takes no configured code;
        /// GetDeviceChargingAsync below follows the same rule.
        /// </summary>
        public Task<int> GetBatteryPercentageAsync(TimeSpan? timeout = null,
                                                   CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            var command = new GetBatteryPercentageDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<DeviceChargingCommandResult> GetDeviceChargingAsync(TimeSpan? timeout = null,
                                                                        CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            var command = new GetDeviceChargingDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Offers each event to the current command. If that command neither handled the event nor
        /// finished, the event only goes on to the base handler; otherwise the command is dropped
        /// and the next queued one, if there is one, is sent while both locks are held. Every path,
        /// including the early returns, ends by passing the event to base.OnProtocolReceived.
        /// </summary>
        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            try
            {
                lock (currentDeviceCommandLock)
                {
                    if (currentDeviceCommand == null)
                    {
                        return base.OnProtocolReceived(ev);
                    }

                    // A command that handled the event counts as done even when Finished is false,
                    // and one that finished counts as done even when it ignored this event.
                    if (!currentDeviceCommand.OnProtocolEventReceived(ev) && !currentDeviceCommand.Finished)
                    {
                        return base.OnProtocolReceived(ev);
                    }

                    currentDeviceCommand = null;

                    lock (commandQueueLock)
                    {
                        if (!deviceCommandQueue.Any()) return base.OnProtocolReceived(ev);
                        var command = deviceCommandQueue.Dequeue();
                        if (command == null) return base.OnProtocolReceived(ev);
                        currentDeviceCommand = command;
                        SendCommand(currentDeviceCommand.Command, currentDeviceCommand.Parameter);
                    }
                }
            }
            catch (Exception)
            {
                lock (currentDeviceCommandLock)
                {
                    currentDeviceCommand = null;
                }
            }

            return base.OnProtocolReceived(ev);
        }

        public Task<string> FirmwareVersionReadAsync(TimeSpan? timeout = null,
                                                     CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new GetFirmwareVersionDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<string> RulesetVersionReadAsync(TimeSpan? timeout = null,
                                               CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new GetRulesetVersionDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<DateTime> NextServiceDateReadAsync(TimeSpan? timeout = null,
                                                    CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new GetNextServiceDateDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Sends the heel-height entry's reset command with its stored parameter; the boolean
        /// result comes from the command.
        /// </summary>
        public Task<bool> ToggleHeelheightStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.HeelheightState == null) throw new UnknownCommandException();
            var command = new StandardBooleanDeviceCommand(DriverConfig.HeelheightState.ResetCmd.Cmd,
                                                           DriverConfig.HeelheightState.ResetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<bool> GetBluetoothEnabledAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.BluetoothToggleState == null) throw new UnknownCommandException();
            var command = new GetBluetoothEnabledDeviceCommand(DriverConfig.BluetoothToggleState.GetCmd.Cmd,
                                                        DriverConfig.BluetoothToggleState.GetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<bool> ToggleBluetoothEnabledAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (DriverConfig.BluetoothToggleState == null) throw new UnknownCommandException();
            var command = new StandardBooleanDeviceCommand(DriverConfig.BluetoothToggleState.ResetCmd.Cmd,
                                                           DriverConfig.BluetoothToggleState.ResetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }
        /// <summary>
        /// Here the caller passes the State instead of it coming from the configuration, so a null
        /// argument is reported as UnknownCommandException rather than ArgumentNullException.
        /// </summary>
        public Task<bool> GetStatusValueAsync(State state, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (state == null) throw new UnknownCommandException();
            var command = new GetStatusValueDeviceCommand(state, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }
        /// <summary>
        /// Sends the given state's reset command with its stored parameter.
        /// </summary>
        public Task<bool> ResetStatusValueAsync(State state, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            if (state == null) throw new UnknownCommandException();
            var command = new StandardBooleanDeviceCommand(state.ResetCmd.Cmd,
                                                           state.ResetCmd.Parameter, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<byte> GetSleepModeCodeAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            var command = new GetSleepModeCodeDeviceCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Passes the code to the command unchanged; nothing here checks it against
        /// SleepModeSupportedByMode.
        /// </summary>
        public Task<bool> ActivateSleepModeAsync(byte sleepModeCode, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (DriverConfig == null) throw new DeviceConfigMissingException();
            var command = new ActivateSleepModeDeviceCommand(sleepModeCode,timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public bool SleepModeSupportedByMode(int modeIndex)
        {
            var mode = GetModeObject(modeIndex);
            return mode != null && mode.DeepSleep;
        }

        /// <summary>
        /// Both beep calls use the same command class and differ only in the beep type.
        /// </summary>
        public Task<bool> BeepForSetup(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new BeepCommand(BeepCommand.BeepType.Setup,timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        public Task<bool> BeepForReconnect(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new BeepCommand(BeepCommand.BeepType.Connecting, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Reads the mode's DeactivateBluetooth flag; returns false when no configuration is loaded
        /// or no mode has this index.
        /// </summary>
        public bool BluetoothEnabledSupportedByMode(int modeIndex)
        {
            var mode = GetModeObject(modeIndex);
            return mode != null && mode.DeactivateBluetooth;
        }


        public Task<OperatingState> GetOperatingStateAsync(TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new OperatingStateCommand(timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }

        /// <summary>
        /// Returns false until a configuration is set. GetOperatingStateAsync does not consult this
        /// property and sends its command either way.
        /// </summary>
        public bool IsOperatingStateSupported => DriverConfig != null && DriverConfig.SupportsOperatingState;

        /// <summary>
        /// Passes the byte argument to the command unchanged.
        /// </summary>
        public Task<DateTime> GetActivityMonitoringStartTimeAsync(byte command, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var item = new GetActivityMonitoringStartTimeCommand(command, timeout, cancellationToken);
            SendSynced(item);
            return item.Task;
        }

        public Task<uint> GetActivityCounterAsync(byte counterIndex, TimeSpan? timeout = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var command = new GetActivityCounterCommand(counterIndex, timeout, cancellationToken);
            SendSynced(command);
            return command.Task;
        }
    }
}
