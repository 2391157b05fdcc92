// Stand-in for the Android host (not on this machine): what the phone and the tests set and read.
using System.Collections.Concurrent;
using System.Text;
using Android.App;
using Android.Content;
using Firebase;
using Java.Lang;
using Microsoft.Maui.Controls.Internals;
using Application = Android.App.Application;
using Window = Microsoft.Maui.Controls.Window;

namespace Android;

public static class AndroidHost
{
    static Looper _looper;
    static MauiContext _context;
    static string _appData;
    static bool _online = true;

    // The device, set by the phone and the tests.
    public static string AppDataDirectory { get => _appData ??= Directory.CreateTempSubdirectory("android-").FullName; set => _appData = value; }
    public static bool IsOnline { get => _online; set => SetOnline(value); }
    public static Location Location { get; set; }
    public static bool LocationEnabled { get; set; } = true;
    public static string PictureFile { get; set; }
    public static bool FingerprintEnrolled { get; set; }
    public static ConcurrentQueue<bool> FingerprintTouches { get; } = new();
    public static HashSet<string> GrantedPermissions { get; } = AllPermissions();
    public static ConcurrentQueue<string> Answers { get; } = new();
    public static Action<string> Output { get; set; } = Console.WriteLine;

    // What the app did.
    public static List<Alert> Alerts { get; } = new();
    public static List<string> Opened { get; } = new();
    public static List<Notification> Notifications { get; } = new();
    public static List<Alarm> Alarms { get; } = new();
    public static List<(string Name, Android.OS.Bundle Parameters)> AnalyticsEvents { get; } = new();
    public static List<Throwable> CrashlyticsExceptions { get; } = new();
    public static List<string> CrashlyticsLog { get; } = new();
    public static List<string> SavedPictures { get; } = new();
    public static List<Exception> Errors { get; } = new();

    // The app on screen.
    public static IDispatcher Dispatcher => Main;
    public static Activity Activity { get; private set; }
    public static Window Window { get; private set; }
    public static Page CurrentPage => _looper?.Invoke(() => Top(Window?.Navigation.ModalStack.LastOrDefault() ?? Window?.Page));

    static Looper Main => _looper ?? throw new InvalidOperationException("The app is not running: call OnCreate() on the MainApplication first.");

    internal static Action ConnectivityChanged;

    public static void Answer(params string[] answers)
    {
        foreach (var answer in answers)
            Answers.Enqueue(answer);
    }

    public static Activity Launch(Activity activity, Intent intent = null)
    {
        activity.Intent = intent ?? new Intent(activity, activity.GetType());
        Main.Invoke(() =>
        {
            activity.Create(null);
            return 0;
        });
        return activity;
    }

    public static void FireAlarm(Alarm alarm)
    {
        Alarms.Remove(alarm);
        Deliver(alarm.Operation);
    }

    public static void TapNotification(Notification notification)
    {
        if (notification.AutoCancel)
            Notifications.Remove(notification);
        notification.ContentIntent?.Send();
    }

    public static T RunOnMainThread<T>(Func<T> func) => Main.Invoke(func);

    public static Task RunOnMainThreadAsync(Func<Task> func) => RunOnMainThreadAsync(async () =>
    {
        await func();
        return 0;
    });

