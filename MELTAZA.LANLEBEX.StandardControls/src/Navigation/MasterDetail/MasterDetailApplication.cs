/*
 * Hosts a Xamarin.Forms app whose main page is a single MasterDetailPage, created in the
 * constructor with placeholder panes at opacity 0. InitializeMasterDetailNavigation stores the
 * navigation service and the menu settings, replaces the master pane with a MasterPage built from
 * those settings, and navigates to the startup or home page. Menu taps come back through
 * NavigateTo, which hands each page key to the navigation service. Until that replacement, the
 * pass-through members either do nothing or return null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public class MasterDetailApplication : Application
    {
        /// <summary>
        /// Menu settings passed to InitializeMasterDetailNavigation; null until then, and read by
        /// MasterPage to decide whether to close the menu after a selection.
        /// </summary>
        public MasterDetailNavigation MasterDetailNavigation { get; private set; }

        /// <summary>
        /// The one MasterDetailPage shared by every member; its Master pane is a BasicPage
        /// placeholder until InitializeMasterDetailView swaps in a MasterPage.
        /// </summary>
        private readonly MasterDetailPage masterDetailPage;

        public Type CurrentDetailPage
        {
            get
            {
                // The cast requires Detail to be a NavigationPage by now; with the BasicPage the
                // constructor places there, it throws InvalidCastException.
                Page page = ((NavigationPage)masterDetailPage.Detail).CurrentPage;
                return page.GetType();
            }
        }

        public IOBNavigationService NavigationService { get; private set; }

        public void AfterSplashScreenHasFinished()
        {
            // Assigns the same MasterDetailPage object that the constructor already set as
            // MainPage.
            MainPage = masterDetailPage;
        }

        private Page CreatePageFromType(KeyValuePair<Type, object> page)
        {
            if (page.Value != null)
            {
                return (Page)Activator.CreateInstance(page.Key, page.Value);
            }
            else
            {
                return (Page)Activator.CreateInstance(page.Key);
            }
        }

        private void InitializeMasterDetailView()
        {
            // Built from MasterDetailNavigation, so that property must be set first; the page
            // receives this application so a tapped line can call NavigateTo.
            masterDetailPage.Master = new MasterPage(MasterDetailNavigation, this);
        }

        public async Task NavigateTo(string pageKey, object parameter = null)
        {
            // Null until InitializeMasterDetailNavigation has run, so any navigation before that
            // fails here.
            if (NavigationService == null)
            {
                throw new Exception(
                    "NavigationService not correctly set. Please call MasterDetailApplication.InitializeMasterDetailNavigation");
            }

            await NavigationService.NavigateTo(pageKey, parameter);
        }

        public void MasterPageSelectionLineEnable(string pageKey, bool isEnabled)
        {
            // While Master is still the placeholder the cast yields null and the call is skipped.
            MasterPage masterPage = masterDetailPage.Master as MasterPage;
            if (masterPage != null)
            {
                masterPage.MasterPageSelectionLineEnable(pageKey, isEnabled);
            }
        }

        public void MasterPageSelectionLineIsVisible(string pageKey, bool isVisible)
        {
            MasterPage masterPage = masterDetailPage.Master as MasterPage;
            if (masterPage != null)
            {
                masterPage.MasterPageSelectionLineIsVisible(pageKey, isVisible);
            }
        }

        public void MasterPageSectionIsVisible(string sectionIdentifier, bool isVisible)
        {
            MasterPage masterPage = masterDetailPage.Master as MasterPage;
            // Skipped before initialization; afterwards MasterPage throws for an unknown section
            // identifier, unlike the line methods, which ignore unknown keys.
            masterPage?.MasterPageSectionIsVisible(sectionIdentifier, isVisible);
        }

        public async Task InitializeMasterDetailNavigation(MasterDetailNavigation masterDetailNavigation,
            IOBNavigationService navigationService)
        {
            if (navigationService == null)
                throw new ArgumentNullException(
                    "OBMasterDetailLayout requires an IOBNavigationService implementation for navigation. Please set up an instance of e.g. OBNavigationService.");
            // The service is stored before anything else because the NavigateTo call at the end
            // checks it.
            NavigationService = navigationService;

            MasterDetailNavigation = masterDetailNavigation;
            InitializeMasterDetailView();

            // A non-empty StartupPageKey wins; otherwise the first page is the home page, e.g.
            // StartupPageKey "" with HomePageKey "Home" navigates to "Home".
            if (!string.IsNullOrEmpty(MasterDetailNavigation.StartupPageKey))
            {
                await NavigateTo(MasterDetailNavigation.StartupPageKey);
            }
            else
            {
                await NavigateTo(MasterDetailNavigation.HomePageKey);
            }
        }

        /// <summary>
        /// Returns null until a MasterPage has been installed.
        /// </summary>
        public List<MasterPageSelectionLineView> SelectionLines
        {
            get
            {
                MasterPage masterPage = masterDetailPage.Master as MasterPage;
                if (masterPage != null)
                {
                    return masterPage.SelectionLines;
                }

                return null;
            }
        }

        public List<Label> SectionLabels
        {
            get
            {
                MasterPage masterPage = masterDetailPage.Master as MasterPage;
                if (masterPage != null)
                {
                    return masterPage.SectionLabels;
                }

                return null;
            }
        }

        public async Task NavigateToHomePage()
        {
            // Requires MasterDetailNavigation to be set, since it is dereferenced without a check.
            await NavigateTo(MasterDetailNavigation.HomePageKey, null);
        }

        public MasterDetailApplication()
        {
            masterDetailPage = new MasterDetailPage {Master = new BasicPage {Title = "Title"}, Detail = new BasicPage()};
            // note: The splash screen is a detail view, so this should not be instant, and then create the MasterPage (in case it has some data)
            masterDetailPage.Master.Opacity = 0;
            masterDetailPage.Detail.Opacity = 0;
            MainPage = masterDetailPage;
            // Every open or close of the menu pane reaches SlideMenuHasMoved through this handler.
            masterDetailPage.IsPresentedChanged += MasterDetailPage_IsPresentedChanged;
        }

        private void MasterDetailPage_IsPresentedChanged(object sender, System.EventArgs e)
        {
            SlideMenuHasMoved(((MasterDetailPage) sender).IsPresented);
        }

        /// <summary>
        /// Empty hook for subclasses; receives true when the menu pane has just been shown and
        /// false when it has been hidden.
        /// </summary>
        public virtual void SlideMenuHasMoved(bool menuIsShown)
        {
        }
    }

    /// <summary>
    /// Settings object: MasterPage reads HomePageKey, HomePageMenuTitle and NavigationSections to
    /// build the menu, and HideMenuAfterItemSelection after each selection.
    /// </summary>
    public class MasterDetailNavigation
    {
        public MasterDetailNavigation()
        {
        }

        public bool HideMenuAfterItemSelection { get; set; }
        public string HomePageKey { get; set; }
        /// <summary>
        /// Must be non-null before InitializeMasterDetailNavigation, since MasterPage iterates it
        /// without a check.
        /// </summary>
        public List<NavigationSection> NavigationSections { get; set; }
        public bool ReturnToHomePage { get; set; }
        public string StartupPageKey { get; set; }
        /// <summary>
        /// Text of the home button, which is shown only when HomePageKey is non-empty.
        /// </summary>
        public string HomePageMenuTitle { get; set; } = "Home";
    }
}
