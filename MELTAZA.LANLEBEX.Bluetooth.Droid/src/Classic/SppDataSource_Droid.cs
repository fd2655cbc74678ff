using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.IO;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Bluetooth.Exceptions;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Trace;
using Java.Util;
using MELTAZA.LANLEBEX.DeviceRemoting;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.Classic
{
    /// <summary>
    /// Serial-profile data source for one device; Status moves Closed -&gt; Opening -&gt; Open
    /// -&gt; Closed, and the tasks from StartAsync and StopAsync are finished from SetState.
    /// </summary>
    public class SppDataSource_Droid : IBluetoothSppDataSource
    {
        public enum ConnectionMethod
        {
            Unknown = 0,
            Reflection = 1,
            Official = 2
        }

        /// <summary>
        /// Standard serial port profile service id; the remote device must publish a service record
        /// with this id for the RFCOMM socket to connect.
        /// </summary>
        private const string SPP_UUID_KEY = "00001101-0000-1000-8000-00805f9b34fb";

        private static readonly UUID sppUuid = UUID.FromString(SPP_UUID_KEY);
        private static readonly string tag = "BluetoothService";

        /// <summary>
        /// Static, so connection attempts from every instance run one at a time; it is released
        /// when the connect succeeds or in ConnectionLost.
        /// </summary>
        private static readonly SemaphoreSlim connectionSemaphore = new SemaphoreSlim(1, 1);

        private readonly BluetoothAdapter adapter;
        private readonly BluetoothBroadcastReceiver pairingReceiver;
        private readonly ITrace trace;

        private TaskCompletionSource<bool> connectResultToken;
        private CancellationTokenSource connectionCancellationToken;
        private BluetoothDevice device;
        private TaskCompletionSource<bool> disconnectResultToken;

        private System.IO.Stream outStream;
        private bool pinCodeEntryDialogCanceled = false;
        private BluetoothSocket socket;
        private bool dualCapable;
        private bool holdsSemaphore;

        /// <summary>
        ///     Creates a new connection with the given device.
        /// </summary>
        /// <param name="dev">The bluetooth device to connect with.</param>
        public SppDataSource_Droid(BluetoothDevice dev)
        {
            device = dev;
            Name = dev.Name;
            adapter = BluetoothAdapter.DefaultAdapter;
            Status = DataSourceStatus.Closed;

            trace = DIProvider.Container.Resolve<ITrace>();

            // The type may only read Dual after discovery, so DualCapable rechecks it later.
            dualCapable = dev.Type == BluetoothDeviceType.Dual;

            pairingReceiver = new BluetoothBroadcastReceiver();
            pairingReceiver.DeviceBondingStateChanged += PairingReceiverOnDeviceBondingStateChanged;
        }

        public event EventHandler<DeviceBondStateChangedEventArgs> BluetoothBondingStateChanged;

        public event BytesReceivedEventHandler BytesReceived;

        public event BytesSentEventHandler BytesSent;

        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// Not raised: Android reports a pairing that no longer works as any other failed connect.
        /// </summary>
        public event EventHandler BluetoothBondingCorrupt;

        /// <summary>
        /// Not raised: the pairing request of a secure connect goes to Android's system dialog.
        /// </summary>
        public event EventHandler<BluetoothAuthorizationRequestEventArgs> DeviceAuthorizationRequest;

        public DataSourceStatus Status { get; private set; }

        public string Address
        {
            get => device.Address;
            set => throw new NotSupportedException();
        }

        public BluetoothBondState BluetoothBondState => device.BondState.ToBluetoothBondState();

        public string Name { get; set; }

        public object Parameter { get; set; }

        public void SendBytes(byte[] bytes, uint uiSize)
        {
            try
            {
                if (LogCommunication)
                {
                    trace?.LogLine("Send: " + string.Join(" ", bytes.Select(x => x.ToString("X2"))), tag);
                }

                // Throws if called before a connection exists, because outStream is set only after
                // the socket connects; the catch only logs, so callers get no error.
                outStream.Write(bytes, 0, (int)uiSize);
                BytesSent?.Invoke(this, bytes, uiSize);
            }
            catch (Exception e)
            {
                trace?.LogError("Exception during write", tag);
                trace?.LogException(e, tag);
            }
        }

        /// <summary>
        ///     Connects to the given device.
        /// </summary>
        public Task StartAsync()
        {
            // A new completion source per start; SetState resolves it once the status leaves
            // Opening.
            connectResultToken = new TaskCompletionSource<bool>();
            Connect(device);
            return connectResultToken.Task;
        }

        /// <summary>
        ///     Disconnects this instance.
        /// </summary>
        public Task StopAsync()
        {
            // When already stopped there is no socket close to wait for, so the task completes at
            // once.
            if (Status == DataSourceStatus.Closed) return Task.CompletedTask;

            disconnectResultToken = new TaskCompletionSource<bool>();
            // Closing the socket makes the blocking read in the receive loop throw, which leads to
            // ConnectionLost and Closed, completing the task.
            socket?.Close();
            return disconnectResultToken.Task;
        }

        public BluetoothDataType ConnectionType => BluetoothDataType.Spp;

        /// <summary>
        ///     Some BT devices have a dual type status. But this is only reported after
        ///     the device has been discovered.
        /// </summary>
        public bool DualCapable
        {
            get
            {
                if (!dualCapable)
                {
                    dualCapable = device.Type == BluetoothDeviceType.Dual;
                }

                return dualCapable;
            }
        }

        public bool UseInsecureRfcommSocket { get; set; }

        public bool LogCommunication { get; set; }

        /// <summary>
        /// Android's system dialog takes the code, so no request waits here for an answer.
        /// </summary>
        public bool AuthorizeDevice(string code = null) => false;

        public override string ToString() => $"{Name}({Address})";

        private void CompleteAsyncConnect()
        {
            // Only the first outcome counts; later state changes leave an already finished task
            // alone.
            if (connectResultToken == null || connectResultToken.Task.IsCompleted) return;

            if (Status == DataSourceStatus.Open)
                connectResultToken.TrySetResult(true);
            else if (Status == DataSourceStatus.Closed)
                connectResultToken.TrySetException(new BluetoothConnectionFailedException());
            else if (Status == DataSourceStatus.Opening)
            {
                // no return here, intended
            }
            else
                connectResultToken.TrySetException(new BluetoothConnectionFailedException());
        }

        /// <summary>
        /// Completes only on Closed; other states keep the caller waiting.
        /// </summary>
        private void CompleteAsyncDisconnect()
        {
            if (disconnectResultToken == null || disconnectResultToken.Task.IsCompleted) return;

            if (Status == DataSourceStatus.Closed)
                disconnectResultToken.TrySetResult(true);
        }

        /// <summary>
        ///     Connects to the given device.
        /// </summary>
        /// <param name="targetDevice">The device to connect with.</param>
        private void Connect(BluetoothDevice targetDevice)
        {
            try
            {
                // register the pairing receiver so we can intercept a possibly needed bonding process
                pairingReceiver.RegisterReceiver();
                trace?.LogInfo("Connecting to: " + targetDevice, tag);
                SetState(DataSourceStatus.Opening);

                device = targetDevice;

                connectionCancellationToken = new CancellationTokenSource();

                // LongRunning gives the blocking receive loop its own thread instead of a pool
                // thread.
                Task.Factory.StartNew(ConnectToDeviceTask, connectionCancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                trace?.LogException(e);
                SetState(DataSourceStatus.OpenFailed);
                throw;
            }
        }

        /// <summary>
        /// Can run more than once, for example after a failed connect and a later read error, so
        /// the unregister and the semaphore release are both guarded.
        /// </summary>
        private void ConnectionLost()
        {
            // Setting Closed first fails a connect that is still pending and completes a pending
            // stop.
            SetState(DataSourceStatus.Closed);
            if (pairingReceiver.IsRegistered)
            {
                pairingReceiver.UnregisterReceiver();
            }

            connectionCancellationToken.Cancel();
            // if this instance still holds the semaphore we need to release it now.
            if (holdsSemaphore)
            {
                holdsSemaphore = false;
                connectionSemaphore.Release();
            }
        }

        private async Task ConnectToDeviceTask()
        {
            // Waits for any other connection attempt to finish before touching the adapter and
            // socket.
            await connectionSemaphore.WaitAsync();
            holdsSemaphore = true;

            if (device == null)
            {
                trace?.LogWarning("No device specified", tag);
                ConnectionLost();
                throw new NullReferenceException();
            }

            var success = ConnectDeviceSocket();

            // A cleared bond during a secure connect means pairing was not finished; this
            // exception is set first, so the task fails with it and not the generic failure below.
            if (pinCodeEntryDialogCanceled && !UseInsecureRfcommSocket)
            {
                connectResultToken.TrySetException(new BluetoothPinEntryCancleledException());
            }

            if (!success)
            {
                connectResultToken.TrySetException(new BluetoothConnectionFailedException());
                trace?.LogInfo("Couldn't establish a Bluetooth SPP connection", tag);
                ConnectionLost();
                return;
            }

            var buffer = new byte[1024];
            var inStream = socket.InputStream;
            outStream = socket.OutputStream;

            SetState(DataSourceStatus.Open);
            // Released only once the streams are ready, so the next attempt cannot start against a
            // half open link.
            holdsSemaphore = false;
            connectionSemaphore.Release();

            while (!connectionCancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (inStream == null)
                    {
                        throw new IOException("InputStream null");
                    }

                    // Blocks until data arrives; only the first size bytes of the reused buffer
                    // are valid.
                    var size = inStream.Read(buffer, 0, buffer.Length);

                    if (LogCommunication)
                    {
                        trace?.LogLine("Rec: " + string.Join(" ", buffer.Take(size).Select(x => x.ToString("X2"))),
                            tag);
                    }

                    // The same buffer is passed on every read, so listeners must copy bytes they
                    // keep past the call.
                    BytesReceived?.Invoke(this, buffer, (uint)size);
                }
                catch (Exception e) when (e is Java.IO.IOException || e is System.IO.IOException)
                {
                    trace?.LogInfo("Socket disconnected", tag);
                    ConnectionLost();
                    break;
                }
            }
        }


        private bool ConnectDeviceSocket()
        {
            // Reset so an earlier canceled pairing does not fail this attempt.
            pinCodeEntryDialogCanceled = false;

            try
            {
                if (UseInsecureRfcommSocket)
                {
                    socket = device.CreateInsecureRfcommSocketToServiceRecord(sppUuid);
                }
                else
                {
                    socket = device.CreateRfcommSocketToServiceRecord(sppUuid);
                }

                // Starting and then at once canceling discovery is done for unbonded devices;
                // discovery is always canceled before connect.
                if (device.BondState != Bond.Bonded)
                {
                    adapter.StartDiscovery();
                }

                adapter.CancelDiscovery();

                // Blocks and may start the system pairing dialog; the bond changes are seen by
                // pairingReceiver.
                socket.Connect();
                return true;
            }
            catch (Exception e)
            {
                trace?.LogError("Exception in Bluetooth connection", tag);
                trace?.LogException(e, tag);
                return false;
            }
        }

        private void PairingReceiverOnDeviceBondingStateChanged(object sender,
            DeviceBondStateChangedEventArgs deviceBondStateChangedEventArgs)
        {
            // A change to None during a connect is taken to mean the PIN dialog was dismissed.
            if (deviceBondStateChangedEventArgs.NewState == BluetoothBondState.None)
            {
                pinCodeEntryDialogCanceled = true;
            }

            BluetoothBondingStateChanged?.Invoke(this, deviceBondStateChangedEventArgs);
        }

        private void SetState(DataSourceStatus newState)
        {
            trace?.LogInfo("Bluetooth State changed " + Status + " -> " + newState, tag);
            Status = newState;

            // If someone wants to know the connection result
            // we determine it here
            if (connectResultToken != null)
                CompleteAsyncConnect();
            if (disconnectResultToken != null)
                CompleteAsyncDisconnect();

            StatusChanged?.Invoke(this, newState);
        }
    }
}
