/*
 * Declares a disposable metronome that reports IsDisposed, with Run taking an interval, HoldOn,
 * and an Elapsing event.
 */
using System;
using MELTAZA.LANLEBEX.Core.Utilities;

namespace MELTAZA.LANLEBEX.Core.Timer
{
    public interface IMetronome : IDisposedAware
    {
        event EventHandler<ElapsingEventArgs> Elapsing;
        void HoldOn();
        void Run(TimeSpan interval);
    }
}
