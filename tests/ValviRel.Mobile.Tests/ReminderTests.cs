/*
 * Tests the app's shift reminders from start to finish. Each test logs in, reads the server's
 * shift record and finds the alarm set for that shift's start minus the book-on warning. It then
 * fires the alarm and checks the notification that results, or checks that none appears. The
 * helpers read the host's alarms on the main thread and lock the backend state while reading
 * shifts. The last test shortens the app's refresh timer so that a shift added on the server shows
 * up as a toast and then in the shift list.
 */
using Acr.UserDialogs;
using Android;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.LocalNotifications;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Mobile.Views;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Views.LogTime;
using ValviRel.ViewModels;
using Xunit;
using ServerShift = ValviRel.StandIn.Server.Shift;

namespace ValviRel.Mobile.Tests;

/// <summary>
/// Joins the shared "app" collection, so these tests never run at the same time as other tests that
/// use the static host and the service provider.
/// </summary>
[Collection("app")]
public class ReminderTests
{
    /// <summary>
    /// Logs in as the default user, waits for the dashboard and returns its view model, which is
    /// read on the main thread.
    /// </summary>
    static async Task<DashBoardViewModel> LoginAsync()
    {
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        return TestApp.OnMain(() => (DashBoardViewModel)TestApp.CurrentPage.BindingContext);
    }

    /// <summary>
    /// Reads under the backend state lock. Single throws if no shift has the id or if more than one
    /// does.
    /// </summary>
    static ServerShift Shift(TestApp app, long id)
    {
        lock (app.Backend.State)
            return app.Backend.State.Shifts.Single(s => s.ShiftId == id);
    }

    /// <summary>
    /// Compares times exactly. Returns null when no alarm matches and throws when two alarms share
    /// the time.
    /// </summary>
    static AndroidHost.Alarm AlarmAt(DateTimeOffset time) => TestApp.OnMain(() => AndroidHost.Alarms.SingleOrDefault(a => a.Time == time));

    /// <summary>
    /// Returns 0 only because OnMain needs a Func with a result.
    /// </summary>
    static void Fire(AndroidHost.Alarm alarm) => TestApp.OnMain(() => { AndroidHost.FireAlarm(alarm); return 0; });

    [Fact]
    public async Task TheNextShiftsStartReminderIsScheduledShownAndTapped()
    {
        await using var app = await TestApp.StartAsync();
        await LoginAsync();

        // The start reminder for shift 1002 should be set exactly one book-on warning before its
        // start. The alarm's intent holds the title and message that are shown later.
        var alarm = AlarmAt(Shift(app, 1002).StartTime - NotificationConstants.BookOnAdvancedWarningTime);
        Assert.Equal("Your shift is about to start", alarm.Operation.Intent.GetStringExtra("title"));
        Fire(alarm);
        // Firing the alarm should post one notification whose text is the intent's message extra.
        await TestApp.Until(() => AndroidHost.Notifications.Count == 1);
        Assert.Equal(alarm.Operation.Intent.GetStringExtra("message"), TestApp.OnMain(() => AndroidHost.Notifications[0].Text));

        var received = 0;
        // Subscribes before the tap so that the tap's NotificationReceived event is counted.
        TestApp.OnMain(() => { TestApp.Services.GetService<INotificationManagerService>().NotificationReceived += (_, _) => received++; return 0; });
        TestApp.OnMain(() => { AndroidHost.TapNotification(AndroidHost.Notifications[0]); return 0; });
        await TestApp.Until(() => received == 1);
        // A tapped notification is removed from the host's list.
        Assert.Empty(AndroidHost.Notifications);
    }

