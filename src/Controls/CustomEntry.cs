/*
 * An Entry with bindable border colours for the normal and focused states, an auto-capitalisation
 * mode and a text-suggestion switch. Like CustomEditor, it only stores the values and draws
 * nothing itself.
 */
using ValviRel.Mobile.Enums;

namespace ValviRel.Mobile.Controls;

public class CustomEntry : Entry
{
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Colors.Gray);
    /// <summary>
    /// Both border colours default to grey, so focus shows no colour change until
    /// FocusedBorderColor is set to something else.
    /// </summary>
    public static readonly BindableProperty FocusedBorderColorProperty = BindableProperty.Create(nameof(FocusedBorderColor), typeof(Color), typeof(CustomEntry), Colors.Gray);
    /// <summary>
    /// The mode starts at AutoCapitalisation.Default.
    /// </summary>
    public static readonly BindableProperty CapitalisationProperty = BindableProperty.Create(nameof(Capitalisation), typeof(AutoCapitalisation), typeof(CustomEntry), AutoCapitalisation.Default);
    /// <summary>
    /// Suggestions are on unless turned off.
    /// </summary>
    public static readonly BindableProperty TextSuggestionsProperty = BindableProperty.Create(nameof(TextSuggestions), typeof(bool), typeof(CustomEntry), true);

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    public Color FocusedBorderColor
    {
        get => (Color)GetValue(FocusedBorderColorProperty);
        set => SetValue(FocusedBorderColorProperty, value);
    }

    public AutoCapitalisation Capitalisation
    {
        get => (AutoCapitalisation)GetValue(CapitalisationProperty);
        set => SetValue(CapitalisationProperty, value);
    }

    public bool TextSuggestions
    {
        get => (bool)GetValue(TextSuggestionsProperty);
        set => SetValue(TextSuggestionsProperty, value);
    }
}
