using System;

namespace MELTAZA.LANLEBEX.Cockpit.Core
{
	/// <summary>
	/// Page busy state changed event arguments;
	/// These arguments describe the current busy state of a page
	/// as well as an additional busy text
	/// </summary>
	public class PageBusyStateChangedEventArgs : EventArgs {

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="busy">if <value>true</value> the view is busy</param>
		/// <param name="busyText">the busy text which should be display; can be <value>null</value></param>
		public PageBusyStateChangedEventArgs(bool busy, string busyText = null) {
			// Both properties are settable, so a handler can change them after the event has been
			// raised.
			Busy = busy;
			// Null is allowed and is the default, meaning no busy text is shown.
			BusyText = busyText;
		}

		/// <summary>
		/// Gets or sets the busy state
		/// </summary>
		public bool Busy { get; set; }

		/// <summary>
		/// Gets or sets the busy text which should be displayed;
		/// can be <value>null</value>
		/// </summary>
		public string BusyText {get; set; }
	}
}
