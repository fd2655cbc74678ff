/*
 * Base view for dialogs that report their outcome through DialogResultAvailable: the accept and
 * cancel click handlers raise it with Accepted or Aborted, and subclasses can override either
 * handler.
 */
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    public class CockpitDialog : ContentView, IOBDialog
    {
        public event DialogResultEventHandler DialogResultAvailable;

        public void OnDialogResultAvailable(DialogResult result)
        {
            this.DialogResultAvailable?.Invoke(result);
        }

        protected virtual void Accept_OnClicked(object sender, EventArgs e)
        {
            this.OnDialogResultAvailable(DialogResult.Accepted);
        }

        protected virtual void Cancel_OnClicked(object sender, EventArgs e)
        {
            this.OnDialogResultAvailable(DialogResult.Aborted);
        }
    }
}
