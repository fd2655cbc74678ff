/*
 * Shows historical activity data in a view bound to HistoricalActivityDataViewModel, under a
 * translated title and with the back button hidden. The view model is kept in a field so that,
 * each time the page appears, its OnAppearing runs after the base page's.
 */
using MELTAZA.LANLEBEX.Cockpit.Localization;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;

namespace MELTAZA.LANLEBEX.Cockpit.Views.HistoricalActivityData
{
    /// <summary>
    /// Historical activity data page
    /// </summary>
    public class HistoricalActivityDataPage: CockpitBasicPage
    {
        #region private

        /// <summary>
        /// Shared between the constructor, which binds it to the view, and OnAppearing.
        /// </summary>
        readonly HistoricalActivityDataViewModel historicalActivityDataViewModel;

        #endregion
        #region life cycle and initialization

        /// <summary>
        /// Historical activity data page implementation
        /// </summary>
        public HistoricalActivityDataPage()
        {
            this.historicalActivityDataViewModel = this.BindViewModel<HistoricalActivityDataViewModel>();

            // set main view
            var mainContent = new HistoricalActivityDataPageView
            {
                BindingContext = historicalActivityDataViewModel
            };

            // title
            this.Title = AppTranslate.Translate("nav_historical_activity");
            
            // hide back button
            this.NavigationBar.HideBackButton = true;

            // set content
            MainContentView = mainContent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, and always after base.OnAppearing.
            historicalActivityDataViewModel.OnAppearing();
        }

        #endregion
    }
}
