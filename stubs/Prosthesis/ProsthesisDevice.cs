// Stands in for the prosthesis at the other end of the Bluetooth link: it takes the bytes the app
// sends (Receive), parses them with the same basic protocol framing and CRC as the app, answers
// the PIN and token authentication and every UNE command from its own state, and hands the reply
// frames to Output. A write changes the state and a later read reports it; a command it does not
// know, or cannot carry out, gets the error reply: its first letter and 'x'. It prints a line for
// each command that changes its state. While activity monitoring runs, its wearer walks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol;

namespace Prosthesis
{
    public class ProsthesisDevice
    {
        private const int XmlChunkSize = 64;

        private readonly Channel channel = new Channel();
        private readonly BasicProtocol protocol = new BasicProtocol();
        private readonly Port port;
        private readonly List<byte[]> tokens = new List<byte[]>();
        private DateTime? walkingSince;
        private long strides;

        static ProsthesisDevice()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ProsthesisDevice(ProsthesisSettings settings = null)
        {
            Settings = settings ?? new ProsthesisSettings();
            Battery = Settings.Battery;
            if (Settings.TrainingMode is int trainingMode)
            {
                Configuration.AddTrainingSliders(trainingMode - 1);
            }
            var next = Settings.NextService;
            ServiceDates = new[] { next.AddYears(-1), next, next.AddYears(-2), next.AddYears(-2), next.AddYears(-2) };
            AddStates();
            AddCommands();

            // The app sends its CRC low byte first and reads the device's high byte first, so the
            // device side of the same protocol swaps the two.
            protocol.ValidatorIn.Flip = false;
            protocol.ValidatorOut.Flip = true;
            port = new Port(this);
            channel.Source = port;
            channel.Protocols.Add(protocol);
            channel.ProtocolReceived += OnProtocolReceived;
            channel.StartAsync().Wait();
        }

        /// <summary>
        /// Raised with each frame the prosthesis sends, on its own thread.
        /// </summary>
        public event Action<byte[]> Output;

        public ProsthesisSettings Settings { get; }

        public ProsthesisConfiguration Configuration { get; } = new ProsthesisConfiguration();

        /// <summary>
        /// Handlers by two-letter command: each takes the parameter and returns the reply data
        /// that follows the echoed command, or null for the error reply.
        /// </summary>
        public Dictionary<string, Func<byte[], byte[]>> Commands { get; } = new Dictionary<string, Func<byte[], byte[]>>();

        public bool Authenticated { get; private set; }
        public int ActiveMode { get; set; }
        public int Battery { get; set; }
        public bool Charging { get; set; }
        public bool Muted { get; set; }
        public bool BluetoothEnabled { get; set; } = true;
        public bool HeelHeight { get; set; }
        public bool BluetoothOffAfterLostConnection { get; private set; }
        public byte SleepCode { get; set; } = 0x2A;
        public bool Sleeping { get; private set; }
        public byte ErrorCode { get; set; }
        public byte OperatingState { get; set; }
        public int Steps { get; set; } = 1520;
        public int Beeps { get; private set; }

        /// <summary>
        /// The activity counters, read by index: 0 to 15 are the counters, 16 to 23 the timers.
        /// </summary>
        public uint[] ActivityCounters { get; } = new uint[24];

        /// <summary>
        /// When activity monitoring started, to the hour; null until the app starts it.
        /// </summary>
        public DateTime? ActivityMonitoringStart { get; set; }

        /// <summary>
        /// Last service, next service, initial operation and the two check dates, in the order of
        /// the "ua" selector.
        /// </summary>
        public DateTime[] ServiceDates { get; }

        public byte[] DumpIds { get; private set; } = new byte[0];

        /// <summary>
        /// Bytes from the app; a frame may arrive in any number of pieces.
        /// </summary>
        public void Receive(byte[] data)
        {
            port.Receive(data);
        }

        /// <summary>
        /// The link is gone: a new link must authenticate again and starts a new frame.
        /// </summary>
        public void Disconnect()
        {
            Authenticated = false;
            channel.ResetChannel();
        }

