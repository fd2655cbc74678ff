/*
 * Declares the platform enumeration and a contract that reports whether the app is asleep, which
 * platform it runs on, and events for start, sleep and resume.
 */
using System;

namespace MELTAZA.LANLEBEX.Vienna.Core.Services
{
    public enum OperatingSystem
    {
        OsUnkown,
        OsAndroid,
        OsiOS,
        OsWinPhone,
        OsWinRT,
        OsUWP,
        OsmacOS
    }

    public interface IAppLifeCycleService
    {
        bool SleepMode { get; }
        OperatingSystem OperatingSystem { get; }

        event EventHandler AppEnteringModeSleep;
        event EventHandler AppEnteringModeResume;
        event EventHandler AppEnteringModeStart;
    }
}
