using System;
using System.Timers;

using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Utilities;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;


namespace MELTAZA.LANLEBEX.Core.Droid.Timer
{
    /// <summary>
    /// Defines an idiosyncratic metronome functional entity, designed for optimal interoperation across the Android platform.
    /// </summary>
    internal sealed class Metronome : IDisposable, IDisposedAware, IMetronome
    {
        #region event wiring declarations

        /// <summary>
        /// An intact invocation-list holding all delegates that represent subscribers interested in the corresponding event.
        /// </summary>
        public event EventHandler<ElapsingEventArgs> Elapsing;

        #endregion



        /// <summary>
        /// Gets whether this instance is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; } = false;

        /// <summary>
        /// Refers an instance of a timer object, used to trigger instructions, based on a set interval.
        /// </summary>
        private System.Timers.Timer Timer { get; } = new System.Timers.Timer();


        /// <summary>
        /// Initializes a new instance of Metronome.
        /// </summary>
        public Metronome()
        {
            // Subscribed once here and removed only on disposal.
            Timer.Elapsed += Timer_Elapsed;
        }


        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~Metronome()
        {
            Dispose(false);
        }


        /// <summary>
        /// Frees, releases, or resets unmanaged resources, as well as frees, releases, or resets managed-resources that are exclusively used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Executes code, specific to this instance, needed for destruction.
        /// </summary>
        /// <param name="isDisposing">
        /// Whether this member is called upon destruction, by the Dispose() method itself.
        /// </param>
        private void Dispose(bool isDisposing)
        {
            // Guards against repeated disposal; the timer is released at most once.
            if (!IsDisposed)
            {
                if (isDisposing)
                {
                    // Free, release, or reset managed-resources that are exclusively used by this instance.
                    Timer.Stop();
                    // Unhooked before closing so no late tick reaches subscribers.
                    Timer.Elapsed -= Timer_Elapsed;
                    Timer.Close();
                }

                // Free, release, or reset unmanaged resources, as well as those shared by this instance.
                Timer.Dispose();
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Stops the passing-of-time mechanic.
        /// </summary>
        public void HoldOn()
        {
            // Calls after disposal do nothing instead of touching the released timer.
            if (!IsDisposed)
            {
                Timer?.Stop();
            }
        }

        /// <summary>
        /// Executes the elapsing event.
        /// </summary>
        /// <param name="signalTime">
        /// The date-time of the signal.
        /// </param>
        private void RaiseElapsing(DateTime signalTime)
            => Elapsing?.Invoke(this, new ElapsingEventArgs(signalTime));

        /// <summary>
        /// Invokes the run of this metronome, producing an underlying logical representation of time passing, based on a value given by the TimeSpan instance.
        /// </summary>
        /// <param name="interval">
        /// An interval to represent the time passing with. This value must exceed zero seconds.
        /// </param>
        public void Run(TimeSpan interval)
        {
            // Zero is rejected even after disposal; negative intervals pass this check.
            if (interval.Equals(TimeSpan.Zero))
            {
                throw new ArgumentException("The duration of the elapsing-interval must exceed 0 seconds", nameof(interval));
            }

            // On a disposed instance the call is ignored.
            if (!IsDisposed)
            {
                // Duration() takes the absolute value, so -2 seconds runs as 2000 ms.
                Timer.Interval = interval.Duration().TotalMilliseconds;
                // The timer repeats and raises Elapsed on a thread-pool thread, so Elapsing
                // handlers are not on the UI thread.
                Timer.Start();
            }
        }

        /// <summary>
        /// Handles notification that a specific time interval has elapsed.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
            => RaiseElapsing(e?.SignalTime ?? DateTime.Now);
    }
}
