// Stand-in for Android's Context: access to the app's environment. Receivers registered on any
// context hear the app's broadcasts, delivered on the main looper as Android does; the system
// services are the stand-in's Bluetooth radio and location.
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";

        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Receivers =
            new List<(BroadcastReceiver, IntentFilter, Context)>();

        /// <summary>
        /// The app's package, from the setting ANDROID_PACKAGE_NAME.
        /// </summary>
        public string PackageName { get; } = Environment.GetEnvironmentVariable("ANDROID_PACKAGE_NAME") ?? "com.example.cockpit";

        public PackageManager PackageManager { get; } = new PackageManager();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case "bluetooth": return new BluetoothManager();
                case LocationService: return new LocationManager();
                default: return null;
            }
        }

        /// <summary>
        /// Every permission the app asks for is granted on this machine.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        /// <summary>
        /// Where the app's SQLite databases of the given name live: "databases" in its files folder
        /// (the Personal folder).
        /// </summary>
        public Java.IO.File GetDatabasePath(string name) =>
            new Java.IO.File(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "databases", name));

        public void StartActivity(Intent intent) => StartActivity(intent, null);

        /// <summary>
        /// Logs the start; the system's Bluetooth enable dialog is answered with yes.
        /// </summary>
        public void StartActivity(Intent intent, Bundle options)
        {
            Log.Info("ActivityManager", "START " + intent);
            if (intent.Action == BluetoothAdapter.ActionRequestEnable)
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter, this));
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>
        /// Posts the intent to the main looper for each receiver whose filter has its action; a
        /// receiver unregistered before then does not get it.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            var looper = Looper.RequireMainLooper();
            lock (Receivers)
            {
                foreach (var registration in Receivers)
                {
                    if (registration.Filter.HasAction(intent.Action))
                    {
                        looper.Post(() =>
                        {
                            bool registered;
                            lock (Receivers)
                            {
                                registered = Receivers.Contains(registration);
                            }
                            if (registered)
                            {
                                registration.Receiver.OnReceive(registration.Context, intent);
                            }
                        });
                    }
                }
            }
        }
    }
}
