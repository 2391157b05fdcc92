// Stand-in for the Android host (not on this machine): only the members this app calls.
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Microsoft.Maui.Controls.Platform;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android;

public abstract class ViewRenderer<TView, TPlatformView>(Context context) : AViewGroup(context), IViewHandler
    where TView : View
    where TPlatformView : AView
{
    IMauiContext _mauiContext;

    public TView Element { get; private set; }
    public TPlatformView Control { get; private set; }

    protected virtual TPlatformView CreateNativeControl() => null;

    protected void SetNativeControl(TPlatformView control)
    {
        Control = control;
        AddView(control);
    }

    protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
    {
        if (Control == null && e.NewElement != null && CreateNativeControl() is { } control)
            SetNativeControl(control);
    }

    protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    void Changed(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

    object IElementHandler.PlatformView => Control;
    IElement IElementHandler.VirtualView => Element;
    IView IViewHandler.VirtualView => Element;
    IMauiContext IElementHandler.MauiContext => _mauiContext;
    bool IViewHandler.HasContainer { get; set; }
    object IViewHandler.ContainerView => null;

    void IElementHandler.SetMauiContext(IMauiContext mauiContext) => _mauiContext = mauiContext;

    void IElementHandler.SetVirtualView(IElement view)
    {
        var old = Element;
        Element = (TView)view;
        Element.PropertyChanged += Changed;
        OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
    }

    void IElementHandler.DisconnectHandler() => Element.PropertyChanged -= Changed;

    void IElementHandler.UpdateValue(string property)
    {
    }

    void IElementHandler.Invoke(string command, object args)
    {
    }

    /// <summary>
    /// Reports Size.Zero without measuring Control, and PlatformArrange below does nothing, whereas
    /// MAUI's renderers measure and lay out their native view.
    /// </summary>
    Size IViewHandler.GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

    void IViewHandler.PlatformArrange(Rect frame)
    {
    }
}

public class EntryRenderer(Context context) : ViewRenderer<Entry, EditText>(context)
{
    protected override EditText CreateNativeControl() => new(Context);
}

public class EditorRenderer(Context context) : ViewRenderer<Editor, EditText>(context)
{
    protected override EditText CreateNativeControl() => new(Context);
}

public class ImageRenderer(Context context) : ViewRenderer<Image, ImageView>(context)
{
    protected override ImageView CreateNativeControl() => new(Context);
}

public static class ColorExtensions
{
    public static AColor ToAndroid(this Color color)
    {
        color.ToRgba(out var r, out var g, out var b, out var a);
        return new AColor(r, g, b, a);
    }
}
