/*
 * Attached bindable property "Percent" that sizes a view as a share of its parent's width. Setting
 * the value, in XAML or through SetPercent, triggers PercentChanged. That callback replaces the
 * view's width constraint in the compatibility RelativeLayout; bindables that are not a View are
 * ignored.
 */
using Microsoft.Maui.Controls;

namespace ValviRel.Mobile.Helpers;

public class ShiftProgressHelper
{
    public static readonly BindableProperty PercentProperty =
        BindableProperty.CreateAttached("Percent", typeof(double), typeof(Microsoft.Maui.Controls.Compatibility.Layout), 0.0, propertyChanged: PercentChanged);

    public static double GetPercent(BindableObject bindable)
    {
        return (double)bindable.GetValue(PercentProperty);
    }

    public static void SetPercent(BindableObject bindable, double value)
    {
        bindable.SetValue(PercentProperty, value);
    }

    public static void PercentChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var widthView = bindable as View;
        if (widthView != null)
        {
            double newPercent = (double)newValue;
            // The percent is read as 0–100. With a parent 300 wide and Percent 40, the width
            // becomes 300 × 40 / 100 = 120, and it follows later parent width changes.
            Microsoft.Maui.Controls.Compatibility.RelativeLayout.SetWidthConstraint(widthView, Microsoft.Maui.Controls.Compatibility.Constraint.RelativeToParent(parent => parent.Width * newPercent / 100));
        }
    }
}
