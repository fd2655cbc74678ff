using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Records how the app is used (pages visited, time spent on them, exceptions) to the
	/// registered trace; records nothing while no trace is registered.
	/// </summary>
	public static class UserMetrics
	{
		private const string LOG_TAG = nameof(UserMetrics);

		private static ITrace trace;

		private static ITrace Trace
		{
			get
			{
				if (trace == null && SimpleIoc.Default.IsRegistered<ITrace>())
				{
					trace = SimpleIoc.Default.GetInstance<ITrace>();
				}
				return trace;
			}
		}

		/// <summary>
		/// Starts a session, with the trace registered now.
		/// </summary>
		public static void Init()
		{
			trace = null;
			Trace?.LogInfo("Session started.", LOG_TAG);
		}

		public static void TrackException(Exception exception, Dictionary<string, string> properties = null)
		{
			Trace?.LogException(exception, LOG_TAG);
			if (properties != null)
			{
				Trace?.LogInfo("Exception properties: " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)), LOG_TAG);
			}
		}

		public static void TrackVisitPage(Type pageType)
		{
			Trace?.LogInfo("Page visited: " + pageType.Name, LOG_TAG);
		}

		public static void TrackTimeOn(string pageName, TimeSpan time)
		{
			Trace?.LogInfo("Time on " + pageName + ": " + time, LOG_TAG);
		}
	}
}
