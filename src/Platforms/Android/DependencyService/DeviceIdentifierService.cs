/*
 * Returns the ANDROID_ID from Android's secure settings, read through the application context, as
 * the device identifier.
 */
using Android.Provider;
using ValviRel.Mobile.Interfaces;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class DeviceIdentifierService : IDeviceIdentifierService
{
    public string GetDeviceId()
        => Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
}
