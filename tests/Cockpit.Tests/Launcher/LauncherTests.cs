/*
 * Tests the launcher's Phone on a small master-detail app that StartApp builds on the main looper
 * from the standard controls. A Phone created without an activity reads that app's screen. Each
 * test types lines and compares the resulting screen text, which lists a title, then a menu or
 * dialog when shown, then numbered elements. "tap" and "type" lines address elements by those
 * numbers or by their text. Disabled and selected states show in parentheses, and refused commands
 * are answered with "! ".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.OS;
using Cockpit.Launcher;
using Cockpit.Tests.UI;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using Xunit;

namespace Cockpit.Tests.Launcher
{
    /// <summary>
    /// The launcher's screen reader and typed commands, on the standard controls' master-detail
    /// application, as a person or a script uses them.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public class LauncherTests
    {
        /// <summary>
        /// The root page: typing into the entry writes the typed text to a label, and the button
        /// opens a dialog whose answer goes to the same label.
        /// </summary>
        public class HomePage : BasicPage
        {
            public HomePage()
            {
                IsRoot = true;
                NavigationBar.Title = "Home";
                var answer = new Label { Text = "No answer" };
                var entry = new Entry { Placeholder = "Name" };
                entry.Completed += (sender, e) => answer.Text = "Typed " + entry.Text;
                var button = new Button { Text = "Greet" };
                // Tapping the dialog's OK produces "Answer Yes", so the label shows the dialog's
                // result, not the button's text.
                button.Clicked += async (sender, e) => answer.Text = "Answer " + await new OBDialogService().ShowDialog("Greeting", "Hello " + entry.Text, "Cancel", "OK");
                // The last label is invisible, and the expected screens list only three elements,
                // so invisible views are left out.
                MainContentView = new ContentView { Content = new StackLayout { Children = { answer, entry, button, new Label { Text = "Hidden", IsVisible = false } } } };
            }
        }

        /// <summary>
        /// A list of two key/value pairs; each cell's labels appear on one line, joined by " | ",
        /// as in "Item: Mode 1 | Walk".
        /// </summary>
        public class DetailPage : BasicPage
        {
            public DetailPage()
            {
                NavigationBar.Title = "Detail";
                var template = new DataTemplate(() =>
                {
                    var name = new Label();
                    name.SetBinding(Label.TextProperty, "Key");
                    var value = new Label();
                    value.SetBinding(Label.TextProperty, "Value");
                    return new ViewCell { View = new StackLayout { Children = { name, value } } };
                });
                var tapped = new Label { Text = "Nothing tapped" };
                var list = new ListView { ItemTemplate = template, ItemsSource = new Dictionary<string, string> { { "Mode 1", "Walk" }, { "Mode 2", "Bike" } } };
                // The tapped item is the dictionary entry itself, so its Value goes into the
                // label.
                list.ItemTapped += (sender, e) => tapped.Text = "Tapped " + ((KeyValuePair<string, string>)e.Item).Value;
                MainContentView = new ContentView { Content = new StackLayout { Children = { tapped, list } } };
            }
        }

        private readonly MainLooperFixture main;
        /// <summary>
        /// This phone has no activity and reads the app that StartApp builds on the main looper.
        /// </summary>
        private readonly Phone phone = new Phone(Looper.MainLooper);

        public LauncherTests(MainLooperFixture main)
        {
            this.main = main;
        }

        /// <summary>
        /// HOME and DETAIL in a section, and ACCOUNT, disabled, in another; the menu closes after
        /// a choice.
        /// </summary>
        private Task StartApp() => main.Run(async () =>
        {
            var app = new MasterDetailApplication();
            var device = new NavigationSection("Device");
            device.AddPage("HOME", "Home");
            device.AddPage("DETAIL", "Detail");
            var account = new NavigationSection("Account");
            account.AddPage("ACCOUNT", "Account");
            // ACCOUNT reuses DetailPage; only its line in the menu matters, and that line is
            // disabled.
            var pages = new Dictionary<string, Type> { { "HOME", typeof(HomePage) }, { "DETAIL", typeof(DetailPage) }, { "ACCOUNT", typeof(DetailPage) } };
            var navigation = new MasterDetailNavigation { HomePageKey = "HOME", HideMenuAfterItemSelection = true, NavigationSections = new List<NavigationSection> { device, account } };
            await app.InitializeMasterDetailNavigation(navigation, new OBNavigationService(pages));
            app.MasterPageSelectionLineIsVisible("HOME", false);
            // This makes the Account line show "(disabled)" and the phone refuse a tap on it.
            app.MasterPageSelectionLineEnable("ACCOUNT", false);
            // The 0 only gives the lambda a result for main.Run.
            return 0;
        });

        /// <summary>
        /// Returns the number in front of an element, for example "4" for "[4] Button: OK", so a
        /// test can tap it without hardcoding the number.
        /// </summary>
        private static string Number(string screen, string element) => Regex.Match(screen, @"\[(\d+)\] " + Regex.Escape(element)).Groups[1].Value;

        [Fact]
        public async Task MenuShowsItsSectionsAndLinesAndATappedLineNavigatesToAListWhoseItemIsTapped()
        {
            await StartApp();
            string screen = phone.Execute("menu");
            Assert.StartsWith("Title: Home\nMenu:\n[1] Line: Home\n[2] Section: Device\n[3] Line: Detail\n[4] Section: Account\n[5] Line: Account (disabled)\nPage:\n", screen);
            // The menu stays open after the refused tap, so "tap 3" below still reaches the Detail
            // line.
            Assert.Contains("! [5] is disabled.", phone.Execute("tap 5"));

            screen = phone.Execute("tap 3");
            Assert.Equal("Title: Detail\n[1] Label: Nothing tapped\n[2] Item: Mode 1 | Walk\n[3] Item: Mode 2 | Bike", screen);
            // The tapped item is marked "(selected)", and the label above it changes.
            Assert.Contains("[1] Label: Tapped Bike\n[2] Item: Mode 1 | Walk\n[3] Item: Mode 2 | Bike (selected)", phone.Execute("tap 3"));

            Assert.StartsWith("Title: Home\n", phone.Execute("back"));
        }

        [Fact]
        public async Task TypedTextCompletesTheEntryAndAButtonsDialogCoversThePageUntilItsAnswerIsTapped()
        {
            await StartApp();
            string screen = phone.Execute("");
            Assert.Equal("Title: Home\n[1] Label: No answer\n[2] Entry: (Name)\n[3] Button: Greet", screen);
            // "type 2 Ann" fills element 2 and completes it, which fires the entry's Completed
            // handler.
            Assert.Equal("Title: Home\n[1] Label: Typed Ann\n[2] Entry: Ann\n[3] Button: Greet", phone.Execute("type 2 Ann"));

            screen = phone.Execute("tap 3");
            // While the dialog is open, its elements replace the page's, and the numbering
            // restarts at 1.
            Assert.Equal("Title: Home\nDialog:\n[1] Label: Greeting\n[2] Label: Hello Ann\n[3] Button: Cancel\n[4] Button: OK", screen);
            Assert.Equal("Title: Home\n[1] Label: Answer Yes\n[2] Entry: Ann\n[3] Button: Greet", phone.Execute("tap " + Number(screen, "Button: OK")));
        }
    }
}
