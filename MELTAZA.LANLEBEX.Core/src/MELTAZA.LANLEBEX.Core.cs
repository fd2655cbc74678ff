using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading;
using System.ComponentModel;
namespace MELTAZA.LANLEBEX.Core
{
	[Obsolete("Interface still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.")]
	public interface IDependencyRegistrationContainer
	{
		void Register<TInterface, TClass> ()
			where TInterface : class where TClass : class, TInterface;
		void Register<TClass> ()
			where TClass : class;
		void Register<TClass> (Func<TClass> factory) 
			where TClass :class;
		bool IsRegistered<TInterface>();
		TInterface Resolve<TInterface>() where TInterface : class;
	}

}
namespace MELTAZA.LANLEBEX.Core.Services
{
	public interface IAppLifeCycleService
	{
		bool SleepMode { get; }
		event EventHandler AppEnteringModeSleep;
		event EventHandler AppEnteringModeResume;
		event EventHandler AppEnteringModeStart;
	}

	public class SideMenuNavigationState
	{
		public bool MenuEntryIsVisible { get; set; }
		public bool MenuEntryIsEnabled { get; set; }
	}

	public interface IAppVersionService
	{
		string GetVersionString();
		string GetBuildString();
		string GetBundleIdentifier();
	}

	public class AppLifeCycleService : IAppLifeCycleService
	{
		#region Events

		public event EventHandler AppEnteringModeSleep;
		public event EventHandler AppEnteringModeResume;
		public event EventHandler AppEnteringModeStart;

		#endregion

		#region Methods

		/// <summary>
		/// Sleep is raised on every call, even if already sleeping.
		/// </summary>
		protected virtual void OnAppEnteringModeSleep()
		{
			SleepMode = true;
			AppEnteringModeSleep?.Invoke(this, new EventArgs());
		}

		protected virtual void OnAppEnteringModeResume()
		{
			// Resume is raised only after a sleep. Repeated resumes, or a resume on first launch,
			// raise nothing.
			if (SleepMode)
			{
				SleepMode = false;
				AppEnteringModeResume?.Invoke(this, new EventArgs());
			}
		}

		public bool SleepMode { get; private set; }

		#endregion

		public void AppEnterModeSleeping()
		{
			trace?.LogInfo("App.OnSleep(): app is pushed to background or is currently closed.");
			OnAppEnteringModeSleep();
		}

		public void AppEnterModeStart()
		{
			trace?.LogInfo("App.OnStart(): app comes to the foreground.");
			// Resume must run before Start. OnAppEnteringModeStart clears SleepMode, which would
			// suppress the resume event. After a sleep, a start raises Resume and then Start; on
			// first launch only Start.
			OnAppEnteringModeResume();
			OnAppEnteringModeStart();
		}

		protected virtual void OnAppEnteringModeStart()
		{
			SleepMode = false;
			AppEnteringModeStart?.Invoke(this, new EventArgs());
		}

		private readonly Trace.ITrace trace;

		public AppLifeCycleService(Trace.ITrace trace)
		{
			this.trace = trace;
		}

		public void AppEnterModeResuming()
		{
			trace?.LogInfo("App.OnResume(): app comes to the foreground.");
			OnAppEnteringModeResume();
		}
	}

	public interface IDispatcherService
	{
		void InvokeOnUiThread(Action action);
	}

	public static class DispatcherService
	{
		public static void InvokeOnUiThread(Action action)
		{
			// Requires DIProvider.Init to have been called first; until then Container is null. A
			// null resolution is reported as NotImplementedException.
			var _dispatcherService = DIProvider.Container.Resolve<IDispatcherService>();
			if (_dispatcherService == null)
			{
				throw new NotImplementedException("No implementation of IDispatcherService could be found.");
			}
			_dispatcherService.InvokeOnUiThread(action);
		}
	}

	public interface IOBNavigationService : INotifyPropertyChanged
	{
		/// <summary>
		/// Returns the key of current page that is in display.
		/// </summary>
		string CurrentPageKey { get; }
		
		/// <summary>
		/// Method for navigation within your app
		/// </summary>
		/// <param name="pageKey"> Key name that was used for the page registration.</param>
		Task NavigateTo(string pageKey);

		/// <summary>
		/// Method for navigation within your app, you can pass parameter alongwith
		/// target page identifying key.
		/// </summary>
		/// <param name="pageKey">Key name that was used for the page registration.</param>
		/// <param name="parameter">Parameter that will be passed to page. You need to retrieve it in target page
		/// constructor.</param>
		Task NavigateTo(string pageKey, object parameter);

		/// <summary>
		/// Method for navigation back within your app. If the method ius called on first page then exception will
		/// be thrown.
		/// </summary>
		Task GoBack();

		/// <summary>
		/// Defines weather every Page must be created only once or each time when user navigates.
		/// <remarks>If it is true then every Page just created once else it gets creates each time where user navigate</remarks>
		/// <value><c>true</c> if single instance; otherwise, <c>false</c>.</value>
		/// </summary>
		bool SingleInstanceNavigation { get; set; }

		/// <summary>
		/// Defines the weather the SidemenuEntry is visble and enabled
		/// </summary>
		/// <param name="pageKey">Key of the pages.</param>
		/// <param name="sideMenuNavigationState">Side menu navigation state.</param>
		void SetSideMenuNavigationState(string pageKey, SideMenuNavigationState sideMenuNavigationState);

		/// <summary>
		/// Returns the visibilty state of the SidemenuEntry with the given key.
		/// <remarks>A not registered key will return false.</remarks>
		/// </summary>
		/// <returns><c>true</c> entry visible, <c>false</c> enrty invisible.</returns>
		/// <param name="pageKey">Key name of page in side menu </param>
		SideMenuNavigationState GetSideMenuNavigationState(string pageKey);

		/// <summary>
		/// A dictionary of registered pages with their correspoding view model types.
		/// </summary>
		/// <value>The pages.</value>
		Dictionary<string, Type> Pages { get; set; }

		/// <summary>
		/// Gets the parameter that been passed by Navigation method.
		/// </summary>
		/// <value>The parameter.</value>
		object Parameter { get; }
	}

