/*
 * Schedules device-local shift reminders from the app state's calendar: start reminders for
 * scheduled shifts and end reminders for in-progress shifts that need booking off. Each scheduling
 * pass cancels every pending notification and sends the current set again, recording each
 * reminder's string id against an int id in a map kept as JSON in a file, so an end reminder can
 * later be cancelled by that int id. FireIfStillRelevantAsync re-checks a shift reminder before
 * showing it: it marks the shift as fired, refreshes the calendar, reschedules, then shows the
 * reminder only if the shift is still in the expected status. Int ids come from a counter
 * persisted in settings.
 */
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.LocalNotifications;
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.Services.Settings;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;

namespace ValviRel.Mobile.Behaviours.LocalNotificationBehaviour
{
    public class LocalNotificationBehaviour : ILocalNotificationBehaviour
    {        
        /// <summary>
        /// Maps each reminder's string id ("prefix-UniqueId") to the IntId of its bundle; it is
        /// non-null once the constructor has run.
        /// </summary>
        private Dictionary<string, int>? _notificationIdLookup;
        private readonly IAppStateService _appState;
        private readonly IAPIService _apiService;
        private readonly INotificationManagerService _localNotificationService;
        private readonly ICalendarBehaviour _calendarBehaviour;
        private readonly ISettingsService _settingsService;


        /// <summary>
        /// Shift UniqueIds whose reminders have passed through FireIfStillRelevantAsync; held in
        /// memory only, and both schedulers skip these shifts so a reminder already fired is not
        /// set again by a later reschedule.
        /// </summary>
        private HashSet<string> _endShiftRemindersAlreadyFired = new();
        private HashSet<string> _startShiftRemindersAlreadyFired = new();

        public LocalNotificationBehaviour
            (IAppStateService appState,
            IAPIService apiService,
            ICalendarBehaviour calendarBehaviour,
            ISettingsService settingsService,
            INotificationManagerService notificationManagerService)
        {
            _appState = appState;
            _apiService = apiService;
            _localNotificationService = notificationManagerService;
            _calendarBehaviour = calendarBehaviour;
            _settingsService = settingsService;

            // Must run before AddToLookup or CancelEndShiftNotification, which both index the
            // dictionary.
            LoadLookup();
        }

        void AddToLookup(string id, int intId)
        {
            // Replaces any earlier int id for the same string id, and the whole map is written out
            // on every add.
            _notificationIdLookup[id] = intId;
            SaveLookup();
        }

        void LoadLookup()
        {
            string? json = null; 
            if (File.Exists(FileConstants.NotificationIdStore))
            {
                json = File.ReadAllText(FileConstants.NotificationIdStore);
            }
            // A missing file, an empty file, or JSON that deserializes to null all end with the
            // empty dictionary created below.
            if(!string.IsNullOrEmpty(json))
            {
                _notificationIdLookup = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
                Acr.UserDialogs.UserDialogs.Instance.Toast("Notification file loaded");
            }

            _notificationIdLookup = _notificationIdLookup ?? new Dictionary<string, int>();
        }

        void SaveLookup()
        {
            try
            {
                // Any exception from the write is swallowed, leaving the in-memory map as the only
                // copy until a later save succeeds.
                File.WriteAllText(FileConstants.NotificationIdStore, JsonConvert.SerializeObject(_notificationIdLookup));
                Acr.UserDialogs.UserDialogs.Instance.Toast("Notification file updated");
            }
            catch (Exception)
            {
            }   
        }

