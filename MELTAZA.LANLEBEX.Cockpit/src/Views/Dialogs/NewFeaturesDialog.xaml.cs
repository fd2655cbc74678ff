/*
 * Shows a view model's HTML body in a web view and reports one result to whoever listens on
 * DialogResultAvailable. The constructor that takes a parameter gets the app life-cycle service
 * from the IoC container and subscribes to its sleep event. If the app goes to sleep, the dialog
 * closes itself with NoAction. The sleep handler and both buttons all go through
 * OnDialogResultAvailable, which unsubscribes from the service before raising the result.
 */
using System;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFeaturesDialog : IOBDialog
    {
        #region Fields

        private readonly ICockpitAppLifeCycleService cockpitAppLifeCycleService;

        #endregion
        
        #region Public events

        public event DialogResultEventHandler DialogResultAvailable;
        
        #endregion
        
        #region Public and override methods

        public NewFeaturesDialog()
        {
            this.InitializeComponent();
        }
        
        public NewFeaturesDialog(object parameter) : this()
        {
            this.cockpitAppLifeCycleService =  GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ICockpitAppLifeCycleService>();
            this.cockpitAppLifeCycleService.AppEnteringModeSleep += this.CockpitAppLifeCycleServiceOnCockpitAppEnteringModeSleep; 
            
            // If the parameter is not a NewFeaturesDialogViewModel, the dialog stays subscribed to
            // the sleep event but has no binding context and no HTML content.
            if (!(parameter is NewFeaturesDialogViewModel viewModel))
            {
                return;
            }
            
            this.BindingContext = viewModel;
            // A null or empty body leaves the web view's source unset.
            if (!string.IsNullOrEmpty(viewModel.HtmlBody))
            {
                this.controlEWebView.Source = new Xamarin.Forms.HtmlWebViewSource { Html = viewModel.HtmlBody };
            }
        }

        private void CockpitAppLifeCycleServiceOnCockpitAppEnteringModeSleep(object sender, EventArgs eventArgs)
        {
            this.OnDialogResultAvailable(DialogResult.NoAction);
        }

        public void OnDialogResultAvailable(DialogResult result)
        {
            // Removing the handler first stops a later sleep event from raising a second result
            // after a button has already closed the dialog.
            this.cockpitAppLifeCycleService.AppEnteringModeSleep -= this.CockpitAppLifeCycleServiceOnCockpitAppEnteringModeSleep; 
            this.DialogResultAvailable?.Invoke(result);
        }

        private void ButtonPositiveAction_OnClicked(object sender, EventArgs e)
        {
            this.OnDialogResultAvailable(DialogResult.PositiveAction);
        }

        private void ButtonCancel_OnClicked(object sender, EventArgs e)
        {
            this.OnDialogResultAvailable(DialogResult.NoAction);
        }
        
        #endregion
    }
}
