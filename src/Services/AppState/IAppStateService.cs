/*
 * App state beyond the shared login state: the appointment calendar, the latest in-progress shift,
 * per-appointment extra data and login email history. EndShiftBehaviour reads the extra shift data
 * (note and feedback) by appointment UniqueId, treating it as possibly null. After a successful
 * book off, it hands the returned shift to UpdateAppointmentShift.
 */
using Acr.UserDialogs;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.Messages;
using System;
using System.Collections;

namespace ValviRel.Mobile.Services.AppState;

public interface IAppStateService : ISharedAppState
{
    public IEnumerable<Appointment> GetCalendar(DateTimeOffset startTimeUtc, DateTimeOffset endTimeUtc, CalendarFilterBy filterBy);
    public bool SetCalendar(Appointment[] appointments, bool publishChange);
    public void AddAppointments(Appointment[] appointments);
    public void AddShiftAppointments(Appointment[] appointments);
    public DateTime? LastestEndShiftFeedbackDate { get; set; }
    public void UpdateAppointmentShift(Appointment appointment, Shift shift);
    public List<Appointment> Appointments { get; }
    public Appointment LatestInProgressShift {  get; }
    public ExtraAppointmentData GetShiftDataCache(string uniqueId);
    public void SetShiftDataCache(ExtraAppointmentData extraData);
    public List<string> LoginEmailHistory { get; }
}
