/*
 * Drives a summary screen where the user picks a week or month range, loads per-day scheduled and
 * worked hours for that range from the API, and exposes totals plus axis and marker labels for a
 * bar chart. The Week and Month tap commands set SelectedIndex, which rebuilds AvailableCharts
 * from the shift appointments held in CalendarViewModel.AppointmentsData and clears the current
 * selection. Setting SelectedChart records the range's start and end and starts LoadSummary.
 * LoadSummary fills ItemsSources and the absence and holiday dictionaries, then raises property
 * changes and ChartChanged. When a load finishes, it compares the range it captured with the
 * current range fields and reloads if the selection moved in the meantime.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Controls;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Firebase;
using ValviRel.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core.Extensions;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Messages;
using Microsoft.Maui.Controls;
using ValviRel.Mobile.Helpers;


namespace ValviRel.Mobile.ViewModels;

public partial class SummaryViewViewModel : BaseViewModel
{
    /// <summary>
    /// 0 selects weekly ranges and 1 selects monthly ranges; the default colours below show Month
    /// as the active tab.
    /// </summary>
    private int _selectedIndex;
    public IFirebaseCrashlyticsService firebaseCrashlyticsService;
    public IFirebaseAnalyticsService firebaseAnalyticsService;

    public SummaryViewViewModel(IAPIService apiService, IAppStateService appStateService,
        IFirebaseCrashlyticsService firebaseCrashlyticsService, IFirebaseAnalyticsService firebaseAnalyticsService)
    {
        _apiService = apiService;
        _appStateService = appStateService;
        
        this.firebaseCrashlyticsService = firebaseCrashlyticsService;
        this.firebaseAnalyticsService = firebaseAnalyticsService;

        // The check stops a second registration of this recipient for the same message type.
        // IsPickerOn then mirrors the Value of each PickerMessageService message.
        if (!WeakReferenceMessenger.Default.IsRegistered<PickerMessageService>(this))
        {
            WeakReferenceMessenger.Default.Register<PickerMessageService>(this, (r, m) =>
            {
                IsPickerOn = m.Value;
            });
        }

        // The backing field is set directly so the setter's UpdatedChartType does not run here;
        // OnAppearing builds the list instead.
        _selectedIndex = 1;
        availableCharts = new ObservableCollection<SummaryChartRange>();
    }

    /// <summary>
    /// Raised after each selection update and after each finished load, so the view can redraw the
    /// chart.
    /// </summary>
    public event EventHandler ChartChanged;

    /// <summary>
    /// Null while no range is selected, which makes ShowChart false.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<SummaryBarChartGroupDataItem> itemsSources;

    /// <summary>
    /// Each day with any absence or holiday maps to 1, so the totals count days, not amounts.
    /// </summary>
    Dictionary<DateTime, int> _absenceByDay;
    Dictionary<DateTime, int> _holidayByDay;

    [ObservableProperty]
    ObservableCollection<SummaryChartRange> availableCharts;

    /// <summary>
    /// _chartStartTime and _chartEndTime hold the range being loaded or last loaded; null means no
    /// range.
    /// </summary>
    SummaryChartRange _selectedChart;
    DateTimeOffset? _chartStartTime;
    DateTimeOffset? _chartEndTime;

    private readonly IAPIService _apiService;
    private readonly IAppStateService _appStateService;

    [ObservableProperty]
    string weekBgColor = "#ffffff";

    [ObservableProperty]
    bool isPickerOn;

    [ObservableProperty]
    string weekTextColor = "#007AFF";

    [ObservableProperty]
    string monthBgColor = "#007AFF";

    [ObservableProperty]
    string monthTextColor = "#ffffff";

    public override void OnAppearing()
    {
        base.OnAppearing();

        // The list is built only when it is empty, so returning to the page keeps the user's
        // current selection.
        if (AvailableCharts.Count == 0)
        {
            UpdatedChartType();
        }
    }

    [RelayCommand]
    private async Task FrameWeekTapped()
    {
        WeekBgColor = "#007AFF";
        WeekTextColor = "#FFFFFF";
        MonthTextColor = "#007AFF";
        MonthBgColor = "#FFFFFF";
        SelectedIndex = 0;
    }

    [RelayCommand]
    private async Task FrameMonthTapped()
    {
        MonthBgColor = "#007AFF";
        MonthTextColor = "#FFFFFF";
        WeekTextColor = "#007AFF";
        WeekBgColor = "#FFFFFF";
        SelectedIndex = 1;
    }

    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            // SetProperty returns false for an unchanged value, so tapping the tab that is already
            // active does not rebuild the list or clear the selection.
            if (SetProperty(ref _selectedIndex, value))
            {
                UpdatedChartType();
            }
        }
    }

    public bool ShowChart => this.SelectedChart != null && this.ItemsSources != null;

    public SummaryChartRange SelectedChart
    {
        get => this._selectedChart;
        set
        {
            // Only a real change triggers work; a null value makes UpdateSelectedChart wipe the
            // loaded data.
            if (SetProperty(ref this._selectedChart, value))
            {
                this.UpdateSelectedChart();
                this.OnPropertyChanged(nameof(this.ShowChart));
            }
        }
    }

    public string TotalHoursScheduled
    {
        get
        {
            // Rounds to one decimal place. For example, days of 7.26 and 8.5 hours sum to 15.76,
            // which becomes 157.6, rounds to 158, and is shown as 15.8.
            return (ItemsSources == null || ItemsSources.Count == 0)
                ? "0"
                : $"{Math.Round(ItemsSources.Sum(s => s.ScheduledHours) * 10) / 10}";
        }
    }

    public string TotalHoursWorked
    {
        get
        {
            return (ItemsSources == null || ItemsSources.Count == 0)
                ? "0"
                : $"{Math.Round(ItemsSources.Sum(s => s.WorkedHours) * 10) / 10}";
        }
    }

    public string TotalGrossPay
    {
        get { return CoreStringResources.Summary_ComingSoon; }
    }

    public string TotalAbsence
    {
        get
        {
            // Each dictionary value is 1, so three absent days give "3".
            return (_absenceByDay == null || _absenceByDay.Count == 0)
                ? $"0"
                : $"{_absenceByDay.Sum(s => s.Value)}";
        }
    }

    public string TotalHolidays
    {
        get
        {
            return (_holidayByDay == null || _holidayByDay.Count == 0)
                ? $"0"
                : $"{_holidayByDay.Sum(s => s.Value)}";
        }
    }

    public string businessStream => _apiService.LoggedInAccount.BusinessStream.ToString();

    /// <summary>
    /// Works on copies of the range taken at entry, so the finally block can detect a selection
    /// made while the request was awaited.
    /// </summary>
    async void LoadSummary()
    {
        // Nothing is loaded when no range is set, for example after SelectedChart was cleared.
        if (_chartStartTime == null || _chartEndTime == null)
            return;

        var startTime = _chartStartTime.Value;
        var endTime = _chartEndTime.Value;
        try
        {
            var loadedData = false;
            HttpResult<SummaryResponseSet> res = null;

            try
            {
                using (var loading = UserDialogs.Instance.Loading("Loading Summary..."))
                {
                    using var cts = CTSHelper.CreateCts();
                    res = await _apiService.SummaryAsync(startTime, endTime ,cts.Token);

                    // A load succeeds only when the call completed, carries no error, and has a
                    // header whose Error is false; a missing header fails the last test.
                    if (res?.IsCompleted == true && res.Error == null && res.Response?.ResponseHeader?.Error == false)
                    {
                        if (res.Response?.EmployeeSummaryResult?.EmployeeSummary != null)
                        {
                            loadedData = true;

                            // Durations arrive in seconds and missing values count as 0, so 27000
                            // becomes 7.5 hours. Date.Date strips the time of day.
                            ItemsSources = new ObservableCollection<SummaryBarChartGroupDataItem>(res.Response.EmployeeSummaryResult.EmployeeSummary.Select(s => new SummaryBarChartGroupDataItem(s.Date.Date, (s.ScheduledHours ?? 0) / 3600d, (s.HoursWorked ?? 0) / 3600d, s.PayDay)));

                            // Missing days are padded with zero bars only when some day has hours.
                            // For a week from Monday to Sunday where the response covers only
                            // Monday and Wednesday, five zero entries are added and the list is
                            // then sorted by date.
                            if (ItemsSources.Any(s => s.ScheduledHours > 0 || s.WorkedHours > 0))
                            {
                                var current = startTime.Date;
                                while (current < endTime)
                                {
                                    // Exact equality works because every entry was truncated to
                                    // midnight.
                                    if (!ItemsSources.Any(s => s.Date == current)) // We don't want "close enough"
                                        ItemsSources.Add(new SummaryBarChartGroupDataItem(current, 0, 0, false));

                                    current = current.AddDays(1);
                                }

                                ItemsSources = ItemsSources.OrderBy(s => s.Date).ToObservableCollection();
                            }

                            // Two entries on the same day would make ToDictionary throw, and the
                            // catch below turns that into a failed load.
                            _absenceByDay = res.Response.EmployeeSummaryResult.EmployeeSummary
                                .Where(s => s.Absence > 0)
                                .Select(g => new { Date = g.Date.Date, Count = 1 })
                                .ToDictionary(g => g.Date, g => g.Count);

                            _holidayByDay = res.Response.EmployeeSummaryResult.EmployeeSummary
                                .Where(s => s.Holiday > 0)
                                .Select(g => new { Date = g.Date.Date, Count = 1 })
                                .ToDictionary(g => g.Date, g => g.Count);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the request, takes the same failure path as a
                // bad response.
                loadedData = false;
            }

            if (!loadedData)
            {
                // An unauthorised result leads to reauthorisation instead of an alert. Otherwise,
                // the alert is shown only when AlertIfOfflinePostFailAsync returns false.
                if (res != null && res.IsUnauthorised(_apiService))
                {
                    await ReAuthoriseUserAsync();
                }
                else if (!await AlertIfOfflinePostFailAsync("Failed to load the summary"))
                {
                    string errorMessage =
                        "Failed to load the summary.  Make sure you are internet connected and try again.";

                    // When the header reports an error with a non-blank description, the server's
                    // text replaces the default message.
                    if (res?.Response?.ResponseHeader?.Error ?? false)
                        if (!string.IsNullOrWhiteSpace(res.Response?.ResponseHeader?.ErrorDescription))
                            errorMessage = res.Response.ResponseHeader.ErrorDescription;

                    await _alertService.ShowAlertAsync("", errorMessage
                        , CoreStringResources.Alert_Button_OK);
                }

                // Clearing the selection also nulls the range fields, so the finally block calls
                // LoadSummary again, and that call returns at once.
                SelectedChart = null;
            }

            OnPropertyChanged(nameof(TotalGrossPay));
            OnPropertyChanged(nameof(TotalHoursScheduled));
            OnPropertyChanged(nameof(TotalHoursWorked));
            OnPropertyChanged(nameof(TotalAbsence));
            OnPropertyChanged(nameof(TotalHolidays));
            OnPropertyChanged(nameof(ShowChart));
            ChartChanged?.Invoke(this, EventArgs.Empty);
        }
        finally
        {
            // If another range was chosen during the await, the fields no longer match the
            // captured values, so the newest range is loaded and its result replaces this one.
            if (startTime != _chartStartTime ||
                endTime != _chartEndTime)
            {
                LoadSummary();
            }
        }
    }

    void UpdateSelectedChart()
    {
        // A load starts only when the range differs from the one already set; reselecting the same
        // range keeps the current data.
        if (this._selectedChart is { } selectedChart)
        {
            var startTime = selectedChart.StartTime;
            var endTime = selectedChart.EndTime;

            if (this._chartStartTime != startTime ||
                this._chartEndTime != endTime)
            {
                this._chartStartTime = startTime;
                this._chartEndTime = endTime;
                this.LoadSummary();
            }
        }
        else
        {
            // Clearing everything makes ShowChart false and every total show "0".
            this.ItemsSources = null;
            this._absenceByDay = null;
            this._holidayByDay = null;
            this._chartStartTime = null;
            this._chartEndTime = null;
        }

        // Raised immediately; a load started above raises them again once it completes.
        this.OnPropertyChanged(nameof(TotalGrossPay));
        this.OnPropertyChanged(nameof(TotalHoursScheduled));
        this.OnPropertyChanged(nameof(TotalHoursWorked));
        this.OnPropertyChanged(nameof(TotalAbsence));
        this.OnPropertyChanged(nameof(TotalHolidays));
        this.OnPropertyChanged(nameof(ShowChart));
        this.ChartChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdatedChartType()
    {
        this.AvailableCharts.Clear();

        // Considers all shift appointments regardless of date, and null data counts as empty.
        // Without shifts, the range defaults to a week either side of today; with shifts, it spans
        // the earliest to the latest shift start date.
        var shifts = (GetCalendar(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, CalendarFilterBy.Shifts) ?? Enumerable.Empty<Appointment>())
            .Where(s => s.Shift != null && s.IsShift);

        (DateTime Start, DateTime End) range = (DateTime.Today.AddDays(-7), DateTime.Today.AddDays(7));

        if (shifts.Any())
        {
            range.Start = shifts.Min(i => i.StartTime.Date);
            range.End = shifts.Max(i => i.StartTime.Date);
        }

        var currentDate = range.Start;
        var endDate = range.End;

        switch (this.SelectedIndex)
        {
            // The start moves back to a Monday and the end forward to a Sunday, then one entry is
            // made per Monday, ending one second before the next Monday. For example, a Wednesday
            // start moves back two days, and a Tuesday end moves forward five days.
            case 0:
                while (currentDate.DayOfWeek != DayOfWeek.Monday)
                    currentDate = currentDate.AddDays(-1);
                while (endDate.DayOfWeek != DayOfWeek.Sunday)
                    endDate = endDate.AddDays(1);
                for (var current = currentDate; current < endDate; current = current.AddDays(7))
                {
                    var end = current.AddDays(7).AddSeconds(-1);
                    this.AvailableCharts
                        .Add(new SummaryChartRange(string.Format("{0:dd MMM} - {1:dd MMM} {1:yyyy} ", current, end),
                            current, end));
                }

                break;
            case 1:
                // Both ends are snapped to whole months, so shifts from 20 January to 5 March give
                // January, February and March.
                currentDate = new DateTime(currentDate.Year, currentDate.Month, 1, 0, 0, 0, DateTimeKind.Local);
                endDate = new DateTime(endDate.Year, endDate.Month, 1, 0, 0, 0, DateTimeKind.Local)
                    .AddMonths(1).AddSeconds(-1);
                for (var current = currentDate; current < endDate; current = current.AddMonths(1))
                {
                    var end = current.AddMonths(1).AddSeconds(-1);
                    this.AvailableCharts
                        .Add(new SummaryChartRange(string.Format("{0:MMMM yyyy} ", current), current, end));
                }
                break;
        }

        // A rebuild always clears the selection, so nothing loads until the user picks a range.
        this.SelectedChart = null;

        this.OnPropertyChanged(nameof(AvailableCharts));

        UpdateSelectedChart();
    }

    /// <summary>
    /// Keeps appointments whose StartTime lies within the inclusive bounds and then applies
    /// filterBy; any other filter value keeps every appointment in range. Returns null when no
    /// appointment data is loaded, and ToArray fixes the result at call time.
    /// </summary>
    public static IEnumerable<Appointment> GetCalendar(DateTimeOffset startTimeUtc, DateTimeOffset endTimeUtc, CalendarFilterBy filterBy)
    {
        if (CalendarViewModel.AppointmentsData == null)
            return null;

        var res = CalendarViewModel.AppointmentsData
            .Where(a => a.StartTime >= startTimeUtc && a.StartTime <= endTimeUtc);

        switch (filterBy)
        {
            case CalendarFilterBy.Shifts:
                res = res
                          .Where(a => a.IsShift);
                break;
            case CalendarFilterBy.Holidays:
                res = res
                          .Where(a => a.IsHoliday);
                break;
            case CalendarFilterBy.InProgressShifts:
                res = res
                              .Where(a => a.IsShift && a.Shift?.ShiftStatus == ShiftStatus.InProgress);
                break;
        }

        return res
            .ToArray();
    }

    public string GetXAxisLabel(double val)
    {
        if (ItemsSources == null)
        {
            return string.Empty;
        }

        // Chart X values are doubles, so they are matched with a 0.001 tolerance.
        var groupDataItem = ItemsSources.FirstOrDefault(i => Math.Abs(i.X - val) < 0.001);
        if (groupDataItem != null)
        {
            // On iOS, single-digit days get a leading space, giving " 5 Mar"; other platforms show
            // "5/Mar".
            if(Device.RuntimePlatform == Device.iOS)
            {
                string padding = groupDataItem.Date.Day < 10 ? " " : "";
                return padding + $"{groupDataItem.Date.Day} {groupDataItem.Date:MMM}";
            }
            else
            {
                return $"{groupDataItem.Date.Day}/{groupDataItem.Date:MMM}";
            }
        }

        return string.Empty;
    }

    public string GetYAxisLabel(double val)
    {
        // The value is shown unformatted, followed by "hrs".
        return $"{ val } hrs";
    }

    public string GetMarkerText(double val)
    {
        // Splits fractional hours into whole hours and minutes, so 7.75 becomes 7 and 45.
        var duration = TimeSpan.FromHours(val);
        var minutes = duration.Minutes;
        return string.Format(CoreStringResources.Summary_Tooltip_Duration_Mins_And_Hours, 
            Math.Floor(duration.TotalHours), minutes);
    }
}