        /// <summary>
        /// Serves one link, such as the device's end of a Bluetooth link: the bytes read from it go
        /// to Receive and the reply frames are written to it, until it ends; then Disconnect.
        /// </summary>
        public void Serve(Stream link)
        {
            Action<byte[]> reply = frame =>
            {
                try
                {
                    link.Write(frame, 0, frame.Length);
                }
                catch (IOException)
                {
                    // The link ended while the reply was on its way.
                }
            };
            Output += reply;
            if (Sleeping)
            {
                Sleeping = false;
                Tell("woke from deep sleep");
            }
            try
            {
                var buffer = new byte[1024];
                int read;
                while ((read = link.Read(buffer, 0, buffer.Length)) > 0)
                {
                    Receive(buffer.Take(read).ToArray());
                }
            }
            finally
            {
                Output -= reply;
                Disconnect();
            }
        }

        private void OnProtocolReceived(object sender, ProtocolEvent ev)
        {
            if (ev is AuthenticationProtocolEvent authentication)
            {
                protocol.Send(Authenticate(authentication.Command));
                return;
            }
            // A frame with a bad CRC arrives as an ErrorProtocolEvent and is dropped.
            if (!(ev is BasicProtocolEvent) || ev.Data == null || ev.Data.Length < 2)
            {
                return;
            }
            var request = ev.Data.ToArray();
            var command = Encoding.ASCII.GetString(request, 0, 2);
            byte[] answer = null;
            try
            {
                if ((Authenticated || command == "be") && Commands.TryGetValue(command, out var handler))
                {
                    answer = handler(request.Skip(2).ToArray());
                }
            }
            catch (Exception)
            {
                answer = null;
            }
            var reply = answer == null ? new[] { request[0], (byte)'x' } : request.Take(2).Concat(answer).ToArray();
            // A dump reply carries the dump bytes right after its 'd'.
            if (command == "ds" && answer != null)
            {
                reply = new[] { request[0] }.Concat(answer).ToArray();
            }
            protocol.Send(new Frame(reply));
        }

        /// <summary>
        /// The PIN gives a new token; a token given before is accepted too. The reply's first
        /// payload byte is the request type on success and 0 on refusal.
        /// </summary>
        private SimpleAuthenticationCommand Authenticate(SimpleAuthenticationCommand request)
        {
            var key = request.Key ?? new byte[0];
            var type = request.CommandType;
            bool accepted;
            byte[] token;
            if (type == SimpleAuthenticationCommand.SimpleAuthenticationCommandType.AuthenticateWithKey)
            {
                accepted = Encoding.UTF8.GetString(key) == Settings.Pin;
                token = RandomNumberGenerator.GetBytes(8);
                if (accepted)
                {
                    tokens.Add(token);
                }
            }
            else
            {
                accepted = tokens.Any(t => t.SequenceEqual(key));
                token = key;
            }
            Authenticated = accepted;
            return accepted
                ? new SimpleAuthenticationCommand(type, token)
                : new SimpleAuthenticationCommand(0, new byte[0]);
        }

        private void AddStates()
        {
            Configuration.States.AddRange(new[]
            {
                new Status { Index = ProsthesisConfiguration.StepsIndex, Name = 11, DisplayMode = 1, ResetCommand = "bk",
                    Value = () => BitConverter.GetBytes(Steps), Reset = () => { Steps = 0; Tell("steps reset"); } },
                new Status { Index = ProsthesisConfiguration.ErrorIndex, Name = 12, DisplayMode = 7, ResetCommand = "bi",
                    Value = () => new[] { ErrorCode } },
                new Status { Index = ProsthesisConfiguration.MuteIndex, Name = 8, DisplayMode = 2, ResetCommand = "bj",
                    Value = () => OnOff(Muted), Reset = () => { Muted = !Muted; Tell(Muted ? "muted" : "mute off"); } },
                new Status { Index = ProsthesisConfiguration.BluetoothIndex, Name = 9, DisplayMode = 2, ResetCommand = "bj",
                    Value = () => OnOff(BluetoothEnabled), Reset = () => { BluetoothEnabled = !BluetoothEnabled; Tell(BluetoothEnabled ? "Bluetooth on" : "Bluetooth off"); } },
                new Status { Index = ProsthesisConfiguration.HeelHeightIndex, Name = 10, DisplayMode = 2, ResetCommand = "bu",
                    Value = () => OnOff(HeelHeight), Reset = () => { HeelHeight = !HeelHeight; Tell(HeelHeight ? "heel height on" : "heel height off"); } }
            });
        }

