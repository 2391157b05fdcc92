// Stand-in for CommunityToolkit.Maui (not served by NuGet here): only the members this app calls.
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Extensions;

public static class PopupExtensions
{
    public static void ShowPopup(this Page page, Popup popup)
    {
        ArgumentNullException.ThrowIfNull(page);
        popup.Open(page);
    }
}
