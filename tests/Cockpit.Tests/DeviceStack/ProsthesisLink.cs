/*
 * Connects a device driver's channel to an in-memory simulated prosthesis. Bytes the driver sends
 * go straight to the device's Receive. Each frame the device outputs may have its last byte
 * inverted once, and is then raised through BytesReceived in ChunkSize pieces. ConnectAsync
 * initializes the driver's dependency container, connects over a channel whose source is a new
 * link and waits for the Connected state; by default it then authenticates with the device's PIN
 * and loads the configuration. The nested Container answers metronome requests itself and hands
 * every other resolve to SimpleIoc.Default.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;
using Prosthesis;
using Xunit;

namespace Cockpit.Tests.DeviceStack
{
    /// <summary>
    /// The data source of the app's channel, carrying bytes to and from a simulated prosthesis.
    /// Replies may be cut into pieces of ChunkSize bytes, and the next one may get a broken CRC.
    /// </summary>
    internal class ProsthesisLink : IVirtualDataSource
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        public readonly ProsthesisDevice Device = new ProsthesisDevice();
        /// <summary>
        /// With the default value, the loop's first step moves i to int.MaxValue, beyond any frame
        /// length, so each reply goes out in one piece.
        /// </summary>
        public int ChunkSize = int.MaxValue;
        public bool CorruptNext;

        public ProsthesisLink()
        {
            Device.Output += frame =>
            {
                if (CorruptNext)
                {
                    // Cleared before the change, so each setting of the flag affects only one
                    // frame.
                    CorruptNext = false;
                    // XOR with 0xFF inverts all eight bits of the last byte, so the frame no
                    // longer carries a valid CRC.
                    frame[frame.Length - 1] ^= 0xFF;
                }
                for (var i = 0; i < frame.Length; i += ChunkSize)
                {
                    // For example, a 5-byte frame with ChunkSize 2 goes out as pieces of 2, 2 and
                    // 1 bytes, in order.
                    var part = frame.Skip(i).Take(ChunkSize).ToArray();
                    BytesReceived?.Invoke(this, part, (uint)part.Length);
                }
            };
        }

        public event BytesReceivedEventHandler BytesReceived;
        public event StatusChangedEventHandler StatusChanged;
        public string Name { get; set; }
        public object Parameter { get; set; }

        /// <summary>
        /// Only the first uiSize bytes are handed to the device, since the array may be longer.
        /// </summary>
        public void SendBytes(byte[] bytes, uint uiSize) => Device.Receive(bytes.Take((int)uiSize).ToArray());

        public Task StartAsync()
        {
            // The link reports itself open as soon as it is started, without waiting.
            StatusChanged?.Invoke(this, DataSourceStatus.Open);
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            StatusChanged?.Invoke(this, DataSourceStatus.Closed);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A driver connected to a new prosthesis; by default authenticated with its PIN and
        /// holding the downloaded configuration.
        /// </summary>
        public static async Task<(UneAdminDeviceDriver Driver, ProsthesisLink Link)> ConnectAsync(bool authenticate = true)
        {
            // Makes code-page encodings available through Encoding.GetEncoding.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Each connection gets a new Container, whose resolves fall through to
            // SimpleIoc.Default.
            DIProvider.Init(new Container());
            var link = new ProsthesisLink();
            var driver = new UneAdminDeviceDriver { AutoDeviceTimeoutDetection = false };
            var connected = new TaskCompletionSource<bool>();
            // The handler is attached before ConnectAsync, so a Connected state raised during that
            // call is not missed; TrySetResult ignores any later Connected.
            driver.DeviceConnectionStateChanged += (sender, state) =>
            {
                if (state == DeviceConnectionState.Connected) connected.TrySetResult(true);
            };
            await driver.ConnectAsync(new MELTAZA.LANLEBEX.DeviceRemoting.Channel.Channel { Source = link });
            // WaitAsync throws TimeoutException if Connected does not arrive within Timeout.
            await connected.Task.WaitAsync(Timeout);
            if (authenticate)
            {
                var result = await driver.SendPinAsync(link.Device.Settings.Pin).WaitAsync(Timeout);
                Assert.Equal(AuthenticationResult.AuthenticationResultType.Success, result.Result);
                // Progress reports are ignored.
                await driver.LoadDeviceConfigAsync(progress => { }, Timeout);
            }
            return (driver, link);
        }

        /// <summary>
        /// Gives the device timers a metronome; everything else comes from the app's container.
        /// </summary>
        internal class Container : IDependencyRegistrationContainer
        {
            /// <summary>
            /// Registrations are discarded; the services come from SimpleIoc.Default instead.
            /// </summary>
            public void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface { }
            public void Register<TClass>() where TClass : class { }
            public void Register<TClass>(Func<TClass> factory) where TClass : class { }
            public bool IsRegistered<TInterface>() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.IsRegistered<TInterface>();

            public TInterface Resolve<TInterface>() where TInterface : class =>
                typeof(TInterface) == typeof(IMetronomeFactory) ? new Metronome() as TInterface : GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<TInterface>();
        }

        private class Metronome : IMetronomeFactory, IMetronome
        {
            private Timer timer;
            public event EventHandler<ElapsingEventArgs> Elapsing;
            public bool IsDisposed { get; private set; }
            public IMetronome Create() => new Metronome();

            public void Run(TimeSpan interval)
            {
                // Stops any earlier timer first, so calling Run again leaves only one timer
                // firing.
                HoldOn();
                // The first tick comes after one interval and then one every interval, raised on a
                // thread-pool thread with the current local time.
                timer = new Timer(_ => Elapsing?.Invoke(this, new ElapsingEventArgs(DateTime.Now)), null, interval, interval);
            }

            public void HoldOn() => timer?.Dispose();

            public void Dispose()
            {
                HoldOn();
                IsDisposed = true;
            }
        }
    }
}
