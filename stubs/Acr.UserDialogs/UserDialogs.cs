// Stand-in for Acr.UserDialogs (not served by NuGet here): only the members this app calls.
// Action sheets go to the page on screen like the app's alerts; loadings and toasts are kept for the tests.
using Android;
using Android.App;

namespace Acr.UserDialogs;

/// <summary>
/// (none)
/// </summary>
public static class UserDialogs
{
    static UserDialogsInstance _instance;

    public static UserDialogsInstance Instance => _instance ?? throw new InvalidOperationException("Call UserDialogs.Init(Activity) first.");
    public static List<ProgressDialog> Loadings { get; } = new();
    public static List<ToastConfig> Toasts { get; } = new();

    public static void Init(Activity activity)
    {
        _instance = new UserDialogsInstance();
        Loadings.Clear();
        Toasts.Clear();
    }
}

public sealed class UserDialogsInstance
{
    /// <summary>
    /// Unlike the library, nothing is drawn: onCancel and cancelText are ignored, and the dialog is
    /// only added to Loadings.
    /// </summary>
    public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
    {
        var dialog = new ProgressDialog { Title = title, IsShowing = show };
        UserDialogs.Loadings.Add(dialog);
        AndroidHost.Print("loading: " + title);
        return dialog;
    }

    public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
        AndroidHost.RunOnMainThreadAsync(() => AndroidHost.CurrentPage.DisplayActionSheetAsync(title, cancel, destructive, buttons));

    public void Toast(string message) => Toast(new ToastConfig(message));

    /// <summary>
    /// No toast appears, unlike the library: Duration, Position and Action are only kept, so an
    /// action's callback never runs.
    /// </summary>
    public void Toast(ToastConfig config)
    {
        UserDialogs.Toasts.Add(config);
        AndroidHost.Print($"toast: {config.Message} [{config.Action?.Text}]");
    }
}

public interface IProgressDialog : IDisposable
{
    string Title { get; }
    bool IsShowing { get; }
}

public sealed class ProgressDialog : IProgressDialog
{
    public string Title { get; init; }
    public bool IsShowing { get; set; }

    public void Dispose() => IsShowing = false;
}

public enum ToastPosition
{
    Bottom,
    Top,
}

public sealed class ToastConfig(string message)
{
    public string Message { get; } = message;
    public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
    public ToastPosition Position { get; set; }
    public ToastAction Action { get; set; }
}

public sealed class ToastAction
{
    public Action Action { get; set; }
    public string Text { get; set; }
}
