// Stand-in for Android's Looper: a thread's message loop. The main looper is the app's UI
// thread; its SynchronizationContext posts back to it, as on Android.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        [ThreadStatic] private static Looper _current;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Looper()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>
        /// Posts to this looper; set as its thread's context and handed out as
        /// Application.SynchronizationContext for the main looper.
        /// </summary>
        internal SynchronizationContext SynchronizationContext { get; }

        public static Looper MyLooper() => _current;

        internal static Looper RequireMainLooper() =>
            MainLooper ?? throw new InvalidOperationException("The main looper is not running.");

        public static void Prepare()
        {
            _current = new Looper();
            SynchronizationContext.SetSynchronizationContext(_current.SynchronizationContext);
        }

        public static void PrepareMainLooper()
        {
            // The app's process starts here, as on Android; Android's runtime has the code page
            // encodings (such as Windows-1252) built in, which .NET registers on request.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Prepare();
            MainLooper = _current;
        }

        /// <summary>
        /// Runs the calling thread's queue until Quit.
        /// </summary>
        public static void Loop()
        {
            foreach (var action in _current._queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // Android would end the app here; the stand-in reports it and goes on.
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                }
            }
        }

        /// <summary>
        /// Starts a thread that prepares the main looper and loops on it; returns once it runs.
        /// </summary>
        public static Looper StartMainLooperThread()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                PrepareMainLooper();
                ready.Set();
                Loop();
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            ready.Wait();
            return MainLooper;
        }

        public void Post(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(action);
            }
        }

        public void Quit() => _queue.CompleteAdding();

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
