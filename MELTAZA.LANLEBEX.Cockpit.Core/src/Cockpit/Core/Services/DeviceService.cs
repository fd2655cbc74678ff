using System;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// Base of the device service: whether the app is online with the active device, and the
	/// device's current mode. Each event is raised, with this service as sender, only when its
	/// value changes.
	/// </summary>
	public abstract class DeviceService
	{
		private bool appIsOnline;
		private int currentlySelectedModeIndex = -1;

		public event EventHandler<bool> AppIsOnlineStateChanged;

		public event EventHandler CurrentlySelectedModeIndexChanged;

		public bool AppIsOnline
		{
			get { return appIsOnline; }
			protected set
			{
				if (appIsOnline == value)
				{
					return;
				}
				appIsOnline = value;
				AppIsOnlineStateChanged?.Invoke(this, value);
			}
		}

		public int CurrentlySelectedModeIndex
		{
			get { return currentlySelectedModeIndex; }
			protected set
			{
				if (currentlySelectedModeIndex == value)
				{
					return;
				}
				currentlySelectedModeIndex = value;
				CurrentlySelectedModeIndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
