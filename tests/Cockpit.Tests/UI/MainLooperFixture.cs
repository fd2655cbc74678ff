using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms;
using Xunit;

namespace Cockpit.Tests.UI
{
    /// <summary>
    /// Tests that use the main thread share one fixture and run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class MainLooperCollection : ICollectionFixture<MainLooperFixture>
    {
        public const string Name = "MainLooper";
    }

    /// <summary>
    /// The app's main thread: the main looper with the Forms platform installed on it, as the
    /// Android stand-in starts them. Forms objects are made and used only on that thread.
    /// </summary>
    public sealed class MainLooperFixture
    {
        private readonly Looper looper;

        public MainLooperFixture()
        {
            looper = Looper.MainLooper ?? Looper.StartMainLooperThread();
            Run(() => { Forms.Init(new global::Android.App.Activity(), null); return Task.FromResult(0); }).Wait();
        }

        /// <summary>
        /// Runs the work on the main thread (its awaits come back there) and hands on its result.
        /// </summary>
        public Task<T> Run<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            looper.Post(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        public Task Run(Action work) => Run(() => { work(); return Task.FromResult(0); });

        /// <summary>
        /// The first view under root that matches, looked for again on the main thread until it
        /// appears (a dialog is shown a moment after it is asked for).
        /// </summary>
        public async Task<T> Find<T>(Func<Element> root, Func<T, bool> match = null) where T : Element
        {
            for (int attempt = 0; attempt < 100; attempt++)
            {
                T found = await Run(() => Task.FromResult(Descendants(root()).OfType<T>().FirstOrDefault(e => match == null || match(e))));
                if (found != null)
                    return found;
                await Task.Delay(20);
            }
            throw new InvalidOperationException("No " + typeof(T).Name + " appeared.");
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (Element grandChild in Descendants(child))
                    yield return grandChild;
            }
        }
    }
}
