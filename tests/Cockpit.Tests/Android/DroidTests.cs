/*
 * Checks three Android services: the database connection, the UI-thread dispatcher and Bluetooth
 * discovery broadcasts. The dispatcher and the broadcast receivers both depend on a running main
 * looper. The xUnit collection "Android" stops these tests from running in parallel with the other
 * tests in that collection, which share the default adapter and the application context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Storage.Core;
using MELTAZA.LANLEBEX.Storage.Droid;
using Xunit;

namespace Cockpit.Tests.Android
{
    /// <summary>
    /// MELTAZA.LANLEBEX.Core.Droid and Storage.Droid on the Android stand-in, and the stand-in's
    /// radio as MELTAZA.LANLEBEX.Bluetooth.Droid listens to it.
    /// </summary>
    [Collection("Android")]
    public class DroidTests
    {
        /// <summary>
        /// Uses the main looper if one already runs, else starts a thread for it. The dispatcher
        /// test compares the thread it runs on against this looper.
        /// </summary>
        private readonly Looper mainLooper = Looper.MainLooper ?? Looper.StartMainLooperThread();

        /// <summary>
        /// Queues each broadcast together with whether it arrived on the main looper's thread. This
        /// lets a test wait with a timeout instead of polling.
        /// </summary>
        private class Receiver : BroadcastReceiver
        {
            public readonly BlockingCollection<(Intent Intent, bool OnMainThread)> Received = new BlockingCollection<(Intent, bool)>();

            public override void OnReceive(Context context, Intent intent) => Received.Add((intent, Looper.MainLooper.IsCurrentThread));
        }

        /// <summary>
        /// A minimal entity, so that CreateTableAsync has a type to build a table from.
        /// </summary>
        public class Item
        {
            public int Id { get; set; }
        }

        [Fact]
        public async Task DatabaseConnectionOpensTheNamedDatabaseInThePersonalFolder()
        {
            // A fresh name for each run, because the database file lands in the shared Personal
            // folder.
            var name = Guid.NewGuid().ToString("N");
            var database = new OBDatabaseService(new DatabaseConnection_Droid());
            await database.OpenDatabaseAsync(name);
            Assert.True(await database.CreateTableAsync<Item>());
            await database.CloseDatabase();

            // Checked after CloseDatabase. The file is named after the database, with ".db3"
            // appended.
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name + ".db3")));
            // Deleting the file also leaves the folder as it was before the test.
            Assert.True(await database.DeleteDatabaseAsync(name));
        }

        [Fact]
        public void DispatcherRunsOnTheMainThreadFromElsewhereAndAtOnceOnIt()
        {
            var dispatcher = new DispatcherService_Droid();
            var ran = new BlockingCollection<bool>();
            // Called from the test thread, so the call must be posted to the main thread. The
            // inner call, made on the main thread, must run inline. If it were queued instead,
            // inline would still be false when ran.Add runs.
            dispatcher.InvokeOnUiThread(() =>
            {
                var inline = false;
                dispatcher.InvokeOnUiThread(() => inline = true);
                ran.Add(mainLooper.IsCurrentThread && inline);
            });
            // Waits at most five seconds, so a callback that never runs fails the test instead of
            // hanging it.
            Assert.True(ran.TryTake(out var onMainThread, 5000) && onMainThread);
        }

        [Fact]
        public void DiscoveryBroadcastsEachDeviceInRangeThenItsEndToRegisteredReceivers()
        {
            var device = BluetoothAdapter.DefaultAdapter.AddRemoteDevice("Remote", "00:11:22:33:44:55", stream => { });
            var receiver = new Receiver();
            var filter = new IntentFilter(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            Application.Context.RegisterReceiver(receiver, filter);
            try
            {
                Assert.True(BluetoothAdapter.DefaultAdapter.StartDiscovery());
                var found = new List<Java.Lang.Object>();
                (Intent Intent, bool OnMainThread) broadcast;
                // Collects found devices until a broadcast other than ActionFound arrives or five
                // seconds pass. On a timeout, broadcast is left as the default value with a null
                // Intent, which is why the next checks use "?.".
                while (receiver.Received.TryTake(out broadcast, 5000) && broadcast.Intent.Action == BluetoothDevice.ActionFound)
                {
                    found.Add(broadcast.Intent.GetParcelableExtra(BluetoothDevice.ExtraDevice));
                }
                Assert.Contains(device, found);
                Assert.Equal(BluetoothAdapter.ActionDiscoveryFinished, broadcast.Intent?.Action);
                Assert.True(broadcast.OnMainThread);
                Assert.False(BluetoothAdapter.DefaultAdapter.IsDiscovering);
            }
            finally
            {
                // Unregistered in finally, so a failed assertion leaves no receiver on the shared
                // context.
                Application.Context.UnregisterReceiver(receiver);
            }
        }
    }
}
