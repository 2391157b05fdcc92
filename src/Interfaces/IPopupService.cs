/*
 * Shows a popup with the given loader text, and hides it again.
 */
namespace ValviRel.Mobile.Interfaces;
public interface IPopupService
{
    void ShowPopup(string loaderText);
    void HidePopup();
}
