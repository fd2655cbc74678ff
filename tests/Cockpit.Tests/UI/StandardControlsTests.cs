/*
 * Exercises the master-detail application, the navigation service, the dialog service and the
 * localizer by building them on the shared main thread through MainLooperFixture.Run and then
 * checking the pages and services they produce. Every test that navigates first calls StartApp,
 * which replaces the app and navigationService fields, so each test begins on HOME with a new
 * menu. Forms objects are read or changed only inside main.Run. Dialog buttons are located with
 * main.Find, which polls until the view exists. The localizer test runs entirely on the test
 * thread, with a small dictionary-backed container handed to DIProvider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using Xunit;

namespace Cockpit.Tests.UI
{
    /// <summary>
    /// The master-detail application, navigation, dialogs and localisation of the standard
    /// controls, driven on the main thread as a user's taps would.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public class StandardControlsTests
    {
        public class HomePage : BasicPage
        {
            /// <summary>
            /// Marks itself as a root page; the dictionary built in StartApp maps the HOME key to
            /// this type.
            /// </summary>
            public HomePage() { IsRoot = true; }
        }

        public class DetailPage : BasicPage
        {
            public DetailPage() { }
            /// <summary>
            /// The navigation test expects the parameter passed to NavigateTo to come back through
            /// Parameter.
            /// </summary>
            public DetailPage(object parameter) { Parameter = parameter; }
            public object Parameter { get; }
        }

        private readonly MainLooperFixture main;
        /// <summary>
        /// Set anew by each StartApp call, and xUnit creates a new instance of this class for each
        /// test, so these fields never carry over from one test to the next.
        /// </summary>
        private MasterDetailApplication app;
        private OBNavigationService navigationService;

        public StandardControlsTests(MainLooperFixture main)
        {
            this.main = main;
        }

        /// <summary>
        /// Reads the top page of the detail's navigation stack. It is valid only after StartApp and
        /// is read on the main thread, inside main.Run or through main.Find.
        /// </summary>
        private Page CurrentPage => ((NavigationPage)((MasterDetailPage)app.MainPage).Detail).CurrentPage;

        /// <summary>
        /// Starts the application on HOME, with one menu section holding HOME and DETAIL.
        /// </summary>
        private Task StartApp() => main.Run(async () =>
        {
            // Created inside the posted work so that the application and its pages belong to the
            // main looper.
            app = new MasterDetailApplication();
            // Maps each page key to a page type. HOME and DETAIL must match both the keys added to
            // the section below and HomePageKey.
            navigationService = new OBNavigationService(new Dictionary<string, Type> { { "HOME", typeof(HomePage) }, { "DETAIL", typeof(DetailPage) } });
            var section = new NavigationSection("Device");
            section.AddPage("HOME", "Home");
            section.AddPage("DETAIL", "Detail");
            // Awaited before returning, so StartApp's task ends only once HOME is shown; the
            // returned 0 only gives Run its Task<T> shape.
            await app.InitializeMasterDetailNavigation(new MasterDetailNavigation { HomePageKey = "HOME", NavigationSections = new List<NavigationSection> { section } }, navigationService);
            return 0;
        });

        /// <summary>
        /// Raises the click through the button's controller interface, the same entry point a tap
        /// reaches.
        /// </summary>
        private static void Tap(Button button) => ((IButtonController)button).SendClicked();

        [Fact]
        public async Task NavigationServiceNavigatesByKeyWithParameterAndGoesBack()
        {
            await StartApp();
            // The starting-key check and the navigation share one main-thread call, so the page
            // read afterwards is the one NavigateTo just pushed.
            var detail = await main.Run(async () =>
            {
                Assert.Equal("HOME", navigationService.CurrentPageKey);
                await navigationService.NavigateTo("DETAIL", "serial 42");
                return CurrentPage;
            });
            Assert.Equal("serial 42", Assert.IsType<DetailPage>(detail).Parameter);
            Assert.Equal("DETAIL", navigationService.CurrentPageKey);

            // GoBack pops DETAIL, so the top page is again a HomePage and the key returns to HOME.
            var back = await main.Run(async () => { await navigationService.GoBack(); return CurrentPage; });
            Assert.IsType<HomePage>(back);
            Assert.Equal("HOME", navigationService.CurrentPageKey);
        }

        [Fact]
        public async Task MenuShowsSectionAndLinesWhichHideAndDisable()
        {
            await StartApp();
            await main.Run(() =>
            {
                // The label and the lines come from the NavigationSection built in StartApp, with
                // lines in the order AddPage was called.
                Assert.Equal("Device", app.SectionLabels.Single().Text);
                Assert.Equal(new[] { "Home", "Detail" }, app.SelectionLines.Select(l => l.Title));
                var line = app.SelectionLines[1];

                // Hiding and showing are checked on the same line object, so the test expects the
                // line to change in place.
                app.MasterPageSelectionLineIsVisible("DETAIL", false);
                Assert.False(line.LineIsVisible);
                app.MasterPageSelectionLineIsVisible("DETAIL", true);
                Assert.True(line.LineIsVisible);

                // A disabled line does not navigate when tapped; enabled again, it does.
                app.MasterPageSelectionLineEnable("DETAIL", isEnabled: false);
                Tap(line.Button);
                Assert.Equal("HOME", navigationService.CurrentPageKey);
                app.MasterPageSelectionLineEnable("DETAIL", isEnabled: true);
                // The resulting page is read in a separate Run call that starts after this one has
                // returned.
                Tap(line.Button);
            });
            Assert.IsType<DetailPage>(await main.Run(() => Task.FromResult(CurrentPage)));
            Assert.Equal("DETAIL", navigationService.CurrentPageKey);
        }

        [Fact]
        public async Task DialogServiceReturnsTheAnswerTappedAndTheItemChosen()
        {
            await StartApp();
            // Made on the test thread. Each Show call's task stays pending until a button in the
            // shown dialog is tapped.
            var dialogs = new OBDialogService();

            // Each pair gives a dialog button's AutomationId and the DialogResult that tapping it
            // must produce; for example, tapping Dialog_No must return DialogResult.No.
            foreach (var (button, answer) in new[] { ("Dialog_Yes", DialogResult.Yes), ("Dialog_No", DialogResult.No), ("Dialog_Cancel", DialogResult.Canceled) })
            {
                Task<DialogResult> shown = dialogs.ShowDialog("Reset", "Reset the mode?", "Cancel", "Yes", "No");
                Tap(await main.Find<Button>(() => CurrentPage, b => b.AutomationId == button));
                // Awaiting the answer before the next iteration closes each dialog before the next
                // one is shown.
                Assert.Equal(answer, await shown.WaitAsync(TimeSpan.FromSeconds(20)));
            }

            // The confirm button of a two-button message answers Ok.
            Task<bool> confirmed = dialogs.ShowMessage("Delete the device?", "Delete", "Delete", "Cancel", null);
            // In a two-button message the confirm text sits on Dialog_Yes, and tapping it is
            // expected to complete the task with true.
            Tap(await main.Find<Button>(() => CurrentPage, b => b.AutomationId == "Dialog_Yes"));
            Assert.True(await confirmed.WaitAsync(TimeSpan.FromSeconds(20)));

            var languages = new List<KeyValuePair<string, string>> { new("en", "English"), new("de", "Deutsch") };
            Task<SelectionDialogResult> selection = dialogs.ShowSelectionDialog(languages, "Language", "OK", "Cancel", displayMemberPath: "Value");
            ListView list = await main.Find<ListView>(() => CurrentPage);
            // The selection is set on the main thread, as a user's tap on the second row would set
            // it.
            await main.Run(() => list.SelectedItem = languages[1]);
            // Only a visible okButton matches, so Find keeps polling while the button is hidden.
            Tap(await main.Find<Button>(() => CurrentPage, b => b.AutomationId == "okButton" && b.IsVisible));
            SelectionDialogResult chosen = await selection.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Equal(SelectionResultType.Ok, chosen.SelectionResultType);
            Assert.Equal(languages[1], chosen.SelectedItem);
            // Once OK is tapped, the page is expected to have no dialog open.
            Assert.False(await main.Run(() => Task.FromResult(((BasicPage)CurrentPage).IsDialogActive)));
        }

        /// <summary>
        /// A minimal container. Only the factory overload of Register works: it calls the factory
        /// once, at registration, and stores the returned instance.
        /// </summary>
        private sealed class Container : IDependencyRegistrationContainer
        {
            public readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
            /// <summary>
            /// Returns null for an unregistered type instead of throwing.
            /// </summary>
            public TInterface Resolve<TInterface>() where TInterface : class => Instances.TryGetValue(typeof(TInterface), out object o) ? (TInterface)o : null;
            public bool IsRegistered<TInterface>() => Instances.ContainsKey(typeof(TInterface));
            public void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface => throw new NotSupportedException();
            public void Register<TClass>() where TClass : class => throw new NotSupportedException();
            public void Register<TClass>(Func<TClass> factory) where TClass : class => Instances[typeof(TClass)] = factory();
        }

        [Fact]
        public void LocalizerSwitchesLanguageAndStdTranslateLetsTheOverrideWin()
        {
            // Set before the Localizer is built, so the starting language is expected to be en.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var container = new Container();
            // Handed to DIProvider before ILocalize is registered. Register stores the instance
            // directly, so Resolve sees it regardless of the order of these two calls.
            DIProvider.Init(container);
            var localizer = new Localizer();
            container.Register<ILocalize>(() => localizer);

            // Setting de and fr yields en, de, fr: the current culture's language is expected to
            // stay first.
            localizer.LanguagListSet(new[] { "de", "fr" });
            Assert.Equal(new[] { "en", "de", "fr" }, localizer.LanguageListGet());
            Assert.Equal("en", localizer.Language);

            int changes = 0;
            // Counts raises, to show that one assignment raises LanguageChangedProgrammatically
            // exactly once.
            localizer.LanguageChangedProgrammatically += (sender, e) => changes++;
            localizer.Language = "de";
            Assert.Equal(1, changes);
            Assert.Equal("de", localizer.GetCurrentCultureInfo().Name);

            // The neutral (English) text stands in for a language without its own resources.
            Assert.Equal("WARNING", new StdTranslate().Translate("WarningSignText"));
            // Answers only for WarningSignText, writing the text through the ref argument and
            // returning true. For any other id it returns false and the normal text stands, as the
            // DangerSignText check shows.
            localizer.OverridableTranslationQueried += (string id, ref string text) =>
            {
                if (id != "WarningSignText")
                    return false;
                text = "ACHTUNG";
                return true;
            };
            Assert.Equal("ACHTUNG", new StdTranslate().Translate("WarningSignText"));
            Assert.Equal("DANGER", new StdTranslate().Translate("DangerSignText"));
        }
    }
}