        public async Task FireIfStillRelevantAsync(LocalNotificationBundle notification)
        {
            // Ids that match neither prefix skip every check below and are shown straight away.
            bool isStartShift = IsNotificationType(NotificationConstants.ShiftStartPrefix, notification.Id);
            bool isEndShift = IsNotificationType(NotificationConstants.ShiftEndPrefix, notification.Id);
            string? uniqueId = GetObjectId(notification.Id);

            if ((isStartShift || isEndShift) && uniqueId != null)
            {
                // Recording the shift before rescheduling means the UpdateLocalNotifications call
                // below does not set this same reminder again.
                if (isEndShift && !_endShiftRemindersAlreadyFired.Contains(uniqueId))
                {
                    _endShiftRemindersAlreadyFired.Add(uniqueId);
                }
                else if (isStartShift && !_startShiftRemindersAlreadyFired.Contains(uniqueId))
                {
                    _startShiftRemindersAlreadyFired.Add(uniqueId);
                }

                // When the refresh returns false the reminder is dropped unshown, although the
                // shift stays marked as fired.
                var result = await _calendarBehaviour.UpdateIfNeededAsync();
                if (result == false)
                {
                    return;
                }

                // Rescheduling cancels all pending reminders first, so every shift's reminders are
                // set again; the shift is then looked up in this one-day-either-side window.
                var shifts = _appState.GetCalendar(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1), CalendarFilterBy.Shifts);
                UpdateLocalNotifications();
                var shiftsStillRelevant = shifts?.FirstOrDefault(a => a.UniqueId == uniqueId);

                // The reminder is shown only if the shift is still within a day of now and its
                // status still matches: InProgress for an end reminder, Scheduled for a start
                // reminder.
                if (shiftsStillRelevant == null ||
                        (isEndShift && shiftsStillRelevant.Shift.ShiftStatus != ShiftStatus.InProgress) ||
                        (isStartShift && shiftsStillRelevant.Shift.ShiftStatus != ShiftStatus.Scheduled)
                    )
                {
                    return;
                }
            }

            // Passed with no trigger time, unlike the scheduled reminders, which get one.
            _localNotificationService.SendNotification(notification.Title, notification.Content, null);
        }

        public void UpdateLocalNotifications()
        {
            // Without granted permission nothing is cancelled or scheduled, so earlier pending
            // reminders stay as they were.
            if (!HasPermission())
            {
                return;
            }

            // The full date range, so every shift in the app state is considered; the schedulers
            // filter by status and time.
            var shifts = _appState.GetCalendar(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, CalendarFilterBy.Shifts);
            ScheduleNotifications(shifts);
        }

        bool HasPermission()
        {
            return _localNotificationService.CurrentPermissionStatus == PermissionStatus.Granted;
        }

        void ScheduleNotifications(IEnumerable<Appointment> appointments)
        {
            if (!HasPermission())
            {
                return;
            }

            // The lookup is not cleared here; its entries are only replaced when the same string
            // id is added again.
            _localNotificationService.CancelAllNotifictions();
            SaveLookup();
            ScheduleShiftStartNotifications(appointments);
            ScheduleShiftEndNotifications(appointments);
        }

        void ScheduleShiftStartNotifications(IEnumerable<Appointment> appointments)
        {
            if (appointments is null)
            {
                return;
            }

            // With a 30-minute warning, a scheduled shift starting at 09:00 UTC qualifies only
            // until 08:30 UTC. Qualifying shifts are taken earliest first, capped at
            // FutureStartShiftNotificationCount.
            var shiftStarts = appointments.Where(a => a.Shift is not null && a.Shift.ShiftStatus == ShiftStatus.Scheduled && a.StartTime.Subtract(NotificationConstants.BookOnAdvancedWarningTime) > DateTime.UtcNow && !_startShiftRemindersAlreadyFired.Contains(a.UniqueId))
                    .OrderBy(a => a.StartTime)
                    .Take(NotificationConstants.FutureStartShiftNotificationCount);

            foreach (var shiftStart in shiftStarts)
            {
                var notification = CreateStartShiftReminder(shiftStart);
                // The warning time is converted to local time and parsed back from its
                // current-culture string into the DateTime the notification service takes.
                DateTime triggerTime = Convert.ToDateTime(shiftStart.StartTime.Subtract(NotificationConstants.BookOnAdvancedWarningTime).ToLocalTime().ToString());
                AddToLookup(notification.Id, notification.IntId);
                _localNotificationService.SendNotification(notification.Title, notification.Content, triggerTime);
            }
        }

