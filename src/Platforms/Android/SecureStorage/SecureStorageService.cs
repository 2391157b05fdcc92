/*
 * Puts MAUI SecureStorage behind the app's synchronous storage interface, so reads and writes
 * block on the async calls. Appointment lists are stored as JSON using WebHelper's shared
 * serializer settings.
 */
using Newtonsoft.Json;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.SecureStorageService;

namespace ValviRel.Mobile.Platforms.Android.SecureStorage;

/// <summary>
/// Keeps values in the device's secure storage (the Android keystore behind MAUI's SecureStorage).
/// </summary>
public class SecureStorageService : ISecureStorageService
{
    private static ISecureStorage Storage => Microsoft.Maui.Storage.SecureStorage.Default;

    /// <summary>
    /// Reported as available unconditionally.
    /// </summary>
    public bool IsAvailable => true;

    /// <summary>
    /// A missing key reads as null from storage and falls back to defaultValue.
    /// </summary>
    public string GetValueOrDefault(string key, string defaultValue = "")
        => Storage.GetAsync(key).GetAwaiter().GetResult() ?? defaultValue;

    public bool Exists(string key) => Storage.GetAsync(key).GetAwaiter().GetResult() != null;

    public void AddOrUpdateValue(string key, string val) => Storage.SetAsync(key, val).GetAwaiter().GetResult();

    public void Delete(string key) => Storage.Remove(key);

    /// <summary>
    /// The shared settings keep dates parsing back as DateTimeOffset when the list is read again.
    /// </summary>
    public Task StoreDataAsync(string key, List<Appointment> data)
        => Storage.SetAsync(key, JsonConvert.SerializeObject(data, WebHelper.jsonSerializerSettings));

    public async Task<List<Appointment>> RetrieveDataAsync<T>(string key)
    {
        var json = await Storage.GetAsync(key);
        // Returns null when nothing is stored under the key.
        return json == null ? null : JsonConvert.DeserializeObject<List<Appointment>>(json, WebHelper.jsonSerializerSettings);
    }
}
