/*
 * Tests app start and login by driving the login, forgot-password and dashboard view models, then
 * checking the results on the backend and in the app state. The tests cover a successful login,
 * three kinds of failed login, fingerprint login on a later launch, the settings offer when
 * location is denied, password reset for known and unknown addresses, and a return to the login
 * page once the server revokes the token. Later launches reuse the same device and backend through
 * TestApp.LaunchAsync.
 */
using Android;
using CommunityToolkit.Mvvm.Input;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.Views;
using ValviRel.ViewModels;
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
        // The window hosts the shell, and the shell's current page is the login page.
        Assert.IsType<AppShell>(TestApp.OnMain(() => AndroidHost.Window.Page));
        Assert.IsType<LoginPage>(TestApp.CurrentPage);
        // Suggestions off still leaves a text field.
        var email = TestApp.OnMain(() => (Android.Widget.EditText)TestApp.CurrentPage.FindByName<Entry>("EmailEntry").Handler.PlatformView);
        Assert.Equal(Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions, email.InputType);
    }

    [Fact]
    public async Task LogsInToTheDashboard()
    {
        await using var app = await TestApp.StartAsync();
        await TestApp.LoginAsync();

        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        // A successful login leaves a server session whose token matches the logged-in account. It
        // also records the email in the login history and loads shift 1001 into the appointments.
        Assert.NotNull(TestApp.Api.LoggedInAccount);
        Assert.Contains(app.Backend.State.Sessions, s => s.Email == Backend.Alice && s.Token == TestApp.Api.LoggedInAccount.Token);
        Assert.Equal(Backend.Alice, TestApp.AppState.UserEmail);
        Assert.True(TestApp.AppState.LoggedIn);
        Assert.Contains(Backend.Alice, TestApp.AppState.LoginEmailHistory);
        Assert.Contains(TestApp.AppState.Appointments, a => a.Shift?.ShiftId == 1001);
    }

    [Fact]
    public async Task FailedLoginsShowTheirAlertAndStay()
    {
        await using var app = await TestApp.StartAsync();
        // A wrong password shows the server's own message.
        await TestApp.LoginAsync(password: "Wrong123!");
        Assert.Equal("The email address or password is incorrect.", TestApp.LastAlert.Message);

        // An empty password fails validation in the app.
        await TestApp.LoginAsync(password: "");
        Assert.Equal(CoreStringResources.Login_Validation_Password_Required, TestApp.LastAlert.Message);

        // With the device offline, the login shows the offline alert.
        AndroidHost.IsOnline = false;
        await TestApp.LoginAsync();
        Assert.Equal(CoreStringResources.Offline_AlertTitle, TestApp.LastAlert.Title);

        // Each of the three attempts shows one alert, and none of them creates a server session.
        Assert.Equal(3, AndroidHost.Alerts.Count);
        Assert.Empty(app.Backend.State.Sessions);
        Assert.IsType<LoginPage>(TestApp.CurrentPage);
    }

    [Fact]
    public async Task LogsInByFingerprintOnALaterStart()
    {
        await using var app = await TestApp.StartAsync();
        // Enrolls a fingerprint and queues a Yes for the offer to use it, so the first password
        // login turns on biometric login.
        AndroidHost.FingerprintEnrolled = true;
        AndroidHost.Answer(CoreStringResources.RequestBioAuth_AlertYes);
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);

        // A failed touch on the next launch leaves the user on the login page.
        AndroidHost.FingerprintTouches.Enqueue(false);
        await TestApp.LaunchAsync();
        Assert.IsType<LoginPage>(TestApp.CurrentPage);

        AndroidHost.FingerprintTouches.Enqueue(true);
        await TestApp.LaunchAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        // Two sessions exist: one from the password login and one from the successful fingerprint
        // launch. The failed touch added none.
        Assert.Equal(2, app.Backend.State.Sessions.Count);
    }

    [Fact]
    public async Task OffersTheSettingsOnALaterStartWhenLocationIsDenied()
    {
        await using var app = await TestApp.StartAsync();
        // Location is denied on a later launch, and the settings button is queued as the answer to
        // the alert that follows.
        AndroidHost.GrantedPermissions.Remove(Manifest.Permission.AccessFineLocation);
        AndroidHost.Answer(CoreStringResources.Location_Permission_Denied_Alert_SettingsButton);
        await TestApp.LaunchAsync();
        await TestApp.Until(() => AndroidHost.Opened.Count > 0);
        Assert.Equal(CoreStringResources.Location_Permission_Denied_AlertTitle, TestApp.LastAlert.Title);
        // Pressing that button opens only the system location settings.
        Assert.Equal(Android.Provider.Settings.ActionLocationSourceSettings, Assert.Single(AndroidHost.Opened));
    }

    [Fact]
    public async Task ResetsAForgottenPasswordOfKnownAddressesOnly()
    {
        await using var app = await TestApp.StartAsync();
        await TestApp.OnMain(() => ((LoginViewModel)TestApp.CurrentPage.BindingContext).ForgotPasswordCommand.ExecuteAsync(null));
        await TestApp.Until(() => TestApp.CurrentPage is ForgotPasswordPage);
        var forgot = TestApp.OnMain(() => (ForgotPasswordViewModel)TestApp.CurrentPage.BindingContext);

        // Sends a reset for a known address first and then for an unknown one. The cast gives an
        // awaitable ExecuteAsync.
        foreach (var email in new[] { Backend.Alice, "nobody@valvirel.test" })
            await TestApp.OnMain(() =>
            {
                forgot.EmailAddress = email;
                return ((IAsyncRelayCommand)forgot.ResetPasswordCommand).ExecuteAsync(null);
            });

        // Only the known address reaches the server's reset requests.
        Assert.Equal(Backend.Alice, Assert.Single(app.Backend.State.ForgottenPasswordRequests).Email);
        // The second-to-last alert is the first request's completion, and the last alert is the
        // second request's not-found message.
        Assert.Equal(CoreStringResources.ForgotPassword_Completed_AlertTitle, AndroidHost.Alerts[^2].Title);
        Assert.Equal("We could not find an account with that email address.", TestApp.LastAlert.Message);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ARevokedTokenReturnsToTheLoginPage(bool byPullToRefresh)
    {
        await using var app = await TestApp.StartAsync();
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        // Revokes the current token under the backend lock, so the next authorised call fails.
        lock (app.Backend.State)
            app.Backend.State.RevokedTokens.Add(TestApp.Api.LoggedInAccount.Token);

        var dashBoard = TestApp.OnMain(() => (DashBoardViewModel)TestApp.CurrentPage.BindingContext);
        // Each case triggers a server call in its own way: by pull-to-refresh on the log-time tab,
        // or by opening the summary tab and choosing a chart.
        if (byPullToRefresh)
            await TestApp.OnMain(() => ((LogTimeViewModel)dashBoard.Items[0].Content.BindingContext).RefreshCVCommand.ExecuteAsync(null));
        else
        {
            var summary = TestApp.OnMain(() => (SummaryViewViewModel)dashBoard.Items[2].Content.BindingContext);
            TestApp.OnMain(() => dashBoard.SelectedIndex = 2);
            TestApp.OnMain(() => summary.SelectedChart = summary.AvailableCharts[0]);
        }

        await TestApp.Until(() => TestApp.CurrentPage is LoginPage);
        // Returning to the login page also clears the logged-in account and the app state's
        // logged-in flag.
        Assert.Null(TestApp.Api.LoggedInAccount);
        Assert.False(TestApp.AppState.LoggedIn);
    }
}
