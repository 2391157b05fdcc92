/*
 * Android renderer that applies a custom image's TintColour as the native ImageView tint. It
 * applies the tint once when a CustomImage attaches and again each time TintColour changes.
 * SetTint falls back to the renderer's current Element when it is given null.
 */
using System.ComponentModel;
using Android.Content;
using AndroidX.Core.Widget;
using ValviRel.Mobile.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace ValviRel.Mobile.Platforms.Android.CustomRenderers;

[global::Android.Runtime.Register("ValviRel.DroidCore.Renderers.CustomImageRenderer")]
public class CustomImageRenderer : ImageRenderer
{
    #region Constructors

    public CustomImageRenderer(Context context)
        : base(context)
    { }

    #endregion Constructors

    #region Overridden Methods

    protected override void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<Microsoft.Maui.Controls.Image> e)
    {
        base.OnElementChanged(e);

        CustomImage image = e.NewElement as CustomImage;

        if (Control != null && image != null)
        {
            SetTint(image);
        }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        CustomImage image = sender as CustomImage;

        // When the sender is not a CustomImage, the cast gives null and SetTint falls back to
        // Element.
        if (e.PropertyName == nameof(CustomImage.TintColour))
        {
            SetTint(image);
        }
    }

    private void SetTint(CustomImage element)
    {
        element ??= Element as CustomImage;
        // ColorStateList.ValueOf supplies the same colour for every view state, so the tint does
        // not change when the view is pressed or disabled.
        ImageViewCompat.SetImageTintList(Control, global::Android.Content.Res.ColorStateList.ValueOf(element.TintColour.ToAndroid()));
    }

    #endregion Overridden Methods
}
