/*
 * Runs a repeating poll loop on a timer, with subclasses supplying the per-tick work by overriding
 * OnPolling and reporting results through the update and time-out events. StartStatusPolling
 * cancels any running loop before starting a new one with a fresh token source, and
 * StopStatusPolling cancels it. The loop is a fire-and-forget async method, so its errors never
 * reach callers; it clears IsPolling itself only when a failure arrives without cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Vienna.Core.Services;

namespace MELTAZA.LANLEBEX.Vienna.Core.Services
{
    public interface IDevicePollingService
    {
        bool IsPolling { get; }

        event OnDeviceStateUpdatedDelegate DeviceStateUpdated;

        event EventHandler PollingTimedOut;

        void StartStatusPolling();

        void StopStatusPolling();
    }

    public delegate void OnDeviceStateUpdatedDelegate(object pollingValues);

    public class DevicePollingService : IDevicePollingService
    {
        private CancellationTokenSource pollingCancellationTokenSource;

        #region IDevicePollingService Implementations

        public bool IsPolling { get; private set; }

        public event OnDeviceStateUpdatedDelegate DeviceStateUpdated;

        public event EventHandler PollingTimedOut;


        public void StartStatusPolling()
        {
            // Cancelling the earlier source makes its loop's pending delay throw, so only the new
            // loop keeps ticking.
            pollingCancellationTokenSource?.Cancel();
            pollingCancellationTokenSource = new CancellationTokenSource();

            IsPolling = true;
            StartStatusPollingHelper(pollingCancellationTokenSource.Token);
        }

        public void StopStatusPolling()
        {
            IsPolling = false;
            pollingCancellationTokenSource?.Cancel();
        }

        #endregion

        /// <summary>
        /// Because this is async void, every exception must be handled inside it; the two catches
        /// below cover all of them.
        /// </summary>
        private async void StartStatusPollingHelper(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    OnPolling(pollingCancellationTokenSource.Token);
                    // With PollingInterval at 3000, OnPolling runs roughly every 3 seconds plus
                    // its own run time; cancelling during the wait throws here and ends the loop.
                    await Task.Delay(PollingInterval, token);
                }
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                IsPolling = false;
            }
            catch
            {
            }
        }

        protected virtual void OnPolling(CancellationToken token)
        {
        }

        protected void OnDeviceStateUpdated(object pollingValues)
        {
            DeviceStateUpdated?.Invoke(pollingValues);
        }

        protected void OnPollingTimedOut()
        {
            PollingTimedOut?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Milliseconds, as Task.Delay takes them; it is read on every iteration, so a change
        /// applies from the next wait.
        /// </summary>
        public int PollingInterval { get; set; } = 3000;
    }
}
