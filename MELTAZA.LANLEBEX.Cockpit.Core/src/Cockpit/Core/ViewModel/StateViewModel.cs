/*
 * Wraps one status value of a mode for display and, where the state allows it, a reset. The value
 * shown is the state's own text. After a reset that the device accepts, the value is read again
 * from the device. The view is then told to refresh Value, whether or not the reset or the read
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// A status value of the device's current mode, as last read from the device; some can be
	/// reset, after which the value is read again.
	/// </summary>
	public class StateViewModel : ViewModelBase
	{
		private readonly State state;
		private readonly ICockpitDeviceService deviceService;

		public StateViewModel(State state, ICockpitDeviceService deviceService)
		{
			this.state = state;
			this.deviceService = deviceService;
			ResetCommand = new RelayCommand(OnReset);
		}

		public string Name => state.Name;

		public string Value => state.ToString();

		public bool Resetable => state.Resetable;

		public ICommand ResetCommand { get; }

		/// <summary>
		/// Each automation id joins the state's index with a fixed suffix: index 3 gives
		/// State3_Name, State3_Value and State3_Reset.
		/// </summary>
		public string NameAutomationId => "State" + state.Index + "_Name";

		public string ValueAutomationId => "State" + state.Index + "_Value";

		public string ResetAutomationId => "State" + state.Index + "_Reset";

		private async void OnReset()
		{
			try
			{
				// The value is read again only when the reset call returns true; a false result
				// leaves the state as it was.
				if (await deviceService.ResetStatusValueAsync(state))
				{
					await deviceService.GetStatusValueAsync(state);
				}
			}
			catch (Exception e)
			{
				UserMetrics.TrackException(e, new Dictionary<string, string> { { "async-void", nameof(StateViewModel) } });
			}
			// This runs on every path, after a failure too, so the view shows whatever the state
			// holds now.
			RaisePropertyChanged(nameof(Value));
		}
	}
}
