/*
 * Keeps the signed-in user's calendar appointments and per-shift extra data in memory, and
 * persists them as JSON to a file in the app data directory named after the MD5 hash of the
 * lowercased cached email. LoadFromFile resets the state and reloads it from that file, while
 * SaveToFile serializes the whole service, so its serializable public members form the file
 * format. SetCalendar replaces the appointment list and reports whether it changed. SetCalendar
 * and UpdateAppointmentShift both recompute the latest in-progress shift and drop extra data for
 * shifts that are no longer in progress. UserEmail is read from settings on each access, so
 * changing it switches which file is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Platforms.Android.DependencyService;
using ValviRel.Mobile.Platforms.Android.SecureStorage;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Hashing;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Services.SecureStorageService;
using ValviRel.Mobile.Services.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValviRel.Services.AppState
{
    public class AppStateService : IAppStateService, ISharedAppState
    {
        private readonly ISecureStorageService _secureStorageService;
        private readonly IHashingService _hashingService;
        /// <summary>
        /// Without JsonIgnore this public field would be written into the cache file by SaveToFile.
        /// </summary>
        [JsonIgnore]
        public ISettingsService _settingService;
        /// <summary>
        /// LoadFromFile restores only Appointments, LatestInProgressShift, ExtraShiftData and
        /// LastestEndShiftFeedbackDate from the file.
        /// </summary>
        public List<Appointment> Appointments { get; set; }
        public List<Appointment> ShiftAppointments { get; set; }
        public Appointment LatestInProgressShift { get; set; }

        /// <summary>
        /// Stays null until ExtraShiftData is first read or set; GetShiftDataCache treats null as
        /// "not yet loaded from the file".
        /// </summary>
        private List<ExtraAppointmentData> _extraShiftData;

        private string _userEmail;

        /// <summary>
        /// Newtonsoft also calls this parameterless constructor when it deserializes a snapshot in
        /// LoadFromFile and GetShiftDataCache, so each snapshot builds its own services.
        /// </summary>
        public AppStateService()
        {
            _secureStorageService = new SecureStorageService();
            _settingService = new SettingsService();
            _hashingService = new HashingService();
            LoginEmailHistory = new List<string>();
        }

        public bool LoggedIn { get; set; }
        public List<string> LoginEmailHistory { get; set; }

        public DateTime? LastestEndShiftFeedbackDate { get; set; }

        public List<ExtraAppointmentData> ExtraShiftData
        {
            get
            {
                if (_extraShiftData == null)
                {
                    _extraShiftData = new List<ExtraAppointmentData>();
                }

                return _extraShiftData;
            }
            // Copies the elements into the existing list instead of replacing the reference, so
            // assigning null simply empties it.
            set
            {
                if (_extraShiftData == null)
                {
                    _extraShiftData = new List<ExtraAppointmentData>();
                }

                _extraShiftData.Clear();

                if (value != null)
                {
                    _extraShiftData.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Appends rather than replaces, then stores the whole accumulated list under the
        /// Appointments key.
        /// </summary>
        public async void AddAppointments(Appointment[] appointments)
        {
            Appointments = Appointments ?? new List<Appointment>();
            Appointments.AddRange(appointments);
            await _secureStorageService.StoreDataAsync(MessageContants.Appointments, Appointments);
        }

        /// <summary>
        /// Both range bounds are inclusive on StartTime, and a filter value other than the three
        /// handled ones returns every appointment in range. The result is null when no appointments
        /// are held or the query throws.
        /// </summary>
        public IEnumerable<Appointment> GetCalendar(DateTimeOffset startTimeUtc, DateTimeOffset endTimeUtc,
                    CalendarFilterBy filterBy)
        {
            try
            {
                if (Appointments == null) return null;

                IEnumerable<Appointment> dataRange = Appointments.Where(a =>
                        a.StartTime >= startTimeUtc && a.StartTime <= endTimeUtc);

                if (filterBy == CalendarFilterBy.Shifts)
                    dataRange = dataRange.Where(a => a.IsShift);
                else if (filterBy == CalendarFilterBy.Holidays)
                    dataRange = dataRange.Where(a => a.IsHoliday);
                else if (filterBy == CalendarFilterBy.InProgressShifts)
                    dataRange = dataRange.Where(a => a.IsShift && a.Shift?.ShiftStatus == ShiftStatus.InProgress);

                // ToArray materializes the result, so callers get a snapshot that later changes to
                // Appointments do not affect.
                return dataRange.ToArray();
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first entry whose UniqueId matches, or null.
        /// </summary>
        public ExtraAppointmentData GetShiftDataCache(string uniqueId)
        {
            // The file is read only while nothing is held in memory, which is newer than the file
            if (_extraShiftData == null && File.Exists(_cachePath))
            {
                var json = File.ReadAllText(_cachePath);

                if (!string.IsNullOrEmpty(json))
                {
                    var loadedAppState = JsonConvert.DeserializeObject<AppStateService>(json, WebHelper.jsonSerializerSettings);
                    // Goes through the setter, which copies the loaded entries into this
                    // instance's own list.
                    ExtraShiftData = loadedAppState.ExtraShiftData;

                    return ExtraShiftData.FirstOrDefault(a => a.UniqueId == uniqueId);
                }
            }

            // The getter creates an empty list when nothing was loaded, so a miss yields null
            // rather than an exception.
            return ExtraShiftData.FirstOrDefault(a => a.UniqueId == uniqueId);
        }

        public bool SetCalendar(Appointment[] appointments, bool publishChange)
        {
            // The comparison runs before Appointments is replaced, matching the new set against
            // the old one; passing null clears the list and reports a change.
            var diffChanged = DiffAppointments(appointments, Appointments?.ToArray());
            Appointments = appointments != null ? appointments.ToList() : null;
            // Must follow the replacement so the in-progress shift and the pruning of extra data
            // reflect the new list.
            UpdateCurrentAppointment();

            return diffChanged;
        }

        /// <summary>
        /// Check has any changed in between sets of appointments.
        /// </summary>
        private bool DiffAppointments(Appointment[] appointmentSetA, Appointment[] appointmentSetB)
        {
            // Returns true when either set is null, including when both are null. It also returns
            // true on any serialization failure, so uncertain cases count as changed.
            try
            {
                //If any of the variables is null or count different then return.
                if (appointmentSetA == null || appointmentSetB == null || appointmentSetA.Length != appointmentSetB.Length) return true;

                // Sorting by UniqueId makes order irrelevant: A = {x, y} and B = {y, x} with
                // identical contents serialize to the same JSON and return false, while any
                // differing property value returns true.
                var orderdA = appointmentSetA.OrderBy(a => a.UniqueId);
                var jsonA = JsonConvert.SerializeObject(orderdA);
                var orderdB = appointmentSetB.OrderBy(a => a.UniqueId);
                var jsonB = JsonConvert.SerializeObject(orderdB);
                if (jsonA.Equals(jsonB))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return true;
            }
        }

        /// <summary>
        /// Replaces the first entry with the same UniqueId, or appends one. This changes only
        /// memory; the file is updated only by SaveToFile.
        /// </summary>
        public void SetShiftDataCache(ExtraAppointmentData extraData)
        {
            var cacheShift = ExtraShiftData.FirstOrDefault(a => a.UniqueId == extraData.UniqueId);
            if (cacheShift != null)
            {
                ExtraShiftData.Remove(cacheShift);
            }
            ExtraShiftData.Add(extraData);
        }

        /// <summary>
        /// The shift is swapped only when the appointment already holds a shift with the same
        /// UniqueId. The recompute and the message still happen otherwise, even for a null
        /// appointment.
        /// </summary>
        public void UpdateAppointmentShift(Appointment appointment, Shift shift)
        {
            if (shift != null)
            {
                if (appointment?.Shift != null)
                {
                    if (appointment?.Shift?.UniqueId == shift.UniqueId)
                    {
                        appointment.Shift = shift;
                    }
                }
            }

            UpdateCurrentAppointment();
            WeakReferenceMessenger.Default.Send(new AppointmentChangedMessage(appointment));
        }

        /// <summary>
        /// Example: with in-progress shifts starting at 08:00 and 14:00, the 14:00 one becomes
        /// LatestInProgressShift. Extra data belonging to a shift not in that set, such as a
        /// completed one, is removed.
        /// </summary>
        private void UpdateCurrentAppointment()
        {
            var inProgressShifts = Appointments?
                .Where(a => a?.Shift?.ShiftStatus == ShiftStatus.InProgress)?
                .OrderBy(a => a?.StartTime ?? DateTimeOffset.MinValue);

            LatestInProgressShift = inProgressShifts?.LastOrDefault();

            HashSet<string> shiftIds = new HashSet<string>();
            if (inProgressShifts != null)
            {
                foreach (var id in inProgressShifts.Select(a => a.UniqueId))
                {
                    shiftIds.Add(id);
                }
            }

            // Iterates over a copy because removing from ExtraShiftData inside a foreach over it
            // would throw.
            var shifts = ExtraShiftData?.ToArray();
            if (shifts != null)
            {
                foreach (var sft in shifts)
                {
                    if (!shiftIds.Contains(sft.UniqueId))
                    {
                        ExtraShiftData.Remove(sft);
                    }
                }
            }
        }

        private string GetCachePath(string email)
        {
            // Lowercasing gives "A@x" and "a@x" the same cache file.
            return Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, _hashingService.MD5Hash(email.ToLower()));
        }

        private string _cachePath
        {
            get
            {
                // Null here means no file is read or written; File.Exists returns false for null.
                if (string.IsNullOrWhiteSpace(UserEmail)) return null;

                return GetCachePath(UserEmail);
            }
        }

        [JsonIgnore]
        public string UserEmail
        {
            get
            {
                return _settingService.GetValueOrDefault(CoreSettingConstants.CachedEmailKey, string.Empty);
            }
            set
            {
                _settingService.AddOrUpdateValue(CoreSettingConstants.CachedEmailKey, value);
            }
        }

        /// <summary>
        /// Checks the cache for any given email, independent of the current UserEmail.
        /// </summary>
        public bool IsOfflineModeAvailable(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && File.Exists(GetCachePath(email));
        }

        public void SaveToFile()
        {
            if (string.IsNullOrWhiteSpace(UserEmail)) return;

            // Serializes this whole service and overwrites any previous file for the same email.
            var json = JsonConvert.SerializeObject(this, WebHelper.jsonSerializerSettings);

            File.WriteAllText(_cachePath, json);
        }


        /// <summary>
        /// Mirrors AddAppointments for ShiftAppointments, storing the whole list under the
        /// ShiftAppointments key.
        /// </summary>
        public async void AddShiftAppointments(Appointment[] appointments)
        {
            ShiftAppointments = ShiftAppointments ?? new List<Appointment>();
            ShiftAppointments.AddRange(appointments);
            await _secureStorageService.StoreDataAsync(MessageContants.ShiftAppointments, ShiftAppointments);
        }

        public void LoadFromFile()
        {
            // Resetting first means a missing email, a missing file or a read error leaves an
            // empty state instead of the previous user's data.
            LatestInProgressShift = null;
            // This also makes _extraShiftData non-null, so GetShiftDataCache no longer rereads the
            // file afterwards.
            ExtraShiftData = new List<ExtraAppointmentData>();
            LastestEndShiftFeedbackDate = null;
            Appointments = null;

            if (string.IsNullOrWhiteSpace(UserEmail)) return;

            if (File.Exists(_cachePath))
            {
                try
                {
                    var json = File.ReadAllText(_cachePath);

                    if (!string.IsNullOrEmpty(json))
                    {
                        var loadedAppState = JsonConvert.DeserializeObject<AppStateService>(json, WebHelper.jsonSerializerSettings);
                        Appointments = loadedAppState.Appointments;
                        LatestInProgressShift = loadedAppState.LatestInProgressShift;
                        ExtraShiftData = loadedAppState.ExtraShiftData;
                        LastestEndShiftFeedbackDate = loadedAppState.LastestEndShiftFeedbackDate;
                    }
                }
                catch (Exception ex)
                {
                    // The error is only logged; the state stays as reset above because the
                    // assignments come after deserialization succeeds.
                    Console.WriteLine("Error reading file: " + ex.Message);
                }
            }
        }
    }
}