	/// <summary>
	/// Interface has methods that will be called just once when page is shown in display and can
	/// be hidden.
	/// </summary>
	public interface IPageLifeCycleListener
	{
		void OnAppearing();
		void OnDisappearing();
	}
}
namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
	public class SelectionDialogResult
	{
		public object SelectedItem { get; set; }
		public SelectionResultType SelectionResultType { get; set; }
	}

	public enum DialogMessageType
	{
		Default = 0,
		Danger = 1,
		Warning = 2,
		Caution = 3,
		Notice = 4,
		/// <summary>
		/// Plain messages without a safety sign, the same as Default.
		/// </summary>
		Info = Default,
		Neutral = Default,
		Normal = Default
	}
}
namespace MELTAZA.LANLEBEX.Core
{
	[Obsolete("Class still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.")]
	public static class DIProvider
	{
		/// <summary>
		/// Null until Init is called. Init may be called again and simply replaces the container
		/// for all later static lookups.
		/// </summary>
		public static IDependencyRegistrationContainer Container { get; private set; }

		public static void Init(IDependencyRegistrationContainer diContainer)
		{
			Container = diContainer;
		}
	}
}
namespace MELTAZA.LANLEBEX.Core.Utilities
{

	/// <summary>
	/// Carries one immutable value set at construction; the two-argument form adds a second one.
	/// </summary>
	public class EventArgs<TArgument>
		: EventArgs
	{
		public TArgument Argument
		{
			get;
		}

		public EventArgs(TArgument argument)
		{
			Argument = argument;
		}
	}

	public class EventArgs<TArgument1, TArgument2>
		: EventArgs<TArgument1>
	{
		public TArgument2 Argument2
		{
			get;
		}

		public EventArgs(TArgument1 argument1, TArgument2 argument2)
			: base(argument1)
		{
			Argument2 = argument2;
		}
	}

	[Obsolete("Class still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.")]
	public class OBRelayCommand : System.Windows.Input.ICommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public OBRelayCommand(Action execute)
			: this(execute, null)
		{
		}

		public OBRelayCommand(Action execute, Func<bool> canExecute)
		{
			if (execute == null) throw new ArgumentNullException(nameof(execute));
			_execute = execute;
			if (canExecute != null)
			{
				_canExecute = canExecute;
			}
		}

		public event EventHandler CanExecuteChanged;

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanExecute(object parameter)
		{
			// Without a predicate the command can always execute.
			return _canExecute == null ? true : _canExecute();
		}

		public virtual void Execute(object parameter)
		{
			// CanExecute is checked again here, so calling Execute directly still respects the
			// predicate.
			if (CanExecute(parameter) && _execute != null)
			{
				_execute();
			}
		}
	}

	[Obsolete("Class still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.")]
	public class OBRelayCommand<T> : System.Windows.Input.ICommand
	{
		private readonly Action<T> _execute;
		private readonly Func<T, bool> _canExecute;

		public OBRelayCommand(Action<T> execute)
			: this(execute, null, false)
		{
		}

		public OBRelayCommand(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false)
		{
			if (execute == null) throw new ArgumentNullException(nameof(execute));
			_execute = execute;
			if (canExecute != null)
			{
				_canExecute = canExecute;
			}
		}

		public event EventHandler CanExecuteChanged;

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanExecute(object parameter)
		{
			if (_canExecute == null)
				return true;
			// A null parameter for a value type T is evaluated as default(T). For T = int, the
			// predicate receives 0.
			if (parameter == null && typeof(T).IsValueType)
				return
					_canExecute(default(T));
			// A parameter of another type yields false instead of an InvalidCastException.
			return (parameter == null || parameter is T) && _canExecute((T)parameter);
		}

		public virtual void Execute(object parameter)
		{
			var param = parameter;
			// IConvertible values of another type are converted first, using the current culture.
			// For example, "5" with T = int becomes 5. Convert.ChangeType throws when the value
			// cannot be converted, such as "abc" to int.
			if (parameter != null && parameter.GetType() != typeof(T) && parameter is IConvertible)
			{
				param = Convert.ChangeType(parameter, typeof(T), null);
			}
			if (CanExecute(param) && _execute != null)
			{
				// For a value type T a null parameter executes with default(T), matching
				// CanExecute. For a reference type it is passed as null.
				if (param == null)
				{
					if (typeof(T).IsValueType)
						_execute(default(T));
					else
						_execute((T)param);
				}
				else
					_execute((T)param);

			}
		}
	}
}
namespace MELTAZA.LANLEBEX.Core.Trace
{

	public sealed class BinaryToStringConverter
	{
		public enum ConversionMode
		{
			/// <summary>
			/// The value set indicates that the format of conversion should be plain text.
			/// </summary>
			Text,
			/// <summary>
			/// The value set indicates that the format of conversion should be in hexadecimal
			/// code.
			/// </summary>
			Hexadecimal
		}

		public BinaryToStringConverter()
		{
		}

