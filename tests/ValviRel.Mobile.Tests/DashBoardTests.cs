/*
 * Drives the dashboard through TestApp after a login and checks what the dashboard view model and
 * AndroidHost record. Tabs are switched by index on the main tab view, and title actions are
 * triggered by pressing the buttons in the shell title view. Each test starts its own app, and
 * view and view-model reads go through TestApp.OnMain. The tests cover the five tab view models
 * and their title actions, the grouping and refreshing of shifts, opening announcements in the
 * feed tab, and the separate shift dashboard page.
 */
using Acr.UserDialogs;
using Android;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.Maui.TabView;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.ViewModels.Annoucement;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Mobile.Views;
using ValviRel.ViewModels;
using Xunit;

namespace ValviRel.Mobile.Tests;

/// <summary>
/// xUnit does not run tests in the same collection in parallel, which matters because TestApp and
/// AndroidHost are static and shared.
/// </summary>
[Collection("app")]
public class DashBoardTests
{
    /// <summary>
    /// Waits until the login lands on DashBoardPage before casting, then returns the page together
    /// with its binding context so tests can assert on both.
    /// </summary>
    static async Task<(DashBoardPage, DashBoardViewModel)> LoginToDashBoardAsync()
    {
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        var page = TestApp.OnMain(() => (DashBoardPage)TestApp.CurrentPage);
        return (page, (DashBoardViewModel)page.BindingContext);
    }

    /// <summary>
    /// Selects a tab by index instead of simulating a touch. The order is 0 shift list, 1 calendar,
    /// 2 summary, 3 feed and 4 settings, as the first test asserts.
    /// </summary>
    static void Tap(DashBoardPage page, int index) => TestApp.OnMain(() => page.FindByName<SfTabView>("tab_main").SelectedIndex = index);

    static void TapTitle(Page page, bool back = false) => TestApp.OnMain(() =>
    {
        // The title view is a Grid whose ImageButtons are taken in order: the first acts as back
        // and the last as the page's action. SendClicked raises Clicked as a tap would.
        var buttons = ((Grid)Shell.GetTitleView(page)).Children.OfType<ImageButton>();
        ((IButtonController)(back ? buttons.First() : buttons.Last())).SendClicked();
        // OnMain is given a lambda with a result here; the 0 is discarded.
        return 0;
    });

    [Fact]
    public async Task HoldsFiveTabsAndTheirTitleActions()
    {
        // await using disposes the started app when the test ends, including when an assertion
        // fails.
        await using var app = await TestApp.StartAsync();
        var (page, dashBoard) = await LoginToDashBoardAsync();
        // Fixes the tab order that the Tap calls below rely on: indexes 0 to 4 map to these five
        // view model types.
        Assert.Equal([typeof(LogTimeViewModel), typeof(CalendarViewModel), typeof(SummaryViewViewModel), typeof(FeedViewModel), typeof(SettingsViewModel)],
            TestApp.OnMain(() => dashBoard.Items.Select(i => i.Content.BindingContext.GetType())));
        Assert.Empty(AndroidHost.CrashlyticsExceptions);

        Tap(page, 1);
        Assert.Equal(("Calendar", true), (dashBoard.Title, dashBoard.ActionVisible));
        var views = new List<string>();
        // WeakReferenceMessenger holds its recipients weakly, so the list itself is registered as
        // the recipient and stays alive as a local for the rest of the test.
        WeakReferenceMessenger.Default.Register<CalendarViewMessageSerivce>(views, (r, m) => views.Add(m.Value));
        TapTitle(page);
        // Waits for the icon to switch before counting, because the title tap is handled
        // asynchronously. Exactly one WeekView message must have been sent.
        await TestApp.Until(() => dashBoard.ActionImage == "calendardayviewicon.png");
        Assert.Equal("WeekView", Assert.Single(views));

        Tap(page, 2);
        TapTitle(page);
        // The summary tab's action opens a payslips address through the host, not a page inside
        // the app.
        await TestApp.Until(() => AndroidHost.Opened.Count > 0);
        Assert.EndsWith("wpp/payslips", AndroidHost.Opened[0]);

        Tap(page, 4);
        // The settings tab hides both the title action and the back button.
        Assert.Equal(("Settings", false, false), (dashBoard.Title, dashBoard.ActionVisible, dashBoard.BackbuttonVisible));
        Tap(page, 0);
        Assert.Equal("Shift List", dashBoard.Title);
    }

