/*
 * Runs user-level jobs end to end through a LaunchedApp. Each test starts the app and then drives
 * it with typed commands such as "tap", "type", "wait", "menu" and "back", whose returned screen
 * text the assertions read. Outcomes are also checked in the shared backend store under its lock.
 * Do collects garbage before each command, Type finds a field's index on the last screen by text
 * on its line, Wait fails when the text never appears, and Menu opens the menu before tapping.
 * SignUp is the common path to a logged-in user with accepted terms; OpenInBrowserAsync captures
 * from the phone's log the address the app hands to the browser, then fetches it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Util;
using Cockpit.Tests.Api;
using Cockpit.Tests.UI;
using DaldeMex.ConsentService.Enums;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using Xunit;

namespace Cockpit.Tests.EndToEnd
{
    /// <summary>
    /// The account, consent, activity, help and sync jobs, each from the launcher's start
    /// (<see cref="LaunchedApp"/>), done with the lines a user types, with the backend stand-in
    /// and the simulated prosthesis.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class AccountJobTests : IDisposable
    {
        private const string Password = "Secret1!";
        private readonly LaunchedApp launched;
        /// <summary>
        /// A new address for each test instance, so each sign-up creates a new user on the shared
        /// backend.
        /// </summary>
        private readonly string email = $"{Guid.NewGuid():N}@example.org";

        public AccountJobTests(MainLooperFixture main)
        {
            // Each test starts the app itself, because one of them starts with the first-start
            // questions unanswered.
            launched = new LaunchedApp(main);
        }

        public void Dispose() => launched.Dispose();

        /// <summary>
        /// Carries out the typed line and returns the screen; the phone's runtime may collect
        /// garbage between any two taps, so it is collected first.
        /// </summary>
        private string Do(string line)
        {
            GC.Collect();
            // Also waits for finalizers, so those triggered by the collection have run before the
            // command does.
            GC.WaitForPendingFinalizers();
            return launched.Phone.Execute(line);
        }

        /// <summary>
        /// Types into the first field of the last screen whose line shows the text, such as its
        /// placeholder.
        /// </summary>
        private string Type(string shown, string text)
        {
            // The pattern takes the first line of the last screen that has "[n] " followed later
            // on the same line by the escaped text, and uses n as the field index; for a line "[4]
            // ... (E-mail)" and text x the command becomes "type 4 x". Regex.Escape makes
            // parentheses, such as those in "(E-mail)", match literally.
            return Do($"type {Regex.Match(launched.Phone.LastScreen, @"\[(\d+)\] [^\n]*" + Regex.Escape(shown)).Groups[1].Value} {text}");
        }

        private string Wait(string text)
        {
            var screen = Do("wait " + text);
            // The screen reports a wait that ran out with "did not appear", which fails the test
            // here.
            Assert.DoesNotContain("did not appear", screen);
            return screen;
        }

        private string Menu(string line)
        {
            // Opens the menu first, so the line tapped is one of the menu's lines.
            Do("menu");
            return Do("tap " + line);
        }

        private static T Backend<T>(Func<Cockpit.Backend.BackendStore, T> read)
        {
            // The read runs inside a lock on the store, so a query finishes before other code that
            // locks the store can continue.
            lock (ApiFixture.Backend.Store)
            {
                return read(ApiFixture.Backend.Store);
            }
        }

        /// <summary>
        /// Signs a new user up from the menu with the terms of use, then accepts the app's terms;
        /// the organisation's invitation is asked then.
        /// </summary>
        private void SignUp()
        {
            Menu("Account");
            // The first Sign up opens the form; the second, after "These terms" is tapped, sends
            // it.
            Do("tap Sign up");
            Type("(First name)", "Ann");
            Type("(Last name)", "Lee");
            Type("(E-mail)", email);
            Type("(Password)", Password);
            Do("tap These terms");
            Do("tap Sign up");
            // After the account is created the app's own terms page follows, and confirming it
            // leads to the pending invitation, which callers either leave with "Remind me later"
            // or answer.
            Wait("Terms of the app");
            Do("tap I have read");
            Do("tap Confirm");
            Wait("Pending invitation");
        }

        /// <summary>
        /// Taps the line and returns the address the app hands to the phone's browser, from the
        /// phone's log, and the browser's download of it.
        /// </summary>
        private async Task<(string Url, HttpResponseMessage Response)> OpenInBrowserAsync(string line)
        {
            // The phone's log writer is swapped for a StringWriter only around the tap, and is
            // restored in finally even if the tap throws.
            var writer = Log.Writer;
            var log = new StringWriter();
            Log.Writer = log;
            try
            {
                Do("tap " + line);
            }
            finally
            {
                Log.Writer = writer;
            }
            // The address is the data of the VIEW intent in the log; \S+ stops at the first
            // whitespace.
            var url = Regex.Match(log.ToString(), @"act=android\.intent\.action\.VIEW dat=(\S+)").Groups[1].Value;
            // The response is awaited before the using block ends, so the client is disposed only
            // after the download has arrived.
            using (var browser = new HttpClient())
            {
                return (url, await browser.GetAsync(url));
            }
        }

        [Fact]
        public async Task SignUpLogsTheNewUserInAndEnablesTheActivityMenu()
        {
            await launched.StartAsync();
            // Before anyone signs up, the activity menu line is disabled.
            Assert.Contains("Line: Activity data (disabled)", Do("menu"));
            Do("menu");

            SignUp();
            // "Remind me later" leaves the invitation pending and shows the account page with the
            // user's e-mail.
            Assert.Contains("Label: " + email, Do("tap Remind me later"));
            var user = Backend(s => s.Users.Single(u => u.Email == email));
            Assert.Equal(("Ann", "en", "DE"), (user.FirstName, user.Language, user.Country));
            // Sorted, so the check does not depend on the order in which the store holds the
            // agreements; both documents accepted during SignUp are held for the user.
            Assert.Equal(new[] { "CA_Cockpit_App", "T_MYOB" }, Backend(s => s.Agreements.Where(a => a.UserId == user.Id).Select(a => a.AgreementDocumentId).OrderBy(id => id).ToArray()));
            // The line now ends right after its name, without "(disabled)".
            Assert.Contains("Line: Activity data\n", Do("menu"));
        }

        [Fact]
        public async Task LogInRefusesAWrongPasswordAndIsRememberedAfterARestart()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            Do("tap Log out");
            Do("tap Log in");
            Type("(E-mail)", email);
            Type("(Password)", "Wrong123");
            Wait("The e-mail address or the password is wrong.");
            // After the error, the password field is found again by the "Password:" text on its
            // line, and the right password is typed there.
            Type("Password:", Password);
            Wait("Pending invitation");
            Assert.Contains("Label: " + email, Do("tap Remind me later"));

            // After the restart the account page opens straight on the pending invitation, so the
            // login was kept.
            await launched.RestartAsync();
            Menu("Account");
            Wait("Pending invitation");
            Assert.Contains("Label: " + email, Do("tap Remind me later"));
        }

        [Fact]
        public async Task AForgottenPasswordIsSentForFromTheLogin()
        {
            // The middle value of the tuple is the e-mail of a user that already exists on the
            // backend.
            var (_, known, _) = await ApiFixture.SignedInUserAsync(Password);
            await launched.StartAsync();
            Menu("Account");
            Do("tap Log in");
            Do("tap Forgot password?");
            Type("(E-mail)", known);
            Wait("a link to set a new password has been sent");
            Do("tap OK");
            // Confirming the message returns to the login page.
            Assert.Equal("LOGIN_PAGE", LaunchedApp.PageKey);
        }

        [Fact]
        public async Task ThePasswordIsChangedWithTheRightCurrentOne()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            Do("tap Account settings");
            Do("tap Change password");
            // The wrong current password is tried first; after the error, only the current
            // password is retyped, and the new one stays as typed.
            Type("(Current password)", "Wrong123");
            Type("(New password)", "Changed22");
            Type("(Confirm new password)", "Changed22");
            Do("tap Change password");
            Wait("The password is wrong.");
            Do("tap OK");
            Type("Password:", Password);
            Do("tap Change password");
            Wait("Your password has been changed.");
            Do("tap OK");
            Assert.Equal("ACCOUNT_SETTINGS_PAGE", LaunchedApp.PageKey);
            // The backend user's Password now holds the new value.
            Assert.Equal("Changed22", Backend(s => s.Users.Single(u => u.Email == email).Password));
        }

        [Fact]
        public async Task TheAccountIsDeletedWithThePassword()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            Do("tap Account settings");
            Do("tap Delete account");
            Type("(Password)", "Wrong123");
            Do("tap Delete");
            Wait("The password is wrong.");
            Type("Password:", Password);
            Do("tap Delete");
            // With the account gone, the app shows the page with its Log in button, and the
            // backend finds no user with that e-mail.
            Wait("Button: Log in");
            Assert.Null(Backend(s => s.FindUserByEmail(email)));
        }

        [Fact]
        public async Task TheAccountPageLeadsToTheSettingsAndLogsOut()
        {
            await launched.StartAsync();
            SignUp();
            var account = Do("tap Remind me later");
            // The screen's indices fix the order: the e-mail label, then Account settings at 3 and
            // Log out at 4.
            Assert.Contains($"Label: {email}\n[3] Button: Account settings\n[4] Button: Log out", account);
            Do("tap Account settings");
            // Both accepted documents are listed, T_MYOB directly before CA_Cockpit_App.
            Assert.Contains("Title: Account settings", Wait("Item: T_MYOB\n[6] Item: CA_Cockpit_App"));
            Do("back");

            // Logging out leads straight to the page with Log in and Sign up, and the activity
            // line is disabled again.
            Assert.Contains("[2] Button: Log in\n[3] Button: Sign up", Do("tap Log out"));
            Assert.Contains("Line: Activity data (disabled)", Do("menu"));
        }

        [Fact]
        public async Task AConsentIsViewedAndRevokedWhileTheTermsOfUseCannotBe()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            // The research consent, given on the web.
            await launched.Run(async () =>
            {
                // Resolved and called inside launched.Run, in the app's own context rather than
                // through the screens.
                var consents = LaunchedApp.Get<IConsentHandlingService>();
                return await consents.AcceptAsync(await consents.GetCurrentContentAsync(ConsentHandlingService.RESEARCH_CONSENT_DOCUMENT_ID));
            });
            Do("tap Account settings");
            // Waits until the settings list shows the research consent before going on.
            Wait("Item: C_MYOB_Research");
            Do("tap T_MYOB");
            Do("tap Withdraw consent");
            // The terms of use cannot be withdrawn; OK closes the message, and Cancel leaves the
            // consent page.
            Wait("This consent cannot be withdrawn.");
            Do("tap OK");
            Do("tap Cancel");

            Do("tap C_MYOB_Research");
            // The page shows the content in English together with the ticked box of the accepted
            // consent.
            Assert.Contains("Label: Research and development\n[2] Label: I agree that my usage data is used to improve products.\n[3] CheckBox: [x]",
                Wait("Research and development"));
            Do("tap Withdraw consent");
            // An empty command only returns the current screen, so this polls until the research
            // item has left the list.
            await LaunchedApp.Until(() => !Do("").Contains("C_MYOB_Research"));
            Assert.Equal("ACCOUNT_SETTINGS_PAGE", LaunchedApp.PageKey);
            // The agreement is matched to this test's user through the e-mail, since other tests'
            // users share the backend.
            Assert.Equal(AgreementStatus.Revoked, Backend(s => s.Agreements.Single(a => a.AgreementDocumentId == ConsentHandlingService.RESEARCH_CONSENT_DOCUMENT_ID && s.Users.Any(u => u.Id == a.UserId && u.Email == email)).Status));
        }

        [Fact]
        public async Task TheOrganisationsInvitationIsAcceptedOnceTheSharingIsAgreed()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Accept invitation");
            // Tapping again before the sharing is agreed still shows the organisation's request;
            // only after the agreement line is tapped does the last tap complete and lead to the
            // account page.
            Assert.Contains("Orthopaedic Clinic invites you to share your data.", Do("tap Accept invitation"));
            Do("tap I agree to share my data with Orthopaedic Clinic");
            Do("tap Accept invitation");
            Wait("Button: Account settings");
            var user = Backend(s => s.Users.Single(u => u.Email == email));
            // The invitation stores its recipient as a string, hence Id.ToString().
            Assert.Equal(InvitationState.Accepted, Backend(s => s.Invitations.Single(i => i.RecipientUserId == user.Id.ToString())).InvitationState);
            // The new link points to the backend's first organisation.
            Assert.Equal(Backend(s => s.Organisations[0].Id), Backend(s => s.OrganisationLinks.Single(l => l.UserId == user.Id)).OrganisationId);
        }

        [Fact]
        public async Task TheFirstStartAsksForTheAppUsageConsentWithItsPrivacyNoticeAndKeepsTheAnswer()
        {
            // Starts with the first-start questions unanswered, so the language, country and
            // consent pages come first.
            await launched.StartAsync(firstStartAnswered: false);
            Wait("Item: English");
            Do("tap English");
            Do("tap OK");
            // "Germ" filters the country list so that Germany can be tapped.
            Type("(Search country)", "Germ");
            Do("tap Germany");
            Do("tap OK");
            Do("tap Next");
            var (url, notice) = await OpenInBrowserAsync("Privacy notice");
            // The address ends with the language chosen on the first page.
            Assert.EndsWith("/privacy/en", url);
            Assert.Contains("Privacy notice", await notice.Content.ReadAsStringAsync());
            Do("tap I agree that the app records how it is used.");
            Assert.StartsWith("Title: Welcome\n[1] Label: Welcome", Do("tap Confirm"));
            // The answer is kept in the settings.
            Assert.True(LaunchedApp.Get<ISettingsService>().AppUsageConsentAccepted);

            await launched.RestartAsync();
            // After the restart no question is asked again, and the app opens on the Welcome page.
            Assert.StartsWith("Title: Welcome\n[1] Label: Welcome", Do(""));
        }

        [Fact]
        public async Task ActivityMonitoringIsStartedOnTheDeviceAndItsReadingsShown()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            await launched.BindThroughWizardAsync();
            Menu("Activity data");
            Do("tap Start monitoring");
            Wait("Steps");
            // The start time the service reports equals the one the simulated device keeps.
            Assert.Equal(launched.Prosthesis.ActivityMonitoringStart, await launched.Run(() => LaunchedApp.Get<IActivityDataService>().GetMonitoringStartAsync()));

            // The wearer walks; the page reads the strides when it appears again, the history
            // shows today's line with their steps.
            launched.Prosthesis.Settings.StridesPerMinute = 600;
            await Task.Delay(1000);
            Menu("Activity data");
            string steps = null;
            // The number is taken from the label that follows the "Steps" label, and steps keeps
            // the last text read for the history check.
            await LaunchedApp.Until(() => int.TryParse(steps = Regex.Match(launched.Phone.Execute(""), @"Label: Steps\n\[\d+\] Label: (\d+)\n").Groups[1].Value, out var read) && read >= 20);
            Menu("Activity history");
            // The date is formatted inside launched.Run with the short "d" pattern, the way the
            // app's history line writes today.
            Wait($"Item: {await launched.Run(() => DateTime.Today.ToString("d"))} | {steps}");
        }

        [Fact]
        public async Task TheHistoryShowsTheDaysOfTheReadings()
        {
            await launched.StartAsync();
            SignUp();
            Do("tap Remind me later");
            await launched.BindThroughWizardAsync();
            var activity = LaunchedApp.Get<IActivityDataService>();
            // The wearer stands still while the test counts the strides.
            launched.Prosthesis.Settings.StridesPerMinute = 0;
            Assert.True(await launched.Run(activity.StartActivityMonitoringAsync));
            launched.Prosthesis.ActivityCounters[1] += 300;
            launched.Prosthesis.ActivityCounters[3] += 300;
            // Read as the background service does.
            await launched.Run(activity.ReadActivityDataAsync);

            Menu("Activity history");
            Wait($"Item: {await launched.Run(() => DateTime.Today.ToString("d"))} | 600");
        }

        [Fact]
        public async Task TheHelpDownloadsTheInstructionsForUseInTheAppLanguage()
        {
            await launched.StartAsync();
            Menu("Help");
            var (url, document) = await OpenInBrowserAsync("Download");
            // English is the app's language here, so the address ends with the English document.
            Assert.EndsWith("/help/en.pdf", url);
            // The download is a PDF by both its content type and its leading "%PDF" bytes.
            Assert.Equal("application/pdf", document.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("%PDF", await document.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task TheCompatibilityListIsDownloadedAtTheStartAndTheDeviceDataUploadedOnceConsentedInTheWizard()
        {
            await launched.StartAsync();
            // The list file lies in the launched app's folder.
            var list = Path.Combine(launched.Folder, "cockpit_device_compatibility.json");
            // Only the backend's list has blocked versions.
            await LaunchedApp.Until(() => File.Exists(list) && File.ReadAllText(list).Contains("blocked"));

            SignUp();
            Do("tap Remind me later");
            await launched.BindThroughWizardAsync();
            var userId = Backend(s => s.FindUserByEmail(email).Id.ToString());
            // The upload follows the consent given in the bind wizard; the test polls until the
            // backend holds a record for this user with the prosthesis's serial number.
            await LaunchedApp.Until(() => Backend(s => s.DeviceData.Any(d => d.UserId == userId && d.SerialNumber == launched.Prosthesis.Settings.Serial)));
        }
    }
}
