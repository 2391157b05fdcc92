using CommunityToolkit.Maui.Extensions;
using ValviRel.Mobile.Controls;
using ValviRel.Mobile.Interfaces;

namespace ValviRel.Mobile.Services;

/// <summary>
/// Shows the loading spinner over the current page until it is hidden.
/// </summary>
public class PopupService : IPopupService
{
    private SpinnerControl _spinner;

    public void ShowPopup(string loaderText)
    {
        HidePopup();
        _spinner = new SpinnerControl(loaderText);
        (Shell.Current?.CurrentPage ?? Application.Current.MainPage).ShowPopup(_spinner);
    }

    public void HidePopup()
    {
        _spinner?.Close();
        _spinner = null;
    }
}