		/// <summary>
		/// Converts the given byte-array to a hexadecimal string representation.
		/// The result will be formatted in a typical hex-dump structure, that
		/// means that 16 hexadecimal codes are stringified in one line.
		/// </summary>
		/// <returns>The hexadecimal string representation.</returns>
		/// <param name="bytes">Bytes contained in an array that is used for conversion.</param>
		private string ToHexadecimal(byte[] bytes)
		{
			var sb = new StringBuilder();
			var counter = 0;
			// Two uppercase hex digits per byte, with a line break after every 16 bytes. 20 bytes
			// give one line of 32 characters, a break, then 8 characters; there is no trailing
			// break unless the count is a multiple of 16. An empty array gives an empty string.
			foreach (var b in bytes)
			{
				sb.Append((b & 0xFF).ToString("X2"));
				counter++;
				if ((counter % 16).Equals(0))
					// Linebreak after 16 columns
					sb.AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts the given bytes to a string (with a specifiable format). For valid format
		/// types see <see cref="ConversionMode"/>.
		/// </summary>
		/// <returns>The string representation.</returns>
		/// <param name="bytes">Bytes contained in an array that is used for conversion.</param>
		/// <param name="mode">The conversion format mode.</param>
		public string ToString(byte[] bytes, ConversionMode mode)
		{
			if (bytes == null)
				throw new ArgumentNullException(nameof(bytes));

			string result = null;
			// A mode outside the enum returns null rather than throwing.
			switch (mode)
			{
				case ConversionMode.Text:
					result = ToText(bytes);
					break;
				case ConversionMode.Hexadecimal:
					result = ToHexadecimal(bytes);
					break;
			}
			return result;
		}

		/// <summary>
		/// Converts the given bytes to a text string.
		/// </summary>
		/// <returns>The textual representation.</returns>
		/// <param name="bytes">Bytes contained in an array that is used for conversion.</param>
		private string ToText(byte[] bytes)
		{
			var sb = new StringBuilder();
			// Every byte becomes exactly one character. Values from 32 to 127 inclusive are kept
			// as that character and all others become '.', so the output length always equals the
			// input length.
			foreach (var b in bytes)
			{
				/* Only ASCII characters, between 32 and 127 are
						 * human readable. In case of an unreadable character
						 * we append substitute char (46 ... dot).
						 */
				var c = (char)(b < 32 || b > 127 ? 46 : b);
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts the given byte-array to a hexadecimal string representation.
		/// </summary>
		/// <returns>The string representation.</returns>
		/// <param name="bytes">Bytes contained in the array that is used for conversion.</param>
		public static string ByteArrayToHexDump(byte[] bytes)
		{
			return new BinaryToStringConverter().ToString(bytes, ConversionMode.Hexadecimal);
		}

		/// <summary>
		/// Converts the given bytes to a string as the text representation.
		/// </summary>
		/// <returns>The string representation.</returns>
		/// <param name="bytes">Bytes contained in the array that is used for conversion.</param>
		public static string ByteArrayToString(byte[] bytes)
		{
			return new BinaryToStringConverter().ToString(bytes, ConversionMode.Text);
		}
	}

	public sealed class LogMessageComposer
	{
		/// <summary>
		/// Composes a given message with a specified tag and type to a
		/// standardized new string.
		/// </summary>
		/// <returns>The composed new and standardized string.</returns>
		/// <param name="tag">The module-specific, local tag which is to be prefixed.</param>
		/// <param name="message">The containing log message.</param>
		/// <param name="type">The type of the actual message.</param>
		public string Compose(string tag, string message, LogMessageType type)
		{
			// A null or empty message composes to null, whatever the tag.
			if (string.IsNullOrEmpty(message))
				return null;

			var prefix = GetPrefixForMessageType(type);
			var actualTag = !string.IsNullOrEmpty(tag) ? tag + " " : string.Empty;
			// Example: tag "Net", message "hello", Info gives "Net [I]: hello". With an empty tag
			// it gives "[I]: hello".
			return actualTag + "[" + prefix + "]: " + message;
		}

		/// <summary>
		/// Cumulates a given cache with a new standardized composed log message.
		/// </summary>
		/// <returns>The newly cumulated cache.</returns>
		/// <param name="tag">The module-specific, local tag which is to be prefixed.</param>
		/// <param name="message">The containing log message.</param>
		/// <param name="cache">The cache where the composed string is to be  appended to.</param>
		/// <param name="type">The type of the actual message.</param>
		public string Compose(string tag, string message, string cache, LogMessageType type)
		{
			string result = null;
			if (cache != null)
				result = cache + Compose(tag, message, type) + "\r\n";
			return result;
		}

		/// <summary>
		/// Composes a message of a specified exception in a standardized way.
		/// </summary>
		/// <returns>The composed message.</returns>
		/// <param name="ex">Exception.</param>
		public string ComposeFromException(Exception ex)
		{
			string result = null;
			if (ex != null)
				result = string.Format("Exception: {0}", ex);
			return result;
		}

		/// <summary>
		/// Composes a message with information of a <see cref="MethodBase"/>
		/// in a standardized way.
		/// </summary>
		/// <returns>A composed message containing method related information.</returns>
		/// <param name="methodInfo">The method whose information should be logged.</param>
		/// <param name="additionalInfo">An additional string to append to the resulting message string.</param>
		public string ComposeFromMethodInfo(System.Reflection.MethodBase methodInfo, string additionalInfo)
		{
			if (methodInfo == null)
				return null;

			// DeclaringType can be null for some methods, in which case the brackets stay empty,
			// for example "Method: <<Void Foo()>> in []".
			var declaringTypeName = methodInfo.DeclaringType?.FullName ?? string.Empty;

			var actualAdditionalInfo = !string.IsNullOrEmpty(additionalInfo) ? " " + additionalInfo : string.Empty;
			return string.Format("Method: <<{0}>> in [{1}]{2}", methodInfo, declaringTypeName, actualAdditionalInfo);
		}

		/// <summary>
		/// Composes a message with method name information in a standardized way.
		/// </summary>
		/// <returns>A composed message containing method related information.</returns>
		/// <param name="methodName">The method's name whose information should be logged.</param>
		public string ComposeFromMethodName(string methodName)
		{
			string result = null;
			if (!string.IsNullOrEmpty(methodName))
				result = "Method: " + methodName;
			return result;
		}

		/// <summary>
		/// Gets the prefix for a specific <see cref="LogMessageType"/>.
		/// </summary>
		/// <returns>The prefix for the specific message type.</returns>
		/// <param name="messageType">Message type that should be used to get the prefix.</param>
		private string GetPrefixForMessageType(LogMessageType messageType)
		{
			// An unlisted message type yields an empty prefix, as in "Net []: hello".
			var result = string.Empty;
			switch (messageType)
			{
				case LogMessageType.Debug:
					result = "D";
					break;
				case LogMessageType.Error:
					result = "E";
					break;
				case LogMessageType.Info:
					result = "I";
					break;
				case LogMessageType.Warning:
					result = "W";
					break;
			}
			return result;
		}
	}

	public sealed class LogTagManager
	{
		#region Properties

		/// <summary>
		/// Global, application-wide default tag.
		/// </summary>
		public string GlobalTag { get; private set; }

		/// <summary>
		/// List of tags to that are used as log output filters.
		/// </summary>
		private List<string> Filters { get; } = new List<string>();
		#endregion

		public LogTagManager(string defaultTag)
		{
			// GlobalTag must never be empty, because IsGlobalTagEnabled passes it to IsTagEnabled,
			// which throws on empty.
			if (string.IsNullOrEmpty(defaultTag))
				throw new ArgumentNullException(nameof(defaultTag));

			GlobalTag = defaultTag;
		}

		/// <summary>
		/// Adds the specified tags to filter. These filters will block all incoming
		/// tags that contain one of the specified filters.
		/// If null is passed no filter will be added.
		/// </summary>
		/// <param name="filters">A list of tags.</param>
		public void AddFilters(params string[] filters)
		{
			if (filters == null)
				return;

			// Duplicates are skipped so that the single Remove in RemoveFilters always takes a
			// filter out completely.
			foreach (var filter in filters)
				if (!string.IsNullOrEmpty(filter))
					if (!Filters.Contains(filter))
						Filters.Add(filter);
		}

		/// <summary>
		/// Clears the complete current list of blocking tag filters.
		/// </summary>
		public void ClearFilters()
		{
			Filters.Clear();
		}

		/// <summary>
		/// Returns a filtered, true tag or null if given tag should be blocked. If replaceWithGlobalTag is true,
		/// the GlobalTag-property will be returned if given tag is either empty or null. If replaceWithGlobalTag is
		/// false an empty string will be returned in that case.
		/// </summary>
		/// <returns>The actual tag.</returns>
		/// <param name="tag">The tag to be filtered.</param>
		/// <param name="replaceWithGlobalTag">
		/// If set to <c>true</c> replace with global tag if tag-parameter
		/// is null or empty.
		/// </param>
		public string GetActualTag(string tag, bool replaceWithGlobalTag)
		{
			// Result is null when the tag is blocked (callers then drop the message). Otherwise it
			// is the tag itself, GlobalTag for an empty tag when replacement is requested, or an
			// empty string when it is not.
			string result = null;

			if (!string.IsNullOrEmpty(tag))
			{
				if (IsTagEnabled(tag))
					result = tag;
			}
			else if (replaceWithGlobalTag)
			{
				if (IsGlobalTagEnabled())
					result = GlobalTag;
			}
			else
				result = string.Empty;

			return result;
		}

		public bool IsGlobalTagEnabled()
		{
			return IsTagEnabled(GlobalTag);
		}

		/// <summary>
		/// Determines whether the given tag is not blocked by any added filter.
		/// </summary>
		/// <returns><c>true</c> if the given tag is enabled; otherwise, <c>false</c>.</returns>
		/// <param name="tag">The tag to check.</param>
		public bool IsTagEnabled(string tag)
		{
			// Only non-empty tags reach this from GetActualTag, and GlobalTag can never be empty
			// because the constructor and SetGlobalTag reject empty values. So callers within this
			// class never hit the throw.
			if (string.IsNullOrEmpty(tag))
				throw new ArgumentNullException(nameof(tag));

			var result = true;

			foreach (var filter in Filters)
			{
				// Filters match by ordinal, case-sensitive substring. A filter "Net" blocks "Net",
				// "Network" and "MyNet", but not "net".
				if (tag.Contains(filter))
				{
					result = false;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Removes the specified tag filters. A given filter that was not added
		/// before or is empty will be ignored.
		/// </summary>
		/// <param name="filters">The tag of the filter that should be removed.</param>
		public void RemoveFilters(params string[] filters)
		{
			if (filters == null)
				return;

			foreach (var tag in filters)
				if (!string.IsNullOrEmpty(tag))
					Filters.Remove(tag);
		}

		/// <summary>
		/// Sets a new global tag for the whole application. It will be applied
		/// to all new logs which do not have a module-specific tag specified.
		/// </summary>
		/// <param name="globalTag">The new global tag.</param>
		public void SetGlobalTag(string globalTag)
		{
			// Null or empty is ignored to keep GlobalTag non-empty.
			if (!string.IsNullOrEmpty(globalTag))
				GlobalTag = globalTag;
		}
	}

	[Obsolete("Class still available for legacy application, this will be removed in future versions of the library. Use ITrace instead. See project documentation for more details.")]
	public sealed class OBTrace
	{
		static ITrace _internalTrace;
		static ITrace Trace
		{
			get
			{
				// The first non-null ITrace is kept for the life of the process. A later
				// DIProvider.Init with another container does not change the trace used here.
				if (_internalTrace == null)
				{
					_internalTrace = DIProvider.Container.Resolve<ITrace>();
				}

				// A null resolution is not cached, so each access retries the resolve and throws
				// until an ITrace is registered.
				if (_internalTrace == null)
				{
					throw new NotSupportedException($"{nameof(OBTrace)} needs {nameof(ITrace)} registered in {nameof(DIProvider)}");
				}

				return _internalTrace;

			}
		}

		public static bool IsLoggingGloballyCached
		{
			get { return Trace.IsLoggingGloballyCached; }
		}

		public static bool IsLoggingGloballyEnabled
		{
			get { return Trace.IsLoggingGloballyEnabled; }
		}

		[Obsolete("Method will be removed, use ITrace.AddTagFilter instead." +
			"This will be removed in future versions of the library", false)]
		public static void AddTagFilter(params string[] filter)
		{
			Trace.AddTagFilters(filter);
		}

		[Obsolete("Method will be removed, use ITrace.LogMethodFullName instead." +
			"This will be removed in future versions of the library", false)]
		public static void AutoLogMethod(string additionalInfo = null, string localTag = null)
		{
			Trace.AutoLogMethod(additionalInfo, localTag);
		}

		[Obsolete("Method will be removed, use BinaryToStringConverter.ByteArrayToHexDump instead." +
			"This will be removed in future versions of the library", false)]
		public static string ByteArrayToHexDump(byte[] bytes)
		{
			return BinaryToStringConverter.ByteArrayToHexDump(bytes);
		}

		[Obsolete("Method will be removed, use BinaryToStringConverter.ByteArrayToString instead." +
			"This will be removed in future versions of the library", false)]
		public static string ByteArrayToString(byte[] bytes)
		{
			return BinaryToStringConverter.ByteArrayToString(bytes);
		}

		[Obsolete("Method will be removed, use ITrace.RemoveTagFilters instead." +
			"This will be removed in future versions of the library", false)]
		public static void ClearTagFilter(string filter = null)
		{
			// A null or empty filter clears all filters (see RemoveTagFilters).
			Trace.RemoveTagFilters(filter);
		}

		[Obsolete("Method will be removed, use ITrace.SetIsLoggingGloballyCached instead." +
			"This will be removed in future versions of the library", false)]
		public static void EnableChachedOutput(bool isEnabled)
		{
			Trace.SetIsLoggingGloballyCached(isEnabled);
		}

		[Obsolete("Method will be removed, use ITrace.SetIsLoggingGloballyEnabled instead." +
			"This will be removed in future versions of the library", false)]
		public static void GlobalDisableOutput(bool isDisabled)
		{
			// Inverts the flag: true here means logging is switched off.
			Trace.SetIsLoggingGloballyEnabled(!isDisabled);
		}

		[Obsolete("Method will be removed, use ITrace.LogError instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogError(string message, string localTag = null)
		{
			Trace.LogError(message, localTag);
		}

		[Obsolete("Method will be removed, use ITrace.LogException instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogException(Exception ex, string localTag = null)
		{
			Trace.LogException(ex, localTag);
		}

		[Obsolete("Method will be removed, use ITrace.LogInfo instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogInfo(string message, string localTag = null)
		{
			Trace.LogInfo(message, localTag);
		}

		[Obsolete("Method will be removed, use ITrace.LogLine instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogLine(string message, string localTag = null)
		{
			Trace.LogLine(message, localTag);
		}

		[Obsolete("Method will be removed, use ITrace.LogMethodName instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogMethod([CallerMemberName] string methodName = null, string localTag = null)
		{
			Trace.LogMethodName(methodName, localTag);
		}

		[Obsolete("Method will be removed, use ITrace.LogWarning instead." +
			"This will be removed in future versions of the library", false)]
		public static void LogWarning(string message, string localTag = null)
		{
			Trace.LogWarning(message, localTag);
		}

		public static void SetGlobalTag(string globalTag)
		{
			Trace.SetGlobalTag(globalTag);
		}
	}

	public abstract class OBTraceBase
		: ITrace
	{
		#region Properties

		public bool IsLoggingGloballyCached
		{
			get; private set;
		}

		public bool IsLoggingGloballyEnabled
		{
			get; private set;
		} = true;

		protected LogMessageComposer Composer { get; } = new LogMessageComposer();

		private string CachedOutput
		{
			get;
			set;
		} = string.Empty;

		/// <summary>
		/// Drives the cache flush every 3 seconds. The timer is only enabled while caching is on
		/// (see SetIsLoggingGloballyCached).
		/// </summary>
		private Timer.ITimer OutputTimer
		{
			get;
		} = new Timer.OBTimer(TimeSpan.FromSeconds(3));

		/// <summary>
		/// Until SetGlobalTag is called, untagged messages and every cache flush are logged under
		/// "OBTraceBase".
		/// </summary>
		protected LogTagManager Tags { get; } = new LogTagManager(nameof(OBTraceBase));

		#endregion

		#region Contract

		[Obsolete("Renamed to Log. This will be removed in future versions of the library", false)]
		public abstract void Output(string tag, string message, LogMessageType type);
		/// <summary>
		/// This method should be overridden by native/platform-specific inheriting trace classes. In that method you should implement the
		/// native/platform-specific trace log.
		/// </summary>
		/// <param name="tag">Tag.</param>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		public abstract void Log(string tag, string message, LogMessageType type);

		/// <summary>
		/// Logs the given method informations directly to <see cref="Log(string, string, LogMessageType)"/>. This can be used
		/// if it is wanted that methods are logged even if logging is cached. This method can be treated as a faster alternative
		/// way to the standard LogMethod-method.
		/// </summary>
		/// <param name="additionalInfo">Some additional information to log.</param>
		/// <param name="tag">Module-related tag which is to be prefixed.</param>
		[Obsolete("Method will be removed, use LogMethodFullName instead. This will be removed in future versions of the library", false)]
		public abstract void LogMethod(string additionalInfo, string tag);
		#endregion

		#region ITrace implementation

		/// <summary>
		/// Adds the specified tags to filter. These filters will block all incoming
		/// tags that contain one of the specified filters.
		/// If null is passed no filter will be added.
		/// </summary>
		/// <param name="filter">A single or several tag filters.</param>
		[Obsolete("Renamed to AddTagFilters. This will be removed in future versions of the library", false)]
		public void AddTagFilter(params string[] filter)
		{
			AddTagFilters(filter);
		}

		public void AddTagFilters(params string[] filters)
		{
			Tags.AddFilters(filters);
		}

		/// <summary>
		/// Logs the method and class name from which it was called.
		/// </summary>
		/// <param name="additionalInfo">Some additional information to log.</param>
		/// <param name="localTag">Local tag.</param>
		[Obsolete("Renamed to LogMethodFullName. This will be removed in future versions of the library", false)]
		public void AutoLogMethod(string additionalInfo = null, string localTag = null)
		{
			LogMethodFullName(additionalInfo, localTag);
		}

		public void LogMethodFullName(string additionalInfo = null, string localTag = null)
		{
			if (!IsLoggingGloballyEnabled)
				return;

			var tag = Tags.GetActualTag(localTag, true);
			if (tag == null)
				return;

			// Frame 1 is the method that called LogMethodFullName directly. Any wrapper placed
			// between the real caller and this method (such as AutoLogMethod) becomes the logged
			// method. This path writes straight to Log and skips the cache, so it appears
			// immediately even in cached mode.
			var frame = new System.Diagnostics.StackTrace().GetFrame(1);
			var message = Composer.ComposeFromMethodInfo(frame?.GetMethod(), additionalInfo);

			Log(tag, message, LogMessageType.Debug);
		}

		public void LogMethodName([CallerMemberName]string methodName = null, string localTag = null)
		{
			Output(Composer.ComposeFromMethodName(methodName), LogMessageType.Debug, localTag);
		}

		/// <summary>
		/// Removes the specified tag filter. The given filter must have been added
		/// before. If no filter is specified the complete filter list will be cleared.
		/// </summary>
		/// <param name="filter">The tag of the filter that should be removed.</param>
		[Obsolete("Renamed to RemoveTagFilters. This will be removed in future versions of the library", false)]
		public void ClearTagFilter(string filter = null)
		{
			RemoveTagFilters(filter);
		}

		public void RemoveTagFilters(params string[] filters)
		{
			// A null array, or one holding only null or empty entries, clears every filter.
			// ClearTagFilter() with no argument therefore removes all filters, not none.
			if (filters != null && filters.Any(filter => !string.IsNullOrEmpty(filter)))
				Tags.RemoveFilters(filters);
			else
				Tags.ClearFilters();
		}

		[Obsolete("Renamed to SetIsLoggingGloballyCached. This will be removed in future versions of the library", false)]
		public void EnableChachedOutput(bool isEnabled)
		{
			SetIsLoggingGloballyCached(isEnabled);
		}

		public void SetIsLoggingGloballyCached(bool isCached)
		{
			// Returning early on an unchanged value keeps the Elapsed handler subscribed at most
			// once. A second subscription would survive a single unsubscribe.
			if (IsLoggingGloballyCached.Equals(isCached))
				return;

			IsLoggingGloballyCached = isCached;
			if (IsLoggingGloballyCached)
				OutputTimer.Elapsed += OutputTimer_Elapsed;
			else
				OutputTimer.Elapsed -= OutputTimer_Elapsed;
			// Enabling the timer starts its metronome; disabling stops it. Text still in
			// CachedOutput when caching is turned off is not flushed. It stays there until caching
			// is enabled again and the timer elapses.
			OutputTimer.IsEnabled = IsLoggingGloballyCached;
		}

		[Obsolete("Renamed to SetIsLoggingGloballyEnabled (inverted bool!). This will be removed in future versions of the library", false)]
		public void GlobalDisableOutput(bool isDisabled)
		{
			SetIsLoggingGloballyEnabled(!isDisabled);
		}

		public void SetIsLoggingGloballyEnabled(bool isEnabled)
		{
			IsLoggingGloballyEnabled = isEnabled;
		}

		public void LogError(string message, string localTag = null)
		{
			Output(message, LogMessageType.Error, localTag);
		}

		public void LogException(Exception ex, string localTag = null)
		{
			LogError(Composer.ComposeFromException(ex), localTag);
		}

		public void LogInfo(string message, string localTag = null)
		{
			Output(message, LogMessageType.Info, localTag);
		}

		public void LogLine(string message, string localTag = null)
		{
			Output(message, LogMessageType.Debug, localTag);
		}

		public void LogWarning(string message, string localTag = null)
		{
			Output(message, LogMessageType.Warning, localTag);
		}

		/// <summary>
		/// Single gate for every message level. Nothing is logged while logging is globally
		/// disabled, and filtered tags come back from GetActualTag as null and are dropped. In
		/// cached mode the composed line is appended to CachedOutput instead of going to Log, so it
		/// appears only when the timer flushes.
		/// </summary>
		private void Output(string message, LogMessageType type, string localTag = null)
		{
			if (!IsLoggingGloballyEnabled)
				return;

			if (IsLoggingGloballyCached)
			{
				// Passing false means an untagged message gets an empty tag here rather than
				// GlobalTag. The whole cache is later logged once under GlobalTag, so each line
				// does not repeat it. For example, LogInfo("up") appends "[I]: up\r\n" but
				// LogInfo("up", "Net") appends "Net [I]: up\r\n".
				var tag = Tags.GetActualTag(localTag, false);
				if (tag != null)
					CachedOutput = Composer.Compose(tag, message, CachedOutput, type);
			}
			else
			{
				var tag = Tags.GetActualTag(localTag, true);
				if (tag != null)
					Log(tag, message, type);
			}
		}

		private void ProcessCachedOutput()
		{
			// The cache is emptied whether or not it was logged. Text cached while logging was
			// disabled, or while the global tag is filtered, is discarded at the next tick.
			// Resetting to string.Empty rather than null is needed because Compose returns null
			// for a null cache, which would stop all further caching.
			if (!string.IsNullOrEmpty(CachedOutput) && IsLoggingGloballyEnabled &&
				Tags.IsGlobalTagEnabled())
				Log(Tags.GlobalTag, CachedOutput, LogMessageType.Debug);

			// set cached-temporary output to a new and empty string:
			CachedOutput = string.Empty;
		}

		public void SetGlobalTag(string globalTag)
		{
			Tags.SetGlobalTag(globalTag);
		}

		private void OutputTimer_Elapsed(object sender, EventArgs e)
		{
			ProcessCachedOutput();
		}
		#endregion
	}
}
namespace MELTAZA.LANLEBEX.Core.Timer
{
	/// <summary>
	/// Represents a mechanism for delayed-signaling by repeatedly waiting for an interval of time, triggering
	/// the signal and then awaiting again until stopped.
	/// </summary>
	[Obsolete("The timing mechanism of this metronome is deprecated. It should only be used if retrieving a platform-specific" +
		" mechanism via IoC is not an option.")]
	internal sealed class DelayMetronome
		: Utilities.IDisposedAware, IDisposable, IMetronome
	{
		#region Events

		public event EventHandler<ElapsingEventArgs> Elapsing;

		#endregion

		#region Lifecycle

		public DelayMetronome()
		{
		}

		/// <summary>
		/// Runs only if Dispose was never called, since Dispose suppresses finalization.
		/// </summary>
		~DelayMetronome()
		{
			Dispose(false);
		}

		#endregion

		#region Properties

		private CancellationTokenSource Cancellation
		{
			get;
			set;
		}

		public bool IsDisposed
		{
			get;
			private set;
		}

		#endregion

		#region Methods

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// From the finalizer only the token source is released, without cancelling. From Dispose
		/// the loop is cancelled first via HoldOn, which must run before IsDisposed is set because
		/// HoldOn returns early on a disposed instance.
		/// </summary>
		private void Dispose(bool isDisposing)
		{
			if (IsDisposed) return;
			if (isDisposing)
				HoldOn();
			else
				Cancellation?.Dispose();
			IsDisposed = true;
		}

		public void HoldOn()
		{
			// Safe to call repeatedly or before Run. Setting Cancellation to null makes later
			// calls no-ops.
			if (IsDisposed || Cancellation == null) return;
			if (!Cancellation.IsCancellationRequested)
				Cancellation.Cancel();
			Cancellation.Dispose();
			Cancellation = null;
		}

		/// <summary>
		/// Interval is measured from the end of one handler run to the start of the next delay,
		/// because the Elapsing run is awaited. With a 3 s interval and a 0.5 s handler, ticks
		/// arrive about 3.5 s apart. Handlers run on a thread-pool thread, never on the UI thread.
		/// </summary>
		private async void OnRun(TimeSpan interval, CancellationToken token)
		{
			// Any exception ends the loop silently. That includes the TaskCanceledException from
			// Task.Delay after HoldOn and anything thrown by an Elapsing handler. After that, no
			// more ticks occur until Run is called again.
			try
			{
				while (!token.IsCancellationRequested)
				{
					await Task.Delay(interval, token).ConfigureAwait(false);
					// Rechecked after the delay so that a HoldOn arriving during the wait does not
					// produce one last tick.
					if (!token.IsCancellationRequested)
						await Task.Run(() => RaiseElapsing(DateTime.Now), token);
				}
			}
			catch (Exception)
			{
			}
		}

		private void RaiseElapsing(DateTime signalTime)
		{
			Elapsing?.Invoke(this, new ElapsingEventArgs(signalTime));
		}

		public async void Run(TimeSpan interval)
		{
			// Only exactly zero is rejected. A negative interval is accepted and turned positive
			// by Duration(), so -2 s runs as 2 s.
			if (interval.Equals(TimeSpan.Zero))
				throw new ArgumentException("The duration of the elapsing-interval must exceed 0 seconds", nameof(interval));
			if (IsDisposed) return;
			// Cancels and releases any loop still running, so one metronome never drives two loops
			// at once.
			HoldOn();

			var cancellation = new CancellationTokenSource();
			Cancellation = cancellation;
			var token = cancellation.Token;
			await Task.Run(() => OnRun(interval.Duration(), token));
		}

		#endregion

	}

	/// <summary>
	/// Provides data for the Elapsed event of the OBTimer Class.
	/// </summary>
	public class ElapsedEventArgs
		: ElapsingEventArgs
	{
		/// <summary>
		/// Gets the Interval between the two Elapsed events .
		/// </summary>
		public TimeSpan SignalInterval { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ElapsedEventArgs"/> class.
		/// </summary>
		/// <param name="signalTime">The time the event was raised.</param>
		/// <param name="signalInterval">Interval betwwen the two Elapsed events .</param>
		public ElapsedEventArgs(DateTime signalTime, TimeSpan signalInterval)
			: base(signalTime)
		{
			SignalInterval = signalInterval;
		}
	}

	/// <summary>
	/// Provides data for the Elapsing event of the <see cref="DelayMetronome"/> class.
	/// </summary>
	public class ElapsingEventArgs
		: EventArgs
	{
		/// <summary>
		/// Gets the time the event was raised.
		/// </summary>
		public DateTime SignalTime { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ElapsingEventArgs"/> class.
		/// </summary>
		/// <param name="signalTime">The time the event was raised.</param>
		public ElapsingEventArgs(DateTime signalTime)
		{
			SignalTime = signalTime;
		}
	}
	/// <summary>
	/// Represents a mechanism for raising a recurring event at user-defined intervals.
	/// </summary>
	/// <seealso cref="IMetronome"/>
	[Obsolete("Class still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.")]
	public sealed class OBTimer
		: TimerBase
	{
		#region Lifecycle

		public OBTimer()
		{
		}

		[Obsolete("The timing mechanism that you can specify in this constructor is deprecated. It should only be used if retrieving a platform-specific" +
			" mechanism via IoC is not an option, otherwise use 'OBTimer()' or 'OBTimer(TimeSpan)' and register a platform-specific 'IMetronomeFactory'" +
			" with your IoC-Container.")]
		public OBTimer(bool isUsingPortableTiming)
		{
			IsUsingPortableTiming = isUsingPortableTiming;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OBTimer"/> class.
		/// </summary>
		/// <param name="interval"> The duration of the elapsing-interval.</param>
		/// <exception cref="ArgumentException">Exception is thrown if interval equals to zero seconds.</exception>
		public OBTimer(TimeSpan interval)
			: base(interval)
		{
		}

		[Obsolete("The timing mechanism that you can specify in this constructor is deprecated. It should only be used if retrieving a platform-specific" +
			" mechanism via IoC is not an option, otherwise use 'OBTimer()' or 'OBTimer(TimeSpan)' and register a platform-specific 'IMetronomeFactory'" +
			" with your IoC-Container.")]
		public OBTimer(TimeSpan interval, bool isUsingPortableTiming)
			: base(interval)
		{
			IsUsingPortableTiming = isUsingPortableTiming;
		}
		#endregion

		#region Properties

		public bool IsUsingPortableTiming { get; }

		#endregion

		#region TimerBase implementation

		protected override IMetronome CreateMetronome()
		{
			// Portable timing uses the in-library DelayMetronome. Otherwise the metronome comes
			// from an IMetronomeFactory registered in DIProvider. This runs on the first start,
			// not at construction.
			IMetronome result = null;
			if (IsUsingPortableTiming)
				result = new DelayMetronome();
			else
				try
				{
					// Any failure here is reported as InvalidOperationException with the original
					// as inner exception. That includes DIProvider not initialised, a missing
					// factory, or a failing Create.
					result = DIProvider.Container.Resolve<IMetronomeFactory>().Create();
				}
				catch (Exception ex)
				{
					throw new InvalidOperationException("An implementation of 'IMetronome' couldn't have been retrieved", ex);
				}

			return result;
		}

		#endregion
	}
	/// <summary>
	/// Represents a mechanism for raising a recurring event at user-defined intervals.
	/// </summary>
	public abstract class TimerBase
		: ITimer, Utilities.IDisposedAware, IDisposable
	{
		#region Events

		public event EventHandler<ElapsedEventArgs> Elapsed;

		#endregion

		#region Constants

		/// <summary>
		/// Milliseconds, so a timer built without an interval ticks every 1 s.
		/// </summary>
		private const double DEFAULT_INTERVAL = 1000;

		private const string ZERO_INTERVAL_EXCEPTION_MESSAGE =
			"The duration of the elapsing-interval must exceed 0 seconds";

		#endregion

		private ReaderWriterLockSlim LockSlim
		{
			get;
		} = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		#region Lifecycle

		/// <summary>
		/// Initializes a new instance of the <see cref="TimerBase"/> class.
		/// </summary>
		protected TimerBase()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimerBase"/> class.
		/// </summary>
		/// <param name="interval"> The duration of the elapsing-interval.</param>
		public TimerBase(TimeSpan interval)
		{
			if (Interval.Equals(TimeSpan.Zero))
				throw new ArgumentException(ZERO_INTERVAL_EXCEPTION_MESSAGE, nameof(interval));
			Interval = interval;
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="TimerBase"/> class.
		/// </summary>
		~TimerBase()
		{
			DisposeInternal();
		}

		#endregion

		#region Methods

		protected abstract IMetronome CreateMetronome();

		public void Dispose()
		{
			DisposeInternal();
			GC.SuppressFinalize(this);
		}

		private void DisposeInternal()
		{
			if (IsDisposed) return;
			// Disabling first stops the metronome before it is disposed. The lock is disposed last
			// because the IsEnabled setter above still uses it.
			IsEnabled = false;
			if (Metronome != null)
			{
				Metronome.Elapsing -= Metronome_Elapsing;
				Metronome.Dispose();
				Metronome = null;
			}
			LockSlim.Dispose();
			IsDisposed = true;
		}

		private TValue GetValueSynchronized<TValue>(ref TValue storage)
			where TValue : struct
		{
			LockSlim.EnterReadLock();
			try
			{
				return storage;
			}
			finally
			{
				LockSlim.ExitReadLock();
			}
		}

		private void RaiseElapsed(ElapsingEventArgs e)
		{
			// Reports the interval in force at the moment of raising, which may differ from the
			// one the tick was started with if Interval was changed meanwhile.
			if (e != null)
				Elapsed?.Invoke(this, new ElapsedEventArgs(e.SignalTime, Interval));
		}

		/// <summary>
		/// Resets the metronome in order to remain the configuration you defined before using a specific Timer-constructor.
		/// Resetting an unstarted interval-metronome will start it.
		/// </summary>
		public void Reset()
		{
			if (IsDisposed)
				return;
			// Toggling forces a real change for each assignment, so the metronome is stopped and
			// started again even if it was already running.
			IsEnabled = false;
			IsEnabled = true;
		}

		private void SetValueSynchronized<TValue>(ref TValue storage, ref TValue value)
			where TValue : struct
		{
			LockSlim.EnterUpgradeableReadLock();
			try
			{
				// Assigning the current value does nothing. Setting IsEnabled to true on a running
				// timer does not restart it, which is why Reset goes through false first.
				if (IsDisposed || storage.Equals(value))
					return;

				LockSlim.EnterWriteLock();
				try
				{
					storage = value;
				}
				finally
				{
					LockSlim.ExitWriteLock();
				}

				// Every effective change to Interval or IsEnabled ends here. An enabled timer is
				// restarted so a new interval takes effect at once.
				if (IsEnabled)
					Start();
				else
					Stop();
			}
			finally
			{
				LockSlim.ExitUpgradeableReadLock();
			}
		}
		#endregion

		#region ITimer implementation
		private TimeSpan interval = TimeSpan.FromMilliseconds(DEFAULT_INTERVAL);

		/// <summary>
		/// Gets or sets the duration of the elapsing-interval. Setting a new value will also restart
		/// the timer if it is enabled.
		/// </summary>
		public TimeSpan Interval
		{
			get
			{
				return GetValueSynchronized(ref interval);
			}
			set
			{
				SetValueSynchronized(ref interval, ref value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this timer has alrady been disposed.
		/// </summary>
		/// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
		public bool IsDisposed
		{
			get; private set;
		}

		private bool isEnabled;

		/// <summary>
		/// Gets or sets a value indicating whether this timer is currently enabled and thus raising
		/// events on every elapsing-interval.
		/// </summary>
		/// <value><c>true</c> if is enabled; otherwise, <c>false</c>.</value>
		public bool IsEnabled
		{
			get
			{
				return GetValueSynchronized(ref isEnabled);
			}
			set
			{
				SetValueSynchronized(ref isEnabled, ref value);
			}
		}

		private IMetronome Metronome
		{
			get;
			set;
		}

		/// <summary>
		/// Starts the timer in order to begin elapsing.
		/// </summary>
		/// <exception cref="InvalidOperationException">Exception is thrown if interval equals to zero seconds.</exception>
		private void Start()
		{
			if (Interval.Equals(TimeSpan.Zero))
				throw new InvalidOperationException(ZERO_INTERVAL_EXCEPTION_MESSAGE);

			// Stop possibly running metronome.
			Stop();

			// Create a new metronome, throw appropriat exceptions if something goes wrong.
			if (Metronome == null)
			{
				// The metronome is created lazily on the first start and then reused across every
				// later stop and start. It is only released on dispose.
				Metronome = CreateMetronome();
				if (Metronome == null)
					throw new NullReferenceException($"A null-reference isn't a valid return value " +
						$"for the '{nameof(CreateMetronome)}()' method");
				if (Metronome.IsDisposed)
					throw new ObjectDisposedException(nameof(Metronome), "The metronome that is about to be used" +
						" as timing mechanism has already been disposed");
			}

			// Start the metronome with our desired interval.
			Metronome.Elapsing += Metronome_Elapsing;
			// Subscribing before Run ensures the first tick is not missed. Stop unsubscribes, so
			// this never adds a second handler.
			Metronome.Run(Interval);
		}

		/// <summary>
		/// Stops the timer in order to prevent it from elapsing.
		/// </summary>
		private void Stop()
		{
			if (Metronome != null)
			{
				Metronome.HoldOn();
				// Unsubscribing here pairs with the subscription in Start, so restarts do not
				// deliver each tick twice.
				Metronome.Elapsing -= Metronome_Elapsing;
			}
		}
		#endregion

		#region Events handling

		private void Metronome_Elapsing(object sender, ElapsingEventArgs e)
		{
			RaiseElapsed(e);
		}
		#endregion
	}
}
