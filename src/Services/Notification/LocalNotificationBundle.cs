/*
 * Holds the title, text, integer id and string id of one local notification, all fixed at
 * construction.
 */
namespace ValviRel.Mobile.Services.Notification;

public class LocalNotificationBundle
{
    public LocalNotificationBundle(string title, string content, int intId, string id)
    {
        Title = title;
        Content = content;
        IntId = intId;
        Id = id;
    }

    public string Title { get; }
    public string Content { get; }
    public int IntId { get; }
    public string Id { get; }
}
