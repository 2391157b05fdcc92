// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android;
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
    }

    public static MauiApplication Current { get; private set; }
    public IServiceProvider Services { get; protected set; }
    public IApplication Application { get; protected set; }

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        base.OnCreate();
        AndroidHost.Start(() =>
        {
            Current = this;
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        });
    }
}

/// <summary>
/// Derives from Activity here, whereas MAUI's MauiAppCompatActivity derives from AndroidX
/// AppCompatActivity.
/// </summary>
public class MauiAppCompatActivity : Activity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        IPlatformApplication.Current.Services.GetRequiredService<ILifecycleEventService>()
            .InvokeEvents<AndroidLifecycle.OnCreate>(nameof(AndroidLifecycle.OnCreate), on => on(this, savedInstanceState));
        AndroidHost.OpenWindow(this);
    }
}
