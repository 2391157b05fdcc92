using Microsoft.Maui.Layouts;

namespace ValviRel.Mobile.Controls;

/// <summary>
/// Lays its children out in rows, wrapping to a new row when one is full.
/// </summary>
public class WrapPanel : FlexLayout
{
    public WrapPanel()
    {
        Wrap = FlexWrap.Wrap;
        Direction = FlexDirection.Row;
    }
}
