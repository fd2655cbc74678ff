namespace MELTAZA.LANLEBEX.Core.Trace
{
	/// <summary>
	/// The trace message type.
	/// </summary>
	public enum LogMessageType
	{
		/// <summary>
		/// Debug is first, so it is the default for an uninitialized LogMessageType.
		/// </summary>
		Debug,
		Error,
		Info,
		Warning
	}
}
