/*
 * Login state shared across the app, with methods to save it to a file and load it back.
 */
namespace ValviRel.Mobile.Services.AppState;
public interface ISharedAppState
{
    string UserEmail { get; set; }
    bool IsOfflineModeAvailable(string email);
    bool LoggedIn { get; set; }
    void SaveToFile();
    void LoadFromFile();
}
