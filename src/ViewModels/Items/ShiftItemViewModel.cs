/*
 * View model for one shift entry in an appointment list, built on AppointmentItemViewModel. The
 * constructor takes services from the platform container and sets the status flags (started,
 * completed, missed) and display text from the appointment's shift status and the current UTC
 * time, and then picks an indicator colour from those flags. ShiftTapped first works out, for
 * security users, whether the pin-in window is open. It then checks the shift's state in a fixed
 * order to navigate through messenger messages or Shell, show an alert, or offer to book the shift
 * off. RequestHolidayAsync asks for confirmation, books whole UK days covering the shift through
 * the API and adds the returned holiday appointments to the shared app state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.SecureStorageService;
using ValviRel.Mobile.Platforms.Android.SecureStorage;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Services.Messages;
using Acr.UserDialogs;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace ValviRel.Mobile.ViewModels.Items;

public partial class ShiftItemViewModel : AppointmentItemViewModel
{
    #region - Private Local Properties -
    /// <summary>
    /// These field initialisers build default instances, but the constructor replaces all four with
    /// whatever the platform service container returns.
    /// </summary>
    IAppStateService _appStateService = new ValviRel.Services.AppState.AppStateService();
    private readonly IAlertService _alertService = new AlertService();
    private readonly IAPIService _apiService = new APIService();
    ISecureStorageService _secureStorageService = new SecureStorageService();

    /// <summary>
    /// The generated properties raise change notifications, but the constructor writes the backing
    /// fields directly, so no notifications fire during construction.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    string shiftHours;

    [ObservableProperty]
    [NotNull]
    bool showShiftHours;

    [ObservableProperty]
    [NotNull]
    string siteName;

    [ObservableProperty]
    [NotNull]
    string addressLine1;

    [ObservableProperty]
    [NotNull]
    string addressLine2;

    [ObservableProperty]
    [NotNull]
    string postCode;

    [ObservableProperty]
    [NotNull]
    string duration;

    [ObservableProperty]
    [NotNull]
    bool isMissed;

    [ObservableProperty]
    [NotNull]
    public bool isCompleted;

    [ObservableProperty]
    [NotNull]
    bool isStarted;

    [ObservableProperty]
    [NotNull]
    public Color indicatorColour;
    #endregion

    public ShiftItemViewModel(Appointment? appointment) : base(appointment)
    {
        _appStateService = IPlatformApplication.Current.Services.GetService<IAppStateService>();
        _apiService = IPlatformApplication.Current.Services.GetService<IAPIService>();
        _secureStorageService = IPlatformApplication.Current.Services.GetService<ISecureStorageService>();
        _alertService = IPlatformApplication.Current.Services.GetService<IAlertService>();

        if (appointment != null)
        {
            // Site may be null, leaving the address fields null; Shift is read below without a
            // null check, so it must be set on any non-null appointment.
            siteName = Appointment.Site?.SiteName;
            addressLine1 = Appointment.Site?.AddressLine1;
            addressLine2 = Appointment.Site?.AddressLine2;
            postCode = Appointment.Site?.PostCode;
            isStarted = Appointment.Shift.ShiftStatus == ShiftStatus.InProgress;
            // Three worked statuses count as completed: not reconciled, reconciled and late.
            isCompleted = Appointment.Shift.ShiftStatus == ShiftStatus.WorkedNotReconciled || Appointment.Shift.ShiftStatus == ShiftStatus.WorkedReconciled || Appointment.Shift.ShiftStatus == ShiftStatus.WorkedLate;
            shiftHours = Appointment.Shift.GetShiftTimes(true);
            // Missed is judged once, here: a shift that is neither started nor completed and whose
            // end time has passed. The flag does not change later while this item lives.
            isMissed = !isStarted && !isCompleted && DateTimeOffset.UtcNow >= Appointment.EndTime;
            showShiftHours = !string.IsNullOrWhiteSpace(shiftHours);
            duration = Appointment.Shift.GetDuration();
            // Must run after the flags above, because IndicatorColors reads the backing fields.
            indicatorColour = IndicatorColors();
        }
    }

    #region - Public Properties -
    public bool ShowControlRoomNumber
    {
        get
        {
            return !string.IsNullOrWhiteSpace(Appointment?.Site?.ControlRoomNumber);
        }
    }

    public string ControlRoomNumber
    {
        get
        {
            // Returns an empty string when the site has no control room number, rather than a bare
            // prefix.
            if (!ShowControlRoomNumber)
            {
                return "";
            }

            return "Control Centre - " + Appointment?.Site?.ControlRoomNumber;
        }
    }

    public bool IsNotStarted
    {
        get
        {
            return Appointment.Shift.ShiftStatus == ShiftStatus.Scheduled;
        }
    }

    public string PayRate
    {
        get
        {
            // Formats with two decimals in the culture from BehaviourConstants; reading Value
            // throws if the pay rate has no value.
            return Appointment.Shift.PayRate.Value.ToString("C2", BehaviourConstants.GBCulture);
        }
    }

    public bool CanRequestHoliday
    {
        get
        {
            // Uses the missed flag taken at construction, so a scheduled shift whose end passes
            // later still counts as open to a holiday request.
            return IsNotStarted && !isMissed;
        }
    }

    /// <summary>
    /// Both pin windows are read through Convert.ToInt32, and ShiftTapped compares them against
    /// time differences.
    /// </summary>
    public long PinAfter { get { return Convert.ToInt32(Appointment.Shift.PinInAfter); } }

    public long PinBefore { get { return Convert.ToInt32(Appointment.Shift.PinInBefore); } }

    /// <summary>
    /// Set only by ShiftTapped, which clears the pin flags and IsShiftEnabled at each tap of a
    /// security user before deciding them again.
    /// </summary>
    public bool IsPinAfter { get; set; }

    public bool IsPinBefore { get; set; }

    public bool IsShiftEnabled { get; set; }

    public string Role { get { return Appointment.Shift.Role; } }

    public bool IsSecurityUser { get { return Appointment.Shift.IsSecurityUser; } }

    public string StatusText
    {
        get
        {
            switch (Appointment.Shift.ShiftStatus)
            {
                case ShiftStatus.Scheduled:
                    // A scheduled shift reads as missed once its end has passed, matching the
                    // missed flag.
                    return isMissed ? CoreStringResources.Shift_Status_Missed : CoreStringResources.Shift_Status_Scheduled;
                case ShiftStatus.WorkedNotReconciled:
                    return CoreStringResources.Shift_Status_Worked;
                case ShiftStatus.WorkedReconciled:
                    return CoreStringResources.Shift_Status_WorkedReconciled;
                case ShiftStatus.WorkedLate:
                    return CoreStringResources.Shift_Status_WorkedLate;
                case ShiftStatus.InProgress:
                    return CoreStringResources.Shift_Status_InProgress;
            }

            // Any status not listed yields an empty label.
            return string.Empty;
        }
    }
    #endregion

    #region - Private Methods -
    void CallControlRoom()
    {
        if (!ShowControlRoomNumber)
        {
            return;
        }
    }

    Color IndicatorColors()
    {
        // The order sets priority: in-progress first, then missed, then completed, with scheduled
        // as the fallback.
        if (isStarted && !isCompleted)
        {
            return GetColorFromResource("InProgressShiftColour");
        }
        else if (isMissed)
        {
            return GetColorFromResource("MissedShiftColour");
        }
        else if (isCompleted)
        {
            return GetColorFromResource("CompletedShiftColour");
        }

        return GetColorFromResource("ScheduledShiftColour");
    }
    #endregion

    #region - Public Methods -
    public async Task ShiftTapped(Appointment appointment)
    {
        try
        {
            var shift = this;

            //check if any other shift is in progress
            var inProgressShifts = _appStateService?.Appointments?.Where(a => a?.Shift?.ShiftStatus == ShiftStatus.InProgress)?.ToArray();

            if (IsSecurityUser)
            {
                IsPinAfter = IsPinBefore = IsShiftEnabled = false;
                // With both pin windows zero, the shift is enabled while now lies between start
                // and end. Before the start it is enabled only when the Minutes part is zero, for
                // example with 40 seconds to go.
                if (PinBefore == 0 && PinAfter == 0)
                {
                    
                    if ((shift.Appointment.StartTime < DateTimeOffset.UtcNow) && (shift.Appointment.EndTime > DateTimeOffset.UtcNow))
                        IsPinAfter = true;
                    else
                    {
                        if (shift.Appointment.StartTime > DateTimeOffset.UtcNow)
                        {
                            var diff = shift.Appointment.StartTime - DateTimeOffset.UtcNow;
                            // Minutes is the minutes part of the span (0–59, negative when the
                            // span is negative), not its total length, so the checks below also
                            // need Days and Hours to be zero.
                            var mins = diff.Minutes;
                            

                            if (diff.Days == 0 && diff.Hours == 0 && PinBefore >= mins)
                                IsPinBefore = true;
                        }

                    }

                    if (IsPinAfter || IsPinBefore)
                        IsShiftEnabled = true;
                    else IsShiftEnabled = false;
                }
                else
                {

                    // This branch decides only when the start is within the same hour, with Days
                    // and Hours both 0. Otherwise IsShiftEnabled stays false.
                    var diff = shift.Appointment.StartTime - DateTimeOffset.UtcNow;

                    var mins = diff.Minutes;

                    // Converts the minutes part to seconds; for example, a start 10 min 30 s away
                    // gives Minutes 10, hence 600, which PinBefore must be at least.
                    mins = mins * 60;

                    if (diff.Days == 0 && diff.Hours == 0)
                    {
                        // After the start, the span is negative, so its size is used: a shift that
                        // started 5 minutes ago gives -300, compared as 300 against PinAfter.
                        if (shift.Appointment.StartTime < DateTimeOffset.UtcNow && PinAfter >= (mins > 0 ? mins : -mins))

                            IsPinAfter = true;


                        else if (shift.Appointment.StartTime > DateTimeOffset.UtcNow && PinBefore >= (mins))
                            IsPinBefore = true;

                        if (IsPinAfter || IsPinBefore)
                            IsShiftEnabled = true;
                        else IsShiftEnabled = false;
                    }
                }

            }

            // A shift already in progress goes straight to the shift-in view, ahead of any pin or
            // time check.
            if (shift.isStarted)
            {
                var shiftQueryAttributes = new Dictionary<string, object>
                {
                    { "UniqueId", shift.Appointment.UniqueId}
                };

                // Sends the shift's id first and then the tab navigation request, so the receiver
                // already knows which shift to show when navigation happens.
                WeakReferenceMessenger.Default.Send<ShiftInDataMessenger>(new ShiftInDataMessenger(shift.Appointment.UniqueId));

                WeakReferenceMessenger.Default.Send<TabNavMessageService>(new TabNavMessageService("ShiftInNavigation"));

                return;
            }
            else if (shift.isCompleted)
            {
                await _alertService.ShowAlertAsync(CoreStringResources.LogTime_ShiftCompleted_AlertTitle, CoreStringResources.LogTime_ShiftCompleted_AlertMessage, CoreStringResources.Alert_Button_OK);

                return;
            }
            else if (shift.isMissed)
            {
                // Start and end are shown in 12-hour form with AM/PM.
                await _alertService.ShowAlertAsync(CoreStringResources.LogTime_ShiftMissed_AlertTitle, string.Format(CoreStringResources.LogTime_ShiftMissed_AlertMessage, shift.Appointment.StartTime.ToString("hh:mm tt"), shift.Appointment.EndTime.ToString("hh:mm tt")), CoreStringResources.Alert_Button_OK);

                return;
            }
            else if (inProgressShifts.Length > 0 && !(inProgressShifts.Any(s => s.UniqueId == shift.Appointment.UniqueId)))
            {
                // This overload returns the label of the chosen button, which is compared with the
                // resource strings. Cancel, or View with no latest in-progress shift, falls
                // through and the tap ends with no further action.
                var change = await _alertService.ShowAlertAsync(CoreStringResources.LogTime_AnotherShiftInProgress_AlertTitle, CoreStringResources.LogTime_AnotherShiftInProgress_AlertMessage, CoreStringResources.LogTime_AnotherShiftInProgress_View, CoreStringResources.BookThisShiftOffCTA, CoreStringResources.Alert_Button_Cancel);

                if (change == CoreStringResources.LogTime_AnotherShiftInProgress_View)
                {
                    var inProgressShift = _appStateService?.LatestInProgressShift;

                    if (inProgressShift != null)
                    {
                        WeakReferenceMessenger.Default.Send<ShiftInDataMessenger>(new ShiftInDataMessenger(inProgressShift.UniqueId));

                        WeakReferenceMessenger.Default.Send<TabNavMessageService>(new TabNavMessageService("ShiftInNavigation"));

                        return;
                    }
                }
                else if (change == CoreStringResources.BookThisShiftOffCTA)
                {
                    await RequestHolidayAsync();
                    return;
                }
            }
            else if (IsSecurityUser && !IsShiftEnabled)
            {
                // Shows the start time and weekday name. The method then returns whatever the user
                // picks.
                string TimeMsg = string.Format(CoreStringResources.LogTime_NotStartYet_AlertMessage, shift.Appointment.StartTime.ToString("hh:mm tt"), shift.Appointment.StartTime.ToString("dddd"));

                // This overload returns a boolean that is true when the first button, the holiday
                // request, is chosen.
                var change = await _alertService.ShowAlertAsync(CoreStringResources.LogTime_NotStartYet_AlertTitle, TimeMsg, CoreStringResources.Calendar_RequestHolidayCTA, CoreStringResources.Alert_Button_OK);

                if (change)
                {
                    await RequestHolidayAsync();
                }
                return;
            }

            else if (!IsSecurityUser && (shift.Appointment.StartTime > DateTime.UtcNow))
            {
                // Non-security users are held off only by a future start; pin windows do not apply
                // to them.
                string TimeMsg = string.Format(CoreStringResources.LogTime_NotStartYet_AlertMessage, shift.Appointment.StartTime.ToString("hh:mm tt"), shift.Appointment.StartTime.ToString("dddd"));
                var change = await _alertService.ShowAlertAsync(CoreStringResources.LogTime_NotStartYet_AlertTitle, TimeMsg, CoreStringResources.Calendar_RequestHolidayCTA, CoreStringResources.Alert_Button_OK);

                if (change)
                {
                    await RequestHolidayAsync();

                    return;
                }
            }
            else
            {
                // Reached by an enabled security user, or a non-security user whose start has
                // passed, with no other shift in progress.
                if (shift.IsNotStarted)
                {
                    // Hands this whole view model to StartShiftPage under the ShiftData query key.
                    var shiftQueryAttributes = new Dictionary<string, object>{ { "ShiftData", shift } };
                    await Shell.Current.GoToAsync("StartShiftPage", shiftQueryAttributes);

                    return;
                }
                else
                {
                    // The thrown exception is caught by the empty catch below, so the user sees
                    // only the toast.
                    UserDialogs.Instance.Toast("Unknown shift state");
                    throw new InvalidOperationException("Unknown shift state");
                }
            }
        }
        catch (Exception)
        {

        }
    }

    async Task RequestHolidayAsync()
    {
        // Answering No leaves without any request or dialog.
        if (await _alertService.ShowAlertAsync(string.Empty, CoreStringResources.Shift_Book_Holiday_Message, CoreStringResources.Alert_Button_Yes, CoreStringResources.Alert_Button_No))
        {
            IProgressDialog progressDialog;

            HttpResult<CreateHolidayResponseSet> result;

            // The loading dialog is disposed in finally, so it closes even when the API call
            // throws. That exception then leaves this method.
            progressDialog = UserDialogs.Instance.Loading(CoreStringResources.Loading_RequestHoliday, null, null, true);

            try
            {
                using CancellationTokenSource cts = CTSHelper.CreateCts();
                // Shift times go to strings and back through Convert.ToDateTime, which uses the
                // current culture, to keep only their calendar dates.
                string startDateStr = Appointment.Shift.StartTime.ToString();
                string endDateStr = Appointment.Shift.EndTime.ToString();

                var startDateTime = Convert.ToDateTime(startDateStr);
                var startDate = startDateTime.Date;

                var endDateTime = Convert.ToDateTime(endDateStr);
                var endDate = endDateTime.Date;

                // Books whole days: a shift from 22:00 Monday to 06:00 Tuesday books Monday
                // 00:00:00 to Tuesday 23:59:59, UK time.
                DateTimeOffset startDateOffset = DateTimeHelpers.GetUKDateTime(startDate.Year, startDate.Month, startDate.Day, 00, 00, 00);

                DateTimeOffset endDateOffset = DateTimeHelpers.GetUKDateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);

                result = await _apiService.CreateHolidayAsync(startDateOffset, endDateOffset, null, cts.Token);
            }
            finally
            {
                progressDialog?.Dispose();
            }

            progressDialog = null;

            // Success needs both a completed HTTP result and a response header whose Error is
            // false.
            if ((result?.IsCompleted ?? false) && result.Response?.ResponseHeader?.Error == false)
            {
                await _alertService.ShowAlertAsync(string.Empty, CoreStringResources.RequestHoliday_Success_AlertMessage, CoreStringResources.Alert_Button_OK);

                var addHolidayAppointments = result.Response?.HolidayResult;

                if (addHolidayAppointments != null)
                {
                    // Each holiday result becomes an Appointment, which is added to the shared
                    // state. A refresh message is then sent so lists reload.
                    var appointments = addHolidayAppointments?.Select(h => new Appointment(h, null, null))?.ToArray() ?? [];

                    _appStateService.AddAppointments(appointments);

                    WeakReferenceMessenger.Default.Send<AppointmentsRefreshedMessage>(new AppointmentsRefreshedMessage("UpdateList"));
                }
            }
            else if (result.IsUnauthorised(_apiService))
            {
                await ReAuthoriseUserAsync();
            }
            else
            {
                string alertTitle = "";

                // Only when this returns false is the error from ErrorMessageHelper shown, falling
                // back to the generic failure text when it is blank.
                if (!await AlertIfOfflinePostFailAsync(alertTitle))
                {
                    string failReason = new ErrorMessageHelper().HttpErrorMessage<CreateHolidayResponseSet>(result, ErrorMessageHelper.ModuleType.Holiday);

                    if (string.IsNullOrWhiteSpace(failReason))
                    {
                        failReason = CoreStringResources.RequestHoliday_Failed_AlertMessage;
                    }

                    await _alertService.ShowAlertAsync(alertTitle, failReason, CoreStringResources.Alert_Button_OK);
                }
            }
        }
    }

    public static Color GetColorFromResource(string key)
    {
        // A missing key gives Transparent; a resource that is not a Color makes the cast throw.
        if (Application.Current.Resources.TryGetValue(key, out var color))
        {
            return (Color)color;
        }

        return Colors.Transparent;
    }
    #endregion
}
