/*
 * Drives the login page: validates the email and password, logs in through the API service, marks
 * the session in app state and loads the calendar before moving to the dashboard. A fingerprint
 * path reuses an email read from settings and a password from secure storage, which is stored only
 * after the user accepts an offer shown once after a manual login. Both paths share LoginAsync,
 * and its offerBioAuth flag decides whether that offer may appear.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Plugin.Fingerprint.Abstractions;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Interfaces;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.BioAuth;
using ValviRel.Mobile.Services.SecureStorageService;
using ValviRel.Mobile.Services.Settings;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.Views;

namespace ValviRel.Mobile.ViewModels
{
    public partial class LoginViewModel : BaseViewModel
    {
        private const string BioAuthPasswordKey = "BioAuthPassword";

        readonly IAPIService _apiService;
        readonly IAppStateService _appStateService;
        readonly ICalendarBehaviour _calendarBehaviour;
        readonly IPopupService _popupService;
        readonly IBioAuthService _bioAuthService;
        readonly ISecureStorageService _secureStorageService;
        readonly ISettingsService _settingsService;
        readonly IDeviceIdentifierService _deviceIdentifierService;

        public LoginViewModel(IAPIService apiService, IAppStateService appStateService, ICalendarBehaviour calendarBehaviour,
            IPopupService popupService, IBioAuthService bioAuthService, ISecureStorageService secureStorageService,
            ISettingsService settingsService, IDeviceIdentifierService deviceIdentifierService)
        {
            _apiService = apiService;
            _appStateService = appStateService;
            _calendarBehaviour = calendarBehaviour;
            _popupService = popupService;
            _bioAuthService = bioAuthService;
            _secureStorageService = secureStorageService;
            _settingsService = settingsService;
            _deviceIdentifierService = deviceIdentifierService;
        }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsLoginEnabled))]
        private string emailAddress;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsLoginEnabled))]
        private string password;

        /// <summary>
        /// The password uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so a password of spaces
        /// still enables the button.
        /// </summary>
        public bool IsLoginEnabled => !string.IsNullOrWhiteSpace(EmailAddress) && !string.IsNullOrEmpty(Password);

        [RelayCommand]
        Task Login() => LoginAsync(EmailAddress, Password, offerBioAuth: true);

        [RelayCommand]
        Task ForgotPassword() => Shell.Current.GoToAsync(nameof(ForgotPasswordPage));

        /// <summary>
        /// Logs in with the kept credentials when fingerprint log-in was accepted earlier and the
        /// sensor accepts the touch.
        /// </summary>
        public async Task BioAuthLogin()
        {
            var email = _settingsService.GetValueOrDefault(CoreSettingConstants.CachedEmailKey, string.Empty);
            var password = _secureStorageService.GetValueOrDefault(BioAuthPasswordKey, string.Empty);
            // Bio auth switched off, a missing email or password, or no available sensor each end
            // the attempt silently before any prompt.
            if (!CoreSettingConstants.AllowBioAuth || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)
                || await _bioAuthService.GetAvailabilityAsync() != FingerprintAvailability.Available)
                return;

            var auth = await _bioAuthService.RequestAuthAsync(CoreStringResources.Login_Fingerprint_Message, CTSHelper.CreateCts().Token);
            // A failed or cancelled touch does nothing; offerBioAuth is false because this user
            // has already opted in.
            if (auth.Authenticated)
                await LoginAsync(email, password, offerBioAuth: false);
        }

        private async Task LoginAsync(string email, string password, bool offerBioAuth)
        {
            // Being offline stops the login before validation, with only the offline alert shown.
            if (await AlertIfOfflineAsync())
                return;

            var validationHelper = new ValidationHelper();
            // The password is validated only when the email passes, so at most one validation
            // message is shown.
            var validation = validationHelper.ValidateEmail(email) ?? validationHelper.ValidatePassword(password);
            if (validation is not null)
            {
                await _alertService.ShowAlertAsync(CoreStringResources.ValidationAlert_DefaultTitle, validation, CoreStringResources.ValidationAlert_DefaultButton);
                return;
            }

            _popupService.ShowPopup(CoreStringResources.Loading_LoggingIn);
            var result = await _apiService.LoginAsync(email, password, _deviceIdentifierService.GetDeviceId(), CTSHelper.CreateCts().Token);

            // The login counts as failed unless the call completed, the header reports success and
            // the API service now holds an account.
            if (!result.IsCompleted || !result.ResponseHeaderSuccess || _apiService.LoggedInAccount == null)
            {
                // The spinner is hidden before any alert so it does not sit over the alert.
                _popupService.HidePopup();
                // When offline only the offline alert is shown; otherwise the error text built
                // from the response is shown, or the generic failure message when that text is
                // blank.
                if (!await AlertIfOfflinePostFailAsync(CoreStringResources.Login_Failed_AlertTitle))
                {
                    var message = new ErrorMessageHelper().HttpErrorMessage<Mobile.Models.Response.LoginResponseSet>(result, ErrorMessageHelper.ModuleType.Login);
                    await _alertService.ShowAlertAsync(CoreStringResources.Login_Failed_AlertTitle,
                        string.IsNullOrWhiteSpace(message) ? CoreStringResources.Login_Failed_AlertMessage : message,
                        CoreStringResources.Login_Failed_AlertButton);
                }
                return;
            }

            _appStateService.UserEmail = email;
            _appStateService.LoggedIn = true;
            // Each address enters the history once.
            if (!_appStateService.LoginEmailHistory.Contains(email))
                _appStateService.LoginEmailHistory.Add(email);
            // Saved app state is loaded only after the email and login flag have been set.
            _appStateService.LoadFromFile();

            // A failed calendar update only warns; the login still goes on to the dashboard.
            var calendar = await _calendarBehaviour.UpdateAsync();
            _popupService.HidePopup();
            if (!calendar.Success)
                await _alertService.ShowAlertAsync(CoreStringResources.Login_Failed_AlertTitle, CoreStringResources.Login_Failed_Invalid_Calendar, CoreStringResources.Login_Failed_AlertButton);

            if (offerBioAuth)
                await OfferBioAuthAsync(password);

            // The typed password is cleared before leaving the page, while the email stays filled.
            Password = string.Empty;
            await Shell.Current.GoToAsync(nameof(DashBoardPage));
        }

        /// <summary>
        /// Offers fingerprint log-in once; when accepted the password is kept in secure storage.
        /// </summary>
        private async Task OfferBioAuthAsync(string password)
        {
            // The offer is skipped when bio auth is switched off, when it was already made on an
            // earlier login, or when no sensor is available.
            if (!CoreSettingConstants.AllowBioAuth
                || _settingsService.GetValueOrDefault(CoreSettingConstants.BioAuthEnabledRequestedKey, false)
                || await _bioAuthService.GetAvailabilityAsync() != FingerprintAvailability.Available)
                return;

            // The request flag is written before the alert, so the offer is made at most once
            // whatever the answer.
            _settingsService.AddOrUpdateValue(CoreSettingConstants.BioAuthEnabledRequestedKey, true);
            var accepted = await _alertService.ShowAlertAsync(CoreStringResources.RequestBioAuth_AlertTitle, CoreStringResources.RequestBioAuth_AlertMessage,
                CoreStringResources.RequestBioAuth_AlertYes, CoreStringResources.RequestBioAuth_AlertNo);
            // The denied flag records a No answer; a Yes stores the password used for this login.
            _settingsService.AddOrUpdateValue(CoreSettingConstants.BioAuthRequestDeniedKey, !accepted);
            if (accepted)
                _secureStorageService.AddOrUpdateValue(BioAuthPasswordKey, password);
        }
    }
}
