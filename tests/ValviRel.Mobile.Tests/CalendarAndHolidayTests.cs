/*
 * Drives the app's dashboard UI against a fresh backend per test. It covers the calendar tab's
 * month and day lists, a holiday request reaching the server and the calendar, refused requests,
 * and booking a later shift off from the shift list. Helpers log in and switch tabs, find views in
 * a tab's visual tree, and open and submit the request page. Reads and writes of views and view
 * models go through TestApp.OnMain. The tests wait with TestApp.Until or
 * AndroidHost.WaitForIdleAsync before asserting, because commands and refreshes finish after the
 * call returns.
 */
using System.Reflection;
using Acr.UserDialogs;
using Android;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Maui.Scheduler;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Mobile.Views;
using ValviRel.StandIn.Server;
using ValviRel.ViewModels;
using Xunit;

namespace ValviRel.Mobile.Tests;

[Collection("app")]
public class CalendarAndHolidayTests
{
    /// <summary>
    /// Midnight n days from today: Day(-3) is three days ago at 00:00.
    /// </summary>
    static DateTime Day(int days) => DateTime.Today.AddDays(days);

    /// <summary>
    /// Logs in, waits for the dashboard, then selects a tab. Here tab 0 holds the shift list
    /// (LogTimeViewModel) and tab 1 the calendar (CalendarViewModel).
    /// </summary>
    static async Task<DashBoardViewModel> TabAsync(int index, string email = Backend.Alice, string password = Backend.AlicePassword)
    {
        await TestApp.LoginAsync(email, password);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        var dash = TestApp.OnMain(() => (DashBoardViewModel)TestApp.CurrentPage.BindingContext);
        TestApp.OnMain(() => dash.SelectedIndex = index);
        await AndroidHost.WaitForIdleAsync();
        return dash;
    }

    /// <summary>
    /// The first view of type T under that tab's content; First throws if there is none.
    /// </summary>
    static T Find<T>(DashBoardViewModel dash, int tab) => TestApp.OnMain(() => dash.Items[tab].Content.GetVisualTreeDescendants().OfType<T>().First());

    /// <summary>
    /// A null day leaves the selection as it is. The command is awaited, then the test waits until
    /// the request page is current.
    /// </summary>
    static async Task<RequestHolidayViewModel> OpenRequestAsync(CalendarViewModel cal, DateTime? day)
    {
        if (day != null)
            TestApp.OnMain(() => cal.SelectedDate = day.Value);
        await TestApp.OnMain(() => ((IAsyncRelayCommand)cal.RequestBtnCommand).ExecuteAsync(null));
        await TestApp.Until(() => TestApp.CurrentPage is RequestHolidayView);
        return TestApp.OnMain(() => (RequestHolidayViewModel)TestApp.CurrentPage.BindingContext);
    }

    static Task SubmitAsync(RequestHolidayViewModel req) =>
        TestApp.OnMain(() => ((IAsyncRelayCommand)req.SubmitFunctionCommand).ExecuteAsync(null));

    /// <summary>
    /// Clicks the last image button in the page's Shell title view, then waits for the calendar's
    /// week count to reach the given value. Calling it with 1 and then 6 expects each tap to switch
    /// between the two.
    /// </summary>
    static async Task TapTitleActionAsync(DashBoardViewModel dash, decimal weeks)
    {
        TestApp.OnMain(() =>
        {
            ((IButtonController)((Grid)Shell.GetTitleView(TestApp.CurrentPage)).Children.OfType<ImageButton>().Last()).SendClicked();
            return 0;
        });
        await TestApp.Until(() => ((CalendarViewModel)dash.Items[1].Content.BindingContext).NumberOfVisibleWeek == weeks);
        await AndroidHost.WaitForIdleAsync();
    }

