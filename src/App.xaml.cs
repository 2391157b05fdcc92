/*
 * Builds the application object. It sets the shell as the main page, registers the component
 * license and subscribes to geofence region-enter messages, passing each region's identifier to
 * the geofencing behaviour taken from the service container. It also reuses one window and hands
 * out one lazily created dispatcher timer, which StopTimer halts.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.LocationService.GeoFencing;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Syncfusion.Licensing;

namespace ValviRel.Mobile;

public partial class App : Application
{
    IGeoFencingBehaviour _geoFencingBehaviour;
    /// <summary>
    /// Read once when App is constructed, and used to resolve the geofencing behaviour on each
    /// message.
    /// </summary>
    IServiceProvider serviceProvider = IPlatformApplication.Current.Services;
    private bool userLocation;
    private bool regionID;
    private IDispatcherTimer timer;

    public App()
    {
        InitializeComponent();
        MainPage = new AppShell();
        SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
        WeakReferenceMessenger.Default.Register<GeoFenceRegionEnterMessage>(this, async (r, m) =>
       {
           var geoPosition = new GeoPosition();
           // The position passed is a new GeoPosition with nothing set here. The region is
           // identified only by the string form of the message value.
           await serviceProvider.GetService<IGeoFencingBehaviour>().HandleRegionEnterAsync(m.Value.ToString(), geoPosition);
       });
    }

    #region Methods

    protected override Window CreateWindow(IActivationState activationState)
    {
        // A later activation gets the first existing window back instead of a second one.
        if (Windows.Count > 0)
        {
            return Windows[0];
        }

        return base.CreateWindow(activationState);
    }

    public IDispatcherTimer GetTimerAccess()
    {
        if (timer == null)
        {
            // Timer exists as a single entity.
            this.timer = this.Dispatcher.CreateTimer();
            // The interval is set only when the timer is created. Callers attach Tick handlers and
            // start the timer themselves.
            this.timer.Interval = BehaviourConstants.AppOpen_DataRefereshInterval;
        }
        return this.timer;
    }


    public void StopTimer()
    {
        // Does nothing if the timer was never created or is not running.
        if (timer != null && timer.IsRunning)
        {
            timer.Stop();
        }
    }
    #endregion
}
