using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Behaviours.LocalNotificationBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Services.SecureStorageService;

namespace ValviRel.Behaviours.CalendarBehaviour;

public class CalendarBehaviour : ICalendarBehaviour
{
    private readonly IAPIService _apiService;
    private readonly IAppStateService _appStateService;
    private readonly ISecureStorageService _secureStorageService;

    private static readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);

    public struct CalendarRecacheResult
    {
        public CalendarRecacheResult(bool success, bool? dataChanged = null)
        {
            Success = success;
            DataChanged = dataChanged;
            ApiResponse = null;
            ApiResponseSiteInfo = null;
        }

        public bool Success { get; private set; }
        public bool? DataChanged { get; private set; }
        public HttpResult<CalendarResponseSet>? ApiResponse { get; set; }
        public HttpResult<SiteInfoResponseSet>? ApiResponseSiteInfo { get; set; }
    }

    // Outcome of the last update, reported to callers that had to wait for it
    private bool _lastUpdateSucceeded = false;
    private bool _lastUpdateHadDataChanged = false;

    public CalendarBehaviour(IAPIService apiService, IAppStateService appStateService, ISecureStorageService secureStorageService)
    {
        _apiService = apiService;
        _appStateService = appStateService;
        _secureStorageService = secureStorageService;
    }

    /// <summary>
    /// We need a way to indicate that refreshes whch will take shifts out of the InProgress state are running
    /// so that we don't unnecessarily fetch them.
    /// </summary>
    private bool _refreshingInProgress = false;

    public async Task RefreshInProgress()
    {
        if (_refreshingInProgress)
        {
            return;
        }

        try
        {
            try
            {
                _refreshingInProgress = true;

                // Get current appointments that are in progress and not book-off required
                IEnumerable<Appointment> currentApts = _appStateService
                    .GetCalendar(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, CalendarFilterBy.All)
                    .Where(a => a.IsShift && a.Shift?.ShiftStatus == ShiftStatus.InProgress &&
                                !a.Shift.BookOffRequired);

                bool requestsMade = false;
                var now = DateTimeOffset.Now;

                // Check each in-progress shift appointment
                foreach (Appointment shiftApt in currentApts)
                {
                    // Get a cutoff for re-checking the status
                    var minRecheckTime = shiftApt.EndTime.AddMinutes(-1D);
                    var maxRecheckTime = shiftApt.EndTime.AddHours(3D);

                    // Always get the latest copy of this shift within the appointment started date range
                    // If the shift is not "In Progress" anymore, we will update the cache
                    if (now >= minRecheckTime && now <= maxRecheckTime)
                    {
                        var cancellationTokenSource = new CancellationTokenSource();
                        var updatedAptResult = await _apiService.CalendarAsync(shiftApt.StartTime,
                            shiftApt.EndTime, CalendarFilterBy.Shifts, cancellationTokenSource.Token);

                        if (updatedAptResult != null && updatedAptResult.IsCompleted &&
                            updatedAptResult is { Response.ResponseHeader.Success: true })
                        {
                            var updatedShift = updatedAptResult.Response?.CalendarResult?.Shifts?.
                                FirstOrDefault(s => s.UniqueId == shiftApt.Shift.UniqueId);

                            // If we've gone out of the InProgress state, we can use the new information to update
                            if (updatedShift != null && updatedShift.ShiftStatus != ShiftStatus.InProgress)
                            {
                                requestsMade = true;
                                _appStateService.UpdateAppointmentShift(shiftApt, updatedShift);
                            }

                        }
                    }
                }

                if (requestsMade)
                {
                    WeakReferenceMessenger.Default.Send(new AppointmentsRefreshedMessage("UpdateList"));
                }
            }
            catch (Exception e) { }
        }
        finally
        {
            _refreshingInProgress = false;
        }
    }

    public async Task<CalendarRecacheResult> UpdateAsync()
    {
        return await UpdateAsync(false);
    }

    private async Task<CalendarRecacheResult> UpdateAsync(bool hasThreadRights)
    {
        // Determine whether we needed to wait before accessing the method (a caller with thread
        // rights holds the lock itself)
        bool hadToWait = !hasThreadRights && _updateLock.CurrentCount == 0;

        if (!hasThreadRights)
        {
            await _updateLock.WaitAsync();
        }

        try
        {
            if (hadToWait && _lastUpdateSucceeded)
            {
                // If we waited, but the last update was okay, we will just report
                // the last results without doing anything other than releasing the lock
                return new CalendarRecacheResult(true, _lastUpdateHadDataChanged);
            }

            _lastUpdateSucceeded = false;
            _lastUpdateHadDataChanged = false;

            var minDate = BehaviourConstants.OldestAppointmentDate;
            var maxDate = BehaviourConstants.NewestAppointmentDate;

            IEnumerable<Appointment> currentApts =
                _appStateService.GetCalendar(minDate, BehaviourConstants.HistoricDataCutoff, CalendarFilterBy.All)
                ?? new Appointment[] { };

            // Historic data that is already cached is kept, so only fetch from the cutoff onwards
            if (currentApts.Any())
            {
                minDate = BehaviourConstants.HistoricDataCutoff;

                // Go back one day before the earliest in-progress shift if that is earlier
                var currentDatesSource = currentApts.Where(a => a.Shift != null &&
                                                                a.Shift.ShiftStatus == ShiftStatus.InProgress)
                    .Select(a => a.StartTime);

                if (currentDatesSource.Any())
                {
                    DateTimeOffset earliestInProgressShift = currentDatesSource.Min()
                        .AddDays(-1D);

                    if (earliestInProgressShift < minDate)
                    {
                        minDate = earliestInProgressShift;
                    }
                }
            }

            var cancellationTokenSource = new CancellationTokenSource();
            var apiResult = await GetCalendarAppointmentsAsync(minDate, maxDate, CalendarFilterBy.All);
            var calendar = apiResult.Item1;

            if (calendar != null)
            {
                // Entries we already have with the same id are replaced by their API counterparts
                var excludedIDs = new HashSet<string>(calendar.Select(a => a.UniqueId));

                // Entries we already have within the fetched range are replaced as well
                foreach (string uniqueId in currentApts.Where(c => c.StartTime >= minDate && c.EndTime <= maxDate).Select(c => c.UniqueId).ToArray())
                {
                    if (!excludedIDs.Contains(uniqueId))
                    {
                        excludedIDs.Add(uniqueId);
                    }
                }

                // Keep the remaining cached entries and add the API data
                Appointment[] appointments = currentApts.Where(a => !excludedIDs.Contains(a.UniqueId)).Concat(calendar).ToArray();

                _lastUpdateSucceeded = true;
                _lastUpdateHadDataChanged = _appStateService.SetCalendar(appointments, true);

                // Reminders follow the refreshed calendar (resolved here, as the reminders depend on this behaviour)
                IPlatformApplication.Current.Services.GetService<ILocalNotificationBehaviour>().UpdateLocalNotifications();

                _secureStorageService.AddOrUpdateValue(MessageContants.AppointmentsLastUpdatedFromServerKey,
                    DateTime.UtcNow.ToString());
                return new CalendarRecacheResult(true, _lastUpdateHadDataChanged);
            }
            else
            {
                return new CalendarRecacheResult(false)
                {
                    ApiResponse = apiResult.Item2,
                    ApiResponseSiteInfo = apiResult.Item3
                };
            }
        }
        finally
        {
            _updateLock.Release();
        }
    }

    /// <summary>
    /// This is debatably not the best, but helps sequential calls idle without an excessive use of time/resources
    /// </summary>
    /// <returns></returns>
    public async Task<bool> UpdateIfNeededAsync()
    {
        await _updateLock.WaitAsync();

        try
        {
            // Early return if we have a recent update
            if (_secureStorageService.GetValueOrDefault(MessageContants.AppointmentsLastUpdatedFromServerKey, "") is { Length: > 0 } lastUpdatedString)
            {
                DateTime lastUpdated = DateTime.Parse(lastUpdatedString);
                if (lastUpdated > DateTime.UtcNow.Subtract(BehaviourConstants.AppointmentUpdatePeriod))
                {
                    _updateLock.Release();
                    return true;
                }
            }
        }
        catch
        {
            // A timestamp that cannot be read or parsed must not leave the lock held
            _updateLock.Release();
            throw;
        }

        var updateResult = await UpdateAsync(hasThreadRights: true);
        return updateResult.Success;
    }

    private async Task<Tuple<List<Appointment>, HttpResult<CalendarResponseSet>, HttpResult<SiteInfoResponseSet>>> GetCalendarAppointmentsAsync(DateTimeOffset startTime,
        DateTimeOffset endTime, CalendarFilterBy calendarFilterBy)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        var result = await _apiService.CalendarAsync(startTime, endTime, calendarFilterBy, cancellationTokenSource.Token);

        // If the API was success, we can parse the shifts and do subsequent requests for unknown SiteInfo keys
        if (result is { IsCompleted: true, Response.ResponseHeader.Error: false } &&
            result.Response?.CalendarResult is { } calendarResult)
        {
            Shift[]? shifts = calendarResult.Shifts;
            Holiday[]? holidays = calendarResult.Holidays;

            // This account could be a Security Operator
            bool isSecurityUser = _apiService.LoggedInAccount is
            { BusinessStream: BusinessStream.Security };

            var appointments = new List<Appointment>();
            var siteInfoCache = new Dictionary<long, SiteInfo>();

            if (shifts != null)
            {
                // Get the site info for each distinct site of the shifts
                var uniqueSiteIds = shifts
                    .Select(s => s.SiteCode)
                    .Distinct();

                foreach (long siteId in uniqueSiteIds)
                {
                    var siteApiResult = await _apiService.SiteInfoAsync(siteId, cancellationTokenSource.Token);
                    if (siteApiResult.IsCompleted &&
                        siteApiResult.Response is { ResponseHeader.Error: false, SiteResult: not null })
                    {
                        siteInfoCache[siteId] = siteApiResult.Response.SiteResult;
                    }
                    else
                    {
                        return new Tuple<List<Appointment>, HttpResult<CalendarResponseSet>, HttpResult<SiteInfoResponseSet>>(null, null,
                            siteApiResult);
                    }
                }

                foreach (Shift shift in shifts)
                {
                    shift.IsSecurityUser = isSecurityUser;
                    appointments.Add(new Appointment(null, shift, siteInfoCache[shift.SiteCode]));
                }
            }

            if (holidays != null)
            {
                foreach (Holiday holiday in holidays)
                {
                    appointments.Add(new Appointment(holiday, null, null));
                }
            }

            _appStateService.AddShiftAppointments(appointments.ToArray());

            return new Tuple<List<Appointment>, HttpResult<CalendarResponseSet>, HttpResult<SiteInfoResponseSet>>(
                appointments.OrderBy(a => a.StartTime).ToList(),
                result,
                null);
        }

        return new Tuple<List<Appointment>, HttpResult<CalendarResponseSet>, HttpResult<SiteInfoResponseSet>>(null, result, null);
    }
}
