// Stands in for the phone: does what Android does when the app's icon is tapped. It starts the
// main thread's looper, runs the backend stand-in on a loopback port (COCKPIT_BACKEND_URL points
// the app at it), puts the simulated prosthesis in range of the Bluetooth radio, creates the
// activity and hands it create and resume. Then it shows the screen as text and takes the typed
// commands of Phone from standard input, one a line, until "quit" or the end of the input.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.OS;
using Cockpit.Backend;
using Prosthesis;
using Xamarin.Forms.Platform.Android;

namespace Cockpit.Launcher
{
    public static class Program
    {
        public static async Task Main()
        {
            Looper mainLooper = Looper.StartMainLooperThread();
            await using BackendServer backend = await BackendServer.StartAsync(0);
            Environment.SetEnvironmentVariable("COCKPIT_BACKEND_URL", backend.BaseUrl);
            var prosthesis = new ProsthesisDevice();
            BluetoothAdapter.DefaultAdapter.AddRemoteDevice(prosthesis.Settings.BluetoothName, prosthesis.Settings.Address, prosthesis.Serve);

            FormsAppCompatActivity activity = new MELTAZA.LANLEBEX.Cockpit.Droid.MainActivity();
            activity.PerformCreate(null);
            activity.PerformResume();

            var phone = new Phone(mainLooper, activity);
            var gate = new object();
            string shown = null;
            void Show(string text)
            {
                Console.WriteLine(text + "\n");
                shown = phone.LastScreen;
            }
            Console.WriteLine(Phone.Commands + "\n");
            lock (gate)
                Show(phone.Execute(""));
            // At a terminal, changes that come on their own (a scan, a reply) are shown too; a
            // script sees the screen only after each of its lines.
            using var watcher = new Timer(_ =>
            {
                lock (gate)
                {
                    if (phone.Settle() != shown)
                        Show(phone.LastScreen);
                }
            }, null, Console.IsInputRedirected ? Timeout.Infinite : 1000, 1000);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                lock (gate)
                {
                    // The line comes before what the command makes the stand-ins print.
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    Show(phone.Execute(line));
                }
            }
        }
    }
}
