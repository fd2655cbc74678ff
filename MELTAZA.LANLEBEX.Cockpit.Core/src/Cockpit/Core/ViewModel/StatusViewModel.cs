/*
 * Builds the page's list of status values each time the page appears. If the app is offline, or
 * the configuration, its modes or the mode at the selected index is missing, the list becomes an
 * empty one. Otherwise each state of that mode is read from the device in turn, awaited one at a
 * time, and wrapped in a StateViewModel. Busy is set for the whole run of reads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The status values of the device's current mode, read from the device when the page
	/// appears.
	/// </summary>
	public class StatusViewModel : BasicPageViewModel
	{
		private IList<StateViewModel> statesOfTheCurrentlySelectedMode = new List<StateViewModel>();

		public StatusViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
		}

		public IList<StateViewModel> StatesOfTheCurrentlySelectedMode
		{
			get { return statesOfTheCurrentlySelectedMode; }
			private set { Set(ref statesOfTheCurrentlySelectedMode, value); }
		}

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			Mode mode = null;
			// The comparison with true is false when any link of the chain is null or the index is
			// absent, so all those cases take the empty-list path.
			if (!AppIsOnline || DeviceService.DeviceConfiguration?.Modes?.TryGetValue(DeviceService.CurrentlySelectedModeIndex, out mode) != true)
			{
				StatesOfTheCurrentlySelectedMode = new List<StateViewModel>();
				return;
			}
			Busy = true;
			var states = new List<StateViewModel>();
			try
			{
				foreach (var state in mode.States)
				{
					await DeviceService.GetStatusValueAsync(state);
					states.Add(new StateViewModel(state, DeviceService));
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			finally
			{
				Busy = false;
			}
			// The list is assigned even after a read has thrown, so the page shows the states read
			// before the failure.
			StatesOfTheCurrentlySelectedMode = states;
		}
	}
}
