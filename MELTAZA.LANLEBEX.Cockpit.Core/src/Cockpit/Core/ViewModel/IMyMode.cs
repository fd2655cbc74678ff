namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// One tile of the my modes page: a mode of the device.
	/// </summary>
	public interface IMyMode
	{
		/// <summary>
		/// The device's index of the mode.
		/// </summary>
		int Index { get; }

		/// <summary>
		/// Whether the device can be switched to the mode now.
		/// </summary>
		bool IsAvailable { get; }

		/// <summary>
		/// Whether the mode is the device's current one.
		/// </summary>
		bool Selected { get; }

		/// <summary>
		/// The name of the mode's image among the app's resources, e.g. "ic_mode_2.png".
		/// </summary>
		string Image { get; }

		string TitleWithIndex { get; }
	}
}
