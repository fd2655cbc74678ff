/*
 * Drives the sign-up, login, password, account-deletion, consent, invitation and activity view
 * models through their properties and commands, as bound pages would, against a CorePhone running
 * on the shared main thread. The constructor starts the phone, registers an AppDouble for the
 * app-side services and then registers the web services, so each test gets its own phone.
 * Navigation, messages and dialog keys end up in app.Shown. Because commands finish
 * asynchronously, tests wait on Shown's last entry, or on view-model state, with CorePhone.Until.
 * Backend records are read through ApiFixture.Backend under a lock on its Store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cockpit.Tests.Api;
using Cockpit.Tests.Core;
using Cockpit.Tests.UI;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xunit;

namespace Cockpit.Tests.ViewModels
{
    /// <summary>
    /// The jobs of the account, consent and activity screens, through their view models as the
    /// pages bind them, on the Cockpit.Core services, the backend stand-in and the simulated
    /// prosthesis.
    /// </summary>
    [Collection(MainLooperCollection.Name)]
    public sealed class AccountViewModelTests : IDisposable
    {
        /// <summary>
        /// Meets the password policy, unlike the value short that the password-change test rejects.
        /// </summary>
        private const string Password = "Secret1!";
        private readonly CorePhone phone;
        private readonly AppDouble app = new AppDouble();

        public AccountViewModelTests(MainLooperFixture mainThread)
        {
            // Reads Backend only for the side effect of initialising it before the phone starts.
            _ = ApiFixture.Backend;
            phone = new CorePhone(mainThread);
            // Waited on synchronously because a constructor cannot await. The app services are
            // registered after the phone has started and before the web services.
            phone.StartAsync().Wait();
            app.Register();
            WebServicesTests.RegisterWebServicesAsync(phone).Wait();
        }

        /// <summary>
        /// xUnit calls Dispose on each test-class instance, so each phone is disposed after its
        /// test.
        /// </summary>
        public void Dispose() => phone.Dispose();

        private IRegistrationService Registration => phone.Get<IRegistrationService>();
        private IConsentHandlingService Consents => phone.Get<IConsentHandlingService>();
        /// <summary>
        /// The last page key, message, dialog key or URL that was recorded, or null if nothing has
        /// been shown yet.
        /// </summary>
        private string Last => app.Shown.LastOrDefault();

        /// <summary>
        /// The page's view model, bound as ViewModelBinder does, after the page, opened with its
        /// parameter, appeared.
        /// </summary>
        private async Task<T> ShowAsync<T>(Action<T> open = null) where T : BasicPageViewModel
        {
            return await phone.Run(async () =>
            {
                // SimpleIoc.Default is process-wide, so this check keeps later tests from
                // registering the same view-model type again.
                if (!SimpleIoc.Default.IsRegistered<T>())
                    SimpleIoc.Default.Register<T>();
                var viewModel = phone.Get<T>();
                // open sets page parameters before OnAppearing: a page is opened with its
                // parameter and only then appears.
                open?.Invoke(viewModel);
                await viewModel.OnAppearing();
                return viewModel;
            });
        }

        /// <summary>
        /// ICommand.Execute returns void, so awaiting this cannot cover work the command continues
        /// asynchronously; tests that need that outcome wait with CorePhone.Until.
        /// </summary>
        private Task Execute(ICommand command, object parameter = null) => phone.Run(() => command.Execute(parameter));

        /// <summary>
        /// Wraps a Task-returning delegate into phone.Run's Task&lt;T&gt; form; the 0 is discarded.
        /// </summary>
        private Task RunAsync(Func<Task> work) => phone.Run(async () =>
        {
            await work();
            return 0;
        });

        /// <summary>
        /// A new user, signed up on this phone with the terms of use, and so logged in.
        /// </summary>
        private async Task<string> LoggedInUserAsync()
        {
            // Fetches the current terms of use and passes them to RegisterAsync. A random Guid
            // address keeps the users of different tests apart on the shared backend.
            var terms = await Consents.GetCurrentContentAsync(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID);
            var email = $"{Guid.NewGuid():N}@example.org";
            Assert.Equal(RegisterResult.Success, await Registration.RegisterAsync(email, Password, "Ann", "Lee", new List<AgreementDocumentContentDto> { terms }));
            return email;
        }

        [Fact]
        public async Task ASignUpWithTheTermsLogsTheUserInAndAnEmailAlreadyTakenShowsTheFailure()
        {
            var signUp = await ShowAsync<SignUpViewModel>();
            // A freshly shown page is expected to have its consent loaded and no earlier login
            // recorded.
            Assert.False(signUp.LoadingConsent || signUp.ConsentLoadFailed || signUp.WasPreviouslyLoggedIn);
            Assert.Equal((ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID, "Terms of use"), (signUp.CurrentConsent.AgreementDocumentId, signUp.CurrentConsent.Title));
            var email = $"{Guid.NewGuid():N}@example.org";
            await phone.Run(() => (signUp.FirstName, signUp.LastName, signUp.Email, signUp.Password) = ("Ann", "Lee", email, Password));
            // Without the consent accepted, the command fails at once with err_consent_required,
            // so the check needs no wait.
            await Execute(signUp.SignUpCommand);
            Assert.Equal((true, "err_consent_required"), (signUp.SignUpFailed, signUp.ErrorText));

            await phone.Run(() => signUp.IsConsentAccepted = true);
            await Execute(signUp.SignUpCommand);
            // A successful sign-up ends by navigating to ACCOUNT_MANAGEMENT_PAGE, which becomes
            // the last recorded entry.
            await CorePhone.Until(() => Last == "ACCOUNT_MANAGEMENT_PAGE");
            Assert.True(await Registration.IsLoggedInAsync());
            Assert.Equal(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID, Assert.Single(await Consents.GetAgreementsAsync()).AgreementDocumentId);

            // After logout, signing up again with the same address is expected to end in
            // err_email_taken, with Busy cleared once the failure is shown.
            await Registration.LogoutAsync();
            await phone.Run(() => signUp.Password = Password);
            await Execute(signUp.SignUpCommand);
            await CorePhone.Until(() => signUp.ErrorText == "err_email_taken");
            Assert.True(signUp.SignUpFailed && !signUp.Busy);
        }

        [Fact]
        public async Task ALoginRefusesAnEmptyFieldShowsAWrongPasswordLogsInAndOut()
        {
            // The user is created through the API, not on this phone, so the login page reports no
            // earlier login.
            var (_, email, _) = await ApiFixture.SignedInUserAsync(Password);
            var login = await ShowAsync<LoginViewModel>();
            // Runs in addition to OnAppearing from ShowAsync, and runs again after logout so that
            // WasPreviouslyLoggedIn is read afresh.
            await RunAsync(login.OnAppearingAsync);
            Assert.False(login.WasPreviouslyLoggedIn);
            await phone.Run(() => login.Email = email);
            await Execute(login.LoginCommand);
            // With only the email filled in, validation fails synchronously with err_fields_empty.
            Assert.Equal("err_fields_empty", login.ErrorText);

            await phone.Run(() => login.Password = "wrong");
            await Execute(login.LoginCommand);
            // Also waiting for Busy to clear ensures the failed request has finished before the
            // password is changed.
            await CorePhone.Until(() => login.ErrorText == "err_login_failed" && !login.Busy);
            await phone.Run(() => login.Password = Password);
            await Execute(login.LoginCommand);
            await CorePhone.Until(() => Last == "ACCOUNT_MANAGEMENT_PAGE");

            var account = await ShowAsync<AccountManagementViewModel>();
            Assert.Equal((true, email), (account.IsLoggedIn, account.Email));
            await Execute(account.LogoutCommand);
            await CorePhone.Until(() => !account.IsLoggedIn);
            Assert.False(await Registration.IsLoggedInAsync());
            await RunAsync(login.OnAppearingAsync);
            Assert.True(login.WasPreviouslyLoggedIn);
        }

        [Fact]
        public async Task AForgottenPasswordIsResetByMail()
        {
            var (_, email, _) = await ApiFixture.SignedInUserAsync(Password);
            var forgot = await ShowAsync<ForgotPasswordViewModel>();
            await Execute(forgot.ResetPasswordCommand);
            Assert.Equal("err_fields_empty", forgot.ErrorText);

            await phone.Run(() => forgot.Email = email);
            await Execute(forgot.ResetPasswordCommand);
            // On success the view model shows a message and then goes back, so Shown ends with
            // msg_password_reset_sent followed by back, and the message is the entry before last.
            await CorePhone.Until(() => Last == "back");
            Assert.Equal("msg_password_reset_sent", app.Shown[^2]);
        }

        [Fact]
        public async Task ThePasswordIsChangedOnceTheNewOneKeepsThePolicyItsConfirmationMatchesAndTheCurrentOneIsRight()
        {
            var email = await LoggedInUserAsync();
            var change = await ShowAsync<ChangePasswordViewModel>();
            await phone.Run(() => (change.CurrentPassword, change.NewPassword, change.ConfirmPassword) = ("wrong", "short", "short"));
            await Execute(change.ChangePasswordCommand);
            // short fails the policy, while the confirmation still counts as valid because it
            // matches the new password.
            Assert.Equal((false, "lbl_password_policy", true), (change.NewPasswordIsValid, change.ErrorTextNewPassword, change.ConfirmPasswordIsValid));
            await phone.Run(() => change.NewPassword = "Changed2");
            await Execute(change.ChangePasswordCommand);
            // Changed2 passes the policy but no longer matches short, so only the confirmation
            // fails.
            Assert.Equal((true, false, "err_password_mismatch"), (change.NewPasswordIsValid, change.ConfirmPasswordIsValid, change.ErrorTextConfirmPassword));

            await phone.Run(() => change.ConfirmPassword = "Changed2");
            await Execute(change.ChangePasswordCommand);
            // With both fields valid, the wrong current password is rejected and shown as
            // err_password_wrong.
            await CorePhone.Until(() => Last == "err_password_wrong");
            await phone.Run(() => change.CurrentPassword = Password);
            await Execute(change.ChangePasswordCommand);
            await CorePhone.Until(() => Last == "back");
            // Logging in with the new password shows that the change reached the backend.
            Assert.Equal(LoginResult.Success, await Registration.LoginAsync(email, "Changed2"));
        }

        [Fact]
        public async Task TheAccountIsDeletedWithThePassword()
        {
            var email = await LoggedInUserAsync();
            var delete = await ShowAsync<DeleteAccountViewModel>();
            await phone.Run(() => delete.Password = "wrong");
            await Execute(delete.DeleteAccountCommand);
            // A wrong password leaves the account in place and marks the field invalid.
            await CorePhone.Until(() => delete.ErrorTextPassword == "err_password_wrong" && !delete.Busy);
            Assert.False(delete.PasswordIsValid);

            await phone.Run(() => delete.Password = Password);
            await Execute(delete.DeleteAccountCommand);
            await CorePhone.Until(() => Last == "ACCOUNT_MANAGEMENT_PAGE");
            Assert.True(delete.PasswordIsValid);
            // After deletion, the old credentials no longer log in.
            Assert.Equal(LoginResult.LoginFailed, await Registration.LoginAsync(email, Password));
        }

        [Fact]
        public async Task AConsentIsOpenedFromTheAccountSettingsAndRevokedWhileTheTermsOfUseCannotBe()
        {
            await LoggedInUserAsync();
            // Accepting the research consent as well gives the settings list two agreements.
            Assert.True(await Consents.AcceptAsync(await Consents.GetCurrentContentAsync(ConsentHandlingService.RESEARCH_CONSENT_DOCUMENT_ID)));
            var settings = await ShowAsync<AccountSettingsViewModel>();
            Assert.Equal(2, settings.Agreements.Count);
            GenericConsentViewModel consent = null;

            // Opens an agreement from the settings list as a tap would, then shows the consent
            // page with the AgreementDto that the navigation carried.
            async Task<AgreementDto> OpenAsync(string documentId)
            {
                await Execute(settings.OpenAgreementCommand, settings.Agreements.Single(a => a.AgreementDocumentId == documentId));
                Assert.Equal("GENERIC_CONSENT_PAGE", Last);
                consent = await ShowAsync<GenericConsentViewModel>(c => c.Agreement = (AgreementDto)app.Parameter);
                Assert.Equal(documentId, consent.DocumentId);
                Assert.True(consent.ConsentLayoutViewModel.IsConsentAccepted);
                return consent.Agreement;
            }
            await OpenAsync(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID);
            // The terms of use cannot be revoked, so the view model shows
            // err_consent_not_revocable instead of going back.
            await Execute(consent.RevokeCommand);
            await CorePhone.Until(() => Last == "err_consent_not_revocable");

            var research = await OpenAsync(ConsentHandlingService.RESEARCH_CONSENT_DOCUMENT_ID);
            Assert.Equal("Research and development", consent.ConsentLayoutViewModel.Title);
            await Execute(consent.RevokeCommand);
            await CorePhone.Until(() => Last == "back");
            // Checks the revocation on the backend's own record, under a lock on its Store.
            lock (ApiFixture.Backend.Store)
                Assert.Equal(AgreementStatus.Revoked, ApiFixture.Backend.Store.Agreements.Single(a => a.Id == research.Id).Status);
            // The result is discarded and settings is checked instead. The test relies on
            // phone.Get returning the same instance, whose list OnAppearing reloads.
            await ShowAsync<AccountSettingsViewModel>();
            Assert.Equal(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID, Assert.Single(settings.Agreements).AgreementDocumentId);
        }

        [Fact]
        public async Task AfterTheLoginTheAppTermsAreAcceptedAndTheOrganisationInvitationIsAcceptedOnceTheSharingIsAgreed()
        {
            await LoggedInUserAsync();
            await ShowAsync<AccountManagementViewModel>();
            // Appearing after login shows, in order, the app terms dialog, the invitation dialog
            // and the sharing-agreement page; AppDouble answers each dialog.
            Assert.Equal(new[] { "GenericConsentDialog", "InvitationDialog", "DATA_SHARING_AGREEMENT_PAGE" }, app.Shown);
            Assert.Empty(await Consents.GetPendingUpdatesAsync());

            // The invitation is the parameter that was last passed to NavigateTo.
            var organisation = await ShowAsync<OrganisationConsentViewModel>(o => o.Invitation = (InvitationDto)app.Parameter);
            Assert.Equal("Orthopaedic Clinic", organisation.ConsentLayoutViewModel.Title);
            await Execute(organisation.AcceptCommand);
            // Accepting before the sharing consent is ticked is expected to leave
            // DATA_SHARING_AGREEMENT_PAGE as the last entry.
            Assert.Equal("DATA_SHARING_AGREEMENT_PAGE", Last);
            await phone.Run(() => organisation.ConsentLayoutViewModel.IsConsentAccepted = true);
            await Execute(organisation.AcceptCommand);
            await CorePhone.Until(() => Last == "back");
            Assert.Empty(await Consents.GetPendingInvitationsAsync());
            // The invitation's organisation becomes the user's only assigned organisation.
            Assert.Equal(organisation.Invitation.OrganisationId, Assert.Single(await phone.Get<IAuthService>().GetAssignedOrganisationsAsync()).Id);
        }

        [Fact]
        public async Task ActivityMonitoringIsStartedAndTodaysActivityShownWithEachReading()
        {
            await phone.BindAsync();
            var activity = await ShowAsync<ActivityDataViewModel>();
            Assert.False(activity.MonitoringActive);
            await Execute(activity.InitializeActivityDataCommand);
            await CorePhone.Until(() => activity.MonitoringActive && !activity.Busy);
            // The stored monitoring start is expected to equal the start time the prosthesis
            // reports.
            Assert.Equal(phone.Prosthesis.ActivityMonitoringStart, await phone.Get<IActivityDataService>().GetMonitoringStartAsync());

            // 300 strides at the first walking speed, read as the background service does.
            phone.Prosthesis.ActivityCounters[1] += 300;
            // Indices 1 and 3 each gain 300, so the total awaited below is 300 + 300 = 600.
            phone.Prosthesis.ActivityCounters[3] += 300;
            // Runs on the test thread. The view model is not called again, so the test waits for
            // its TotalSteps to reach 600.
            await phone.Get<IActivityDataService>().ReadActivityDataAsync();
            await CorePhone.Until(() => activity.ActivityData?.TotalSteps == 600);
        }

        [Fact]
        public async Task TheHistoryShowsTheDaysOfTheReadings()
        {
            await phone.BindAsync();
            var service = phone.Get<IActivityDataService>();
            // Monitoring is started through the service, without the screen, so the reading falls
            // on today.
            Assert.True(await service.StartActivityMonitoringAsync());
            phone.Prosthesis.ActivityCounters[1] += 300;
            phone.Prosthesis.ActivityCounters[3] += 300;
            await service.ReadActivityDataAsync();

            var history = await ShowAsync<HistoricalActivityDataViewModel>();
            var day = Assert.Single(history.Entries);
            // The single entry carries today's date and 600u, the unsigned form of the same 300 +
            // 300 total.
            Assert.Equal((DateTime.Today, 600u), (day.Date, day.TotalSteps));
        }
    }
}
