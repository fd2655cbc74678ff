// Stand-in for the web services the app calls (sign-in and account, consent, device data,
// environments, device compatibility list): one ASP.NET server on 127.0.0.1, started in-process
// by tests and the launcher, or by Program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Cockpit.Backend
{
    public sealed class BackendServer : IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// The API key that the consent and environment calls must carry, as the app's
        /// CockpitApiKeyProvider reads it.
        /// </summary>
        public const string API_KEY_SETTING = "COCKPIT_API_KEY";
        private const string DEFAULT_API_KEY = "cockpit-local-api-key";
        public const int TOKEN_LIFETIME_SECONDS = 3600;

        private readonly WebApplication app;
        private readonly string tokenSecret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

        private BackendServer(WebApplication app, BackendStore store)
        {
            this.app = app;
            Store = store;
        }

        public BackendStore Store { get; }

        /// <summary>
        /// Such as http://127.0.0.1:5080/, with the port actually bound.
        /// </summary>
        public string BaseUrl => app.Urls.First().TrimEnd('/') + "/";

        public string ApiKey { get; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable(API_KEY_SETTING)) ? DEFAULT_API_KEY : Environment.GetEnvironmentVariable(API_KEY_SETTING);

        /// <summary>
        /// Starts the server on 127.0.0.1 at the port; 0 takes a free one (see BaseUrl).
        /// </summary>
        public static async Task<BackendServer> StartAsync(int port)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ApplicationName = typeof(BackendServer).Assembly.GetName().Name });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            var server = new BackendServer(app, new BackendStore());
            AccountApi.Map(app, server);
            ConsentApi.Map(app, server);
            DeviceApi.Map(app, server);
            await app.StartAsync();
            return server;
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public void Dispose()
        {
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        #region Tokens

        /// <summary>
        /// A signed JWT whose sub is the user id, and a new refresh token, as the token endpoint
        /// replies.
        /// </summary>
        internal object IssueTokens(BackendUser user)
        {
            var accessToken = JwtBuilder.Create()
                .WithAlgorithm(new HMACSHA256Algorithm())
                .WithSecret(tokenSecret)
                .AddClaim("sub", user.Id.ToString())
                .AddClaim("email", user.Email)
                .AddClaim("jti", Guid.NewGuid().ToString())
                .AddClaim("exp", DateTimeOffset.UtcNow.AddSeconds(TOKEN_LIFETIME_SECONDS).ToUnixTimeSeconds())
                .Encode();
            var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            Store.RefreshTokens[refreshToken] = user.Id;
            return new { access_token = accessToken, expires_in = TOKEN_LIFETIME_SECONDS, refresh_token = refreshToken, token_type = "Bearer" };
        }

        /// <summary>
        /// The user of a valid, unexpired bearer token, or null. Call with the store locked.
        /// </summary>
        internal BackendUser Authenticate(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            try
            {
                var claims = JwtBuilder.Create()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .WithSecret(tokenSecret)
                    .MustVerifySignature()
                    .Decode<Dictionary<string, object>>(header.Substring("Bearer ".Length).Trim());
                return Store.Users.FirstOrDefault(u => u.Id.ToString() == claims["sub"].ToString());
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal bool HasApiKey(HttpRequest request)
        {
            return request.Headers["ApiKey-Authorization"].ToString() == ApiKey;
        }

        #endregion

        #region Json

        internal static IResult Json(object value, int statusCode = StatusCodes.Status200OK)
        {
            return Results.Text(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, statusCode);
        }

        /// <summary>
        /// The body read with Newtonsoft.Json, which honours the DTOs' JsonProperty names; default
        /// for an empty or unreadable body.
        /// </summary>
        internal static async Task<T> ReadJsonAsync<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
                }
                catch (JsonException)
                {
                    return default(T);
                }
            }
        }

        #endregion
    }
}
