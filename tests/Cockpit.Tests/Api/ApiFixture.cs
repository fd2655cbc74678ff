/*
 * Provides one backend for the whole test run, plus the app's auth and consent clients built on
 * it. The backend starts lazily when Backend is first read. Its BaseUrl is then put into the
 * environment setting named by ApiUrls. For that reason NewAuthServiceAsync reads Backend before
 * it builds anything. Each auth service gets its own database in a new temporary folder and a
 * trace that drops all output.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Cockpit.Backend;
using DaldeMex.ConsentService;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.Persistence;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;

namespace Cockpit.Tests.Api
{
    /// <summary>
    /// One backend for the whole test run, on a free loopback port that COCKPIT_BACKEND_URL names,
    /// and the app's services built as App registers them, each user with its own database.
    /// </summary>
    public static class ApiFixture
    {
        /// <summary>
        /// Lazy's default mode runs the factory only once, even when tests on several threads touch
        /// Backend at the same moment. The blocking GetResult is there because the factory cannot
        /// be async.
        /// </summary>
        private static readonly Lazy<BackendServer> backend = new Lazy<BackendServer>(() =>
        {
            var server = BackendServer.StartAsync(0).GetAwaiter().GetResult();
            // Set only after the server has started, so the URL it carries is the real one. It
            // changes only this process's environment.
            Environment.SetEnvironmentVariable(ApiUrls.BACKEND_URL_SETTING, server.BaseUrl);
            return server;
        });

        public static BackendServer Backend => backend.Value;

        /// <summary>
        /// The auth service on a new database, as App builds it.
        /// </summary>
        public static async Task<(AuthenticationService Auth, PersistenceService Persistence)> NewAuthServiceAsync()
        {
            // Forces the lazy start, so that the backend URL setting is in place before the
            // services below are built.
            _ = Backend;
            // A new temporary folder on every call, so users signed in by different tests never
            // share a database.
            var persistence = new PersistenceService(new FolderDatabaseConnection());
            await persistence.InitializeAsync();
            return (new AuthenticationService(new RestClientFactory(), persistence, new AuthenticationConfig(), new SilentTrace()), persistence);
        }

        /// <summary>
        /// A new user, registered and logged in.
        /// </summary>
        public static async Task<(AuthenticationService Auth, string Email, PersistenceService Persistence)> SignedInUserAsync(string password = "Secret1!")
        {
            var (auth, persistence) = await NewAuthServiceAsync();
            // The backend and its store live for the whole run, so a GUID keeps every address
            // unique. Registering an address a second time gives EmailAlreadyInUse.
            var email = $"{Guid.NewGuid():N}@example.org";
            await auth.Register(email, password, "Ann", "Lee", "en", "DE", "Cockpit", null);
            await auth.Login(email, password);
            return (auth, email, persistence);
        }

        public static ConsentApiClient NewConsentClient(IAuthService auth)
        {
            // The consent client builds its address from ApiUrls. That is only valid here because
            // the auth service passed in was created after Backend started.
            var httpClient = new HttpClient { BaseAddress = new Uri(ApiUrls.ConsentServiceBaseUrl) };
            return new ConsentApiClient(httpClient, new CockpitApiKeyProvider(), new CockpitTokenProvider(auth));
        }

        private class FolderDatabaseConnection : BaseDatabaseConnection
        {
            private readonly string folder = Directory.CreateTempSubdirectory("cockpit-api-").FullName;

            /// <summary>
            /// Maps a database name to "&lt;name&gt;.db3" inside this connection's own folder.
            /// </summary>
            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName + ".db3");
        }

        /// <summary>
        /// Every override is empty, so nothing the services trace is written anywhere.
        /// </summary>
        private class SilentTrace : OBTraceBase
        {
            [Obsolete]
            public override void Output(string tag, string message, LogMessageType type) { }
            public override void Log(string tag, string message, LogMessageType type) { }
            [Obsolete]
            public override void LogMethod(string additionalInfo, string tag) { }
        }
    }
}
