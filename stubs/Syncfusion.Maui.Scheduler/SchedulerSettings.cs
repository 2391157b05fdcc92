// Stand-in for Syncfusion.Maui.Scheduler (not served by NuGet here): only the members this app calls.
namespace Syncfusion.Maui.Scheduler;

/// <summary>
/// Only four views in this stub; the library's SchedulerView enum also has agenda and timeline
/// views.
/// </summary>
public enum SchedulerView
{
    Day,
    Week,
    WorkWeek,
    Month,
}

public enum SchedulerMonthAppointmentDisplayMode
{
    None,
    Indicator,
    Appointment,
}

public class SchedulerTextStyle : BindableObject
{
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SchedulerTextStyle), Colors.Black);

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public double FontSize { get; set; } = 14;

    public FontAttributes FontAttributes { get; set; }
}

public class SchedulerMonthCellStyle : BindableObject
{
    public static readonly BindableProperty BackgroundProperty =
        BindableProperty.Create(nameof(Background), typeof(Brush), typeof(SchedulerMonthCellStyle));

    public Brush Background
    {
        get => (Brush)GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    public SchedulerTextStyle TextStyle { get; set; }

    public SchedulerTextStyle LeadingMonthTextStyle { get; set; }

    public SchedulerTextStyle TrailingMonthTextStyle { get; set; }
}

public class SchedulerViewHeaderSettings : BindableObject
{
    public static readonly BindableProperty BackgroundProperty =
        BindableProperty.Create(nameof(Background), typeof(Brush), typeof(SchedulerViewHeaderSettings));

    public Brush Background
    {
        get => (Brush)GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }
}

public class SchedulerMonthView : BindableObject
{
    public static readonly BindableProperty NumberOfVisibleWeeksProperty =
        BindableProperty.Create(nameof(NumberOfVisibleWeeks), typeof(int), typeof(SchedulerMonthView), 6);

    public int NumberOfVisibleWeeks
    {
        get => (int)GetValue(NumberOfVisibleWeeksProperty);
        set => SetValue(NumberOfVisibleWeeksProperty, value);
    }

    public SchedulerMonthAppointmentDisplayMode AppointmentDisplayMode { get; set; }

    public SchedulerMonthCellStyle CellStyle { get; set; }

    public SchedulerViewHeaderSettings ViewHeaderSettings { get; set; }
}

/// <summary>
/// No members in this stub; the library's header view carries settings such as its height, text
/// style and background.
/// </summary>
public class SchedulerHeaderView : BindableObject
{
}

public class SchedulerCellSelectionView : BindableObject
{
    public static readonly BindableProperty StrokeProperty =
        BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SchedulerCellSelectionView));

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeWidth { get; set; }
}

// Each property names the field of the app's appointment type that holds that value.
public class SchedulerAppointmentMapping
{
    public string Subject { get; set; }

    public string StartTime { get; set; }

    public string EndTime { get; set; }

    public string Background { get; set; }

    public string TextColorMapping { get; set; }

    public string IsAllDay { get; set; }

    public string StartTimeZone { get; set; }

    public string EndTimeZone { get; set; }

    public string Id { get; set; }

    public string RecurrenceExceptionDates { get; set; }

    public string RecurrenceRule { get; set; }

    public string RecurrenceId { get; set; }
}

public class SchedulerViewChangedEventArgs : EventArgs
{
    public List<DateTime> OldVisibleDates { get; init; }

    public List<DateTime> NewVisibleDates { get; init; }
}

public class SchedulerSelectionChangedEventArgs : EventArgs
{
    public DateTime? OldValue { get; init; }

    public DateTime? NewValue { get; init; }
}
