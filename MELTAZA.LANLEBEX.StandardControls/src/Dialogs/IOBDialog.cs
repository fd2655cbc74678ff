using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.StandardControls.Dialogs
{
    public delegate void DialogResultEventHandler(DialogResult result);

    /// <summary>
    /// A view that BasicPage shows as a dialog; it reports the user's answer once through
    /// DialogResultAvailable.
    /// </summary>
    public interface IOBDialog
    {
        event DialogResultEventHandler DialogResultAvailable;

        void OnDialogResultAvailable(DialogResult result);
    }
}
