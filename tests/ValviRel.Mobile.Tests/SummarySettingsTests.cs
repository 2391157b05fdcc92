/*
 * Tests the summary and settings tabs of the dashboard. TabAsync logs in and selects a tab by
 * index. The summary tests compare the native bar chart and the totals with figures fetched
 * directly from the API for the same range. They also check that a range the server refuses shows
 * its message and clears the chart. The settings test runs each link command, then cancels one
 * logout and confirms another, and checks that the session ends and a new login works.
 */
using Android;
using CommunityToolkit.Maui.Views;
using ValviRel.Controls;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.Views;
using Xunit;
using Chart = MikePhil.Charting.Charts.BarChart;

namespace ValviRel.Mobile.Tests;

[Collection("app")]
public class SummarySettingsTests
{
    /// <summary>
    /// Waits for idle after changing the tab, so the tab's view has loaded before callers use it.
    /// </summary>
    static async Task<DashBoardViewModel> TabAsync(int index)
    {
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        var dash = TestApp.OnMain(() => (DashBoardViewModel)TestApp.CurrentPage.BindingContext);
        TestApp.OnMain(() => dash.SelectedIndex = index);
        await AndroidHost.WaitForIdleAsync();
        return dash;
    }

    [Fact]
    public async Task TheWeekAndTheMonthShowTheServersFigures()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(2);
        var vm = TestApp.OnMain(() => (SummaryViewViewModel)dash.Items[2].Content.BindingContext);
        // Takes the native chart from the handler of the single BarChart control on the summary
        // tab.
        var chart = TestApp.OnMain(() => (Chart)dash.Items[2].Content.GetVisualTreeDescendants().OfType<BarChart>().Single().Handler.PlatformView);
        Assert.True(vm.IsPickerOn);

        foreach (var command in new[] { vm.FrameWeekTappedCommand, vm.FrameMonthTappedCommand })
        {
            await TestApp.OnMain(() => command.ExecuteAsync(null));
            // Chooses the available range, week or month, that contains the current moment.
            var range = TestApp.OnMain(() => vm.SelectedChart = vm.AvailableCharts.Single(c => c.StartTime <= DateTimeOffset.Now && DateTimeOffset.Now <= c.EndTime));
            // Fetches the same range straight from the API, so the expected values come from the
            // same server data.
            var days = (await TestApp.Api.SummaryAsync(range.StartTime, range.EndTime, default)).Response.EmployeeSummaryResult.EmployeeSummary;
            // Waits until the chart has one bar per returned day.
            await TestApp.Until(() => chart.Data?.DataSets[0].Values.Count == days.Length);

            // Hours are converted from seconds. For example, 28800 scheduled seconds gives a bar
            // of 8, and a null value gives 0.
            Assert.Equal(days.Select(d => (float)((d.ScheduledHours ?? 0) / 3600d)), chart.Data.DataSets[0].Values.Select(e => e.Y));
            Assert.Equal(days.Select(d => (float)((d.HoursWorked ?? 0) / 3600d)), chart.Data.DataSets[1].Values.Select(e => e.Y));
            // X is the day's offset from today, so yesterday is -1 and tomorrow is 1.
            Assert.Equal(days.Select(d => (float)(d.Date.Date - DateTime.Today).TotalDays), chart.Data.DataSets[0].Values.Select(e => e.X));
            // Each pay day adds one limit line on the X axis.
            Assert.Equal(days.Count(d => d.PayDay), chart.XAxis.LimitLines.Count);
            // Totals are shown to one decimal place. For example, 27000 seconds / 360 gives 75,
            // and 75 / 10 gives 7.5.
            Assert.Equal(
                ($"{Math.Round(days.Sum(d => d.ScheduledHours ?? 0) / 360d) / 10}", $"{Math.Round(days.Sum(d => d.HoursWorked ?? 0) / 360d) / 10}", $"{days.Count(d => d.Absence > 0)}", $"{days.Count(d => d.Holiday > 0)}"),
                TestApp.OnMain(() => (vm.TotalHoursScheduled, vm.TotalHoursWorked, vm.TotalAbsence, vm.TotalHolidays)));
        }
        // The month's data has at least one holiday, so the holiday count was really checked.
        Assert.NotEqual("0", vm.TotalHolidays);
        // Reads the private ChartChanged delegate by reflection. After switching frames twice it
        // must still hold exactly one handler.
        Assert.Single(((Delegate)typeof(SummaryViewViewModel).GetField(nameof(vm.ChartChanged), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(vm)).GetInvocationList());
        Assert.Empty(AndroidHost.Errors);
    }

