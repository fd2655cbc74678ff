/*
 * Content view with a two-option mute switch. Its selection handler resets the switch and then
 * runs the view model's mute command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Controls;
using MELTAZA.LANLEBEX.StandardControls.Data;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.MuteState
{
    public partial class MuteStateView : ContentView
    {
        public MuteStateView()
        {
            InitializeComponent();
            // Index 0 is the off option and index 1 is the on option; the -1 below leaves neither
            // one selected.
            var optionItems = new List<string>
            {
                AppTranslate.Translate("action_mute_off"),
                AppTranslate.Translate("action_mute_on")
            };
            controlSwitchMuteState.OptionItemListSet(optionItems);
            controlSwitchMuteState.SelectedIndex = -1;
        }

        private async void OblmFunctionsOnCheckOptionItemSelected(OBCheckOptionItem optionitem)
        {
            // After a 25 ms pause, the switch goes back to no selection. The command is then run
            // with null whichever option was picked. The handler stops quietly if BindingContext
            // is not a MuteStateViewModel.
            await Task.Delay(25);
            controlSwitchMuteState.SelectedIndex = -1;
            var oBModel = this.BindingContext as MuteStateViewModel;
            if (oBModel == null)
            {
                return;
            }

            oBModel.MuteStateCommand.Execute(null);
        }
    }
}
