// Stand-in for Syncfusion.Maui.Scheduler (not served by NuGet here): only the members this app calls.
// Nothing is drawn: it works out the dates it shows, raising ViewChanged when they change (first when
// it is shown, i.e. gets a Window) and SelectionChanged when SelectedDate changes.
namespace Syncfusion.Maui.Scheduler;

public class SfScheduler : View
{
    public static readonly BindableProperty ViewProperty = BindableProperty.Create(
        nameof(View), typeof(SchedulerView), typeof(SfScheduler), SchedulerView.Day, propertyChanged: Refresh);

    public static readonly BindableProperty FirstDayOfWeekProperty = BindableProperty.Create(
        nameof(FirstDayOfWeek), typeof(DayOfWeek), typeof(SfScheduler), DayOfWeek.Sunday, propertyChanged: Refresh);

    public static readonly BindableProperty MonthViewProperty = BindableProperty.Create(
        nameof(MonthView), typeof(SchedulerMonthView), typeof(SfScheduler), null,
        propertyChanged: (b, o, n) => ((SfScheduler)b).OnMonthViewChanged((SchedulerMonthView)o, (SchedulerMonthView)n),
        defaultValueCreator: _ => new SchedulerMonthView());

    public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
        nameof(SelectedDate), typeof(DateTime?), typeof(SfScheduler), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfScheduler)b).OnSelectedDateChanged((DateTime?)o, (DateTime?)n));

    public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(
        nameof(AppointmentsSource), typeof(object), typeof(SfScheduler));

    public static readonly BindableProperty CellBorderBrushProperty = BindableProperty.Create(
        nameof(CellBorderBrush), typeof(Brush), typeof(SfScheduler));

    DateTime displayDate = DateTime.Today;
    List<DateTime> visibleDates;
    bool shown;

    public SfScheduler() => OnMonthViewChanged(null, MonthView);

    public event EventHandler<SchedulerViewChangedEventArgs> ViewChanged;

    public event EventHandler<SchedulerSelectionChangedEventArgs> SelectionChanged;

    public SchedulerView View
    {
        get => (SchedulerView)GetValue(ViewProperty);
        set => SetValue(ViewProperty, value);
    }

    public DayOfWeek FirstDayOfWeek
    {
        get => (DayOfWeek)GetValue(FirstDayOfWeekProperty);
        set => SetValue(FirstDayOfWeekProperty, value);
    }

    public SchedulerMonthView MonthView
    {
        get => (SchedulerMonthView)GetValue(MonthViewProperty);
        set => SetValue(MonthViewProperty, value);
    }

    public DateTime? SelectedDate
    {
        get => (DateTime?)GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }

    public object AppointmentsSource
    {
        get => GetValue(AppointmentsSourceProperty);
        set => SetValue(AppointmentsSourceProperty, value);
    }

    public Brush CellBorderBrush
    {
        get => (Brush)GetValue(CellBorderBrushProperty);
        set => SetValue(CellBorderBrushProperty, value);
    }

    public SchedulerAppointmentMapping AppointmentMapping { get; set; }

    public SchedulerHeaderView HeaderView { get; set; }

    public SchedulerCellSelectionView CellSelectionView { get; set; }

    public bool ShowNavigationArrows { get; set; }

    public bool ShowWeekNumber { get; set; }

    public bool AllowViewNavigation { get; set; }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(Window) && Window != null && !shown)
        {
            shown = true;
            UpdateVisibleDates();
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (MonthView != null)
            SetInheritedBindingContext(MonthView, BindingContext);
    }

    static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfScheduler)bindable).UpdateVisibleDates();

    void OnMonthViewChanged(SchedulerMonthView oldView, SchedulerMonthView newView)
    {
        if (oldView != null)
            oldView.PropertyChanged -= OnMonthViewPropertyChanged;
        if (newView != null)
        {
            newView.PropertyChanged += OnMonthViewPropertyChanged;
            SetInheritedBindingContext(newView, BindingContext);
        }
        UpdateVisibleDates();
    }

    void OnMonthViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SchedulerMonthView.NumberOfVisibleWeeks))
            UpdateVisibleDates();
    }

    void OnSelectedDateChanged(DateTime? oldDate, DateTime? newDate)
    {
        if (newDate is DateTime date && date != DateTime.MinValue)
        {
            displayDate = date.Date;
            UpdateVisibleDates();
        }
        SelectionChanged?.Invoke(this, new SchedulerSelectionChangedEventArgs { OldValue = oldDate, NewValue = newDate });
    }

    void UpdateVisibleDates()
    {
        if (!shown)
            return;
        var dates = ComputeVisibleDates();
        if (visibleDates != null && dates.SequenceEqual(visibleDates))
            return;
        var old = visibleDates;
        visibleDates = dates;
        ViewChanged?.Invoke(this, new SchedulerViewChangedEventArgs { OldVisibleDates = old, NewVisibleDates = dates });
    }

    // Month: the whole month in six weeks, or fewer weeks from the week of the display date.
    List<DateTime> ComputeVisibleDates()
    {
        var weeks = Math.Clamp(MonthView?.NumberOfVisibleWeeks ?? 6, 1, 6);
        var anchor = View == SchedulerView.Month && weeks == 6 ? displayDate.AddDays(1 - displayDate.Day) : displayDate;
        var start = View == SchedulerView.Day ? anchor : anchor.AddDays(-(((int)anchor.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
        var count = View switch
        {
            SchedulerView.Day => 1,
            SchedulerView.Month => weeks * 7,
            _ => 7,
        };
        var dates = Enumerable.Range(0, count).Select(i => start.AddDays(i));
        // The work week always drops Saturday and Sunday in this stub; the library hides the days
        // set in its days view's non-working days, which are Saturday and Sunday by default.
        if (View == SchedulerView.WorkWeek)
            dates = dates.Where(d => d.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday));
        return dates.ToList();
    }
}