        private void AddCommands()
        {
            var empty = new byte[0];
            var c = Commands;
            // Password flow of devices without simple authentication: "be" asks for it, "be" with
            // it logs in.
            c["be"] = p => p.Length == 0 ? Encoding.UTF8.GetBytes(Settings.Pin) : Login(p);
            // Configuration files: "ba" with file 0 or 1, "sd" for the sliders, then the offset.
            c["ba"] = p => p[0] == 0 ? Chunk(Configuration.RemoteXml0(), p, 1) : p[0] == 1 ? Chunk(Configuration.RemoteXml1(), p, 1) : null;
            c["sd"] = p => Chunk(Configuration.SlidersXml(), p, 0);
            c["bm"] = p => new[] { (byte)ActiveMode };
            c["bw"] = p => Set(Configuration.Modes.Any(m => m.Index == p[0]), () =>
            {
                ActiveMode = p[0];
                Tell($"mode {p[0] + 1}. {Configuration.Texts[Configuration.Modes.First(m => m.Index == p[0]).Name]} switched on");
            });
            c["sa"] = p => Text(ProsthesisConfiguration.Hex(FindSlider(p).Act));
            c["sg"] = p => Text(ProsthesisConfiguration.Hex(FindSlider(p).Adj));
            c["ss"] = p => Set(FindSlider(p).AcceptsAdjustment(SliderValue(p)), () => TellSlider(p, "adjusted by " + SliderValue(p), s => s.Adj = SliderValue(p)));
            c["sp"] = p => Set(FindSlider(p).AcceptsActual(SliderValue(p)), () => TellSlider(p, "set", s => s.Act = SliderValue(p)));
            c["so"] = p => Set(FindSlider(p).AcceptsActual(FindSlider(p).Act + FindSlider(p).Adj), () => TellSlider(p, "keeps its adjustment", s => { s.Act += s.Adj; s.Adj = 0; }));
            c["sr"] = p => Set(true, () => TellSlider(p, "reset", s => s.Adj = 0));
            c["bi"] = p => new[] { p[0] }.Concat(FindStatus(p, null).Value()).ToArray();
            foreach (var code in Configuration.States.Select(s => s.ResetCommand).Distinct().Where(r => r != "bi"))
            {
                c[code] = p => Set(FindStatus(p, code).Reset != null, () => FindStatus(p, code).Reset());
            }
            // Battery: parameter 6 for symbol and percentage, 8 for error code and symbol, where
            // symbol 5 means charging.
            c["bd"] = p => p[0] == 6 ? new[] { BatterySymbol(), (byte)Battery } : p[0] == 8 ? new byte[] { 0, Charging ? (byte)5 : BatterySymbol() } : null;
            c["bg"] = p => new[] { SleepCode };
            c["bh"] = p => Set(p[0] == SleepCode, () => { Sleeping = true; Tell("deep sleep"); });
            c["bo"] = p => Set(true, () => { BluetoothOffAfterLostConnection = true; Tell("Bluetooth goes off when the link is lost"); });
            c["bs"] = p => new byte[] { ErrorCode, OperatingState, 0, 0 };
            c["uq"] = p => Set(p.Length == 4, () => { Beeps++; Tell("beeps"); });
            c["ua"] = p => Date(ServiceDates[p[0]]);
            c["vv"] = p => Encoding.UTF8.GetBytes(Settings.Firmware.Length > 19 ? Settings.Firmware.Substring(0, 19) : Settings.Firmware);
            c["up"] = p => new[] { (byte)Settings.Ruleset.Split('.').Select(int.Parse).Aggregate((major, minor) => major << 4 | minor) };
            // Dumps: "di" names the values to dump, ending with FF; "ds" reads them.
            c["di"] = p => Set(true, () => DumpIds = p.TakeWhile(b => b != 0xFF).ToArray());
            c["ds"] = p => DumpIds.Select(DumpValue).ToArray();
            // Activity monitoring: 01 with 0 reads its start, with 1 starts it; 02 FF reads a counter.
            c["uA"] = p => p[0] == 1 ? MonitoringStart(p[1] == 1) : p[0] == 2 ? BitConverter.GetBytes(Walk()[p[2]]).Concat(new byte[1]).ToArray() : null;

            byte[] Set(bool allowed, Action change)
            {
                if (!allowed)
                {
                    return null;
                }
                change();
                return empty;
            }
        }