    [Fact]
    public async Task ASummaryRefusedByTheServerShowsItsMessage()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(2);
        var vm = TestApp.OnMain(() => (SummaryViewViewModel)dash.Items[2].Content.BindingContext);

        // The end of this range is before its start, so the server refuses the request.
        TestApp.OnMain(() => vm.SelectedChart = new SummaryChartRange("backwards", DateTimeOffset.Now, DateTimeOffset.Now.AddDays(-1)));
        await TestApp.Until(() => TestApp.LastAlert != null);
        Assert.StartsWith("StartDate and EndDate must be", TestApp.LastAlert.Message);
        // After the refusal, the selection is cleared and the chart is hidden.
        Assert.Null(vm.SelectedChart);
        Assert.False(vm.ShowChart);
    }

    [Fact]
    public async Task SettingsLinksOpenAndLogOutEndsTheSession()
    {
        await using var app = await TestApp.StartAsync();
        var dash = await TabAsync(4);
        var vm = TestApp.OnMain(() => (SettingsViewModel)dash.Items[4].Content.BindingContext);
        // The settings view shows the app's version label.
        Assert.Contains("label: Version: " + AppInfo.Current.VersionString, AndroidHost.Describe());

        // Runs the seven link commands in this order. The opened list must match that order
        // exactly.
        foreach (var command in new[] { vm.PayslipCommand, vm.PrivacyPolicyCommand, vm.FAQCommand, vm.GuideCommand, vm.LaunchWPPCommand, vm.CelebrationHubCommand, vm.PeopleHubCommand })
            TestApp.OnMain(() => { command.Execute(null); return 0; });
        await AndroidHost.WaitForIdleAsync();
        Assert.Equal([WebHelper.WPPPaySlipsUrl, "https://www.company.example/footer-links/privacy/", "https://docs.example/faq/FAQs.pdf", "https://docs.example/faq/Guidance_PeopleHub.pdf",
            WebHelper.WPPUrl, "https://rewards.example/", "https://hr-portal.example/login?company=staffshare#/login"], AndroidHost.Opened);

        // Cancelled: still logged in.
        await TestApp.OnMain(() => vm.LogoutCommand.ExecuteAsync(null));
        Assert.IsType<DashBoardPage>(TestApp.CurrentPage);
        Assert.Single(app.Backend.State.Sessions);

        // Confirms the logout this time by queueing the logout button as the answer.
        AndroidHost.Answer(CoreStringResources.Logout_Button);
        await TestApp.OnMain(() => vm.LogoutCommand.ExecuteAsync(null));
        await TestApp.Until(() => TestApp.CurrentPage is LoginPage);
        // The last alert before the login page appears has the shift-in-progress logout title.
        Assert.Equal(CoreStringResources.Logout_ShiftInProgress_AlertTitle, TestApp.LastAlert.Title);
        Assert.Empty(Popup.OpenPopups);
        // Logging out removes the server session and revokes its token.
        lock (app.Backend.State)
            Assert.True(app.Backend.State.Sessions.Count == 0 && app.Backend.State.RevokedTokens.Count == 1);

        // A fresh login still works after logging out.
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
    }
}
