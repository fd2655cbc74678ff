/*
 * Each test creates its own GUID-named user on the shared backend. It then drives the auth,
 * consent and device-data clients step by step, and the order of steps inside a test matters.
 * Results are checked both through the client return values and, where the client cannot show
 * them, directly in the backend's Store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataService;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cockpit.Tests.Api
{
    public class ApiJobTests
    {
        [Fact]
        public async Task Register_then_log_in_with_right_and_wrong_password()
        {
            var (auth, _) = await ApiFixture.NewAuthServiceAsync();
            var email = $"{Guid.NewGuid():N}@example.org";
            // First throws if the backend has no version of the "T_MYOB" document.
            var terms = ApiFixture.Backend.Store.Versions.First(v => v.AgreementDocumentId == "T_MYOB");

            Assert.Equal(RegisterResult.Success, await auth.Register(email, "Secret1!", "Ann", "Lee", "en", "DE", "Cockpit",
                new List<AcceptedAgreementDocument> { new AcceptedAgreementDocument { AgreementDocumentId = "T_MYOB", AgreementDocumentVersionId = terms.Id } }));
            // Same address, different password: the service reports the address as taken rather
            // than throwing.
            Assert.Equal(RegisterResult.EmailAlreadyInUse, await auth.Register(email, "Other1!", "Ann", "Lee", "en", "DE", "Cockpit", null));
            // A wrong password shows up as an IdentityException, not as a LoginResult, and leaves
            // the user logged out.
            await Assert.ThrowsAsync<IdentityException>(() => auth.Login(email, "wrong"));
            Assert.False(await auth.CheckIsLoggedIn());

            Assert.Equal(LoginResult.Success, await auth.Login(email, "Secret1!"));
            Assert.True(await auth.CheckIsLoggedIn());
            // The service's user id must equal the backend's Id for that address, written as a
            // string.
            Assert.Equal(ApiFixture.Backend.Store.Users.Single(u => u.Email == email).Id.ToString(), await auth.GetCurrentUserId());
        }

        [Fact]
        public async Task Expired_token_is_refreshed()
        {
            var (auth, _, persistence) = await ApiFixture.SignedInUserAsync();
            var oldToken = await auth.GetAccessToken();

            // The stored token is made to expire, as after a long pause of the app.
            var stored = JObject.Parse(await persistence.LoadAsync("AuthToken"));
            // Moves the expiry one minute into the past on the local clock, so the next
            // GetAccessToken sees an expired token.
            stored["expire_date"] = DateTime.Now.AddMinutes(-1);
            await persistence.SaveAsync("AuthToken", stored.ToString());

            // A changed token shows that a refresh happened instead of the stale token being
            // reused. A request made afterwards must still succeed.
            var newToken = await auth.GetAccessToken();
            Assert.NotEqual(oldToken, newToken);
            Assert.NotNull(await auth.GetTermsAndConditionsAsync("en"));
        }

        [Fact]
        public async Task Change_password_then_log_in_with_the_new_one()
        {
            var (auth, email, _) = await ApiFixture.SignedInUserAsync("Secret1!");

            // A wrong old password fails with AspException, a different exception from a failed
            // login.
            await Assert.ThrowsAsync<AspException>(() => auth.ChangePassword("wrong", "Secret2!"));
            Assert.True(await auth.ChangePassword("Secret1!", "Secret2!"));
            // Logs out, so that the two logins below start from a logged-out state.
            await auth.Logout();

            await Assert.ThrowsAsync<IdentityException>(() => auth.Login(email, "Secret1!"));
            Assert.Equal(LoginResult.Success, await auth.Login(email, "Secret2!"));
        }

        [Fact]
        public async Task Delete_account()
        {
            var (auth, email, _) = await ApiFixture.SignedInUserAsync("Secret1!");
            var userId = await auth.GetCurrentUserId();

            // A wrong password makes deletion return false instead of throwing. The account stays,
            // and the next line can delete it.
            Assert.False(await auth.DeleteAccountAsync(userId, "wrong"));
            Assert.True(await auth.DeleteAccountAsync(userId, "Secret1!"));
            await Assert.ThrowsAsync<IdentityException>(() => auth.Login(email, "Secret1!"));
        }

        [Fact]
        public async Task Consent_read_accept_and_revoke()
        {
            var (auth, _, _) = await ApiFixture.SignedInUserAsync();
            var consent = ApiFixture.NewConsentClient(auth);
            var userId = await auth.GetCurrentUserId();
            // Single expects the backend to hold exactly one version of "C_MYOB_Research". It
            // throws on none or on several.
            var version = (await consent.GetAllAgreementDocumentVersionsAsync("C_MYOB_Research")).Content.Single();
            var content = (await consent.GetAgreementDocumentContentAsync("C_MYOB_Research", version.Id.ToString(), "de", false)).Content;

            var accepted = await consent.AddOrUpdateAgreementAsync(userId, new AgreementDto
            {
                AgreementDocumentId = "C_MYOB_Research", AgreementDocumentVersionId = version.Id, AgreementDocumentContentId = content.Id, Status = AgreementStatus.Accepted
            });
            Assert.True(accepted.IsSuccessStatusCode);
            var agreement = (await consent.GetAgreementsAsync(userId, "C_MYOB_Research", null, null)).Content.Single();
            // The stored agreement reports the language of the content that was accepted, "de"
            // here, and that it can be revoked.
            Assert.Equal((AgreementStatus.Accepted, "de", true), (agreement.Status, agreement.AgreementDocumentContentLanguage, agreement.IsRevokable));

            // Revocation sends the same agreement back with only its status changed.
            agreement.Status = AgreementStatus.Revoked;
            Assert.True((await consent.AddOrUpdateAgreementAsync(userId, agreement)).IsSuccessStatusCode);
            // No document filter is given. The user registered with no agreements, so the revoked
            // one is the only one returned.
            Assert.Equal(AgreementStatus.Revoked, (await consent.GetAgreementsAsync(userId, null, null, null)).Content.Single().Status);
        }

        [Fact]
        public async Task Device_data_consent_accepted_then_record_uploaded()
        {
            var (auth, _, _) = await ApiFixture.SignedInUserAsync();
            var deviceData = new DeviceDataService(new RestClientFactory(), new DeviceDataServiceConfig(), auth);
            var record = new DeviceDataModel { SerialNumber = Guid.NewGuid().ToString("N"), BatteryPercentage = 80, CreationDate = DateTime.UtcNow };

            // Before consent, the upload is refused with false, not an exception. After the
            // consent text is fetched and accepted, the same record goes through.
            Assert.False(await deviceData.GetHasAcceptedConsentAsync());
            Assert.False(await deviceData.CreateDeviceDataAsync(record));
            Assert.NotNull(await deviceData.GetConsentForLanguageAsync("en"));
            Assert.True(await deviceData.AcceptConsentAsync());
            Assert.True(await deviceData.GetHasAcceptedConsentAsync());
            Assert.True(await deviceData.CreateDeviceDataAsync(record));

            // Found by its GUID serial, because the store holds records from every test.
            var held = ApiFixture.Backend.Store.DeviceData.Single(d => d.SerialNumber == record.SerialNumber);
            // The record sent has no user id, so the id the store holds was assigned from the
            // signed-in user.
            Assert.Equal((await auth.GetCurrentUserId(), 80), (held.UserId, held.BatteryPercentage));
        }
    }
}
