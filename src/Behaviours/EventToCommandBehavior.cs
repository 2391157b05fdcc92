/*
 * Connects a named event on the attached view to an ICommand through reflection. Attaching looks
 * up the event and subscribes a handler built from the private OnEvent method. Each raise of that
 * event then runs the command, and detaching unsubscribes that same handler instance.
 */
using System.Reflection;
using System.Windows.Input;

namespace ValviRel.Mobile.Behaviours;

/// <summary>
/// Runs Command whenever the host raises the event named by EventName.
/// </summary>
public class EventToCommandBehavior : BehaviorBase<View>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    private EventInfo _eventInfo;
    private Delegate _handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        // EventName is read only here, so it must be set before the behaviour is attached and
        // later changes are not picked up. A name missing from the view's runtime type throws
        // ArgumentException.
        _eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event '{EventName}' on {bindable.GetType().Name}");
        // OnEvent is bound to this instance as a delegate of the event's own handler type, so
        // events whose handler takes a sender and an EventArgs or subclass can be hooked. The
        // instance is kept so detaching can remove exactly it.
        _handler = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance).CreateDelegate(_eventInfo.EventHandlerType, this);
        _eventInfo.AddEventHandler(bindable, _handler);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        _eventInfo?.RemoveEventHandler(bindable, _handler);
        base.OnDetachingFrom(bindable);
    }

    private void OnEvent(object sender, EventArgs e)
    {
        // The event arguments are ignored and the command always gets a null parameter. With no
        // command, or CanExecute false, nothing runs.
        if (Command?.CanExecute(null) == true)
            Command.Execute(null);
    }
}
