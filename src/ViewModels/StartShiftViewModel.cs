/*
 * Shows one scheduled shift passed in by Shell navigation and books the user on to it. Booking
 * confirms the device location against the site's position and radius, uploads any evidence photo
 * the confirmation returned, then sends a book-on clock request to the API. On success the shift
 * in app state is updated, local notifications rebuilt and state saved, and the page closes before
 * messages tell other views to show the shift and switch tab.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.LocationService;
using ValviRel.Mobile.Services.MediaService;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.ViewModels.Items;

namespace ValviRel.Mobile.ViewModels
{
    /// <summary>
    /// The details of a scheduled shift and booking on to it: the location is confirmed (or a photo
    /// taken as evidence), then the shift is booked on and shown on site.
    /// </summary>
    public partial class StartShiftViewModel : BaseViewModel, IQueryAttributable
    {
        readonly IAPIService _apiService;
        readonly IAppStateService _appStateService;
        readonly IGeoLocatorService _locationService;
        readonly IPhotoUploadService _photoUploadService;

        /// <summary>
        /// Set while a booking runs so further taps return early; the finally block clears it on
        /// every exit.
        /// </summary>
        private bool _inStartShift;

        [ObservableProperty]
        private ShiftItemViewModel shift;

        public StartShiftViewModel(IAPIService apiService, IAppStateService appStateService, IGeoLocatorService locationService, IPhotoUploadService photoUploadService)
        {
            _apiService = apiService;
            _appStateService = appStateService;
            _locationService = locationService;
            _photoUploadService = photoUploadService;
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Throws when the query has no ShiftData entry or holds another type there.
            Shift = (ShiftItemViewModel)query["ShiftData"];
        }

        /// <summary>
        /// These read through Shift and are refreshed by OnShiftChanged, since the generator
        /// notifies only Shift itself.
        /// </summary>
        public string Date => Shift?.Appointment.StartTime.ToString("ddd d MMMM yyyy");
        public string ShiftWindow => Shift?.Appointment.Shift.GetShiftTimes(false);
        /// <summary>
        /// A site without a manager name or phone shows the missing-text resource instead.
        /// </summary>
        public string Manager => Shift?.Appointment.Site?.OpAreaManagerName ?? CoreStringResources.StartShift_MissingText;
        public string Contact => Shift?.Appointment.Site?.OpAreaManagerPhone ?? CoreStringResources.StartShift_MissingText;

        partial void OnShiftChanged(ShiftItemViewModel value)
        {
            OnPropertyChanged(nameof(Date));
            OnPropertyChanged(nameof(ShiftWindow));
            OnPropertyChanged(nameof(Manager));
            OnPropertyChanged(nameof(Contact));
        }

        [RelayCommand]
        Task Cancel() => Shell.Current.GoToAsync("..");

        [RelayCommand]
        async Task StartShift()
        {
            if (_inStartShift || await AlertIfOfflineAsync())
                return;

            try
            {
                _inStartShift = true;
                var appointment = Shift.Appointment;
                // A missing site passes a null position and a radius of 0.0; the location service
                // decides what those mean.
                var location = await _locationService.ConfirmLocation(appointment.Site?.GeoPosition(), appointment.Site?.LatLongRadius ?? 0.0, false, appointment.Shift.IsSecurityUser);
                // A null or unsuccessful confirmation leaves without booking, and the guard is
                // still cleared.
                if (location?.Success != true)
                    return;

                HttpResult<BookResponseSet> result;
                using (UserDialogs.Instance.Loading(CoreStringResources.Loading_StartShift))
                {
                    // No photo gives an empty evidence URL; a photo is uploaded under a name built
                    // from the current UTC ticks and a new GUID, so names do not clash.
                    var imageURL = location.Image is null ? "" : await _photoUploadService.Upload(new UploadRequest(location.Image, $"{DateTime.UtcNow.Ticks}{Guid.NewGuid()}.jpg"));
                    // The site's code is preferred over the shift's, and a missing shift id is
                    // sent as 0.
                    result = await _apiService.BookAsync(new BookRequestSet
                    {
                        ClockRequest = new BookRequestSet.Request
                        {
                            SiteCode = appointment.Site?.SiteCode ?? appointment.Shift.SiteCode,
                            WeekEndingDate = appointment.Shift.WeekEndingDate,
                            ShiftID = appointment.Shift.ShiftId ?? 0,
                            ClockType = ClockType.BookOn,
                            Latitude = location.Location?.Latitude,
                            Longitude = location.Location?.Longitude,
                            PositionAccuracy = location.Location?.Accuracy,
                            EvidenceImageURL = imageURL,
                            ShiftEvidenceURLs = new string[0]
                        }
                    }, CTSHelper.CreateCts().Token);
                }

                // Success needs a completed call and a response header whose Error is false; a
                // missing header counts as failure.
                if (result?.IsCompleted == true && result.Response?.ResponseHeader?.Error == false)
                {
                    // App state takes the shift from the clock result before notifications are
                    // rebuilt and state is saved, so both work from the booked-on shift.
                    _appStateService.UpdateAppointmentShift(appointment, result.Response.ClockResult?.Shift);
                    IPlatformApplication.Current.Services.GetService<Behaviours.LocalNotificationBehaviour.ILocalNotificationBehaviour>().UpdateLocalNotifications();
                    _appStateService.SaveToFile();
                    // The page is popped first; the shift's unique id then goes to listeners,
                    // followed by the tab navigation message.
                    await Shell.Current.GoToAsync("..");
                    WeakReferenceMessenger.Default.Send(new ShiftInDataMessenger(appointment.UniqueId));
                    WeakReferenceMessenger.Default.Send(new TabNavMessageService("ShiftInNavigation"));
                }
                else if (result.IsUnauthorised(_apiService))
                {
                    await ReAuthoriseUserAsync();
                }
                else if (!await AlertIfOfflinePostFailAsync(CoreStringResources.StartShift_Failed_AlertTitle))
                {
                    // Reached only when online; the response's error text is shown, or the generic
                    // failure message when that text is blank.
                    var message = new ErrorMessageHelper().HttpErrorMessage<BookResponseSet>(result, ErrorMessageHelper.ModuleType.Book);
                    await _alertService.ShowAlertAsync(CoreStringResources.StartShift_Failed_AlertTitle,
                        string.IsNullOrWhiteSpace(message) ? CoreStringResources.StartShift_Failed_AlertMessage : message,
                        CoreStringResources.Alert_Button_OK);
                }
            }
            finally
            {
                _inStartShift = false;
            }
        }
    }
}
