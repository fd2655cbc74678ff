/*
 * Runs an action on Android's main thread. It runs the action inline when the caller is already on
 * that thread and posts it otherwise.
 */
using System;
using System.Threading;

using Android.App;
using Android.OS;

using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Core.Droid.Services
{
    public class DispatcherService_Droid : IDispatcherService
    {
        public void InvokeOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
            }
            else
            {
                // Post returns at once, so the caller does not wait for the action to finish.
                Application.SynchronizationContext.Post(_ => { action(); }, null);
            }
        }
    }
}