        /// <summary>
        /// The start as hour, day, month and the year counted from 2000; null (the error reply)
        /// while monitoring has not started.
        /// </summary>
        private byte[] MonitoringStart(bool start)
        {
            if (start)
            {
                var now = DateTime.Now;
                ActivityMonitoringStart = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
                walkingSince = now;
                strides = 0;
                Tell($"activity monitoring started at {now:yyyy-MM-dd HH:mm}");
            }
            var at = ActivityMonitoringStart;
            return at == null ? null : new[] { (byte)at.Value.Hour, (byte)at.Value.Day, (byte)at.Value.Month, (byte)(at.Value.Year - 2000) };
        }

        /// <summary>
        /// The counters, after the strides the wearer took since the last reading: at the pace of
        /// the settings since monitoring started, each at the first walking speed.
        /// </summary>
        private uint[] Walk()
        {
            var due = walkingSince == null ? 0 : (long)((DateTime.Now - walkingSince.Value).TotalMinutes * Settings.StridesPerMinute);
            if (due > strides)
            {
                ActivityCounters[1] += (uint)(due - strides);
                ActivityCounters[3] += (uint)(due - strides);
                strides = due;
            }
            return ActivityCounters;
        }

        /// <summary>
        /// Prints a change of the state.
        /// </summary>
        private static void Tell(string change)
        {
            Console.WriteLine("[prosthesis] " + change);
        }

        private void TellSlider(byte[] parameter, string change, Action<Slider> make)
        {
            var slider = FindSlider(parameter);
            make(slider);
            Tell($"{Configuration.Texts[slider.Name]} {change}: {slider.Act + slider.Adj}");
        }

        private byte[] Login(byte[] password)
        {
            Authenticated = Encoding.UTF8.GetString(password) == Settings.Pin;
            return Authenticated ? new byte[0] : null;
        }

        private static byte[] Chunk(byte[] file, byte[] parameter, int offsetAt)
        {
            var offset = parameter[offsetAt] | parameter[offsetAt + 1] << 8;
            return file.Skip(offset).Take(XmlChunkSize).ToArray();
        }

        private Slider FindSlider(byte[] parameter)
        {
            return Configuration.Sliders.First(s => s.Index == parameter[0]);
        }

        /// <summary>
        /// The value after the slider index, as four ASCII hex digits of a signed 16-bit number.
        /// </summary>
        private static int SliderValue(byte[] parameter)
        {
            return Convert.ToInt16(Encoding.ASCII.GetString(parameter, 1, 4), 16);
        }

        private Status FindStatus(byte[] parameter, string resetCommand)
        {
            return Configuration.States.First(s => s.Index == parameter[0] && (resetCommand == null || s.ResetCommand == resetCommand));
        }

        private byte BatterySymbol()
        {
            return (byte)Math.Min(4, Battery / 25);
        }

        private byte DumpValue(byte id)
        {
            var values = new[] { Battery, ActiveMode, Charging ? 1 : 0, Muted ? 1 : 0, Sleeping ? 1 : 0 };
            return id < values.Length ? (byte)values[id] : (byte)0;
        }

        private static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private static byte[] OnOff(bool on)
        {
            return Text(on ? "ON" : "OFF");
        }

        private static byte[] Date(DateTime date)
        {
            return new[] { (byte)date.Day, (byte)date.Month, (byte)date.Year, (byte)(date.Year >> 8) };
        }

        /// <summary>
        /// A reply sent as it is: the echoed command and the data after it.
        /// </summary>
        private class Frame : BasicCommand
        {
            private readonly byte[] body;

            public Frame(byte[] body)
            {
                this.body = body;
            }

            public override byte[] GetCommandBytes()
            {
                return body;
            }
        }

        /// <summary>
        /// The device's end of the link, as the data source of its own channel.
        /// </summary>
        private class Port : IVirtualDataSource
        {
            private readonly ProsthesisDevice device;

            public Port(ProsthesisDevice device)
            {
                this.device = device;
            }

            public event BytesReceivedEventHandler BytesReceived;
            public event StatusChangedEventHandler StatusChanged;

            public string Name { get; set; }
            public object Parameter { get; set; }

            public void Receive(byte[] data)
            {
                BytesReceived?.Invoke(this, data, (uint)data.Length);
            }

            public void SendBytes(byte[] bytes, uint uiSize)
            {
                device.Output?.Invoke(bytes.Take((int)uiSize).ToArray());
            }

            public System.Threading.Tasks.Task StartAsync()
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }

            public System.Threading.Tasks.Task StopAsync()
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }
    }
}
