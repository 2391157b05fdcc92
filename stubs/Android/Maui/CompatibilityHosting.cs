// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class CompatibilityHostingExtensions
{
    // As the real one: lets the Compatibility layouts (RelativeLayout...) be created.
    public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
    {
        typeof(Controls.Element).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck")
            .GetMethod("UseCompatibility", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
        return builder;
    }

    // A renderer is kept as the element's handler type; the host creates it when the element's page is shown.
    public static IMauiHandlersCollection AddCompatibilityRenderer(this IMauiHandlersCollection handlers, Type controlType, Type rendererType) =>
        handlers.AddHandler(controlType, rendererType);

    public static IMauiHandlersCollection TryAddCompatibilityRenderer(this IMauiHandlersCollection handlers, Type controlType, Type rendererType) =>
        handlers.TryAddHandler(controlType, rendererType);
}
