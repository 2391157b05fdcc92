/*
 * Builds the MAUI host. It registers App, the community toolkit, compatibility renderers for
 * custom controls, Syncfusion, fonts, services and views through one fluent chain on the builder,
 * then builds the host. A lifecycle hook registers the device identifier service with
 * DependencyService and initialises Firebase with each Android activity as it is created.
 */
namespace ValviRel.Mobile
{
    using global::ValviRel.Controls;
    using global::ValviRel.Mobile.Controls;
    using global::ValviRel.Mobile.Helpers;
    using global::ValviRel.Mobile.Interfaces;
    using global::ValviRel.Mobile.Platforms.Android.CustomRenderers;
    using global::ValviRel.Mobile.Platforms.Android.DependencyService;
    using global::ValviRel.Mobile.Services.Common;
    using global::ValviRel.Platforms.Android.CustomRenderers;
    using global::ValviRel.Services.Common;
    using global::Microsoft.Maui.Controls.Compatibility.Hosting;
    using Microsoft.Maui.LifecycleEvents;
    using Microsoft.Maui.Hosting;
    using Firebase;
    using CommunityToolkit.Maui;
    using Plugin.Fingerprint;
    using Syncfusion.Maui.Core.Hosting;

    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();

            // Each call returns the same builder, so the registrations take place in this chain
            // order.
            builder.UseMauiApp<App>().UseMauiCommunityToolkit(options => { })
                    .RegisterDependencyService()
                    .UseMauiCompatibility()
                    .ConfigureSyncfusionCore()
                    .ConfigureMauiHandlers(handlers =>
                    {
                        handlers.AddCompatibilityRenderer(typeof(BarChart), typeof(BarChartRenderer));
                        handlers.AddCompatibilityRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer));
                        handlers.AddCompatibilityRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer));
                        // TryAdd registers the renderer only if CustomImage has no handler mapped
                        // yet, unlike the Add calls around it.
                        handlers.TryAddCompatibilityRenderer(typeof(CustomImage), typeof(CustomImageRenderer));
                        handlers.AddCompatibilityRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer));
                    }).ConfigureFonts(fonts =>
                    {
                        // The second argument is the alias that XAML uses as FontFamily.
                        fonts.AddFont("appicon.svg", "AppIcon");
                        fonts.AddFont("zalvara-light.ttf", "MagallanesZalvaraLight");
                        fonts.AddFont("zalvara-semibold.ttf", "MagallanesZalvaraBold");

                    })
                    .RegisterServices()
                    .RegisterViews();

            return builder.Build();
        }
        private static MauiAppBuilder RegisterDependencyService(this MauiAppBuilder builder)
        {
            builder.ConfigureLifecycleEvents(events =>
            {
                // Runs when the lifecycle configuration delegate runs, not once per activity.
                DependencyService.Register<IDeviceIdentifierService, DeviceIdentifierService>();
                events.AddAndroid(android =>
                {
                    android.OnCreate((activity, bundle) =>
                    {
                        // Called on every activity OnCreate, with that activity as the Firebase
                        // context.
                        FirebaseApp.InitializeApp(activity);
                    });
                });
            });
            // Returning the builder lets this extension sit inside the fluent chain above.
            return builder;
        }
    }
}
