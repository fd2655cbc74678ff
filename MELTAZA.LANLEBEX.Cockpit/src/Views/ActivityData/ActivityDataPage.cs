/*
 * Builds the activity page in code against ActivityDataViewModel. Two parts share the page and
 * take turns according to MonitoringActive. The ActivityMonitoringStart control shows while it is
 * false, through InverseBoolConverter. The steps and use time show while it is true. When the page
 * appears, the view model's OnAppearing runs after the base page's.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Converter;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Views.Controls;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ActivityData
{
    /// <summary>
    /// Activity page: offers to start activity monitoring until it runs, then shows the steps and
    /// the use time of the selected device's day.
    /// </summary>
    public class ActivityDataPage : CockpitBasicPage
    {
        private readonly ActivityDataViewModel activityDataViewModel;

        public ActivityDataPage()
        {
            activityDataViewModel = this.BindViewModel<ActivityDataViewModel>();

            var monitoringStart = new ActivityMonitoringStart();
            monitoringStart.SetBinding(IsVisibleProperty, nameof(ActivityDataViewModel.MonitoringActive), converter: new InverseBoolConverter());

            var activityData = new StackLayout
            {
                Padding = new Thickness(10, 20, 10, 20),
                Children =
                {
                    new OBLabel { Type = OBLabel.LabelType.Header, Text = AppTranslate.Translate("nav_activity") },
                    new OBLabel { Type = OBLabel.LabelType.Body, Text = AppTranslate.Translate("lbl_activity_steps") },
                    ValueLabel("ActivityData.TotalSteps"),
                    new OBLabel { Type = OBLabel.LabelType.Body, Text = AppTranslate.Translate("lbl_activity_use_time") },
                    ValueLabel("ActivityData.TotalUseTimeInHours")
                }
            };
            // Both parts bind the same property, one of them through the inverse converter, so
            // only one of them is visible at a time.
            activityData.SetBinding(IsVisibleProperty, nameof(ActivityDataViewModel.MonitoringActive));

            Title = AppTranslate.Translate("nav_activity");
            IsRoot = true;
            MainContentView = new ContentView { Content = new StackLayout { Children = { monitoringStart, activityData } } };
        }

        /// <summary>
        /// The path is dotted, so the label follows TotalSteps or TotalUseTimeInHours inside the
        /// view model's ActivityData property. It is shown in header style so the number stands out
        /// under its body-text caption.
        /// </summary>
        private static OBLabel ValueLabel(string path)
        {
            var label = new OBLabel { Type = OBLabel.LabelType.Header };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            activityDataViewModel.OnAppearing();
        }
    }
}
