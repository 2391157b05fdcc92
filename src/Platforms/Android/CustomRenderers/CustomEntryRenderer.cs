/*
 * Android renderer for the custom entry. It tints the native background with the border colour and
 * switches to the focused colour while the field has focus. When an element attaches, it also
 * applies the capitalisation, suggestion and maximum-length settings. Border tinting works through
 * a colour filter on the existing background drawable rather than by replacing the drawable.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using ValviRel.Mobile.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using CustomEntry = ValviRel.Mobile.Controls.CustomEntry;

namespace ValviRel.Mobile.Platforms.Android.CustomRenderers;

/// <summary>
/// Fixes the Java-side class name under which Android registers this renderer.
/// </summary>
[global::Android.Runtime.Register("ValviRel.DroidCore.Renderers.CustomEntryRenderer")]
public class CustomEntryRenderer : EntryRenderer
{
    public CustomEntryRenderer(Context context)
        : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Entry> e)
    {
        base.OnElementChanged(e);

        CustomEntry customEntry = e.NewElement as CustomEntry;

        if (Control != null)
        {
            if (customEntry != null)
            {
                // The field starts with the unfocused border colour, and the focus handler then
                // swaps between this and FocusedBorderColor.
                UpdateBorderColor(customEntry.BorderColor.ToAndroid());

                // The control outlives a replaced element: its handler is added once and reads the current element.
                if (e.OldElement == null)
                Control.FocusChange += (sender, args) =>
                {
                    if (args.HasFocus)
                    {
                        UpdateBorderColor(((CustomEntry)Element).FocusedBorderColor.ToAndroid());
                    }
                    else
                    {
                        UpdateBorderColor(((CustomEntry)Element).BorderColor.ToAndroid());
                    }
                };
            }
        }

        if (customEntry != null)
        {
            // Only AllCharacters and None change the caps setting; any other capitalisation value
            // leaves the native setting untouched.
            if (customEntry.Capitalisation == Enums.AutoCapitalisation.AllCharacters)
            {
                Control.SetAllCaps(true);
            }
            else if (customEntry.Capitalisation == Enums.AutoCapitalisation.None)
            {
                Control.SetAllCaps(false);
            }

            // The assignment replaces every existing input-type flag with the plain text class,
            // and adds NoSuggestions only when suggestions are turned off.
            Control.InputType = customEntry.TextSuggestions ? InputTypes.ClassText : InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;

            // A length filter is installed only for values from 1 up to Int32.MaxValue minus one.
            // For example, a MaxLength of 10 caps input at 10 characters, while zero, negative
            // values and Int32.MaxValue leave the existing filters in place. SetFilters replaces
            // all current filters.
            if (customEntry.MaxLength > 0)
            {
                if (customEntry.MaxLength < Int32.MaxValue)
                {
                    Control.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(customEntry.MaxLength) });
                }
            }
        }
    }

    public void UpdateBorderColor(global::Android.Graphics.Color color)
    {
        // SrcAtop tints the current background drawable in place, so this expects both Control and
        // its Background to be non-null.
        Control.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
    }
}