        void ScheduleShiftEndNotifications(IEnumerable<Appointment> appointments)
        {
            if (appointments is null)
            {
                return;
            }

            // End reminders need a scheduled length and a required book-off, and unlike start
            // reminders they have no count cap.
            var shiftEnds = appointments.Where(a => a.Shift is not null && a.Shift.ShiftStatus == ShiftStatus.InProgress && a.Shift.ScheduledHours.HasValue && a.Shift.BookOffRequired && !_endShiftRemindersAlreadyFired.Contains(a.UniqueId))
                    .OrderBy(a => a.StartTime);

            foreach (var shiftEnd in shiftEnds)
            {
                var anticipatedEnd = shiftEnd.Shift?.GetAnticipatedShiftEndTime();
                if (anticipatedEnd.HasValue)
                {
                    var notification = CreateEndShiftReminder(shiftEnd);
                    DateTime triggerTime = Convert.ToDateTime(anticipatedEnd.Value.Subtract(NotificationConstants.BookOffAdvancedWarningTime).ToLocalTime().ToString());

                    // The check is made against the anticipated end, not the trigger time. With a
                    // 17:00 end, a 10-minute warning and a current time of 16:55, the reminder is
                    // still sent with a 16:50 trigger.
                    if (anticipatedEnd.Value > DateTime.UtcNow)
                    {
                        AddToLookup(notification.Id, notification.IntId);
                        _localNotificationService.SendNotification(notification.Title, notification.Content, triggerTime);
                    }
                }
            }
        }

        private int GetNewId()
        {
            // With no stored value, the first id is StartId + 1. Each call persists the new value,
            // so ids keep rising across launches, and every bundle creation uses one.
            var newId = _settingsService.GetValueOrDefault(SettingConstants.LastNotificationIdKey, NotificationConstants.StartId) + 1;
            _settingsService.AddOrUpdateValue(SettingConstants.LastNotificationIdKey, newId);
            return newId;
        }

        private string? GetObjectId(string id)
        {
            if(id.StartsWith(NotificationConstants.ShiftStartPrefix, StringComparison.Ordinal) ||
                id.StartsWith(NotificationConstants.ShiftEndPrefix, StringComparison.Ordinal))
            {
                // Everything after the first hyphen is returned, so "prefix-a-b" gives "a-b". This
                // holds only while the prefix itself contains no hyphen.
                var hyphenIndex = id.IndexOf('-');
                return id.Substring(hyphenIndex + 1);
            }

            return null;
        }

        private bool IsNotificationType(string prefix, string id)
        {
            return id.StartsWith(prefix, StringComparison.Ordinal);
        }

        private LocalNotificationBundle CreateStartShiftReminder(Appointment appointment)
        {
            int lastId = GetNewId();

            string id = NotificationConstants.ShiftStartPrefix + "-" + appointment.UniqueId;
            string content = $"Your {appointment.StartTime.ToString("HH:mm")} is about to start, and you need to pin in";
            string title = $"Your shift is about to start";

            return new LocalNotificationBundle(title, content, lastId, id);
        }

        /// <summary>
        /// Each call draws a fresh int id from the settings counter, even when only the title or
        /// content is used.
        /// </summary>
        public LocalNotificationBundle CreateEndShiftReminder(Appointment appointment)
        {
            int lastId = GetNewId();
            string id = GetEndShiftId(appointment);

            string content = $"Your {appointment.StartTime.ToString("HH:mm")} is about to end, and you need to pin out";
            string title = $"Don't forget to pin out";

            return new LocalNotificationBundle(title, content, lastId, id);
        }

        private static string GetEndShiftId(Appointment appointment)
        {
            return NotificationConstants.ShiftEndPrefix + "-" + appointment.UniqueId;
        }

        public void FireEndShiftNotification(Appointment appointment)
        {
            // Builds the reminder twice, so two ids are drawn from the counter for the one
            // notification sent.
            _localNotificationService.SendNotification(CreateEndShiftReminder(appointment).Title, CreateEndShiftReminder(appointment).Content, null);
        }

        public void CancelEndShiftNotification(Appointment appointment)
        {
            var id = GetEndShiftId(appointment);
            var localNotificationId = -1;
            // Only reminders recorded through AddToLookup can be cancelled; an id with no entry
            // does nothing.
            if(_notificationIdLookup.TryGetValue(id, out localNotificationId))
            {
                _localNotificationService.CancelNotification(localNotificationId);
            }
        }
    }
}
