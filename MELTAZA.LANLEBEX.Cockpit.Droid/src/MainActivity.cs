/*
 * Starts the Android app: it sets up the controls library and Xamarin.Forms, hides the title bar
 * and loads the Forms `App`, passing `InitIoc` so that the `App` can register Android
 * implementations of the core services in `SimpleIoc`. It also offers an awaitable coarse-location
 * permission request. `RequestConnectivityPermissionsAsync` returns true at once below API 23 or
 * when the permission is already granted. Otherwise `BeginRequestConnectivityPermissionsAsync`
 * stores a `TaskCompletionSource` that `OnRequestPermissionsResult` completes later, and the
 * static `Instance` lets other code reach the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Droid;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Droid.Legacy;
using MELTAZA.LANLEBEX.Cockpit.Droid.Services;
using MELTAZA.LANLEBEX.Cockpit.Services.Database;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using MELTAZA.LANLEBEX.Storage.Droid;
using MELTAZA.LANLEBEX.StandardControls.Droid;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using Xamarin.Forms.Platform.Android;
using static Android.Manifest;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Droid
{
    /// <summary>
    /// `ConfigurationChanges` makes the activity handle rotation and screen-size changes itself
    /// instead of being recreated, and `SingleTask` keeps at most one instance in its task.
    /// </summary>
    [Activity(Name = "com.evvodor.prosthetics.ll.cockpit.MainActivity", Label = "Cockpit", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity
    {
        #region Privates
        /// <summary>
        /// The request code that ties the permission callback to this request.
        /// </summary>
        private const int RequestLocationId = 1196454;
        /// <summary>
        /// Only the first entry is checked before a request is made.
        /// </summary>
        private readonly string[] PermissionsLocation =
                {
            Android.Manifest.Permission.AccessCoarseLocation
        };
        #endregion

        #region Statics
        /// <summary>
        /// Null until `OnCreate` runs, then the most recently created activity.
        /// </summary>
        internal static MainActivity Instance = null;
        #endregion

        #region Overrides

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Init MELTAZA.LANLEBEX.StandardControls.Droid
            Main.Init();

            // Assigned before `Forms.Init` and `LoadApplication`, so `Instance` is already set
            // while the `App` is built.
            Instance = this;

            Xamarin.Forms.Forms.Init(this, bundle);

            Xamarin.Forms.Forms.SetTitleBarVisibility(this, Xamarin.Forms.AndroidTitleBarVisibility.Never);

            // Clearing the fullscreen flag keeps the status bar visible.
            Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);

            LoadApplication(new App(InitIoc));
        }

        /// <summary>
        /// Replaced by each `BeginRequestConnectivityPermissionsAsync` call, so the callback
        /// completes only the latest task.
        /// </summary>
        private TaskCompletionSource<bool> permissionTcs;

        public async Task<bool> RequestConnectivityPermissionsAsync()
        {
            // Runtime permissions and `CheckSelfPermission` start at API 23, and the
            // short-circuiting `||` skips the check on older versions.
            if ((int)Android.OS.Build.VERSION.SdkInt < 23 || CheckSelfPermission(PermissionsLocation[0]) == Android.Content.PM.Permission.Granted)
            {
                // no need for permissions or we have them already
                return true;
            }

            // let's ask for these permissions via Android and return a Task reference so the caller can await the results
            return await BeginRequestConnectivityPermissionsAsync();
        }

        public Task<bool> BeginRequestConnectivityPermissionsAsync()
        {
            permissionTcs = new TaskCompletionSource<bool>();
            // The call returns at once, and Android delivers the answer later in
            // `OnRequestPermissionsResult`.
            RequestPermissions(PermissionsLocation, RequestLocationId);
            return permissionTcs.Task;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Other request codes are ignored. An empty `grantResults`, as when the request is
            // interrupted, gives false. `TrySetResult` does not throw if the task is already
            // completed.
            if (requestCode == RequestLocationId)
                permissionTcs.TrySetResult(grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted);
        }

        #endregion

        #region Helper

        private void InitIoc()
        {
            SimpleIoc.Default.Register<ITrace, OBTrace_Droid>();
            SimpleIoc.Default.Register<IDeviceInformationService, DeviceInformationService_Droid>();
            SimpleIoc.Default.Register<INativeLanguageService, NativeLanguageService_Droid>();
            SimpleIoc.Default.Register<IMetronomeFactory, OBMetronomeFactory>();
            SimpleIoc.Default.Register<IBluetoothClassicManager, BluetoothClassicManager_Droid>();
            // The `true` argument makes `SimpleIoc` create the instance at registration time.
            SimpleIoc.Default.Register<ISystemService, SystemServiceDroid>(true);
            // The factory closes over this activity, so every instance is built with it.
            SimpleIoc.Default.Register<IBluetoothAdapterService>(() => new BluetoothAdapterService_Droid(this));
            SimpleIoc.Default.Register<IDispatcherService, DispatcherService_Droid>();
            SimpleIoc.Default.Register<IDatabaseConnection, DatabaseConnection_Droid>();
            SimpleIoc.Default.Register<IEncryptionService, EncryptionService_Droid>();

            // Created once here, so the factory below hands out this same object each time.
            var databaseMigrationService = new DatabaseMigrationService(this);

            SimpleIoc.Default.Register<IDatabaseMigrationService>(() => databaseMigrationService);
        }

        #endregion
    }
}
