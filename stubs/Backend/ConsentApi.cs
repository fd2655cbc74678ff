// Stand-in for the consent service: agreements of users, agreement documents with their versions
// and contents (seeded with the app's documents), audit log. Every call needs the API key header,
// and all but the reading of documents a bearer token.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Cockpit.Backend
{
    internal static class ConsentApi
    {
        public static void Map(WebApplication app, BackendServer server)
        {
            var store = server.Store;
            var consent = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            {
                var request = context.HttpContext.Request;
                // The published documents are read before anyone signs in (the sign-up page shows
                // them), so reading them needs the API key alone.
                var documentRead = HttpMethods.IsGet(request.Method) && request.Path.StartsWithSegments("/api/v1/documents");
                lock (store)
                {
                    if (!server.HasApiKey(request) || (!documentRead && server.Authenticate(request) == null))
                    {
                        return Results.Unauthorized();
                    }
                }
                return await next(context);
            });

            #region Agreements

            consent.MapGet("/agreements", (int limit, string versionId, string documentId, int? page) =>
            {
                lock (store)
                {
                    var agreements = store.Agreements.Where(a => (string.IsNullOrEmpty(versionId) || a.AgreementDocumentVersionId.ToString() == versionId)
                        && (string.IsNullOrEmpty(documentId) || a.AgreementDocumentId == documentId)).ToList();
                    return BackendServer.Json(Page(agreements, limit, page, (data, total, pages, number) =>
                        new PagedAgreementsDto { Data = data, Total_count = total, Page_count = pages, Page = number }));
                }
            });

            consent.MapGet("/agreements/{userId}", (HttpRequest request, Guid userId, string documentId, string partnerId, int? categoryId) =>
            {
                lock (store)
                {
                    if (!IsUser(server, request, userId))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    return BackendServer.Json(store.Agreements.Where(a => a.UserId == userId && (string.IsNullOrEmpty(documentId) || a.AgreementDocumentId == documentId)
                        && (string.IsNullOrEmpty(partnerId) || a.PartnerExternalId == partnerId) && (categoryId == null || (int)a.DocumentCategory == categoryId)).ToList());
                }
            });

            // Accepting, declining or revoking: one agreement per user, document and partner, updated
            // to the version given.
            consent.MapPut("/agreements/{userId}", async (HttpRequest request, Guid userId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDto>(request);
                lock (store)
                {
                    if (!IsUser(server, request, userId))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    var version = dto == null ? null : store.FindVersion(dto.AgreementDocumentId, dto.AgreementDocumentVersionId.ToString());
                    if (version == null)
                    {
                        return Results.BadRequest("Unknown document version.");
                    }
                    var agreement = store.Agreements.FirstOrDefault(a => a.UserId == userId && (a.Id == dto.Id
                        || (a.AgreementDocumentId == dto.AgreementDocumentId && a.PartnerExternalId == dto.PartnerExternalId)));
                    if (dto.Status == AgreementStatus.Revoked && (agreement == null || !agreement.IsRevokable))
                    {
                        return Results.BadRequest("This agreement cannot be revoked.");
                    }
                    if (agreement == null)
                    {
                        agreement = new AgreementDto { Id = Guid.NewGuid(), UserId = userId };
                        store.Agreements.Add(agreement);
                    }
                    var content = store.Contents.FirstOrDefault(c => c.Id == dto.AgreementDocumentContentId);
                    agreement.Status = dto.Status;
                    agreement.LastActionDate = DateTime.UtcNow;
                    agreement.AgreementDocumentId = version.AgreementDocumentId;
                    agreement.AgreementDocumentVersionId = version.Id;
                    agreement.AgreementDocumentContentId = dto.AgreementDocumentContentId;
                    agreement.AgreementDocumentContentLanguage = content?.Language ?? dto.AgreementDocumentContentLanguage;
                    agreement.App = store.Documents.First(d => d.Id == version.AgreementDocumentId).App;
                    agreement.DocumentCategory = store.Documents.First(d => d.Id == version.AgreementDocumentId).Category;
                    agreement.PartnerExternalId = dto.PartnerExternalId;
                    agreement.PartnerName = dto.PartnerName;
                    agreement.PartnerType = dto.PartnerType;
                    agreement.IsRevokable = version.IsRevokable;
                    agreement.RequiredUpdate = false;
                    store.Audit(userId, AuditLogAction.AgreementChange, $"{agreement.AgreementDocumentId} version {version.Version}: {agreement.Status}");
                    return BackendServer.Json(agreement);
                }
            });

            consent.MapGet("/agreements/partner/{partnerId}", (string partnerId, string userId) =>
            {
                lock (store)
                {
                    return BackendServer.Json(store.Agreements.Where(a => a.PartnerExternalId == partnerId && (string.IsNullOrEmpty(userId) || a.UserId.ToString() == userId)).ToList());
                }
            });

            // The contents (in the language) of the latest versions the user has not accepted yet;
            // IsUpdate marks those where an older version was accepted.
            consent.MapGet("/agreements/{userId}/contents/{language}/checkupdates", (HttpRequest request, Guid userId, string language, bool required, bool isDraft, string documentsToCheck) =>
            {
                lock (store)
                {
                    if (!IsUser(server, request, userId))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    var documentIds = string.IsNullOrEmpty(documentsToCheck) ? store.Documents.Select(d => d.Id) : documentsToCheck.Split(',').Select(d => d.Trim());
                    var contents = new List<AgreementDocumentContentDto>();
                    foreach (var documentId in documentIds)
                    {
                        var version = store.LatestVersion(documentId, isDraft);
                        if (version == null || (required && version.Severity != AgreementDocumentVersionSeverity.Mandatory))
                        {
                            continue;
                        }
                        var agreements = store.Agreements.Where(a => a.UserId == userId && a.AgreementDocumentId == documentId).ToList();
                        var content = store.FindContent(version.Id, language);
                        if (content == null || agreements.Any(a => a.AgreementDocumentVersionId == version.Id && a.Status == AgreementStatus.Accepted))
                        {
                            continue;
                        }
                        var update = JsonConvert.DeserializeObject<AgreementDocumentContentDto>(JsonConvert.SerializeObject(content));
                        update.IsUpdate = agreements.Any(a => a.Status == AgreementStatus.Accepted);
                        contents.Add(update);
                    }
                    return BackendServer.Json(contents);
                }
            });

            consent.MapDelete("/agreements/{userId}/{agreementId}", (HttpRequest request, Guid userId, Guid agreementId) =>
            {
                lock (store)
                {
                    if (!IsUser(server, request, userId))
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    var removed = store.Agreements.RemoveAll(a => a.UserId == userId && a.Id == agreementId);
                    store.Audit(userId, AuditLogAction.Delete, $"agreement {agreementId} deleted");
                    return removed > 0 ? Results.Ok() : Results.NotFound();
                }
            });

            consent.MapGet("/auditlogs", (int limit, int? page, Guid? userId, AuditLogAction? actionType, string startDate, string endDate, string textSearch) =>
            {
                lock (store)
                {
                    // The client writes the dates in the invariant culture.
                    DateTime? start = DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var s) ? s : null;
                    DateTime? end = DateTime.TryParse(endDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var e) ? e : null;
                    var logs = store.AuditLogs.Where(l => (userId == null || l.UserId == userId) && (actionType == null || l.Action == actionType)
                        && (start == null || l.TimeStamp >= start) && (end == null || l.TimeStamp <= end)
                        && (string.IsNullOrEmpty(textSearch) || l.EventData.Contains(textSearch, StringComparison.OrdinalIgnoreCase))).ToList();
                    return BackendServer.Json(Page(logs, limit, page, (data, total, pages, number) =>
                        new PagedAuditLogDto { Data = data, Total_count = total, Page_count = pages, Page = number }));
                }
            });

            #endregion

            #region Documents and versions

            consent.MapGet("/documents", () =>
            {
                lock (store)
                {
                    return BackendServer.Json(store.Documents);
                }
            });

            consent.MapPost("/documents", async (HttpRequest request) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentDto>(request);
                lock (store)
                {
                    if (string.IsNullOrEmpty(dto?.Id) || store.Documents.Any(d => d.Id == dto.Id))
                    {
                        return Results.BadRequest("The document id is missing or taken.");
                    }
                    store.Documents.Add(dto);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentChange, $"{dto.Id} added");
                    return BackendServer.Json(dto);
                }
            });

            consent.MapGet("/documents/{documentId}", (string documentId) =>
            {
                lock (store)
                {
                    var document = store.Documents.FirstOrDefault(d => d.Id == documentId);
                    return document == null ? Results.NotFound() : BackendServer.Json(document);
                }
            });

            consent.MapPut("/documents/{documentId}", async (HttpRequest request, string documentId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentDto>(request);
                lock (store)
                {
                    var document = store.Documents.FirstOrDefault(d => d.Id == documentId);
                    if (document == null || dto == null)
                    {
                        return Results.NotFound();
                    }
                    document.Title = dto.Title;
                    document.Description = dto.Description;
                    document.App = dto.App;
                    document.Category = dto.Category;
                    store.Audit(Guid.Empty, AuditLogAction.DocumentChange, $"{documentId} updated");
                    return BackendServer.Json(document);
                }
            });

            consent.MapDelete("/documents/{documentId}", (string documentId) =>
            {
                lock (store)
                {
                    if (store.Documents.RemoveAll(d => d.Id == documentId) == 0)
                    {
                        return Results.NotFound();
                    }
                    store.Versions.RemoveAll(v => v.AgreementDocumentId == documentId);
                    store.Contents.RemoveAll(c => c.AgreementDocumentId == documentId);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentChange, $"{documentId} deleted");
                    return Results.Ok();
                }
            });

            consent.MapGet("/documents/{documentId}/versions", (string documentId) =>
            {
                lock (store)
                {
                    return BackendServer.Json(store.Versions.Where(v => v.AgreementDocumentId == documentId).OrderBy(v => v.Version).ToList());
                }
            });

            // A new version gets a new id and the next number.
            consent.MapPost("/documents/{documentId}/versions", async (HttpRequest request, string documentId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentVersionDto>(request);
                lock (store)
                {
                    if (dto == null || store.Documents.All(d => d.Id != documentId))
                    {
                        return Results.NotFound();
                    }
                    dto.Id = Guid.NewGuid();
                    dto.AgreementDocumentId = documentId;
                    dto.Version = (store.LatestVersion(documentId, true)?.Version ?? 0) + 1;
                    store.Versions.Add(dto);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentVersionChange, $"{documentId} version {dto.Version} added");
                    return BackendServer.Json(dto);
                }
            });

            consent.MapGet("/documents/{documentId}/versions/{versionId}", (string documentId, string versionId) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, versionId);
                    return version == null ? Results.NotFound() : BackendServer.Json(version);
                }
            });

            // The sent version replaces the stored one, which keeps its id, document and number.
            consent.MapPut("/documents/{documentId}/versions/{versionId}", async (HttpRequest request, string documentId, string versionId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentVersionDto>(request);
                lock (store)
                {
                    var version = store.FindVersion(documentId, versionId);
                    if (version == null || dto == null)
                    {
                        return Results.NotFound();
                    }
                    dto.Id = version.Id;
                    dto.AgreementDocumentId = version.AgreementDocumentId;
                    dto.Version = version.Version;
                    store.Versions[store.Versions.IndexOf(version)] = dto;
                    store.Audit(Guid.Empty, AuditLogAction.DocumentVersionChange, $"{documentId} version {dto.Version} updated");
                    return BackendServer.Json(dto);
                }
            });

            consent.MapDelete("/documents/{documentId}/versions/{versionId}", (string documentId, string versionId) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, versionId);
                    if (version == null)
                    {
                        return Results.NotFound();
                    }
                    store.Versions.Remove(version);
                    store.Contents.RemoveAll(c => c.AgreementDocumentVersionId == version.Id);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentVersionChange, $"{documentId} version {version.Version} deleted");
                    return Results.Ok();
                }
            });

            #endregion

            #region Contents

            consent.MapGet("/documents/{documentId}/versions/{documentVersion}/contents", (string documentId, string documentVersion) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    return version == null ? Results.NotFound() : BackendServer.Json(store.Contents.Where(c => c.AgreementDocumentVersionId == version.Id).ToList());
                }
            });

            consent.MapPost("/documents/{documentId}/versions/{documentVersion}/contents", async (HttpRequest request, string documentId, string documentVersion) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentContentDto>(request);
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    if (version == null || dto == null)
                    {
                        return Results.NotFound();
                    }
                    dto.Id = Guid.NewGuid();
                    dto.AgreementDocumentId = documentId;
                    dto.AgreementDocumentVersionId = version.Id;
                    dto.HasDocumentBlob = !string.IsNullOrEmpty(dto.DocumentBlob);
                    store.Contents.Add(dto);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentContentChange, $"{documentId} version {version.Version} content {dto.Language} added");
                    return BackendServer.Json(dto);
                }
            });

            // A draft version's contents are shown only when asked for.
            consent.MapGet("/documents/{documentId}/versions/{documentVersion}/contents/{lang}", (string documentId, string documentVersion, string lang, bool? showDraft) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    var content = version == null || (version.IsDraft && showDraft != true) ? null : store.FindContent(version.Id, lang);
                    return content == null ? Results.NotFound() : BackendServer.Json(content);
                }
            });

            consent.MapGet("/documents/{documentId}/versions/{documentVersion}/contents/{lang}/blob", (string documentId, string documentVersion, string lang) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    var content = version == null ? null : store.FindContent(version.Id, lang);
                    if (content == null || string.IsNullOrEmpty(content.DocumentBlob))
                    {
                        return Results.NotFound();
                    }
                    var contentType = content.DocumentType == AgreementDocumentContentType.Pdf ? "application/pdf" : "text/html";
                    return Results.File(Convert.FromBase64String(content.DocumentBlob), contentType, content.DocumentBlobFileName);
                }
            });

            consent.MapPut("/documents/{documentId}/versions/{documentVersion}/contents/{documentContentId}", async (HttpRequest request, string documentId, string documentVersion, Guid documentContentId) =>
            {
                var dto = await BackendServer.ReadJsonAsync<AgreementDocumentContentDto>(request);
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    var index = store.Contents.FindIndex(c => c.Id == documentContentId && c.AgreementDocumentVersionId == version?.Id);
                    if (index < 0 || dto == null)
                    {
                        return Results.NotFound();
                    }
                    dto.Id = documentContentId;
                    dto.AgreementDocumentId = documentId;
                    dto.AgreementDocumentVersionId = version.Id;
                    dto.HasDocumentBlob = !string.IsNullOrEmpty(dto.DocumentBlob);
                    store.Contents[index] = dto;
                    store.Audit(Guid.Empty, AuditLogAction.DocumentContentChange, $"{documentId} version {version.Version} content {dto.Language} updated");
                    return BackendServer.Json(dto);
                }
            });

            consent.MapDelete("/documents/{documentId}/versions/{documentVersion}/contents/{documentContentId}", (string documentId, string documentVersion, Guid documentContentId) =>
            {
                lock (store)
                {
                    var version = store.FindVersion(documentId, documentVersion);
                    var removed = store.Contents.RemoveAll(c => c.Id == documentContentId && c.AgreementDocumentVersionId == version?.Id);
                    store.Audit(Guid.Empty, AuditLogAction.DocumentContentChange, $"{documentId} content {documentContentId} deleted");
                    return removed > 0 ? Results.Ok() : Results.NotFound();
                }
            });

            #endregion
        }

        private static bool IsUser(BackendServer server, HttpRequest request, Guid userId)
        {
            return server.Authenticate(request)?.Id == userId;
        }

        /// <summary>
        /// Pages are numbered from 1; no page asked for gives the first.
        /// </summary>
        private static TPaged Page<T, TPaged>(List<T> items, int limit, int? page, Func<List<T>, int, int, int?, TPaged> create)
        {
            limit = Math.Max(limit, 1);
            var number = Math.Max(page ?? 1, 1);
            var pageCount = (items.Count + limit - 1) / limit;
            return create(items.Skip((number - 1) * limit).Take(limit).ToList(), items.Count, pageCount, number);
        }
    }
}
