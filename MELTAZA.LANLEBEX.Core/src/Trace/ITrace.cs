using System.Runtime.CompilerServices;

namespace MELTAZA.LANLEBEX.Core.Trace
{
    public interface ITrace
    {
        /// <summary>
        /// returns whether logging should be globally cached 
        /// </summary>
        bool IsLoggingGloballyCached { get; }

        /// <summary>
        /// returns whether logging should be globally enabled
        /// </summary>
        bool IsLoggingGloballyEnabled { get; }

        /// <summary>
        /// Adds a tag filter to the debugging messages
        /// <code>
        /// All messages containing a tag from the filter will be printed.
        /// Basic, case-sensitive filtering is applied - therefore,
        /// ModuleA will allow messages with tags ModuleA only.
        /// </code>
        /// </summary>
        /// <param name="filter">filter.</param>
        [System.Obsolete("Renamed to AddTagFilters. This will be removed in future versions of the library", false)]
        void AddTagFilter(params string[] filter);

        /// <summary>
        /// Adds a tag filter to the debugging messages
        /// <code>
        /// All messages containing a tag from the filter will be printed.
        /// Basic, case-sensitive filtering is applied - therefore,
        /// ModuleA will allow messages with tags ModuleA only.
        /// </code>
        /// </summary>
        /// <param name="filters">filter.</param>
        void AddTagFilters(params string[] filters);

        /// <summary>
        /// Obsolete, not an error, so existing callers still compile; use LogMethodFullName for new
        /// code.
        /// </summary>
        [System.Obsolete("Renamed to LogMethodFullName. This will be removed in future versions of the library", false)]
        void AutoLogMethod(string additionalInfo = null, string localTag = null);

        /// <summary>
        /// Logs the calling method's full name, with optional extra text, under the given tag or
        /// the global tag.
        /// </summary>
        void LogMethodFullName(string additionalInfo = null, string localTag = null);

        /// <summary>
        /// The compiler fills methodName with the caller's name when it is omitted, so callers
        /// should not pass it.
        /// </summary>
        void LogMethodName([CallerMemberName] string methodName = null, string localTag = null);

        /// <summary>
        /// Clears the tag filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        [System.Obsolete("Renamed to RemoveTagFilters. This will be removed in future versions of the library", false)]
        void ClearTagFilter(string filter = null);

        /// <summary>
        /// Clears the tag filters.
        /// </summary>
        /// <param name="filters">The filter.</param>
        void RemoveTagFilters(params string[] filters);

        /// <summary>
        /// Should logging be cached at all?
        /// The caching would improve performance.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        [System.Obsolete("Renamed to SetIsLoggingGloballyCached. This will be removed in future versions of the library", false)]
        void EnableChachedOutput(bool isEnabled);

        /// <summary>
        /// Should logging be cached at all?
        /// The caching would improve performance.
        /// </summary>
        /// <param name="isCached">if set to <c>true</c> [is enabled].</param>
        void SetIsLoggingGloballyCached(bool isCached);

        /// <summary>
        /// Disables the output messages.
        /// </summary>
        /// <param name="isDisabled">If set to <c>true</c>, the output messages get disabled.</param>
        [System.Obsolete("Renamed to SetIsLoggingGloballyEnabled (inverted bool!). This will be removed in future versions of the library", false)]
        void GlobalDisableOutput(bool isDisabled);

        /// <summary>
        /// should logging be globally enabled? this will override all locally defined logging settings
        /// </summary>
        /// <param name="isEnabled">If set to <c>true</c>, the output messages will be processed.</param>
        void SetIsLoggingGloballyEnabled(bool isEnabled);

        /// <summary>
        /// Each of these helpers logs at a fixed LogMessageType; a null localTag falls back to the
        /// global tag.
        /// </summary>
        void LogError(string message, string localTag = null);

        /// <summary>
        /// Takes the exception itself rather than a message so that the whole error can be logged.
        /// </summary>
        void LogException(System.Exception ex, string localTag = null);

        void LogInfo(string message, string localTag = null);

        /// <summary>
        /// Unlike LogInfo or LogDebug there is no level in the name, so the level this writes is up
        /// to the implementation.
        /// </summary>
        void LogLine(string message, string localTag = null);

        void LogWarning(string message, string localTag = null);

        /** Can be added for global logging. global levels will not be processed, if this tag is set */
        void SetGlobalTag(string globalTag);

        /// <summary>
        /// Output debug messages of a specified tag with given message.
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="message">Message.</param>
        /// <param name="type">Message type.</param>
        [System.Obsolete("Renamed to Log. This will be removed in future versions of the library", false)]
        void Output(string tag, string message, LogMessageType type);

        /// <summary>
        /// Output debug messages of a specified tag with given message.
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="message">Message.</param>
        /// <param name="type">Message type.</param>
        void Log(string tag, string message, LogMessageType type);

        /// <summary>
        /// Logs when a method was called including a notice, that the
        /// method call has changed.
        /// </summary>
        /// <param name="additionalInfo">Additional info.</param>
        /// <param name="tag">Tag.</param>
        [System.Obsolete("Method removed, use LogMethodFullName instead. This will be removed in future versions of the library", false)]
        void LogMethod(string additionalInfo, string tag);
    }
}
