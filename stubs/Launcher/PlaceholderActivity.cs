// Stands in for 006's MainActivity until the app builds: an activity that initialises Forms and
// loads a master-detail application with one home page, so that the launcher has a screen to show.
using System;
using System.Collections.Generic;
using Android.OS;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Cockpit.Launcher
{
    public class PlaceholderActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            LoadApplication(new PlaceholderApp());
        }

        private class PlaceholderApp : MasterDetailApplication
        {
            protected override async void OnStart()
            {
                var section = new NavigationSection("Cockpit");
                section.AddPage("HOME", "Home");
                var pages = new Dictionary<string, Type> { { "HOME", typeof(HomePage) } };
                await InitializeMasterDetailNavigation(new MasterDetailNavigation { HomePageKey = "HOME", NavigationSections = new List<NavigationSection> { section } }, new OBNavigationService(pages));
            }
        }

        public class HomePage : BasicPage
        {
            public HomePage()
            {
                IsRoot = true;
                NavigationBar.Title = "Home";
                MainContentView = new ContentView { Content = new Label { Text = "The launcher's placeholder app: the Cockpit app (006 MainActivity) does not build yet." } };
            }
        }
    }
}
