/*
 * Reads and writes typed settings through the platform's Preferences store; a key that was never
 * set yields the caller's default, and setting an existing key overwrites its value.
 */
namespace ValviRel.Mobile.Services.Settings;

public interface ISettingsService
{
    T GetValueOrDefault<T>(string key, T defaultValue);
    void AddOrUpdateValue<T>(string key, T value);
}

/// <summary>
/// App settings kept in the device's preferences.
/// </summary>
public class SettingsService : ISettingsService
{
    public T GetValueOrDefault<T>(string key, T defaultValue) => Preferences.Default.Get(key, defaultValue);

    public void AddOrUpdateValue<T>(string key, T value) => Preferences.Default.Set(key, value);
}
