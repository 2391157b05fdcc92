using Android;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.Views;
using Xunit;

namespace ValviRel.Mobile.Tests;

[Collection("app")]
public class StartAndLoginTests
{
    [Fact]
    public async Task StartsToTheLoginPage()
    {
        await using var app = await TestApp.StartAsync();
        Assert.IsType<App>(Application.Current);
        Assert.IsType<AppShell>(TestApp.OnMain(() => AndroidHost.Window.Page));
        Assert.IsType<LoginPage>(TestApp.CurrentPage);
    }

    [Fact]
    public async Task LogsInToTheDashboard()
    {
        await using var app = await TestApp.StartAsync();
        await TestApp.LoginAsync();

        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        Assert.NotNull(TestApp.Api.LoggedInAccount);
        Assert.Equal(Backend.Alice, TestApp.AppState.UserEmail);
        Assert.True(TestApp.AppState.LoggedIn);
        Assert.Contains(Backend.Alice, TestApp.AppState.LoginEmailHistory);
        Assert.Contains(TestApp.AppState.Appointments, a => a.Shift?.ShiftId == 1001);
    }
}
