// Stand-in for the identity and account service: token endpoint (password and refresh-token
// grants), register, forgot and change password, terms, invitations, organisations, delete account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Cockpit.Backend
{
    internal static class AccountApi
    {
        public static void Map(WebApplication app, BackendServer server)
        {
            var store = server.Store;

            app.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store)
                {
                    BackendUser user = null;
                    // Any grant type other than password or refresh_token falls through with no
                    // user and gets invalid_grant here, where an OAuth 2.0 token endpoint answers
                    // unsupported_grant_type.
                    if (form["grant_type"] == "password")
                    {
                        user = store.FindUserByEmail(form["username"]);
                        if (user != null && user.Password != form["password"])
                        {
                            user = null;
                        }
                    }
                    else if (form["grant_type"] == "refresh_token" && store.RefreshTokens.Remove(form["refresh_token"].ToString(), out var userId))
                    {
                        user = store.Users.FirstOrDefault(u => u.Id == userId);
                    }
                    if (user == null)
                    {
                        return BackendServer.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, StatusCodes.Status400BadRequest);
                    }
                    return BackendServer.Json(server.IssueTokens(user));
                }
            });

            app.MapPost("/api/v2/account/register", async (HttpRequest request) =>
            {
                var body = await BackendServer.ReadJsonAsync<JObject>(request);
                var email = (string)body?["email"];
                var password = (string)body?["password"];
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    return BackendServer.Json(new[] { "E-mail and password are required." }, StatusCodes.Status400BadRequest);
                }
                lock (store)
                {
                    if (store.FindUserByEmail(email) != null)
                    {
                        return BackendServer.Json(new[] { $"User name is already taken: {email}" }, StatusCodes.Status400BadRequest);
                    }
                    var user = new BackendUser
                    {
                        Id = Guid.NewGuid(), Email = email, Password = password, FirstName = (string)body["firstname"], LastName = (string)body["lastname"],
                        Language = (string)body["language"], Country = (string)body["country"]
                    };
                    store.Users.Add(user);
                    foreach (var accepted in body["acceptedAgreementDocuments"]?.ToObject<List<AcceptedAgreementDocument>>() ?? new List<AcceptedAgreementDocument>())
                    {
                        var version = store.FindVersion(accepted.AgreementDocumentId, accepted.AgreementDocumentVersionId.ToString());
                        store.Agreements.Add(new AgreementDto
                        {
                            Id = Guid.NewGuid(), UserId = user.Id, Status = AgreementStatus.Accepted, LastActionDate = DateTime.UtcNow,
                            AgreementDocumentId = accepted.AgreementDocumentId, AgreementDocumentVersionId = accepted.AgreementDocumentVersionId,
                            AgreementDocumentContentId = accepted.AgreementDocumentContentId, App = BackendStore.APP_NAME,
                            AgreementDocumentContentLanguage = store.Contents.FirstOrDefault(c => c.Id == accepted.AgreementDocumentContentId)?.Language,
                            DocumentCategory = store.Documents.FirstOrDefault(d => d.Id == accepted.AgreementDocumentId)?.Category ?? AgreementDocumentCategory.Global,
                            IsRevokable = version?.IsRevokable ?? false
                        });
                        store.Audit(user.Id, AuditLogAction.AgreementChange, $"{accepted.AgreementDocumentId} accepted at registration");
                    }
                    // Each new user is invited by the clinic to share data as its patient.
                    var organisation = store.Organisations.First();
                    store.Invitations.Add(new InvitationDto
                    {
                        Id = Guid.NewGuid(), RecipientUserId = user.Id.ToString(), RecipientName = $"{user.FirstName} {user.LastName}", RecipientEmail = email,
                        InvitationType = InvitationType.OrganisationPatient, InvitationState = InvitationState.Pending, Text = $"{organisation.Name} invites you to share your data.",
                        OrganisationId = organisation.Id, Organisation = organisation, Created = DateTime.UtcNow, CreatedByName = organisation.OwnerName, CanBeDismissed = true
                    });
                    return Results.Ok();
                }
            });

            app.MapPost("/v1/account/forgetpassword", async (HttpRequest request) =>
            {
                var email = (string)(await BackendServer.ReadJsonAsync<JObject>(request))?["Email"];
                lock (store)
                {
                    // The reply does not tell whether the address is known; the mail is printed.
                    if (store.FindUserByEmail(email) != null)
                    {
                        Console.WriteLine($"[backend] password reset mail to {email}");
                    }
                    return Results.Ok();
                }
            });

            app.MapPut("/v1/account/changepassword", async (HttpRequest request) =>
            {
                var body = await BackendServer.ReadJsonAsync<JObject>(request);
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null)
                    {
                        return Results.Unauthorized();
                    }
                    if (user.Password != (string)body?["CurrentPassword"] || string.IsNullOrEmpty((string)body?["NewPassword"]))
                    {
                        return BackendServer.Json(new[] { "Incorrect password." }, StatusCodes.Status400BadRequest);
                    }
                    user.Password = (string)body["NewPassword"];
                    return Results.Ok();
                }
            });

            app.MapGet("/v1/account/terms/{language}", (HttpRequest request, string language) =>
            {
                lock (store)
                {
                    if (server.Authenticate(request) == null)
                    {
                        return Results.Unauthorized();
                    }
                    var version = store.LatestVersion("T_MYOB", false);
                    var content = version == null ? null : store.FindContent(version.Id, language);
                    if (content == null)
                    {
                        return Results.NotFound();
                    }
                    return Results.Text(Encoding.UTF8.GetString(Convert.FromBase64String(content.DocumentBlob)), "text/html", Encoding.UTF8);
                }
            });

            app.MapGet("/api/v2/Invitations", (HttpRequest request, bool? includeDismissed) =>
            {
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null)
                    {
                        return Results.Unauthorized();
                    }
                    return BackendServer.Json(store.Invitations.Where(i => i.RecipientUserId == user.Id.ToString() && (includeDismissed == true || !i.Dismissed)).ToList());
                }
            });

            app.MapPut("/api/v2/Invitations/action/{userId}", async (HttpRequest request, string userId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<InvitationDto>(request);
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null || user.Id.ToString() != userId)
                    {
                        return Results.Unauthorized();
                    }
                    var invitation = store.Invitations.FirstOrDefault(i => i.Id == dto?.Id && i.RecipientUserId == userId);
                    if (invitation == null)
                    {
                        return Results.NotFound();
                    }
                    invitation.Dismissed = dto.Dismissed;
                    if (invitation.InvitationState == InvitationState.Pending && dto.InvitationState == InvitationState.Accepted && invitation.OrganisationId.HasValue)
                    {
                        store.OrganisationLinks.Add(new OrganisationLink { OrganisationId = invitation.OrganisationId.Value, UserId = user.Id, ConnectionType = (int)invitation.InvitationType });
                    }
                    invitation.InvitationState = dto.InvitationState;
                    return Results.Ok();
                }
            });

            app.MapGet("/api/v2/Organisations", (HttpRequest request, int connectionType) =>
            {
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null)
                    {
                        return Results.Unauthorized();
                    }
                    var ids = store.OrganisationLinks.Where(l => l.UserId == user.Id && l.ConnectionType == connectionType).Select(l => l.OrganisationId).ToList();
                    return BackendServer.Json(store.Organisations.Where(o => ids.Contains(o.Id)).ToList());
                }
            });

            app.MapDelete("/api/v2/Organisations/{id}/patients/{patientId}", (HttpRequest request, Guid id, Guid patientId) =>
            {
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null || user.Id != patientId)
                    {
                        return Results.Unauthorized();
                    }
                    var removed = store.OrganisationLinks.RemoveAll(l => l.OrganisationId == id && l.UserId == patientId && l.ConnectionType == (int)InvitationType.OrganisationPatient);
                    return removed > 0 ? Results.Ok() : Results.NotFound();
                }
            });

            app.MapDelete("/api/v2/Account/{userId}", async (HttpRequest request, string userId) =>
            {
                var password = (string)(await BackendServer.ReadJsonAsync<JObject>(request))?["Password"];
                lock (store)
                {
                    var user = server.Authenticate(request);
                    if (user == null || user.Id.ToString() != userId)
                    {
                        return Results.Unauthorized();
                    }
                    if (user.Password != password)
                    {
                        return BackendServer.Json(new[] { "Incorrect password." }, StatusCodes.Status400BadRequest);
                    }
                    store.Users.Remove(user);
                    foreach (var token in store.RefreshTokens.Where(t => t.Value == user.Id).Select(t => t.Key).ToList())
                    {
                        store.RefreshTokens.Remove(token);
                    }
                    store.Agreements.RemoveAll(a => a.UserId == user.Id);
                    store.OrganisationLinks.RemoveAll(l => l.UserId == user.Id);
                    store.Invitations.RemoveAll(i => i.RecipientUserId == userId);
                    store.DeviceData.RemoveAll(d => d.UserId == userId);
                    return Results.Ok();
                }
            });
        }
    }
}
