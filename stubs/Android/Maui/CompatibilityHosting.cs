// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class CompatibilityHostingExtensions
{
    public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;

    // A renderer is kept as the element's handler type; the host creates it when the element's page is shown.
    public static IMauiHandlersCollection AddCompatibilityRenderer(this IMauiHandlersCollection handlers, Type controlType, Type rendererType) =>
        handlers.AddHandler(controlType, rendererType);

    public static IMauiHandlersCollection TryAddCompatibilityRenderer(this IMauiHandlersCollection handlers, Type controlType, Type rendererType) =>
        handlers.TryAddHandler(controlType, rendererType);
}
