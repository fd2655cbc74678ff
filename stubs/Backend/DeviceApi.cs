// Stand-in for the device data service (consent, upload), the environment service and the
// download host of the device compatibility list, the help document and the privacy notice.
using System;
using System.IO;
using System.Text;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;
using MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Cockpit.Backend
{
    internal static class DeviceApi
    {
        private const string LOCAL_ENVIRONMENT = "local";

        public static void Map(WebApplication app, BackendServer server)
        {
            var store = server.Store;

            app.MapGet("/api/v1/devicedata/consent", (HttpRequest request) =>
            {
                lock (store)
                {
                    var user = server.Authenticate(request);
                    return user == null ? Results.Unauthorized() : BackendServer.Json(user.DeviceDataConsent);
                }
            });

            app.MapPost("/api/v1/devicedata/consent", (HttpRequest request) =>
            {
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null)
                    {
                        return Results.Unauthorized();
                    }
                    user.DeviceDataConsent = true;
                    return Results.Ok();
                }
            });

            app.MapGet("/api/v1/devicedata/consent/{language}", (HttpRequest request, string language) =>
            {
                lock (store)
                {
                    if (server.Authenticate(request) == null)
                    {
                        return Results.Unauthorized();
                    }
                    return store.DeviceDataConsentTexts.TryGetValue(language, out var text) ? Results.Text(text) : Results.NotFound();
                }
            });

            // A record is taken only from a user who has consented; it is stored as that user's.
            app.MapPost("/api/v1/devicedata", async (HttpRequest request) =>
            {
                var record = await BackendServer.ReadJsonAsync<DeviceDataModel>(request);
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null)
                    {
                        return Results.Unauthorized();
                    }
                    if (!user.DeviceDataConsent)
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    if (record == null || string.IsNullOrEmpty(record.SerialNumber))
                    {
                        return Results.BadRequest("A record with a serial number is required.");
                    }
                    record.Id = string.IsNullOrEmpty(record.Id) ? Guid.NewGuid().ToString() : record.Id;
                    record.UserId = user.Id.ToString();
                    record.UploadDate = DateTime.UtcNow;
                    store.DeviceData.Add(record);
                    Console.WriteLine($"[backend] device data of {record.SerialNumber} from {user.Email}: mode {record.CurrentModeName}, battery {record.BatteryPercentage} %");
                    return BackendServer.Json(record, StatusCodes.Status201Created);
                }
            });

            // One environment: this server, for every service.
            app.MapPost("/api/v1/environments", (HttpRequest request) =>
            {
                return server.HasApiKey(request) ? BackendServer.Json(new[] { LOCAL_ENVIRONMENT }) : Results.Unauthorized();
            });

            app.MapPost("/api/v1/environments/environment", async (HttpRequest request) =>
            {
                var dto = await BackendServer.ReadJsonAsync<EnvironmentRequestDto>(request);
                if (!server.HasApiKey(request))
                {
                    return Results.Unauthorized();
                }
                if (dto?.Environment != LOCAL_ENVIRONMENT)
                {
                    return Results.NotFound();
                }
                return BackendServer.Json(new EnvironmentDto
                {
                    Name = LOCAL_ENVIRONMENT, AuthServiceBaseUrl = server.BaseUrl, ConsentServiceBaseUrl = server.BaseUrl, DeviceDataServiceBaseUrl = server.BaseUrl
                });
            });

            // The instructions for use that the help page downloads: the English ones for every
            // language; and the privacy notice that the app usage consent links to.
            app.MapGet("/help/{language}.pdf", (string language) => Results.Stream(typeof(DeviceApi).Assembly.GetManifestResourceStream("help.pdf"), "application/pdf"));
            app.MapGet("/privacy/{language}", (string language) => Results.Text(
                "<html><body><h1>Privacy notice</h1><p>The app records anonymously how it is used, if you agree.</p></body></html>", "text/html", Encoding.UTF8));

            // The same list for every app version.
            app.MapGet("/compatibility/{appVersion}/cockpit_prosthesis_compatibility_list.json", (string appVersion) =>
            {
                using (var stream = typeof(DeviceApi).Assembly.GetManifestResourceStream("cockpit_prosthesis_compatibility_list.json"))
                using (var reader = new StreamReader(stream))
                {
                    return Results.Text(reader.ReadToEnd(), "application/json", Encoding.UTF8);
                }
            });
        }
    }
}
