/*
 * Sends trace messages to Android's logcat and picks the Log priority from the message type. Log
 * and LogMethod both route through Output. LogMethod first builds its text from a calling method's
 * stack frame. Init sets up the service locator and registers this tracer and the metronome
 * factory in SimpleIoc. It registers each one only when it is absent, so repeated calls keep
 * earlier registrations.
 */
using System;
using System.Diagnostics;

using GalaSoft.MvvmLight.Ioc;

using Android.Util;

using CommonServiceLocator;
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;


namespace MELTAZA.LANLEBEX.Core.Droid.Trace
{
	public sealed class OBTrace_Droid : OBTraceBase
	{
		private LogMessageComposer Composer { get; } = new LogMessageComposer();


		/// <summary>
		/// Debug maps to Info, so debug messages appear at Info priority. Any unlisted type yields
		/// null, and Output then drops the message.
		/// </summary>
		private Func<string, string, int> GetLogMethodForMessageType(LogMessageType messageType)
		{
			Func<string, string, int> method = null;

			switch (messageType)
			{
				case LogMessageType.Info:
					method = Android.Util.Log.Info;
					break;

				case LogMessageType.Error:
					method = Android.Util.Log.Error;
					break;

				case LogMessageType.Debug:
					method = Android.Util.Log.Info;
					break;

				case LogMessageType.Warning:
					method = Android.Util.Log.Warn;
					break;
			}

			return method;
		}

		public override void LogMethod(string additionalInfo, string tag)
		{
			// Frame 0 is this method and frame 1 is its caller, so frame 2 is the method two calls
			// up. A shorter stack gives null, and null is then passed on as the method.
			StackFrame methodFrame = new StackTrace().GetFrame(2);
			string message = Composer.ComposeFromMethodInfo(methodFrame?.GetMethod(), additionalInfo);

			Output(tag, message, LogMessageType.Info);
		}

		public override void Output(string tag, string message, LogMessageType type)
		{
			// A null or empty tag or message is skipped without any output.
			if (!string.IsNullOrEmpty(tag) && !string.IsNullOrEmpty(message))
			{
                var method = GetLogMethodForMessageType(type);
				method?.Invoke(tag, message);
			}
		}

		/// <summary>
		/// Writes through the same Android log calls as Output, which this replaces.
		/// </summary>
		public override void Log(string tag, string message, LogMessageType type)
		{
			Output(tag, message, type);
		}



		public static void Init()
		{
			var container = SimpleIoc.Default;

			if (!ServiceLocator.IsLocationProviderSet)
			{
				ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator(container));
			}

			if (!container.IsRegistered<IMetronomeFactory>())
			{
				container.Register<IMetronomeFactory, OBMetronomeFactory>();
			}

			if (!container.IsRegistered<ITrace>())
			{
				container.Register<ITrace, OBTrace_Droid>();
			}
		}
	}
}
