/*
 * Notification permission: request it by a sync or async call, read its current status, or open
 * the settings.
 */
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.Notification;
public interface INotificationService
{
    void RequestPermission();
    Task<bool> RequestPermissionAsync();
    public PermissionStatus CurrentPermissionStatus { get; }
    void OpenSettings();
}
