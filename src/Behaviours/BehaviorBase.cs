/*
 * Lets a behavior share its element's binding context: attaching stores the element and copies its
 * BindingContext, and a BindingContextChanged subscription keeps copying changes until detaching
 * removes it and clears AssociatedObject.
 */
namespace ValviRel.Mobile.Behaviours;

public class BehaviorBase<T> : Behavior<T> where T : BindableObject
{
    public T AssociatedObject
    {
        get;        
        private set;
    }

    protected override void OnAttachedTo(T bindable)
    {
        base.OnAttachedTo(bindable);

        AssociatedObject = bindable;

        if (bindable.BindingContext != null)
        {
            BindingContext = bindable.BindingContext;
        }

        bindable.BindingContextChanged += OnBindingContextChanged;
    }
    protected override void OnDetachingFrom(T bindable)
    {
        base.OnDetachingFrom(bindable);
        bindable.BindingContextChanged -= OnBindingContextChanged;
        AssociatedObject = null;
    }
    void OnBindingContextChanged(object sender, EventArgs e)
    {
        OnBindingContextChanged();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Relies on AssociatedObject, which is set only between attach and detach.
        BindingContext = AssociatedObject.BindingContext;
    }
}