    [Fact]
    public async Task TheCalendarShowsTheMonthAndTheItemsOfASelectedDay()
    {
        await using var app = await TestApp.StartAsync();
        // Day(4) at 23:30, with the offset ServerState.UK has on that day, so the shift starts
        // late in the evening and ends the next morning.
        var late = new DateTimeOffset(Day(4).AddHours(23.5), ServerState.UK.GetUtcOffset(Day(4)));
        // Server state is locked for every change and read in these tests.
        lock (app.Backend.State)
            app.Backend.State.Shifts.Add(new() { ShiftId = 4001, UserEmail = Backend.Alice, SiteCode = 1001, StartTime = late, EndTime = late.AddHours(8),
                WeekEndingDate = late, Status = "SH", ScheduledHours = 28800, Role = "Security Officer", ShiftEvidenceURLs = [] });
        var dash = await TabAsync(1);
        var cal = TestApp.OnMain(() => (CalendarViewModel)dash.Items[1].Content.BindingContext);
        var scheduler = Find<SfScheduler>(dash, 1);

        // The scheduler must be bound to the very collection cal.Events, not a copy.
        Assert.Same(cal.Events, TestApp.OnMain(() => scheduler.AppointmentsSource));
        Assert.Equal(2, cal.Events.Count(m => m.IsHoliday));
        Assert.Contains(cal.Events, m => m.Appointment.Shift?.ShiftId == 1005);

        await TapTitleActionAsync(dash, 1);
        Assert.Equal(1, TestApp.OnMain(() => scheduler.MonthView.NumberOfVisibleWeeks));
        await TapTitleActionAsync(dash, 6);
        Assert.Equal(6, TestApp.OnMain(() => scheduler.MonthView.NumberOfVisibleWeeks));

        // Selecting a day shows the day's list.
        TestApp.OnMain(() => cal.SelectedDate = Day(0));
        await AndroidHost.WaitForIdleAsync();
        Assert.True(cal.CvItemsVisibility);
        // Alice's shifts starting today (1001, and 1002 unless it starts after midnight).
        var today = app.Backend.State.Shifts.Where(s => s.UserEmail == Backend.Alice && s.StartTime.Date == Day(0)).Select(s => s.ShiftId);
        Assert.Contains(1001, today);
        Assert.Equal(today.Order(), cal.CvItems.Select(m => m.Appointment.Shift.ShiftId).Order());
        // Weeks were 6 before the selection, so picking a day is expected to narrow the month view
        // to one week at height 150.
        Assert.Equal((1, 150d), TestApp.OnMain(() => (scheduler.MonthView.NumberOfVisibleWeeks, scheduler.HeightRequest)));

        // A shift starting at 23:30 is listed on its day.
        TestApp.OnMain(() => cal.SelectedDate = Day(4));
        await AndroidHost.WaitForIdleAsync();
        // The 23:30 shift is the only item on Day(4), though it runs into the next day.
        Assert.Equal(4001, cal.CvItems.Single().Appointment.Shift.ShiftId);

        // Tapping a completed shift in the day's list runs the shift list's tap.
        TestApp.OnMain(() => cal.SelectedDate = Day(-3));
        await TestApp.OnMain(async () =>
        {
            var list = dash.Items[1].Content.GetVisualTreeDescendants().OfType<CollectionView>().First();
            // The item view is built from the list's template selector and given the item as its
            // context, since the list is not laid out here. The first Grid with a gesture
            // recognizer is the tap target.
            var item = (View)((DataTemplateSelector)list.ItemTemplate).SelectTemplate(cal.CvItems.Single(), list).CreateContent();
            item.BindingContext = cal.CvItems.Single();
            var grid = item.GetVisualTreeDescendants().OfType<Grid>().First(g => g.GestureRecognizers.Count > 0);
            // SendTapped is not public, so it is called by reflection with the grid as sender. If
            // the method is not found, GetMethod gives null and Invoke throws.
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.GestureRecognizers[0], [grid, null]);
            // Leaves time for the tap's async handler to show its alert.
            await Task.Delay(800);
        });
        Assert.Equal(CoreStringResources.LogTime_ShiftCompleted_AlertTitle, TestApp.LastAlert?.Title);
        Assert.Empty(AndroidHost.Errors);
    }

    [Fact]
    public async Task ARequestedHolidayReachesTheServerAndTheCalendar()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(1);
        var cal = TestApp.OnMain(() => (CalendarViewModel)dash.Items[1].Content.BindingContext);

        var req = await OpenRequestAsync(cal, Day(1));
        // With Day(1) selected, both dates start on that day. The summary begins with the
        // formatted range and ends with ": 1".
        Assert.Equal((Day(1), Day(1)), (req.StartDate, req.EndDate));
        Assert.StartsWith(string.Format(CoreStringResources.RequestHoliday_Summary, Day(1).ToString("d"), Day(1).ToString("d")), req.Summary);
        Assert.EndsWith(": 1", req.Summary);

        // The calendar is refreshed on the main thread.
        var offMain = false;
        // Flags any Events change raised while a dispatch is required, that is, off the dispatcher
        // thread. It is attached before the submit so the refresh is caught.
        cal.PropertyChanging += (s, e) => offMain |= e.PropertyName == nameof(cal.Events) && AndroidHost.Dispatcher.IsDispatchRequired;
        TestApp.OnMain(() => req.EndDate = Day(2));
        await SubmitAsync(req);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);

        Assert.Equal(CoreStringResources.RequestHoliday_Success_AlertMessage, TestApp.LastAlert.Message);
        lock (app.Backend.State)
            Assert.Contains(app.Backend.State.Holidays, h => h.UserEmail == Backend.Alice && h.Status == "HU"
                && h.StartTime == new DateTimeOffset(Day(1), TimeSpan.Zero) && h.EndTime == new DateTimeOffset(Day(2).AddSeconds(86399), TimeSpan.Zero));
        // The refresh comes after the page closes, so the test waits for it before checking the
        // thread flag, the day list and the app state.
        await TestApp.Until(() => cal.Events.Any(m => m.IsHoliday && m.From.Date == Day(1)));
        Assert.False(offMain);
        Assert.Contains(cal.CvItems, m => m.IsHoliday);
        Assert.Contains(TestApp.AppState.Appointments, a => a.IsHoliday && a.StartTime.Date == Day(1));
    }

    [Fact]
    public async Task ARefusedHolidayRequestSaysWhy()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(1);
        var cal = TestApp.OnMain(() => (CalendarViewModel)dash.Items[1].Content.BindingContext);
        // Counts the server's holidays under the lock; held is the count before any submit.
        int Held() { lock (app.Backend.State) return app.Backend.State.Holidays.Count; }
        var held = Held();

        // With no day selected the request starts today, and today's shifts count.
        var req = await OpenRequestAsync(cal, null);
        Assert.EndsWith(": 1", req.Summary);

        TestApp.OnMain(() => req.EndDate = Day(-1));
        await SubmitAsync(req);
        Assert.Equal(CoreStringResources.RequestHoliday_EndDate_Before_StartDate, TestApp.LastAlert.Message);
        // The refusal must not leave a loading dialog open or add a holiday.
        Assert.Empty(UserDialogs.Loadings);
        Assert.Equal(held, Held());

        TestApp.OnMain(() => req.StartDate = req.EndDate = Day(10));
        await SubmitAsync(req);
        // Alice is expected to already hold a holiday on Day(10), so the server's own message is
        // shown and the page stays open.
        Assert.Equal("You already have a holiday in that period.", TestApp.LastAlert.Message);
        Assert.Equal(held, Held());
        Assert.IsType<RequestHolidayView>(TestApp.CurrentPage);
    }

    [Fact]
    public async Task ALaterShiftIsBookedOffAsHolidayFromTheShiftList()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(0, "carol.patrol@valvirel.test", "Patrol123!");
        var shift = TestApp.OnMain(() => ((LogTimeViewModel)dash.Items[0].Content.BindingContext).Shifts.OfType<ShiftItemViewModel>().Single(s => s.Appointment.Shift.ShiftId == 3002));
        // True once Carol has a holiday starting today on the server.
        bool Booked() { lock (app.Backend.State) return app.Backend.State.Holidays.Any(h => h.UserEmail == "carol.patrol@valvirel.test" && h.StartTime.Date == Day(0)); }

        // The answers pick the book-off action and then decline it, so the first tap must book
        // nothing.
        AndroidHost.Answer(CoreStringResources.BookThisShiftOffCTA, CoreStringResources.Alert_Button_No);
        await TestApp.OnMain(() => shift.ShiftTapped(shift.Appointment));
        Assert.False(Booked());

        AndroidHost.Answer(CoreStringResources.BookThisShiftOffCTA, CoreStringResources.Alert_Button_Yes);
        await TestApp.OnMain(() => shift.ShiftTapped(shift.Appointment));
        await AndroidHost.WaitForIdleAsync();

        // The first prompt offers viewing the shift in progress, booking this shift off, or
        // cancel.
        Assert.Equal([CoreStringResources.LogTime_AnotherShiftInProgress_View, CoreStringResources.BookThisShiftOffCTA, CoreStringResources.Alert_Button_Cancel], AndroidHost.Alerts[0].Buttons);
        Assert.Equal(CoreStringResources.RequestHoliday_Success_AlertMessage, TestApp.LastAlert.Message);
        Assert.True(Booked());
        Assert.Contains(TestApp.AppState.Appointments, a => a.IsHoliday && a.StartTime.Date == Day(0));
        // After booking, the app returns to the dashboard.
        Assert.IsType<DashBoardPage>(TestApp.CurrentPage);
    }
}
