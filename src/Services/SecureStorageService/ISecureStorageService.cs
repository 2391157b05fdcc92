/*
 * Key-value string storage with availability and existence checks, plus async storing and
 * retrieving of appointment lists under a key. GetValueOrDefault returns an empty string when no
 * default is given.
 */
using ValviRel.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.SecureStorageService;

public interface ISecureStorageService
{
    bool IsAvailable { get; }

    string GetValueOrDefault(string key, string defaultValue = "");
    bool Exists(string key);

    void AddOrUpdateValue(string key, string val);
    void Delete(string key);

    public Task StoreDataAsync(string key, List<Appointment> data);
    public Task<List<Appointment>> RetrieveDataAsync<T>(string key);
}
