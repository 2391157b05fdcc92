/*
 * Backs the settings screen. It logs a screen-view analytics event when constructed, and exposes
 * commands that either sign the user out or open external pages and documents through the platform
 * launcher. Logout happens in two stages: the command asks for confirmation, then the public
 * overload shows a loading popup, calls the API logout, replaces the main page with a fresh shell
 * and hides the popup. Each link command schedules its launch on the main thread, and the payslip
 * command picks its destination from the logged-in account's business stream.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Interfaces;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.Firebase;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels
{
    public partial class SettingsViewModel : BaseViewModel
    {
        readonly IAPIService _apiService;
        readonly Services.Alerts.IAlertService _alertService;
        readonly IPopupService _popupService;
        readonly IFirebaseCrashlyticsService _firebaseCrashlyticsService;
        readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

        /// <summary>
        /// Read from WebHelper on every access. LaunchWPP opens nothing when this value is null,
        /// empty or whitespace.
        /// </summary>
        public string WPPUrl => WebHelper.WPPUrl;

        public SettingsViewModel(IAPIService apiService, Services.Alerts.IAlertService alertService, IPopupService popupService, IFirebaseCrashlyticsService firebaseCrashlyticsService, IFirebaseAnalyticsService firebaseAnalyticsService)
        {
            _apiService = apiService;
            _alertService = alertService;
            _popupService = popupService;
            _firebaseCrashlyticsService = firebaseCrashlyticsService;
            _firebaseAnalyticsService = firebaseAnalyticsService;

            // This runs once per instance, so the number of screen views recorded depends on how
            // often the container creates this view model.
            _firebaseAnalyticsService.Log("SettingsViewModel", "screen_view", "screen_name");
        }

        /// <summary>
        /// The toolkit generates a LogoutCommand from this parameterless method. The overload that
        /// takes a token is not a command, and other code can call it directly.
        /// </summary>
        [RelayCommand]
        async Task Logout()
        {
            // The fourth argument is the Cancel button. A false result, meaning the user
            // cancelled, ends the command before the session is touched.
            var logoutConfirmationResult = await _alertService.ShowAlertAsync(CoreStringResources.Logout_ShiftInProgress_AlertTitle,
                                                                                            CoreStringResources.Logout_ShiftInProgress_AlertMessage,
                                                                                            CoreStringResources.Logout_Button,
                                                                                            CoreStringResources.Alert_Button_Cancel);

            if (!logoutConfirmationResult)
                return;

            await Logout(CTSHelper.CreateCts().Token);
        }

        /// <summary>
        /// The popup is shown before the network call and hidden only after the main page has been
        /// swapped. If LogoutAsync throws, the exception propagates and neither the page swap nor
        /// HidePopup runs.
        /// </summary>
        public async Task Logout(CancellationToken ct)
        {
            _popupService.ShowPopup(CoreStringResources.Loading_Logout);
            await _apiService.LogoutAsync(ct);

            // Assigning a new AppShell as MainPage discards the current navigation stack, so back
            // navigation cannot reach the signed-in pages.
            Application.Current.MainPage = new AppShell();
            _popupService.HidePopup();
        }



        [RelayCommand]
        void Payslip()
        {
            try
            {
                // The launch runs inside a callback queued to the main thread. The surrounding try
                // covers only the call that queues it.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The string form of BusinessStream is compared to "Cleaning" exactly and
                    // case-sensitively. Every other value opens the payslip address from
                    // WebHelper.
                    if (_apiService.LoggedInAccount.BusinessStream.ToString() == "Cleaning")
                    {
                        await Launcher.OpenAsync(new Uri("https://hr-portal.example/login?company=staffshare#/login"));
                    }
                    else
                    {
                        await Launcher.OpenAsync(new Uri(WebHelper.WPPPaySlipsUrl));
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Follows the same pattern as the other link commands: it opens a fixed address from the
        /// main thread.
        /// </summary>
        [RelayCommand]
        void PrivacyPolicy()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Launcher.Default.OpenAsync(new Uri("https://www.company.example/footer-links/privacy/"));
                });
            }
            catch (Exception)
            {
            }
        }

        [RelayCommand]
        void FAQ()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Launcher.Default.OpenAsync(new Uri("https://docs.example/faq/FAQs.pdf"));
                });
            }
            catch (Exception)
            {

            }
        }
        [RelayCommand]
        void Guide()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Launcher.Default.OpenAsync(new Uri("https://docs.example/faq/Guidance_PeopleHub.pdf"));
                });
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The address is checked inside the main-thread callback, right before launching, rather
        /// than when the command is invoked.
        /// </summary>
        [RelayCommand]
        void LaunchWPP()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (!string.IsNullOrWhiteSpace(WPPUrl))
                    {
                        await Launcher.Default.OpenAsync(new Uri(WPPUrl));
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        [RelayCommand]
        void CelebrationHub()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Launcher.Default.OpenAsync(new Uri("https://rewards.example/"));
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the same login address that Payslip uses for the "Cleaning" business stream.
        /// </summary>
        [RelayCommand]
        void PeopleHub()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Launcher.Default.OpenAsync(new Uri("https://hr-portal.example/login?company=staffshare#/login"));
                });
            }
            catch (Exception)
            {

            }
        }
    }
}
