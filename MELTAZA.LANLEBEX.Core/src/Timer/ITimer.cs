/*
 * Describes a disposal-aware timer with a settable Interval and IsEnabled, an Elapsed event, and
 * Reset.
 */
using System;
using MELTAZA.LANLEBEX.Core.Utilities;

namespace MELTAZA.LANLEBEX.Core.Timer
{
	public interface ITimer : IDisposedAware
	{
		event EventHandler<ElapsedEventArgs> Elapsed;

		TimeSpan Interval { get; set; }

	    bool IsEnabled { get; set; }

		void Reset ();
	}
}
