/*
 * Dialog view whose single click handler reports a Confirmed result through the
 * DialogResultAvailable event to whoever subscribes.
 */
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageDialog : ContentView, IOBDialog
	{
		public ImageDialog()
		{
			InitializeComponent();
		}
		public void OnDialogResultAvailable(DialogResult result)
		{
			// With no subscriber attached, the result is silently discarded rather than throwing.
			DialogResultAvailable?.Invoke(result);
		}

		public event DialogResultEventHandler DialogResultAvailable;

		/// <summary>
		/// Every click reports Confirmed; this view offers no cancel path.
		/// </summary>
		private void OBButton_OnClicked(object sender, System.EventArgs e)
		{
			OnDialogResultAvailable(DialogResult.Confirmed);
		}
	}
}
