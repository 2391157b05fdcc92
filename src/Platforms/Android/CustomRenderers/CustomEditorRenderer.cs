/*
 * Android renderer for the custom editor. It draws a white rounded background with a coloured
 * stroke, sets the hint text and converts the padding from density-independent units to pixels.
 * OnElementChanged applies all of these once when a new element attaches. OnElementPropertyChanged
 * reapplies only the part whose property changed, so both paths share SetHint, SetPadding and the
 * SetBorder overloads. Of these helpers, only SetBorder checks for a missing native control.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using ValviRel.Mobile.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using CustomEditor = ValviRel.Mobile.Controls.CustomEditor;

namespace ValviRel.Mobile.Platforms.Android.CustomRenderers;

public class CustomEditorRenderer : EditorRenderer
{
    public CustomEditorRenderer(Context context)
        : base(context)
    {
    }

    #region Overridden Methods

    protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Editor> e)
    {
        base.OnElementChanged(e);

        if (Control != null)
        {
            // Top gravity places text at the top of the multi-line box instead of centring it
            // vertically.
            Control.Gravity = GravityFlags.Top;
            if (e.NewElement != null)
            {
                // Setup reads CustomEditor-specific properties, so the attached element is
                // expected to be a CustomEditor.
                CustomEditor editor = e.NewElement as CustomEditor;

                Setup(editor);
            }
        }
    }

    #endregion Overridden Methods

    #region Private Methods

    /// <summary>
    /// Performs the same border call as the SetBorder(editor) overload, then sets the padding after
    /// the background drawable has been replaced.
    /// </summary>
    private void Setup(CustomEditor editor)
    {
        SetHint(editor);
        SetBorder(editor.BorderWidth, ToDroidColor(editor.BorderColour.ToAndroid()), editor.CornerRadius);
        SetPadding(editor);
    }

    private void SetHint(CustomEditor editor)
    {
        Control.Hint = editor.Placeholder;
    }
    private void SetPadding(CustomEditor editor)
    {
        // Dip conversion multiplies by the display density and the int cast truncates. For
        // example, padding 10 at density 2.75 gives 27.5, which becomes 27 pixels.
        var left = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)editor.Padding.Left, Context.Resources!.DisplayMetrics);
        var top = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)editor.Padding.Top, Context.Resources!.DisplayMetrics);
        var right = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)editor.Padding.Right, Context.Resources!.DisplayMetrics);
        var bottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)editor.Padding.Bottom, Context.Resources!.DisplayMetrics);

        Control.SetPadding(left, top, right, bottom);
    }

    /// <summary>
    /// Builds a new Color from the same R, G, B and A channels of the given colour.
    /// </summary>
    private global::Android.Graphics.Color ToDroidColor(global::Android.Graphics.Color colour)
    {
        return new global::Android.Graphics.Color(colour.R, colour.G, colour.B, colour.A);
    }

    #endregion Private Methods

    #region Event Handlers/Overrides

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        // The early return lets every branch below assume both the editor and the native control
        // exist.
        CustomEditor editor = sender as CustomEditor;

        if (editor is null || Control is null)
        {
            return;
        }

        if (e.PropertyName == nameof(CustomEditor.Placeholder))
        {
            SetHint(editor);
        }

        // Width, colour and radius are all baked into one GradientDrawable, so a change to any of
        // them rebuilds the whole background.
        if (e.PropertyName == nameof(CustomEditor.BorderWidth) ||
            e.PropertyName == nameof(CustomEditor.BorderColour) ||
            e.PropertyName == nameof(CustomEditor.CornerRadius))
        {
            SetBorder(editor);
        }

        if (e.PropertyName == nameof(CustomEditor.Padding))
        {
            SetPadding(editor);
        }
    }

    private void SetBorder(CustomEditor editor)
    {
        SetBorder(editor.BorderWidth, ToDroidColor(editor.BorderColour.ToAndroid()), editor.CornerRadius);
    }


    /// <summary>
    /// Builds a fresh drawable on each call with a white fill. The radius goes to SetCornerRadius
    /// unconverted, while the stroke width is converted from dips; for example, width 1 at density
    /// 3 gives a 3-pixel stroke.
    /// </summary>
    private void SetBorder(int width, global::Android.Graphics.Color colour, float radius)
    {
        if (Control == null)
        {
            return;
        }

        global::Android.Graphics.Drawables.GradientDrawable border = new global::Android.Graphics.Drawables.GradientDrawable();

        border.SetColor((int)global::Android.Graphics.Color.White);
        border.SetCornerRadius(radius);

        int strokeWidthInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, width, Context.Resources!.DisplayMetrics);
        border.SetStroke(strokeWidthInPixels, colour);

        // API levels below 16 get the older SetBackgroundDrawable call, and newer ones assign the
        // Background property.
        if ((int)Build.VERSION.SdkInt < 16)
        {
            Control?.SetBackgroundDrawable(border);
        }
        else
        {
            Control!.Background = border;
        }
    }

    #endregion Event Handlers/Overrides
}
