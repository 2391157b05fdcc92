/*
 * Base for the app's view models, giving every page a bindable title and visibility flag, an
 * appearing hook and shared helpers. The alert service is looked up from the app's service
 * provider when each instance is built rather than injected. Helpers cover the offline alert,
 * returning to the login shell after the session is lost, closing the current page and opening the
 * dialler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;

namespace ValviRel.Mobile.ViewModels.Base
{
    public abstract partial class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// Null when no platform application exists yet, because the lookup uses null-conditional
        /// access.
        /// </summary>
        protected readonly IAlertService _alertService = IPlatformApplication.Current?.Services.GetService<IAlertService>();

        [ObservableProperty]
        private string title;

        [ObservableProperty]
        private bool isVisible;

        public virtual bool HasNeededData => true;

        public virtual void OnAppearing()
        {
        }

        /// <summary>
        /// Shows the offline alert and returns true when the device has no internet access.
        /// </summary>
        protected async Task<bool> AlertIfOfflineAsync()
        {
            if (ConnectivityHelper.IsConnected())
                return false;

            await _alertService.ShowAlertAsync(CoreStringResources.Offline_AlertTitle, CoreStringResources.Offline_AlertMessage, CoreStringResources.Alert_Button_OK);
            return true;
        }

        /// <summary>
        /// After a failed call: shows the offline alert under the given title and returns true when
        /// the failure came from being offline.
        /// </summary>
        protected async Task<bool> AlertIfOfflinePostFailAsync(string title)
        {
            // Callers show their own error message when this returns false, so the offline alert
            // and that message are never both shown.
            if (ConnectivityHelper.IsConnected())
                return false;

            await _alertService.ShowAlertAsync(title, CoreStringResources.Offline_AlertMessage, CoreStringResources.Alert_Button_OK);
            return true;
        }

        /// <summary>
        /// Clears the session and returns to the login shell.
        /// </summary>
        protected Task ReAuthoriseUserAsync()
        {
            var services = IPlatformApplication.Current.Services;
            services.GetService<IAPIService>().LoggedInAccount = null;
            services.GetService<IAppStateService>().LoggedIn = false;
            // MainPage is replaced on the main thread, so this may be called from any thread.
            return MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage = new AppShell());
        }

        protected async void HandleMissingNavObject(string message, string key)
        {
            await _alertService.ShowAlertAsync(CoreStringResources.NavigationFailed_AlertTitle, message, CoreStringResources.NavigationFailed_AlertButton);
            // Close runs only after the alert is dismissed and pops the page that lacked its
            // navigation object.
            Close();
        }

        protected void HandleMissingAppointment()
            => HandleMissingNavObject(CoreStringResources.NavigationFailed_ShiftNotFound_AlertMessage, null);

        protected void Close()
            => MainThread.BeginInvokeOnMainThread(async () => await Shell.Current.GoToAsync(".."));

        protected void OpenDialer(string name, string number)
        {
            // A null, empty or whitespace number opens nothing.
            if (!string.IsNullOrWhiteSpace(number))
                PhoneDialer.Default.Open(number);
        }
    }
}
