// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.App;
using Android.OS;

namespace Microsoft.Maui.LifecycleEvents;

public static class AndroidLifecycle
{
    public delegate void OnCreate(Activity activity, Bundle savedInstanceState);
}

public interface IAndroidLifecycleBuilder : ILifecycleBuilder
{
}

public static class AndroidLifecycleExtensions
{
    public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configure)
    {
        configure(new Builder(builder));
        return builder;
    }

    public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder builder, AndroidLifecycle.OnCreate del)
    {
        builder.AddEvent(nameof(AndroidLifecycle.OnCreate), del);
        return builder;
    }

    sealed class Builder(ILifecycleBuilder events) : IAndroidLifecycleBuilder
    {
        public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => events.AddEvent(eventName, action);
    }
}
