/*
 * Fills the imprint info screen's labels from a bound view model: the selected device's name,
 * serial number, ruleset and firmware versions, plus the language, the country and the colour of
 * the data privacy label. The constructor binds the view model, subscribes to its PropertyChanged
 * and resolves the settings service. OnAppearing then refreshes every label and passes the call on
 * to the view model. Later property changes update only the label they affect, and PageClosing
 * removes the subscription.
 */
using System;
using GalaSoft.MvvmLight.Helpers;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ImprintInfo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImprintInfoView : ContentView
    {
        readonly ImprintInfoViewModel viewModel;
        readonly ISettingsService settingsService;
        public ImprintInfoView()
        {
            InitializeComponent();

            viewModel = this.BindViewModel<ImprintInfoViewModel>();

            // PageClosing removes this handler; while it stays attached, the view model's event
            // keeps a reference to this view.
            viewModel.PropertyChanged += _viewModel_PropertyChanged;

            settingsService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISettingsService>();
            
            // Sets the starting colour, because the handler only reacts to later
            // CanShowDataPrivacy changes.
            UpdateDataPrivacyLayout();
        }

        public void OnAppearing()
        {
            DisplayDeviceDataToImprintInfo();

            labelLanguage.Text = viewModel.Language;

            // The translation key is the prefix plus the stored code, so a code of "DE" looks up
            // "country_DE".
            labelCountry.Text = AppTranslationBase.Translate("country_" + settingsService.SelectedCountryCode, new CountryTranslate());

            viewModel.OnAppearing();
        }

        public void PageClosing()
        {
            viewModel.PropertyChanged -= _viewModel_PropertyChanged;
        }

        void _viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Label updates are queued to the main thread, so the event can be raised from any
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(viewModel.DeviceInfoDisplay):
                        DisplayDeviceDataToImprintInfo();
                        break;
                    case nameof(viewModel.Language):
                        labelLanguage.Text = viewModel.Language;
                        break;
                    case nameof(viewModel.CanShowDataPrivacy):
                        UpdateDataPrivacyLayout();
                        break;
                }
            });
        }
        
        void UpdateDataPrivacyLayout()
        {
            labelDataPrivacy.TextColor = viewModel.CanShowDataPrivacy ? OBCorporateStandards.OboGrey : OBCorporateStandards.OboGreyBrown30;
        }

        void DisplayDeviceDataToImprintInfo()
        {
            var selectedDevice = viewModel.SelectedDevice;

            // A device that is null or not marked selected shows "-" in all four labels.
            if (selectedDevice != null && selectedDevice.IsSelected)
            {
                // Uses CustomName only when DefaultName is null or empty.
                labelDeviceName.Text = string.IsNullOrEmpty(selectedDevice.DefaultName) ? selectedDevice.CustomName : selectedDevice.DefaultName;
                labelDeviceSerialNumber.Text = GetDeviceFriendlyName(selectedDevice.Name);
                labelDeviceRulesetVersion.Text = selectedDevice.RulesetVersion;
                labelDeviceFirmwareVersion.Text = selectedDevice.FirmwareVersion;
            }
            else
            {
                labelDeviceName.Text = "-";
                labelDeviceSerialNumber.Text = "-";
                labelDeviceRulesetVersion.Text = "-";
                labelDeviceFirmwareVersion.Text = "-";
            }
        }

        public virtual string GetDeviceFriendlyName(string name)
        {
            if (!string.IsNullOrEmpty(name) && name.Length > 0)
            {
                // Uses an ordinal search for the last "_SN" and returns the text after it. For
                // "Box_SN12345" the index is 3, plus 3 gives 6, and the result is "12345". A name
                // with no marker, or one ending in "_SN", is returned unchanged, and so is a null
                // or empty name.
                var index = name.LastIndexOf("_SN", StringComparison.Ordinal);

                if (index < 0)
                {
                    return name;
                }

                index += 3;

                if (index >= 0 && index < name.Length)
                {
                    return name.Substring(index);
                }
            }

            return name;
        }
    }
}
