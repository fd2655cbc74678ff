/*
 * Shows an input dialog and turns its view model's close request into a dialog result. Once a view
 * model is set as the binding context, the view subscribes to its CloseDialog event. When that
 * event fires, OnDialogResultAvailable detaches the handler and then raises DialogResultAvailable
 * with DialogResult.Continue.
 */
using System;

using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    /// <summary>
    /// Dialog that asks the user for an input value.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OBDialogInputView : ContentView, IOBDialog
    {
        private readonly object parameter;


        public OBDialogInputView()
        {
            InitializeComponent();
        }

        public OBDialogInputView(object parameter) : this()
        {
            this.parameter = parameter;
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
     
            OBDialogInputViewModel viewModel = BindingContext as OBDialogInputViewModel;

            if (viewModel == null)
                return;

            BindingContext = viewModel;
            // Each binding-context change to a view model adds one more handler.
            viewModel.CloseDialog += ViewModel_CloseDialog;
        }


        private void ViewModel_CloseDialog(object sender, EventArgs e)
        {
            // Every close request from the view model maps to Continue.
            OnDialogResultAvailable(DialogResult.Continue);
        }


        public event DialogResultEventHandler DialogResultAvailable;

        public void OnDialogResultAvailable(DialogResult result)
        {
            OBDialogInputViewModel viewModel = BindingContext as OBDialogInputViewModel;

            if (viewModel != null)
            {
                // Detaching first means later CloseDialog events no longer reach this view.
                viewModel.CloseDialog -= ViewModel_CloseDialog;
            }

            // With no listener attached, nothing is raised.
            DialogResultAvailable?.Invoke(result);
        }
    }
}
