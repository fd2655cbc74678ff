// Stand-in for Xamarin.Forms' Android activity: it holds the loaded Forms application and hands
// it the activity's life-cycle (start, sleep, resume). The renderer's place is taken by whoever
// reads Application.MainPage (the launcher prints it); as Android's renderer does, the activity
// tells the page that comes on top that it appears, and the one it covers that it disappears,
// lays it out on the phone's screen, and it takes the pages' alert requests.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private bool _paused;
        private Page _shown;
        private readonly HashSet<Page> _watched = new HashSet<Page>();

        public Application Application { get; private set; }

        /// <summary>
        /// The alerts the pages asked for (Page.DisplayAlert) that are not answered yet, the last
        /// on top; whoever stands in for the renderer shows them and answers with SetResult.
        /// </summary>
        public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            Application = application;
            Application.SetCurrentApplication(application);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alerts.Add(alert));
            application.PropertyChanged += (sender, e) => ShowTopPage();
            application.ModalPushed += (sender, e) => ShowTopPage();
            application.ModalPopped += (sender, e) => ShowTopPage();
            application.SendStart();
            ShowTopPage();
        }

        /// <summary>
        /// The page on top: the last modal page, else the current page of the menu's detail.
        /// </summary>
        private void ShowTopPage()
        {
            Page page = Application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage;
            // The renderer enables the main page it shows; the alerts it asked for are sent then.
            if (Application.MainPage != null)
                Application.MainPage.IsPlatformEnabled = true;
            if (page is MasterDetailPage menu)
            {
                if (_watched.Add(menu))
                    menu.PropertyChanged += (sender, e) => ShowTopPage();
                page = menu.Detail;
            }
            if (page is NavigationPage navigation)
            {
                if (_watched.Add(navigation))
                {
                    navigation.Pushed += (sender, e) => ShowTopPage();
                    navigation.Popped += (sender, e) => ShowTopPage();
                    navigation.PoppedToRoot += (sender, e) => ShowTopPage();
                }
                page = navigation.CurrentPage;
            }
            if (page == _shown)
                return;
            (_shown as IPageController)?.SendDisappearing();
            _shown = page;
            (page as IPageController)?.SendAppearing();
            if (page == null)
                return;
            // The renderer makes a native view for each element, now and as they are added, and
            // lays the page out on the screen of a phone held upright; Forms lays it out again
            // whenever its content changes. Forms raises DescendantAdded for each element of an
            // added subtree.
            if (_watched.Add(page))
                page.DescendantAdded += (sender, e) =>
                {
                    if (e.Element is VisualElement visual)
                        visual.IsPlatformEnabled = true;
                };
            EnablePlatform(page);
            page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            Application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                Application?.SendResume();
            }
        }
    }
}
