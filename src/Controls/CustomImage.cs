namespace ValviRel.Mobile.Controls;

/// <summary>
/// An image tinted with TintColour by its Android renderer.
/// </summary>
public class CustomImage : Image
{
    public static readonly BindableProperty TintColourProperty = BindableProperty.Create(nameof(TintColour), typeof(Color), typeof(CustomImage), null);

    public Color TintColour
    {
        get => (Color)GetValue(TintColourProperty);
        set => SetValue(TintColourProperty, value);
    }
}
