using Android.Bluetooth;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Permissions;
using MELTAZA.LANLEBEX.Core.Trace;
using System;
using System.Threading.Tasks;
using static Android.Manifest;


namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    /// <summary>
    /// Bridges the Android Bluetooth adapter, runtime permissions and location settings to the
    /// shared app logic. The host activity has to forward its permission and activity results to
    /// OnRequestPermissionsResultCallback and OnActivityResult, or the pending tasks never
    /// complete.
    /// </summary>
    public class BluetoothAdapterService_Droid : IBluetoothAdapterService
    {
        private readonly Android.App.Activity mainActivity;
        private readonly BluetoothBroadcastReceiver broadcastReceiver;
        private readonly BluetoothAdapter btAdapter;

        /// <summary>
        /// Only one pending request of each kind is tracked; a new request replaces the source, so
        /// an earlier caller's task may never complete.
        /// </summary>
        private PermissionTaskedCompletionSource<bool> bluetoothScanPermissionTcs;
        private PermissionTaskedCompletionSource<bool> bluetoothConnectPermissionTcs;

        private TaskCompletionSource<bool> locationTcs;

        private const int REQUEST_BLUETOOTH_CONNECTION = 49;
        private const int REQUEST_BLUETOOTH_SCAN = 50;
        private const int ENABLE_LOCATION_ID = 4568;

        /// <summary>
        /// A denial that arrives faster than this is taken as the system answering for the user
        /// ("Don't ask again") rather than the user tapping deny.
        /// </summary>
        private const long MIN_TIME_FOR_PERMISSION_RESPONSE = 150; //in ms

        private bool showConnectRationaleBeforeRequest;
        private bool showScanRationaleBeforeRequest;

        private readonly string[] requiredScanPermission;

        public BluetoothAdapterService_Droid(Android.App.Activity mainActivity)
        {
            this.mainActivity = mainActivity;
            // A device without a Bluetooth adapter makes construction fail, so every member below
            // may assume btAdapter is non-null.
            BluetoothManager? manager = mainActivity.GetSystemService("bluetooth") as BluetoothManager;

            btAdapter = manager?.Adapter;
            if (btAdapter == null)
            {
                throw new Exception("Error Initializing BluetoothAdapterService_Droid: DefaultAdapter == null");
            }

            // Seeded from the current adapter state because the receiver only reports later
            // changes.
            BluetoothAdapterState = btAdapter.State.ToBluetoothAdapterState();

            broadcastReceiver = new BluetoothBroadcastReceiver();
            broadcastReceiver.BluetoothAdapterStateChanged += BroadcastReceiverOnBluetoothAdapterStateChanged;
            broadcastReceiver.RegisterReceiver();

            // The first entry of requiredScanPermission is what HasScanPermission and the
            // rationale checks look at, so the permission to test must stay first.
            if (Android.OS.Build.VERSION.SdkInt >= (BuildVersionCodes)31) //Android12+ (API 31)
            {
                requiredScanPermission = new string[] { Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect };
            }
            else if (Android.OS.Build.VERSION.SdkInt > (BuildVersionCodes)28) //Android10+ (API 29)
            {
                requiredScanPermission = new string[] { Android.Manifest.Permission.AccessFineLocation };
            }
            else //older
            {
                requiredScanPermission = new string[] { Android.Manifest.Permission.AccessCoarseLocation };
            }
        }

        public event EventHandler<BluetoothStateChangedEventArgs> BluetoothStateChanged;

        public bool IsLocationServiceEnabled
        {
            get
            {
                var locationManager = (Android.Locations.LocationManager)mainActivity.GetSystemService(Android.Content.Context.LocationService);

                if (locationManager == null)
                    return false;

                // Only the GPS provider is checked; network-only location counts as disabled.
                return locationManager.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);
            }
        }

        public bool IsLocationServiceNeeded
        {
            get
            {
                return Android.OS.Build.VERSION.SdkInt < (BuildVersionCodes)31; //Location services are only needed until Android 12. The BLUETOOTH_SCAN service on Android 12 is declared to not derive physical location information. See: https://source.android.com/devices/bluetooth/bluetooth_4_2_plus_on_android_12
            }
        }

        public Task<bool> RequestLocationServiceAsync()
        {
            // The task completes in OnActivityResult with the location state after the user
            // returns, whatever the activity result code was.
            locationTcs = new TaskCompletionSource<bool>();

            mainActivity.StartActivityForResult(new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings), ENABLE_LOCATION_ID);

            return locationTcs.Task;
        }

        public bool IsEnabled => btAdapter.IsEnabled;

        public Task<bool> EnableBluetooth()
        {
            if (btAdapter.IsEnabled)
                return Task.FromResult(true);

            // From API 33 on, an app cannot switch the radio itself, so the user is asked through
            // the system dialog.
            if (!CanEnableBluetooth)
            {
                return ShowBluetoothEnableDialog();
            }

            try
            {
                btAdapter.Enable();
            }
            catch
            {
                return ShowBluetoothEnableDialog();
            }

            // True means the enable call was made, not that the radio is already on;
            // BluetoothStateChanged reports when it actually is.
            return Task.FromResult(true);
        }

        public bool DisableBluetooth()
        {
            // Disabling is only attempted where direct enabling is allowed (below API 33);
            // otherwise false is returned without touching the radio.
            return CanEnableBluetooth && btAdapter.Disable();
        }

        public bool CanEnableBluetooth => Android.OS.Build.VERSION.SdkInt < (BuildVersionCodes)33;

        public Task<bool> ShowBluetoothEnableDialog()
        {
            if (btAdapter.IsEnabled)
                return Task.FromResult(true);

            var enableBtIntent = new Android.Content.Intent(BluetoothAdapter.ActionRequestEnable);
            // NewTask is needed because the intent is started from the application context, not
            // from an activity.
            enableBtIntent.SetFlags(Android.Content.ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(enableBtIntent, null);

            // False here only means the user was asked; the result of the dialog is not awaited.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Android gives apps no call that removes a pairing; the user removes it in the Bluetooth
        /// settings, which ShowBluetoothBondingRemovalScreen opens.
        /// </summary>
        public bool CanDeleteBondingFromDevice(string name, string address) => false;

        public void ShowBluetoothBondingRemovalScreen(string name, string address)
        {
            var settingsIntent = new Android.Content.Intent(Android.Provider.Settings.ActionBluetoothSettings);
            settingsIntent.SetFlags(Android.Content.ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(settingsIntent, null);
        }

        public bool DeleteBonding(string name, string address) => false;

        #region PERMISSION REQUEST

        public bool HasConnectPermission
        {
            get
            {
                // BLUETOOTH_CONNECT is a runtime permission only from API 31, so earlier versions
                // count as granted.
                if (Android.OS.Build.VERSION.SdkInt < (BuildVersionCodes)31) //@31: Android12+ (API 31)
                    return true;
                return ContextCompat.CheckSelfPermission(mainActivity, Android.Manifest.Permission.BluetoothConnect) == Android.Content.PM.Permission.Granted;
            }
        }

        public bool HasScanPermission
        {
            get
            {
                return ContextCompat.CheckSelfPermission(mainActivity, requiredScanPermission[0]) == Android.Content.PM.Permission.Granted; //the first required permission is a location permission in older Android versions and Android.Manifest.Permission.BluetoothScan in newer versions
            }
        }

        /// <summary>
        /// Permission rationale must be shown to the user before calling this method.
        /// The RequestPermission.PermissionWithRationale must be called first and the return value of 'true' on the popup shows 
        /// that the rationale dialog has been shown.
        /// </summary>
        /// <returns></returns>
        public Task<bool> RequestConnectPermissionAsync(Func<Task<bool>> permissionBlockedFunction = null)
        {
            // Below API 31 there is no connect permission to request, so the task completes true
            // at once.
            if (Android.OS.Build.VERSION.SdkInt < (BuildVersionCodes)31) //@31: Android12+ (API 31)
                return Task.FromResult(true);

            // Captured before the request so the result handler can tell whether the system dialog
            // was likely shown or skipped.
            showConnectRationaleBeforeRequest = mainActivity.ShouldShowRequestPermissionRationale(Android.Manifest.Permission.BluetoothConnect);

            bluetoothConnectPermissionTcs = new PermissionTaskedCompletionSource<bool>(permissionBlockedFunction);
            // The timer measures how fast the answer comes back; see
            // MIN_TIME_FOR_PERMISSION_RESPONSE.
            bluetoothConnectPermissionTcs.StartTimer();

            ActivityCompat.RequestPermissions(mainActivity, new string[] { Android.Manifest.Permission.BluetoothConnect }, REQUEST_BLUETOOTH_CONNECTION);

            return bluetoothConnectPermissionTcs.Task;
        }

        /// <summary>
        /// Permission rationale must be shown to the user before calling this method.
        /// The RequestPermission.PermissionWithRationale must be called first and the return value of 'true' on the popup shows 
        /// that the rationale dialog has been shown.
        /// </summary>
        /// <returns></returns>
        public Task<bool> RequestScanPermissionAsync(Func<Task<bool>> permissionBlockedFunction = null)
        {
            // Runtime permissions start at API 23; before that, install-time grants are enough.
            if (Android.OS.Build.VERSION.SdkInt < (BuildVersionCodes)23) //23: Android6+ (API 23)
                return Task.FromResult(true);

            showScanRationaleBeforeRequest = mainActivity.ShouldShowRequestPermissionRationale(requiredScanPermission[0]);

            bluetoothScanPermissionTcs = new PermissionTaskedCompletionSource<bool>(permissionBlockedFunction);
            bluetoothScanPermissionTcs.StartTimer();

            ActivityCompat.RequestPermissions(mainActivity, requiredScanPermission, REQUEST_BLUETOOTH_SCAN);

            return bluetoothScanPermissionTcs.Task;
        }

        public async void OnRequestPermissionsResultCallback(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // An empty grantResults means the request was interrupted and is ignored, so the task
            // stays pending.
            if (requestCode == REQUEST_BLUETOOTH_CONNECTION && grantResults.Length > 0)
            {
                bluetoothConnectPermissionTcs.StopTimer();

                if (mainActivity.CheckSelfPermission(Android.Manifest.Permission.BluetoothConnect) == Android.Content.PM.Permission.Denied
                    && !showConnectRationaleBeforeRequest //don't show dialog if the Android permission dialog is displayed, because it might fight each other. (Settings dialog is general, while the first is the specific permission)
                    && !mainActivity.ShouldShowRequestPermissionRationale(Android.Manifest.Permission.BluetoothConnect) //shows false if permission is denied and not pending confirmation (Don;t ask again)
                    && bluetoothConnectPermissionTcs.ElapsedMilliseconds < MIN_TIME_FOR_PERMISSION_RESPONSE) //'Don't ask again' response is sent under 150 ms. I found the response under 10ms. I had to set the HighActivity in order the request to receive any answer. (if I pressed the Home button to go to another application, than open back the permission popup, the Android Permission request dialog does not send the answer to the app for an unknown reason)
                {
                    //show rationale dialog
                    if (bluetoothConnectPermissionTcs.ShowPermissionExplanationFunction != null && await bluetoothConnectPermissionTcs.ShowPermissionExplanationFunction())
                    {
                        //'Do you want to change settings' dialog will be shown, where you may go to the given permission's settings.
                        var appSettingsIntent = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                        // Opens this app's own details page, where the user can grant a
                        // permanently denied permission.
                        var uri = Android.Net.Uri.FromParts("package", mainActivity.PackageName, null);
                        appSettingsIntent.SetData(uri);
                        // The same request code is reused so OnActivityResult completes the
                        // connect task with the permission state after the user returns.
                        mainActivity.StartActivityForResult(appSettingsIntent, REQUEST_BLUETOOTH_CONNECTION);
                    }
                    else
                    {
                        // The user refused to go to settings, or no explanation callback was
                        // given, so the request counts as denied.
                        bluetoothConnectPermissionTcs?.TrySetResult(false);
                    }
                }
                else
                {
                    bluetoothConnectPermissionTcs?.TrySetResult(grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted);
                }
            }
            if (requestCode == REQUEST_BLUETOOTH_SCAN && grantResults.Length > 0)
            {
                bluetoothScanPermissionTcs.StopTimer();

                if (mainActivity.CheckSelfPermission(requiredScanPermission[0]) == Android.Content.PM.Permission.Denied
                    && !showScanRationaleBeforeRequest //don't show dialog if the Android permission dialog is displayed, because it might fight each other. (Settings dialog is general, while the first is the specific permission)
                    && !mainActivity.ShouldShowRequestPermissionRationale(requiredScanPermission[0]) //shows false if permission is denied and not pending confirmation (Don;t ask again)
                    && bluetoothScanPermissionTcs.ElapsedMilliseconds < MIN_TIME_FOR_PERMISSION_RESPONSE) //'Don't ask again' response is sent under 150 ms. I found the response under 10ms. I had to set the HighActivity in order the request to receive any answer. (if I pressed the Home button to go to another application, than open back the permission popup, the Android Permission request dialog does not send the answer to the app for an unknown reason)
                {
                    //show rationale dialog
                    if (bluetoothScanPermissionTcs.ShowPermissionExplanationFunction != null && await bluetoothScanPermissionTcs.ShowPermissionExplanationFunction())
                    {
                        //'Do you want to change settings' dialog will be shown, where you may go to the given permission's settings.
                        var appSettingsIntent = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                        var uri = Android.Net.Uri.FromParts("package", mainActivity.PackageName, null);
                        appSettingsIntent.SetData(uri);
                        mainActivity.StartActivityForResult(appSettingsIntent, REQUEST_BLUETOOTH_SCAN);
                    }
                    else
                    {
                        // The scan task is completed as denied when the settings page is not
                        // opened; otherwise OnActivityResult completes it.
                        bluetoothScanPermissionTcs?.TrySetResult(false);
                    }
                }
                else
                {
                    bluetoothScanPermissionTcs?.TrySetResult(grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted);
                }
            }
        }

        /// <summary>
        /// onActivityResult is called after Activities return back
        /// </summary>
        public void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent? data)
        {
            if (requestCode == ENABLE_LOCATION_ID)
            {
                // TrySetResult ignores a second completion, so repeated results for the same code
                // are harmless.
                locationTcs.TrySetResult(IsLocationServiceEnabled);
            }

            //permissions: without returning here the bluetoothScanPermissionTcs, the app will freeze until its process is not terminated
            if (requestCode == REQUEST_BLUETOOTH_SCAN)
            {
                bluetoothScanPermissionTcs.TrySetResult(HasScanPermission);
            }
            if (requestCode == REQUEST_BLUETOOTH_CONNECTION)
            {
                bluetoothConnectPermissionTcs.TrySetResult(HasConnectPermission);
            }
        }
        #endregion


        public BluetoothAdapterState BluetoothAdapterState { get; private set; }

        private void BroadcastReceiverOnBluetoothAdapterStateChanged(object sender,
            BluetoothStateChangedEventArgs state)
        {
            BluetoothAdapterState = state.NewState;

            // Unknown states still update BluetoothAdapterState but are not passed on to
            // subscribers.
            if (state.NewState != BluetoothAdapterState.Unknown)
                OnBluetoothStateChanged(this, state.NewState);
        }

        private void OnBluetoothStateChanged(object sender, BluetoothAdapterState state)
        {
            BluetoothStateChanged?.Invoke(this, new BluetoothStateChangedEventArgs(state));
        }
    }
}