    public static Task<T> RunOnMainThreadAsync<T>(Func<Task<T>> func)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Main.Dispatch(async () =>
        {
            try { done.SetResult(await func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    public static async Task WaitForIdleAsync(TimeSpan? timeout = null)
    {
        var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        for (var quiet = 0; quiet < 3; quiet = Main.IsIdle ? quiet + 1 : 0)
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("The main thread stayed busy.");
            await Task.Delay(10);
        }
    }

    public static async Task WaitUntilAsync(Func<bool> condition, TimeSpan? timeout = null)
    {
        var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (!Main.Invoke(condition))
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("Still waiting; the screen shows:\n" + Describe());
            await Task.Delay(20);
        }
    }

    public static string Describe(Page page = null) => Main.Invoke(() =>
    {
        page ??= CurrentPage;
        if (page == null)
            return "(no page)\n";
        var text = new StringBuilder($"{page.GetType().Name} \"{page.Title}\"\n");
        Describe(page, text);
        return text.ToString();
    });

    public static void Reset()
    {
        _appData = null;
        _online = true;
        Location = null;
        LocationEnabled = true;
        PictureFile = null;
        FingerprintEnrolled = false;
        FingerprintTouches.Clear();
        GrantedPermissions.UnionWith(AllPermissions());
        Answers.Clear();
        foreach (var list in new System.Collections.IList[] { Alerts, Opened, Notifications, Alarms, AnalyticsEvents, CrashlyticsExceptions, CrashlyticsLog, SavedPictures, Errors })
            list.Clear();
    }

    public static void Stop()
    {
        _looper?.Quit();
        _looper = null;
        Activity = null;
        Window = null;
    }

    static HashSet<string> AllPermissions() =>
        typeof(Manifest.Permission).GetFields().Select(f => (string)f.GetValue(null)).ToHashSet();

    static void SetOnline(bool online)
    {
        if (_online == online)
            return;
        _online = online;
        Print(online ? "network: on" : "network: off");
        _looper?.Dispatch(() => ConnectivityChanged?.Invoke());
    }

    public static void Print(string text) => Output?.Invoke(text);

    internal static void Crash(Exception e)
    {
        Errors.Add(e);
        Print("unhandled on the main thread: " + e);
    }

    internal static void Start(Action createApp)
    {
        Stop();
        _looper = new Looper();
        DispatcherProvider.SetCurrent(_looper);
        Phone.Install(_looper);
        FirebaseApp.Instance = null;
        Main.Invoke(() =>
        {
            createApp();
            return 0;
        });
    }

    internal static void OpenWindow(Activity activity)
    {
        Activity = activity;
        _context = new MauiContext(new AlertServices(IPlatformApplication.Current.Services));
        var window = (Window)IPlatformApplication.Current.Application.CreateWindow(new ActivationState(_context));
        Window = window;
        window.Handler = new StandInHandler(_context);
        window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                Show();
        };
        window.ModalPushed += (_, _) => Show();
        Show();
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        ((IWindow)window).Resumed();
    }

    // A platform creates a ShellContent's page only when it is shown; the host does the same.
    static void Show()
    {
        if (Window.Page is not { } root)
            return;
        Attach(root);
        if (root is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
            content.GetOrCreateContent();
        if (CurrentPage is { } page)
            Attach(page);
    }

    static void Attach(Page page)
    {
        if (page.Handler != null)
            return;
        page.Handler = new StandInHandler(_context);
        page.DescendantAdded += (_, e) => Render(e.Element);
        if (page is Shell shell)
        {
            shell.Navigated += (_, _) => Show();
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Shell.CurrentState))
                    Show();
            };
        }
        Render(page);
    }

    // Creates the compatibility renderer registered for each element of the tree, as Android's MAUI does.
    static void Render(Element element)
    {
        // Only handler types that are Android views (compatibility renderers) are created here;
        // other elements get no handler from this walk, whereas MAUI gives each element a platform
        // handler.
        if (element is VisualElement { Handler: null } view && _context.Handlers.GetHandlerType(view.GetType()) is { } type && type.IsAssignableTo(typeof(Views.View)))
        {
            var renderer = (IElementHandler)Activator.CreateInstance(type, Activity);
            renderer.SetMauiContext(_context);
            view.Handler = (IViewHandler)renderer;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren())
            Render((Element)child);
    }

    static Page Top(Page page) => page switch
    {
        Shell shell => shell.CurrentPage,
        NavigationPage navigation => Top(navigation.CurrentPage),
        _ => page,
    };

    static void Describe(IVisualTreeElement element, StringBuilder text)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        var line = element switch
        {
            Label label => "label: " + (label.FormattedText?.ToString() ?? label.Text),
            Entry entry => $"entry: {entry.Text} ({entry.Placeholder})",
            Editor editor => $"editor: {editor.Text} ({editor.Placeholder})",
            Button button => "button: " + button.Text,
            ItemsView items => $"list: {items.ItemsSource?.Cast<object>().Count() ?? 0} items",
            VisualElement { Handler.PlatformView: MikePhil.Charting.Charts.BarChart chart } => chart.ToString(),
            _ => null,
        };
        if (line != null)
            text.Append("  ").AppendLine(line);
        foreach (var child in element.GetVisualChildren())
            Describe(child, text);
    }

    internal static void SetAlarm(long triggerAtMillis, PendingIntent operation)
    {
        Alarms.RemoveAll(a => a.Operation.Matches(operation));
        var alarm = new Alarm(triggerAtMillis, operation);
        Alarms.Add(alarm);
        Print("alarm set: " + alarm);
        var delay = Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        // Unlike AlarmManager, the alarm fires only on this looper and only while it is still in
        // Alarms, so Stop, Reset or an earlier FireAlarm cancels it; a trigger time already past
        // gives a zero delay.
        Main.DispatchDelayed(TimeSpan.FromMilliseconds(delay), () =>
        {
            if (Alarms.Contains(alarm))
                FireAlarm(alarm);
        });
    }

    internal static void Deliver(PendingIntent operation) => Main.Dispatch(() =>
    {
        Print("intent delivered: " + operation.Intent);
        // Android would start the activity for a non-broadcast intent; here the intent goes to the
        // open activity's NewIntent, or is dropped when Activity is null.
        if (operation.IsBroadcast)
            ((BroadcastReceiver)Activator.CreateInstance(operation.Intent.Component)).OnReceive(Application.Context, operation.Intent);
        else
            Activity?.NewIntent(operation.Intent);
    });

    internal static string Ask(string kind, string title, string message, string[] buttons, string fallback, bool choice = true)
    {
        var answer = choice && Answers.TryDequeue(out var given) ? given : fallback;
        var alert = new Alert(kind, title, message, buttons.Where(b => b != null).ToArray(), answer);
        Alerts.Add(alert);
        Print(alert.ToString());
        return answer;
    }

    public sealed record Alert(string Kind, string Title, string Message, string[] Buttons, string Answer)
    {
        public override string ToString() => $"{Kind}: \"{Title}\" \"{Message}\" [{string.Join(" | ", Buttons)}] -> {Answer ?? "cancel"}";
    }

    public sealed record Alarm(long TriggerAtMillis, PendingIntent Operation)
    {
        public DateTimeOffset Time => DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis);

        public override string ToString() => $"{Time.ToLocalTime():yyyy-MM-dd HH:mm} {Operation.Intent}";
    }

    // Alerts reach the app's window through the keyed services MAUI looks up in the window's MauiContext.
    sealed class AlertServices(IServiceProvider services) : IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => services.GetService(serviceType);

        /// <summary>
        /// No dialog is shown and nothing waits for a tap: each alert takes the next queued answer,
        /// or the cancel button when the queue is empty; an alert without an accept button takes no
        /// queued answer, and a prompt's queued answer stands for the typed text, with null as
        /// cancel.
        /// </summary>
        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((_, a) =>
                Task.FromResult(Ask("alert", a.Title, a.Message, [a.Accept, a.Cancel], a.Cancel, a.Accept != null) is { } answer && answer == a.Accept)),
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)((_, a) =>
                Task.FromResult(Ask("action sheet", a.Title, null, [.. a.Buttons, a.Destruction, a.Cancel], a.Cancel))),
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)((_, a) =>
                Task.FromResult(Ask("prompt", a.Title, a.Message, [a.Accept, a.Cancel], null))),
            _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} '{serviceKey}'.");
    }

    // What a platform gives the window and each page it shows.
    sealed class StandInHandler(IMauiContext context) : IViewHandler
    {
        public IMauiContext MauiContext { get; private set; } = context;
        public IElement VirtualView { get; private set; }
        IView IViewHandler.VirtualView => VirtualView as IView;
        public object PlatformView => this;
        public bool HasContainer { get; set; }
        public object ContainerView => null;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

        public void SetVirtualView(IElement view) => VirtualView = view;

        /// <summary>
        /// No platform view is updated, drawn or measured: property changes and commands are
        /// ignored and the desired size is always zero, unlike a real platform handler.
        /// </summary>
        public void UpdateValue(string property)
        {
        }

        public void Invoke(string command, object args = null)
        {
        }

        public void DisconnectHandler()
        {
        }

        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

        public void PlatformArrange(Rect frame)
        {
        }
    }
}
