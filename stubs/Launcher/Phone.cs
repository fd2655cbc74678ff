// Stands in for the person holding the phone: takes a typed command, carries it out on the main
// thread through the Screen, waits until the app settles and hands back the screen as text.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Cockpit.Launcher
{
    public class Phone
    {
        public const string Commands = "Commands: tap N (or tap TEXT), type N TEXT, menu, back, sleep, resume, wait TEXT, quit; an empty line shows the screen again.";

        /// <summary>
        /// The app has settled when the main thread answers at once and the screen stays the same
        /// this long; after SettleTimeout the screen is shown as it is.
        /// </summary>
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan SettleTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan WaitTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan MainThreadTimeout = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan Prompt = TimeSpan.FromMilliseconds(50);

        private readonly Looper mainLooper;
        private readonly Activity activity;
        private readonly Screen screen;

        /// <summary>
        /// Without an activity, sleep and resume are not available.
        /// </summary>
        public Phone(Looper mainLooper, Activity activity = null)
        {
            this.mainLooper = mainLooper;
            this.activity = activity;
            screen = new Screen((activity as FormsAppCompatActivity)?.Alerts);
        }

        /// <summary>
        /// Carries out one command line and returns the settled screen, after a line starting
        /// with "! " when the command has something to say.
        /// </summary>
        public string Execute(string line)
        {
            string command = (line ?? "").Trim();
            string rest = "";
            int space = command.IndexOf(' ');
            if (space > 0)
            {
                rest = command.Substring(space + 1).Trim();
                command = command.Substring(0, space);
            }
            string message;
            try
            {
                message = Run(command, rest);
            }
            catch (Exception e)
            {
                message = e is TimeoutException ? "The main thread does not answer." : e.GetType().Name + ": " + e.Message;
            }
            return (message == null ? "" : "! " + message + "\n") + Settle();
        }

        /// <summary>
        /// The screen as the last Settle read it.
        /// </summary>
        public string LastScreen { get; private set; }

        public string Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            TimeSpan stableSince = TimeSpan.Zero;
            while (true)
            {
                TimeSpan asked = clock.Elapsed;
                string now = OnMain(screen.Read);
                if (now != last || clock.Elapsed - asked > Prompt)
                {
                    last = now;
                    stableSince = clock.Elapsed;
                }
                else if (clock.Elapsed - stableSince >= Quiet)
                {
                    return LastScreen = now;
                }
                if (clock.Elapsed >= SettleTimeout)
                    return LastScreen = now;
                Thread.Sleep(25);
            }
        }

        private string Run(string command, string rest)
        {
            int space = rest.IndexOf(' ');
            bool numbered = int.TryParse(space < 0 ? rest : rest.Substring(0, space), out int number);
            switch (command)
            {
                case "":
                    return null;
                case "tap" when numbered:
                    return OnMain(() => screen.Tap(number));
                case "tap" when rest != "":
                    return OnMain(() => screen.Tap(rest));
                case "type" when numbered:
                    return OnMain(() => screen.Type(number, space < 0 ? "" : rest.Substring(space + 1)));
                case "menu":
                    return OnMain(screen.ToggleMenu);
                case "back":
                    if (OnMain(screen.Back))
                        return null;
                    // Android moves the app to the background when it leaves back unhandled.
                    activity?.PerformPause();
                    return "The app did not handle back and went to the background; resume brings it back.";
                case "sleep" when activity != null:
                    activity.PerformPause();
                    return null;
                case "resume" when activity != null:
                    activity.PerformResume();
                    return null;
                case "wait" when rest != "":
                    var clock = Stopwatch.StartNew();
                    while (!Settle().Contains(rest))
                    {
                        if (clock.Elapsed >= WaitTimeout)
                            return $"\"{rest}\" did not appear.";
                        Thread.Sleep(100);
                    }
                    return null;
                default:
                    return Commands;
            }
        }

        private T OnMain<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            mainLooper.Post(() =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.WaitAsync(MainThreadTimeout).GetAwaiter().GetResult();
        }
    }
}
