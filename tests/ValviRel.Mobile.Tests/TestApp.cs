/*
 * Runs one app instance per test. StartAsync clears the messenger and the host, starts a backend
 * and launches the app. DisposeAsync stops the host and then disposes the backend. The static
 * accessors read the current platform application's services, so they work only after a launch.
 * The helpers run code on the main thread, wait for idle and poll conditions, so tests can drive
 * view models as the UI would.
 */
using Android;
using Android.Runtime;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.Views;
using Xunit;

namespace ValviRel.Mobile.Tests;

/// <summary>
/// Turns off parallel runs for every test in the collection, since the host and the services are
/// static.
/// </summary>
[CollectionDefinition("app", DisableParallelization = true)]
public class AppCollection
{
}

/// <summary>
/// Starts the app as the phone does (MainApplication, then MainActivity) against a fresh stand-in
/// server, on a fresh app data folder.
/// </summary>
public sealed class TestApp : IAsyncDisposable
{
    public Backend Backend { get; private init; }

    public static IServiceProvider Services => IPlatformApplication.Current.Services;
    public static IAPIService Api => Services.GetService<IAPIService>();
    public static IAppStateService AppState => Services.GetService<IAppStateService>();
    public static Page CurrentPage => AndroidHost.CurrentPage;

    public static async Task<TestApp> StartAsync(bool withAzurite = false)
    {
        // Clears messenger registrations and host state left by a previous test before starting
        // the backend, and silences host output.
        WeakReferenceMessenger.Default.Reset();
        AndroidHost.Reset();
        AndroidHost.Output = _ => { };
        var backend = await Backend.StartAsync(withAzurite);
        await LaunchAsync();
        return new TestApp { Backend = backend };
    }

    /// <summary>Starts the app again on the same device, as a later launch.</summary>
    public static async Task LaunchAsync()
    {
        // Builds MainApplication with a zero handle and calls OnCreate, then launches a new
        // MainActivity and waits until the host is idle.
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        AndroidHost.Launch(new MainActivity());
        await AndroidHost.WaitForIdleAsync();
    }

    public static Task OnMain(Func<Task> action) => AndroidHost.RunOnMainThreadAsync(action);

    public static T OnMain<T>(Func<T> func) => AndroidHost.RunOnMainThread(func);

    /// <summary>
    /// Polls the condition and allows 15 seconds by default.
    /// </summary>
    public static Task Until(Func<bool> condition, int seconds = 15) => AndroidHost.WaitUntilAsync(condition, TimeSpan.FromSeconds(seconds));

    public static async Task LoginAsync(string email = Backend.Alice, string password = Backend.AlicePassword)
    {
        // Must be called while the login page is current, or the cast fails.
        var login = OnMain(() => (LoginViewModel)CurrentPage.BindingContext);
        await OnMain(() =>
        {
            login.EmailAddress = email;
            login.Password = password;
            return login.LoginCommand.ExecuteAsync(null);
        });
        // Waits for idle, so callers can read the page or LastAlert as soon as this returns.
        await AndroidHost.WaitForIdleAsync();
    }

    /// <summary>
    /// Null when no alert has been shown.
    /// </summary>
    public static AndroidHost.Alert LastAlert => OnMain(() => AndroidHost.Alerts.LastOrDefault());

    public async ValueTask DisposeAsync()
    {
        // Stops the host before the backend is disposed.
        AndroidHost.Stop();
        await Backend.DisposeAsync();
    }
}
