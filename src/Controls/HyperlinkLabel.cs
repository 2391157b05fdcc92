namespace ValviRel.Mobile.Controls;

/// <summary>
/// A label shown as a link; its tap gesture opens the address.
/// </summary>
public class HyperlinkLabel : Label
{
    public HyperlinkLabel()
    {
        TextDecorations = TextDecorations.Underline;
    }
}
