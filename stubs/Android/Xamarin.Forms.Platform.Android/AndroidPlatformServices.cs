// Stand-in for Xamarin.Forms' Android platform services: the main thread is the main looper,
// timers post their ticks to it, and native sizes come from a fixed text metric, since nothing is
// drawn.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly Looper _mainLooper;

        public AndroidPlatformServices(Looper mainLooper)
        {
            _mainLooper = mainLooper ?? throw new InvalidOperationException("Forms.Init needs the main looper.");
        }

        public bool IsInvokeRequired => !_mainLooper.IsCurrentThread;

        /// <summary>
        /// Always light here; on Android the theme follows the phone's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _mainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker(_mainLooper);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // One line of text, at 0.6 of the font size a character, stands in for measuring.
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? string.Empty;
            var width = Math.Max(40, text.Length * 14 * 0.6);
            if (!double.IsInfinity(widthConstraint))
            {
                width = Math.Min(width, widthConstraint);
            }
            return new SizeRequest(new Size(width, 40));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await HttpClient.GetAsync(uri, cancellationToken);
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("No isolated storage on this stand-in.");

        /// <summary>
        /// Only prints the address; on Android the URI is opened by starting a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open " + uri);

        public void QuitApplication() => _mainLooper.Quit();

        /// <summary>
        /// Ticks come from a thread-pool timer at a fixed period and are posted whether or not the
        /// last callback has run yet; on Android each next tick is posted only after the callback
        /// returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainLooper.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        private class LooperTicker : Ticker
        {
            private readonly Looper _looper;
            private Timer _timer;

            public LooperTicker(Looper looper)
            {
                _looper = looper;
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }

            protected override void EnableTimer()
            {
                _timer = new Timer(_ => _looper.Post(() => SendSignals()), null, 16, 16);
            }
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920 pixels with a scale of 3, where on Android the sizes
        /// come from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    internal class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.BodyStyleKey] = new Style(typeof(Label));
            resources[Device.Styles.TitleStyleKey] = new Style(typeof(Label));
            resources[Device.Styles.SubtitleStyleKey] = new Style(typeof(Label));
            resources[Device.Styles.CaptionStyleKey] = new Style(typeof(Label));
            resources[Device.Styles.ListItemTextStyleKey] = new Style(typeof(Label));
            resources[Device.Styles.ListItemDetailTextStyleKey] = new Style(typeof(Label));
            return resources;
        }
    }
}
