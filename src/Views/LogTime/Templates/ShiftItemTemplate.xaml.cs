/*
 * Code-behind for a shift row view. A tap on the row's Grid builds a new ShiftItemViewModel from
 * the bound item's appointment and passes the tap to it, with a guard against repeated taps. A
 * separate selection routine sorts the appointment's shift into in progress, completed or missed.
 * It then uses the PinInBefore and PinInAfter values to decide whether the current time falls in a
 * window around the start, and shows an alert for completed or missed shifts. The flags
 * isPinAfter, isPinBefore and isShiftEnabled live on the instance rather than being locals.
 */
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.ViewModels.Items;

namespace ValviRel.Mobile.Views.LogTime.Templates;

public partial class ShiftItemTemplate : ContentView
{
    private readonly IAlertService _alertService;
    private readonly IAppStateService _appStateService;


    private ShiftItemViewModel shiftItemViewModel;

    /// <summary>
    /// Set while a tap is handled and for 500 ms afterwards, so any tap in that span returns at
    /// once.
    /// </summary>
    private bool isTapped;
    bool isPinAfter { get; set; }
    bool isPinBefore { get; set; }

    bool isShiftEnabled { get; set; }
    
    public ShiftItemTemplate()
    {
        InitializeComponent();
        _alertService = new AlertService();
    }
    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        if (isTapped)
            return;

        try
        {
            isTapped = true;
            // The handler expects to be attached to a Grid whose BindingContext is a
            // ShiftItemViewModel; any other sender or context makes the cast throw.
            var item = (ShiftItemViewModel)((Grid)sender).BindingContext;
            shiftItemViewModel = new ShiftItemViewModel(item.Appointment);
            await shiftItemViewModel.ShiftTapped(item.Appointment);
        }
        finally
        {
            // The delay sits in finally, so the guard stays set for half a second even when
            // ShiftTapped throws, which absorbs double taps.
            await Task.Delay(500);
            isTapped = false;
        }
    }

    private async void ShiftSelection(ShiftItemViewModel item)
    {
        try
        {
            var appointment = item.Appointment;
            bool isInProgress = appointment.Shift.ShiftStatus == ShiftStatus.InProgress;
            bool isCompleted = appointment.Shift.ShiftStatus == ShiftStatus.WorkedNotReconciled ||
                               appointment.Shift.ShiftStatus == ShiftStatus.WorkedReconciled ||
                               appointment.Shift.ShiftStatus == ShiftStatus.WorkedLate;
            // A shift counts as missed only when it is neither in progress nor worked and the
            // current UTC time is at or past its end.
            bool isMissed = !isInProgress && !isCompleted && DateTimeOffset.UtcNow >= appointment.EndTime;

            int pinAftVal =Convert.ToInt32(appointment.Shift.PinInAfter);
            int pinBeforeVal= Convert.ToInt32(appointment.Shift.PinInBefore);

            if (appointment.Shift.IsSecurityUser)
            {
                // With both windows at zero, the shift is enabled if now lies between start and
                // end, or if the start is under an hour away and pinBeforeVal is at least the
                // minutes component. With pinBeforeVal 0, that means under one minute away,
                // because TimeSpan.Minutes truncates.
                if (pinBeforeVal == 0 && pinAftVal == 0)
                {
                    
                    if (appointment.StartTime < DateTimeOffset.UtcNow && appointment.EndTime > DateTimeOffset.UtcNow)
                    {
                        isPinAfter = true;
                    }
                    else if (appointment.StartTime > DateTimeOffset.UtcNow)
                    {
                        var timeDifference = appointment.StartTime - DateTimeOffset.UtcNow;
                        // These are TimeSpan components, not totals: a start 1 day and 5 minutes
                        // away gives Days 1, so the check below fails.
                        var hours = timeDifference.Hours;
                        var minutes = timeDifference.Minutes;
                        var days = timeDifference.Days;
                        if (days == 0 && hours == 0)
                        {
                            if (pinBeforeVal >= minutes)
                            {
                                isPinBefore = true;
                            }
                        }
                    }

                    if (isPinAfter || isPinBefore)
                    {
                        isShiftEnabled = true;
                    }
                    else
                    {
                        isShiftEnabled = false;
                    }
                }
                else
                {
                    var timeDifference = appointment.StartTime - DateTimeOffset.UtcNow;
                    var hours = timeDifference.Hours;
                    var minutes = timeDifference.Minutes;
                    // Minutes are multiplied by 60 before being compared with the pin values; a
                    // start 5 minutes away gives 300.
                    minutes = minutes * 60;
                    var days = timeDifference.Days;
                    if (days == 0 && hours == 0)
                    {
                        // Once the start has passed, the components are negative. A start 7
                        // minutes ago gives Minutes -7, which becomes -420 after the
                        // multiplication, so the absolute value 420 is what pinAftVal is compared
                        // against.
                        if (appointment.StartTime < DateTimeOffset.UtcNow)
                        {
                            var absMinutes = minutes > 0 ? minutes : minutes * -1;
                            if (pinAftVal >= absMinutes)
                            {
                                isPinAfter = true;
                            }
                        }
                        else if (appointment.StartTime > DateTimeOffset.UtcNow)
                        {
                            if (pinBeforeVal >= minutes)
                            {
                                isPinBefore = true;
                            }
                        }

                        if (isPinAfter || isPinBefore)
                        {
                            isShiftEnabled = true;
                        }
                        else
                        {
                            isShiftEnabled = false;

                        }
                    }
                }
            }
            // Alerts appear only for shifts that are not in progress, and the completed alert
            // takes priority over the missed one.
            if (!isInProgress)
            {
                if (isCompleted)
                {
                    await _alertService.ShowAlertAsync(CoreStringResources.LogTime_ShiftCompleted_AlertTitle, CoreStringResources.LogTime_ShiftCompleted_AlertMessage, CoreStringResources.Alert_Button_OK);
                }
                else if (isMissed)
                {
                    // Start and end times are written on a 12-hour clock with an AM/PM designator
                    // and inserted into the missed-shift message.
                    await _alertService.ShowAlertAsync(CoreStringResources.LogTime_ShiftMissed_AlertTitle,
                        string.Format(CoreStringResources.LogTime_ShiftMissed_AlertMessage, appointment.StartTime.ToString("hh:mm tt"), appointment.EndTime.ToString("hh:mm tt")),
                        CoreStringResources.Alert_Button_OK);
                }
            }
        }
        catch (Exception ex)
        {

        }
    }
}
