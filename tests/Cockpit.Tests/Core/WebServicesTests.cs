/*
 * Checks the app's web services end to end against the shared backend from ApiFixture and a
 * CorePhone with its simulated prosthesis. The constructor starts the phone's device services,
 * registers two platform services and then the web services into SimpleIoc.Default, and blocks
 * until that whole sequence is done. Tests resolve services through phone.Get each time they use
 * one. They check outcomes both by the services' return values and by reading the backend store
 * inside a lock on it. Two tests restart the phone through StartAsync(phone.RestartAsync), which
 * runs the same registration sequence again, and then check that state saved before the restart is
 * still there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cockpit.Tests.Api;
using Cockpit.Tests.UI;
using DaldeMex.ConsentService;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using DaldeMex.Core.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentService;
using MELTAZA.LANLEBEX.Cockpit.Api.Persistence;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Manager;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cockpit.Tests.Core
{
    /// <summary>
    /// The jobs of Cockpit.Core's web services, registered after the device services in App's order,
    /// with the backend stand-in and the simulated prosthesis.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class WebServicesTests : IDisposable
    {
        /// <summary>
        /// The one password every sign-up here uses, so later logins and the account deletion in
        /// the same test can repeat it.
        /// </summary>
        private const string Password = "Secret1!";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test works on its own phone.
        /// </summary>
        private readonly CorePhone phone;

        public WebServicesTests(MainLooperFixture mainThread)
        {
            // Only the getter runs here, and it runs before the phone or any service that calls
            // the backend exists.
            _ = ApiFixture.Backend;
            phone = new CorePhone(mainThread);
            // An xUnit constructor cannot be async, so Wait blocks until device start and web
            // registration have finished; a failure there comes out of the constructor wrapped in
            // an AggregateException.
            StartAsync(phone.StartAsync).Wait();
        }

        public void Dispose()
        {
            phone.Dispose();
            // The compatibility test points COCKPIT_APP_DATA at this phone's folder; clearing it
            // here keeps that setting from reaching later tests in the same process.
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", null);
        }

        /// <summary>
        /// Expression-bodied, so each read calls phone.Get again rather than keeping an instance
        /// from before a restart.
        /// </summary>
        private IRegistrationService Registration => phone.Get<IRegistrationService>();
        private IConsentHandlingService Consents => phone.Get<IConsentHandlingService>();
        private IActivityDataService Activity => phone.Get<IActivityDataService>();

        /// <summary>
        /// The device services as CorePhone starts them, then the web services as App registers them.
        /// </summary>
        private async Task StartAsync(Func<Task> startDeviceServices)
        {
            // Taken as a delegate so the first start passes phone.StartAsync and a restart passes
            // phone.RestartAsync, with identical registrations after it in both cases.
            await startDeviceServices();
            // A factory registration, so the instance with its fixed version is built only when
            // first resolved.
            SimpleIoc.Default.Register<IDeviceInformationService>(() => new AppInformation());
            SimpleIoc.Default.Register<IDeviceCompatibilityService, DeviceCompatibilityService>();
            await RegisterWebServicesAsync(phone);
        }

        /// <summary>
        /// The web services as App registers them, after the device services, the platform's
        /// information and the compatibility service.
        /// </summary>
        internal static Task RegisterWebServicesAsync(CorePhone phone)
        {
            // The whole list runs inside phone.Run; its lambda ends by returning 0, which carries
            // no meaning beyond giving the delegate a result.
            return phone.Run(async () =>
            {
                var ioc = SimpleIoc.Default;
                ioc.Register<IRegistrationService, WebRegistrationService>();
                ioc.Register<IConsentHandlingService, ConsentHandlingService>();
                ioc.Register<IActivityDataService, ActivityDataService>();
                ioc.Register<IRestClientFactory, RestClientFactory>();
                ioc.Register<IAuthenticationConfig, AuthenticationConfig>();
                ioc.Register<IPersistenceService, PersistenceService>();
                ioc.Register<IAuthService, AuthenticationService>();
                // Awaited between registrations, so the persistence service is initialized before
                // any service registered below it is created.
                await phone.Get<IPersistenceService>().InitializeAsync();
                ioc.Register<IDeviceDataHelperService, DeviceDataHelperService>();
                ioc.Register<IFeaturesManager, FeaturesManager>();
                ioc.Register<IDeviceDataServiceConfig, DeviceDataServiceConfig>();
                ioc.Register<IDeviceDataService, DeviceDataService>();
                // The true argument makes SimpleIoc create the instance at once instead of on
                // first resolve, so its constructor runs at this point and can only use services
                // registered above it.
                ioc.Register<IConnectionManager, ConnectionManager>(true);
                ioc.Register<IEnvironmentConfig, EnvironmentConfig>();
                ioc.Register<IEnvironmentService, EnvironmentService>();
                ioc.Register<ITokenProvider, CockpitTokenProvider>();
                // The factory runs when the client is first resolved and reads ITokenProvider from
                // the container at that moment, which is why the token provider is registered just
                // above; the client gets an HttpClient whose base address is
                // ApiUrls.ConsentServiceBaseUrl.
                ioc.Register<IConsentApiClient>(() => new ConsentApiClient(new HttpClient { BaseAddress = new Uri(ApiUrls.ConsentServiceBaseUrl) },
                    new CockpitApiKeyProvider(), phone.Get<ITokenProvider>()));
                ioc.Register<IApiClientConfigurationService, ApiClientConfigurationService>();
                // Like the connection manager, the background and web sync services are created
                // right away, after everything above them is registered.
                ioc.Register<IBackgroundService, BackgroundService>(true);
                ioc.Register<IWebSyncService, WebSyncService>(true);
                return 0;
            });
        }

        /// <summary>
        /// A new user signed up with the terms of use in the app's language, and so logged in.
        /// </summary>
        private async Task<string> SignUpAsync(string language = "en")
        {
            // Language and country are set before the terms are fetched, so the content accepted
            // at sign-up is in that language; the first test reads both back from the backend
            // user.
            var settings = phone.Get<ISettingsService>();
            settings.SelectedLanguage = language;
            settings.SelectedCountryCode = "DE";
            var terms = await Consents.GetCurrentContentAsync(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID);
            // The "N" format gives 32 hex digits without hyphens, so each call produces an address
            // that no other test on the shared backend has used.
            var email = $"{Guid.NewGuid():N}@example.org";
            // The fetched terms of use are the only document accepted here, so the app's own terms
            // stay pending, which the consent test relies on.
            Assert.Equal(RegisterResult.Success, await Registration.RegisterAsync(email, Password, "Ann", "Lee", new List<AgreementDocumentContentDto> { terms }));
            return email;
        }

        /// <summary>
        /// The whole read runs while the store's monitor is held, so a LINQ query finishes before
        /// the lock is released; objects it returns are used afterwards outside the lock.
        /// </summary>
        private static T Backend<T>(Func<Cockpit.Backend.BackendStore, T> read)
        {
            var store = ApiFixture.Backend.Store;
            lock (store)
            {
                return read(store);
            }
        }

        [Fact]
        public async Task SignUpLogsInTheLoginSurvivesARestartWithItsTokenRefreshedAndLogsOut()
        {
            var email = await SignUpAsync("de");
            var user = Backend(s => s.Users.Single(u => u.Email == email));
            Assert.Equal(("de", "DE"), (user.Language, user.Country));
            Assert.Equal(AgreementStatus.Accepted, Backend(s => s.Agreements.Single(a => a.UserId == user.Id)).Status);
            Assert.True(await Registration.IsLoggedInAsync());
            // A wrong password is refused even while the session from sign-up is still open.
            Assert.Equal(LoginResult.LoginFailed, await Registration.LoginAsync(email, "wrong"));

            var persistence = phone.Get<IPersistenceService>();
            // The saved token is JSON under the key "AuthToken"; setting expire_date one minute in
            // the past and saving it back makes the restart begin with an expired token.
            var token = JObject.Parse(await persistence.LoadAsync("AuthToken"));
            token["expire_date"] = DateTime.Now.AddMinutes(-1);
            await persistence.SaveAsync("AuthToken", token.ToString());
            await StartAsync(phone.RestartAsync);
            Assert.True(await Registration.IsLoggedInAsync());
            // A different access_token after the restart shows that the expired token was replaced
            // and not reused.
            Assert.NotEqual((string)token["access_token"], (string)JObject.Parse(await phone.Get<IPersistenceService>().LoadAsync("AuthToken"))["access_token"]);
            Assert.Equal(email, Registration.Email);

            await Registration.LogoutAsync();
            Assert.False(await Registration.IsLoggedInAsync());
            // Logging out ends the login, but the app still knows that a user was logged in
            // before.
            Assert.True(await Registration.WasPreviouslyLoggedInAsync());
            Assert.Equal(LoginResult.Success, await Registration.LoginAsync(email, Password));
            Assert.True(await Registration.DeleteAccountAsync(Password));
            // Once the account is deleted, the same e-mail and password no longer log in.
            Assert.Equal(LoginResult.LoginFailed, await Registration.LoginAsync(email, Password));
        }

        [Fact]
        public async Task AConsentIsReadInTheAppLanguageAcceptedOnTheServerAndRevoked()
        {
            var email = await SignUpAsync("de");
            var userId = Backend(s => s.Users.Single(u => u.Email == email).Id);
            // The terms of use were accepted at sign-up; the app's own terms are still to be accepted.
            Assert.Equal(ConsentHandlingService.APP_TERMS_DOCUMENT_ID, Assert.Single(await Consents.GetPendingUpdatesAsync()).AgreementDocumentId);

            var research = await Consents.GetCurrentContentAsync(ConsentHandlingService.RESEARCH_CONSENT_DOCUMENT_ID);
            Assert.Equal(("de", "Forschung und Entwicklung"), (research.Language, research.Title));
            Assert.True(await Consents.AcceptAsync(research));
            // The backend keeps the language of the content that was accepted, here "de" from the
            // app's language.
            var held = Backend(s => s.Agreements.Single(a => a.UserId == userId && a.AgreementDocumentId == research.AgreementDocumentId));
            Assert.Equal((AgreementStatus.Accepted, "de"), (held.Status, held.AgreementDocumentContentLanguage));

            var agreements = await Consents.GetAgreementsAsync();
            // Two agreements: the terms of use from sign-up and the research consent; the app
            // terms were never accepted.
            Assert.Equal(2, agreements.Count);
            // Revoking the terms of use is refused and returns false, while the research consent
            // can be revoked.
            Assert.False(await Consents.RevokeAsync(agreements.Single(a => a.AgreementDocumentId == ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID)));
            Assert.True(await Consents.RevokeAsync(agreements.Single(a => a.AgreementDocumentId == research.AgreementDocumentId)));
            Assert.Equal(AgreementStatus.Revoked, Backend(s => s.Agreements.Single(a => a.Id == held.Id).Status));
        }

        [Fact]
        public async Task AnOrganisationInvitationIsListedAndAccepted()
        {
            await SignUpAsync();
            // A fresh user already has exactly one pending invitation, which Assert.Single checks.
            var invitation = Assert.Single(await Consents.GetPendingInvitationsAsync());

            Assert.True(await Consents.AnswerInvitationAsync(invitation, accept: true));
            Assert.Empty(await Consents.GetPendingInvitationsAsync());
            // After accepting, the invitation's organisation is the only one assigned to the user.
            Assert.Equal(invitation.OrganisationId, Assert.Single(await phone.Get<IAuthService>().GetAssignedOrganisationsAsync()).Id);
        }

        [Fact]
        public async Task ActivityMonitoringStartsOnTheDeviceWhoseCountersGiveTodaysActivityAndItsHistory()
        {
            var settings = phone.Get<ISettingsService>();
            settings.SelectedCountryCode = "DE";
            // With the country set to DE, the availability check turns CpFeaturesActive on.
            await phone.Get<IBackgroundService>().CheckActivityMonitoringAvailability();
            Assert.True(settings.CpFeaturesActive);
            await phone.BindAsync();
            // Before StartActivityMonitoringAsync no start time is known, even with a bound
            // device.
            Assert.Null(await Activity.GetMonitoringStartAsync());

            Assert.True(await Activity.StartActivityMonitoringAsync());
            // The start time the service reports is the one the simulated device holds.
            Assert.Equal(phone.Prosthesis.ActivityMonitoringStart, await Activity.GetMonitoringStartAsync());
            // 300 strides at the first walking speed, and an hour standing in hundredths of a second.
            phone.Prosthesis.ActivityCounters[1] += 300;
            phone.Prosthesis.ActivityCounters[3] += 300;
            phone.Prosthesis.ActivityCounters[16] += 360000;
            var today = await Activity.ReadActivityDataAsync();
            // Worked: the two counters add 300 + 300 = 600 steps, all counted as level steps, and
            // 360000 hundredths of a second are 3600 s, so standing comes to exactly 1 hour.
            Assert.Equal((600u, 600u, 1d), (today.TotalSteps, today.TotalLevelSteps, today.TotalStandingInHours));

            await StartAsync(phone.RestartAsync);
            // The range runs from six days before today to now; after the restart it still holds a
            // single entry for today with the 600 steps read before the restart.
            var history = await Activity.GetActivityDataAsync(DateTime.Today.AddDays(-6), DateTime.Now);
            Assert.Equal(DateTime.Today, Assert.Single(history.Entries).Date);
            Assert.Equal(600u, history.TotalSteps);
        }

        [Fact]
        public async Task WebSyncUploadsTheDeviceDataOnceLoggedInAndConsentedAndAfterEachActivityReading()
        {
            await phone.BindAsync();
            var sync = phone.Get<IWebSyncService>();
            // Sync reports false while no user is logged in.
            Assert.False(await sync.SyncAsync());
            var email = await SignUpAsync();
            var userId = Backend(s => s.Users.Single(u => u.Email == email).Id.ToString());
            // Logged in but without the device data consent, sync still reports false and nothing
            // reaches the backend.
            Assert.False(await sync.SyncAsync());
            Assert.Equal(0, Backend(s => s.DeviceData.Count(d => d.UserId == userId)));

            Assert.True(await phone.Get<IDeviceDataService>().AcceptConsentAsync());
            Assert.True(await sync.SyncAsync());
            var record = Backend(s => s.DeviceData.Last(d => d.UserId == userId));
            // The record carries the simulated device's serial, its 80 percent battery and its
            // product name.
            Assert.Equal((phone.Prosthesis.Settings.Serial, 80, "Genium"), (record.SerialNumber, record.BatteryPercentage, record.ProductName));
            // No activity has been read yet, so the first upload has no counters.
            Assert.Null(record.Counter);

            // Each reading of the activity counters is uploaded with them.
            phone.Prosthesis.ActivityCounters[1] = 42;
            await Activity.ReadActivityDataAsync();
            // The upload after a reading does not finish inside ReadActivityDataAsync, so the test
            // polls until the user's latest record carries the counter.
            await CorePhone.Until(() => Backend(s => s.DeviceData.Last(d => d.UserId == userId)).Counter?["Activity Counter 1"] == 42);
        }

        [Fact]
        public async Task TheCompatibilityListIsDownloadedAndJudgesTheDeviceFirmware()
        {
            // Points the app data folder at this phone's folder so that the list file is written
            // where the test reads it; Dispose clears the variable.
            Environment.SetEnvironmentVariable("COCKPIT_APP_DATA", phone.Folder);
            var compatibility = phone.Get<IDeviceCompatibilityService>();
            var listPath = Path.Combine(phone.Folder, "cockpit_device_compatibility.json");
            // A download that fails before any list is kept leaves the built-in list.
            await compatibility.DownloadDeviceCompatibilityListAsync(new CancellationToken(true));
            Assert.Contains("384-6,5.6.0", File.ReadAllText(listPath));

            await compatibility.DownloadDeviceCompatibilityListAsync();
            // Only the downloaded list contains "blocked", so its presence shows that the file now
            // holds the backend's list.
            Assert.Contains("blocked", File.ReadAllText(listPath));

            // For the same device type, the firmware alone decides: "384-6,5.6.1" passes and
            // "384-6,5.5.0" fails against the downloaded list.
            Assert.True(await compatibility.IsDeviceCompatibleAsync(new OBDevice { UneDeviceType = UneDeviceType.GeniumX4, FirmwareVersion = "384-6,5.6.1" }));
            Assert.False(await compatibility.IsDeviceCompatibleAsync(new OBDevice { UneDeviceType = UneDeviceType.GeniumX4, FirmwareVersion = "384-6,5.5.0" }));
        }

        /// <summary>
        /// Supplies only the fixed version "1.0" for the app.
        /// </summary>
        private class AppInformation : IDeviceInformationService
        {
            public string Version => "1.0";
        }
    }
}