    [Fact]
    public async Task ListsTheShiftsByGroupAndRefreshes()
    {
        await using var app = await TestApp.StartAsync();
        var (page, dashBoard) = await LoginToDashBoardAsync();
        var shifts = TestApp.OnMain(() => (LogTimeViewModel)dashBoard.Items[0].Content.BindingContext);
        string Rows() => TestApp.OnMain(() => string.Join(" ", shifts.Shifts.Select(i =>
            i is ShiftItemHeaderViewModel h ? h.SectionTitle : ((ShiftItemViewModel)i).Appointment.Shift.ShiftId.ToString())));
        // Rows flattens the list into header titles and shift ids. Here 1001 to 1003 fall under
        // today, 1004 under missed and 1005 to 1006 under completed.
        Assert.Equal($"{CoreStringResources.LogTime_Header_Today} 1001 1002 1003 {CoreStringResources.LogTime_Header_MissedShifts} 1004 "
            + $"{CoreStringResources.LogTime_Header_CompletedShifts} 1005 1006", Rows());

        // The backend's copy of shift 1002 is edited under a lock on the shared state object.
        lock (app.Backend.State)
            app.Backend.State.Shifts.First(s => s.ShiftId == 1002).Status = "WR";
        // Casting to IAsyncRelayCommand lets the test await the whole refresh instead of resuming
        // as soon as it starts.
        await TestApp.OnMain(() => ((IAsyncRelayCommand)shifts.RefreshAndShowBusyCommand).ExecuteAsync(null));
        Assert.Contains(UserDialogs.Loadings, l => l.Title == CoreStringResources.Loading_RefreshingData);
        // After the refresh, 1002 (now WR) leaves today and heads the completed group, and the
        // busy flag is cleared again.
        Assert.Equal($"{CoreStringResources.LogTime_Header_Today} 1001 1003 {CoreStringResources.LogTime_Header_MissedShifts} 1004 "
            + $"{CoreStringResources.LogTime_Header_CompletedShifts} 1002 1005 1006", Rows());
        Assert.False(shifts.IsRefreshing);

        // A ShiftEndedMessage sent through the default messenger makes the shift-complete text
        // appear on screen.
        TestApp.OnMain(() => WeakReferenceMessenger.Default.Send(new ShiftEndedMessage("ShiftEnded")));
        Assert.Contains(CoreStringResources.LogTime_ShiftCompleteMessage, AndroidHost.Describe());
    }

    [Fact]
    public async Task OpensAnAnnouncementAndGoesBack()
    {
        await using var app = await TestApp.StartAsync();
        var (page, dashBoard) = await LoginToDashBoardAsync();
        Tap(page, 3);
        // The feed tab swaps its content's binding context between the list and the detail view
        // model, so it is read afresh each time.
        object Tab() => TestApp.OnMain(() => dashBoard.Items[3].Content.BindingContext);
        async Task<FeedDetailViewModel> OpenAsync(int index)
        {
            // Waits for all three announcements to load before selecting one by index.
            await TestApp.Until(() => Tab() is FeedViewModel { Items.Count: 3 });
            var item = TestApp.OnMain(() => ((FeedViewModel)Tab()).SelectedItem = ((FeedViewModel)Tab()).Items[index]);
            // Waits until the tab shows a detail for the same item with both body and title
            // loaded, since these arrive after the selection.
            await TestApp.Until(() => Tab() is FeedDetailViewModel { Body: not null, Item.Title: not null } detail && detail.Item.Id == item.Id);
            return (FeedDetailViewModel)Tab();
        }

        var detail = await OpenAsync(1);
        Assert.Equal(("New check call times", true), (detail.Item.Title, dashBoard.BackbuttonVisible));
        Assert.Contains("every two hours", detail.Body);
        // A link navigated to from inside the body must be cancelled in the WebView and opened
        // through the host instead.
        var link = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://example.test/more");
        TestApp.OnMain(() => { ((IWebViewController)dashBoard.Items[3].Content.GetVisualTreeDescendants().OfType<WebView>().Single()).SendNavigating(link); return 0; });
        Assert.True(link.Cancel);
        Assert.Equal("https://example.test/more", Assert.Single(AndroidHost.Opened));

        // Back from the detail returns to the list, which OpenAsync waits for before opening the
        // first item.
        TestApp.OnMain(() => page.SendBackButtonPressed());
        Assert.Equal("Winter safety on site", (await OpenAsync(0)).Item.Title);
        TapTitle(page, back: true);
        await TestApp.Until(() => Tab() is FeedViewModel { Items.Count: 3 });
        var list = (FeedViewModel)Tab();
        // Opening items 1 and 0 marks them read, and item 2 stays unread.
        Assert.Equal([true, true, false], TestApp.OnMain(() => list.Items.Select(i => i.Read)));
        Assert.False(dashBoard.BackbuttonVisible);

        // Back on the list itself asks whether to leave the app and keeps the dashboard as the
        // current page.
        TestApp.OnMain(() => page.SendBackButtonPressed());
        await AndroidHost.WaitForIdleAsync();
        Assert.Equal("Leave Application?", TestApp.LastAlert.Title);
        Assert.IsType<DashBoardPage>(TestApp.CurrentPage);
    }

    [Fact]
    public async Task ShiftDashBoardPageBuildsItsTabsAndGoesBack()
    {
        await using var app = await TestApp.StartAsync();
        await LoginToDashBoardAsync();
        // The page is reached by Shell route with the first appointment's UniqueId as its query
        // parameter.
        await TestApp.OnMain(() => Shell.Current.GoToAsync(nameof(ShiftDashBoardPage), new Dictionary<string, object> { ["UniqueId"] = TestApp.AppState.Appointments[0].UniqueId }));
        var page = TestApp.OnMain(() => (ShiftDashBoardPage)TestApp.CurrentPage);
        Assert.Equal(5, ((ShiftDashBoardPageViewModel)page.BindingContext).Items.Count);

        // The back button in its title view returns to the dashboard.
        TapTitle(page, back: true);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
    }
}
