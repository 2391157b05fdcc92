/*
 * An Editor with bindable border width, border colour, corner radius and padding. They default to
 * width 0, grey, radius 0 and zero thickness. The class only stores these values and draws nothing
 * itself.
 */
namespace ValviRel.Mobile.Controls;

public class CustomEditor : Editor
{
    /// <summary>
    /// The width is an int, so only whole units can be set.
    /// </summary>
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomEditor), 0);
    public static readonly BindableProperty BorderColourProperty = BindableProperty.Create(nameof(BorderColour), typeof(Color), typeof(CustomEditor), Colors.Gray);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(CustomEditor), 0f);
    /// <summary>
    /// This Padding is declared on CustomEditor with its own bindable property, so bindings target
    /// this property.
    /// </summary>
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CustomEditor), default(Thickness));

    public int BorderWidth
    {
        get => (int)GetValue(BorderWidthProperty);
        set => SetValue(BorderWidthProperty, value);
    }

    public Color BorderColour
    {
        get => (Color)GetValue(BorderColourProperty);
        set => SetValue(BorderColourProperty, value);
    }

    public float CornerRadius
    {
        get => (float)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public Thickness Padding
    {
        get => (Thickness)GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }
}