    [Fact]
    public async Task AShownReminderKeepsTheLaterShiftsReminders()
    {
        await using var app = await TestApp.StartAsync();
        // Round-trips through Unix seconds to drop the sub-second part, because AlarmAt looks
        // alarms up by exact time.
        var start = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.UtcNow.AddDays(3).ToUnixTimeSeconds());
        // Adds a second shift three days ahead before logging in, so the first calendar fetch
        // already includes it.
        lock (app.Backend.State)
            app.Backend.State.Shifts.Add(new ServerShift { ShiftId = 1010, UserEmail = Backend.Alice, SiteCode = 1001, StartTime = start, EndTime = start.AddHours(8), WeekEndingDate = StandIn.Server.ServerState.WeekEnding(start), Status = "SH", ScheduledHours = 28800, BookOffRequired = true });
        await LoginAsync();
        Assert.NotNull(AlarmAt(start - NotificationConstants.BookOnAdvancedWarningTime));

        // Firing shift 1002's reminder must leave shift 1010's alarm in place.
        Fire(AlarmAt(Shift(app, 1002).StartTime - NotificationConstants.BookOnAdvancedWarningTime));
        await TestApp.Until(() => AndroidHost.Notifications.Count == 1);
        Assert.NotNull(AlarmAt(start - NotificationConstants.BookOnAdvancedWarningTime));
    }

    [Fact]
    public async Task AnUnreadableLastUpdateTimeDoesNotHoldUpLaterRefreshes()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await LoginAsync();
        // The alarm is read before the stored timestamp is replaced, while the calendar is still
        // in its normal state.
        var alarm = AlarmAt(Shift(app, 1002).StartTime - NotificationConstants.BookOnAdvancedWarningTime);

        // Written under a German culture, before the phone's language changed.
        await TestApp.OnMain(() => SecureStorage.Default.SetAsync(MessageContants.AppointmentsLastUpdatedFromServerKey, "25.01.2026 14:30:00"));
        // Firing the alarm leads the app to read the stored last-update value, which cannot be
        // parsed under the current culture.
        Fire(alarm);
        await AndroidHost.WaitForIdleAsync();
        // The test passes only if a pull-to-refresh started after that still completes.
        var refresh = TestApp.OnMain(() => ((LogTimeViewModel)dash.Items[0].Content.BindingContext).RefreshCVCommand.ExecuteAsync(null));
        await TestApp.Until(() => refresh.IsCompleted);
    }

    [Fact]
    public async Task WithoutNotificationPermissionNoReminderIsSet()
    {
        await using var app = await TestApp.StartAsync();
        // Removing the post-notifications permission before login should stop any alarm from being
        // scheduled.
        AndroidHost.GrantedPermissions.Remove(Manifest.Permission.PostNotifications);
        await LoginAsync();
        Assert.Empty(AndroidHost.Alarms);
    }

    [Fact]
    public async Task AReminderForAShiftStartedSinceIsNotShown()
    {
        await using var app = await TestApp.StartAsync();
        await LoginAsync();
        var alarm = AlarmAt(Shift(app, 1002).StartTime - NotificationConstants.BookOnAdvancedWarningTime);

        // Started on the server, and the app's calendar was last fetched ten minutes ago.
        lock (app.Backend.State)
            Shift(app, 1002).Status = "IP";
        // Unlike the unreadable value in the test above, this one is written under the current
        // culture, so it can be parsed.
        await TestApp.OnMain(() => SecureStorage.Default.SetAsync(MessageContants.AppointmentsLastUpdatedFromServerKey, DateTime.UtcNow.AddMinutes(-10).ToString()));
        Fire(alarm);

        // Waits until the app's own appointment shows the shift as in progress. This proves the
        // fired alarm led to a calendar refresh before the notification was decided.
        await TestApp.Until(() => TestApp.AppState.Appointments.Single(a => a.Shift?.ShiftId == 1002).Shift.ShiftStatus == ShiftStatus.InProgress);
        await AndroidHost.WaitForIdleAsync();
        // A shift that has already started must not get its start reminder.
        Assert.Empty(AndroidHost.Notifications);
    }

    [Fact]
    public async Task StartingAShiftSetsItsEndReminderAndEndingItCancelsIt()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await LoginAsync();
        var shift = Shift(app, 1001);
        // Gives the start-shift flow a fresh location fix with 5-metre accuracy.
        AndroidHost.Location = new Location(53.4808, -2.2426) { Accuracy = 5, Timestamp = DateTimeOffset.Now };
        // Finds shift 1001's row in the log-time list and taps it, which opens the start-shift
        // page.
        var item = TestApp.OnMain(() => ((LogTimeViewModel)dash.Items[0].Content.BindingContext).Shifts.OfType<ShiftItemViewModel>().Single(s => s.Appointment.Shift.ShiftId == 1001));
        await TestApp.OnMain(() => item.ShiftTapped(item.Appointment));
        await TestApp.Until(() => TestApp.CurrentPage is StartShiftPage);
        await TestApp.OnMain(() => ((StartShiftViewModel)TestApp.CurrentPage.BindingContext).StartShiftCommand.ExecuteAsync(null));
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);

        // ScheduledHours is in seconds. For example, 28800 gives an end 8 hours after the start,
        // and the alarm goes off one book-off warning before that.
        var endAlarm = AlarmAt(shift.StartTime.AddSeconds(shift.ScheduledHours.Value) - NotificationConstants.BookOffAdvancedWarningTime);
        Assert.Equal("Don't forget to pin out", endAlarm.Operation.Intent.GetStringExtra("title"));

        TestApp.AppState.LastestEndShiftFeedbackDate = DateTime.Now.Date;
        // Queues a Yes for the confirmation dialog that ending the shift shows.
        AndroidHost.Answer(CoreStringResources.Alert_Button_Yes);
        await TestApp.OnMain(() => ((ShiftInProgressViewModel)dash.Items[0].BindingContext).EndShiftCommand.ExecuteAsync(null));
        // Status "WU" on the server record means the end-shift request has reached the backend.
        await TestApp.Until(() => shift.Status == "WU");
        await AndroidHost.WaitForIdleAsync();
        // Ending the shift cancels its end reminder but keeps the next shift's start reminder.
        Assert.DoesNotContain(endAlarm, AndroidHost.Alarms);
        Assert.NotNull(AlarmAt(Shift(app, 1002).StartTime - NotificationConstants.BookOnAdvancedWarningTime));
    }

    [Fact]
    public async Task AShiftAddedOnTheServerReachesTheListAfterATimerInterval()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await LoginAsync();
        TestApp.OnMain(() =>
        {
            // Stops the timer before changing its interval and restarts it afterwards, so it ticks
            // every 200 ms.
            var timer = ((App)Application.Current).GetTimerAccess();
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Start();
            return 0;
        });
        // Queries the toasts again on each call, so it always sees the current list.
        var newShifts = () => UserDialogs.Toasts.Where(t => t.Message == CoreStringResources.New_Shifts_Toast_Message).ToList();
        // About five ticks with no new server shifts must show no new-shifts toast.
        await Task.Delay(1000);
        Assert.Empty(newShifts());

        var start = DateTimeOffset.UtcNow.AddDays(3);
        lock (app.Backend.State)
            app.Backend.State.Shifts.Add(new ServerShift { ShiftId = 1010, UserEmail = Backend.Alice, SiteCode = 1001, StartTime = start, EndTime = start.AddHours(8), WeekEndingDate = StandIn.Server.ServerState.WeekEnding(start), Status = "SH", ScheduledHours = 28800, BookOffRequired = true });
        await TestApp.Until(() => newShifts().Count > 0);
        // Waits another second after the first toast so that repeat toasts for the same shift
        // would be caught.
        await Task.Delay(1000);
        var toast = Assert.Single(newShifts());

        // Running the toast's action should put shift 1010 into the log-time list.
        TestApp.OnMain(() => { toast.Action.Action(); return 0; });
        Assert.Contains(TestApp.OnMain(() => ((LogTimeViewModel)dash.Items[0].Content.BindingContext).Shifts.OfType<ShiftItemViewModel>()), s => s.Appointment.Shift.ShiftId == 1010);

        // The calendar's update lock is process-wide: an update still running when the app stops
        // would hold it and hang the next test's login, so the timer stops and that update ends first.
        TestApp.OnMain(() => { ((App)Application.Current).StopTimer(); return 0; });
        await TestApp.OnMain(() => TestApp.Services.GetService<ICalendarBehaviour>().UpdateIfNeededAsync());
    }
}
