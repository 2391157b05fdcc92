/*
 * Sends a password reset request for the entered email address. Once the device is confirmed
 * online and the email passes validation, a loading popup covers an API call made with a fresh
 * cancellation token. The outcome is a success alert, a re-authorisation when the API reports the
 * user unauthorised, or a failure alert whose text comes from the HTTP error when one is
 * available.
 */
using CommunityToolkit.Mvvm.Input;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Interfaces;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Models.Response;

namespace ValviRel.Mobile.ViewModels
{
    public partial class ForgotPasswordViewModel : BaseViewModel
    {
        readonly IAPIService _apiService;
        readonly IAlertService _alertService;
        readonly IPopupService _popupService;

        public ForgotPasswordViewModel(IAPIService service, IAlertService alertService, IPopupService popupService)
        {
            _apiService = service;
            _alertService = alertService;
            _popupService = popupService;
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }

        /// <summary>
        /// The RelayCommand attribute generates ResetPasswordCommand from this method for the view
        /// to bind.
        /// </summary>
        [RelayCommand]
        async Task ResetPassword()
        {
            // Stops before validation when offline, so no request is attempted.
            if (await AlertIfOfflineAsync())
                return;

            var validationHelper = new ValidationHelper();
            var validationMessage = validationHelper.ValidateEmail(EmailAddress);

            // A non-null message means the email is invalid, so it is shown and the method returns
            // before any network call.
            if (validationMessage is not null)
            {
                await _alertService.ShowAlertAsync(CoreStringResources.ValidationAlert_DefaultTitle,
                    validationMessage, CoreStringResources.ValidationAlert_DefaultButton);
                return;
            }

            _popupService.ShowPopup(CoreStringResources.Loading_DefaultTitle);

            var cts = CTSHelper.CreateCts();

            var result = await _apiService.ForgottenPasswordAsync(EmailAddress, cts.Token);

            // The popup is hidden before any alert, so alerts are not shown beneath it.
            _popupService.HidePopup();

            // Success needs both IsCompleted and ResponseHeaderSuccess, and the ?? false makes a
            // null result count as failure.
            if ((result?.IsCompleted ?? false) && (result?.ResponseHeaderSuccess ?? false))
            {
                await _alertService.ShowAlertAsync(CoreStringResources.ForgotPassword_Completed_AlertTitle,
                                        CoreStringResources.ForgotPassword_Completed_AlertMessage,
                                        CoreStringResources.ForgotPassword_Completed_AlertButton);
            }
            else if (result.IsUnauthorised(_apiService))
            {
                // An unauthorised response leads to re-authorisation instead of a failure alert.
                await ReAuthoriseUserAsync();
            }
            else
            {
                // The alert is shown only when the offline post-failure check did not already
                // display one.
                if (! await AlertIfOfflinePostFailAsync(CoreStringResources.ForgotPassword_Failed_AlertTitle))
                {
                    var errorMessageHelper = new ErrorMessageHelper();
                    string message = errorMessageHelper.HttpErrorMessage<ForgottenPasswordResponseSet>(result, ErrorMessageHelper.ModuleType.ForgotPass);
                    // A blank message from the helper falls back to the generic failure text.
                    if (string.IsNullOrWhiteSpace(message))
                        message = CoreStringResources.ForgotPassword_Failed_AlertMessage;

                    await _alertService.ShowAlertAsync(
                                        CoreStringResources.ForgotPassword_Failed_AlertTitle,
                                        message,
                                        CoreStringResources.ForgotPassword_Failed_AlertButton);
                }
            }
        }
    }
}
