/*
 * An Image with a bindable TintColor that is null until set.
 */
namespace ValviRel.Mobile.Controls;

public class ImageTintColor : Image
{
    public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ImageTintColor), null);

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}
