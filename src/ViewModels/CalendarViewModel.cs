/*
 * Builds the calendar screen's data by turning appointments read from the app state service into
 * Meeting items. Events holds one representative per colour per day for the scheduler, and
 * EventsSelected holds all of them. Selecting a date collapses the scheduler to one week and fills
 * CvItems with that day's meetings. Messenger messages trigger a full reload or switch between
 * one-week and six-week layouts, with height and visible-week count kept paired: 400 with 6 weeks,
 * 150 with 1 week.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.AppState;
using Syncfusion.Maui.Scheduler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

namespace ValviRel.Mobile.ViewModels
{
    public partial class CalendarViewModel : BaseViewModel
    {
        private IAPIService _apiService;
        private IAppStateService _appStateService;

        private ICalendarBehaviour calendarBehaviour;

        private readonly IAlertService _alertService;

        public ObservableCollection<Appointment> Appointments { get; set; }
        /// <summary>
        /// Static, so the latest loaded copy is shared by every CalendarViewModel instance and can
        /// be read without one.
        /// </summary>
        public static ObservableCollection<Appointment> AppointmentsData { get; set; }

        /// <summary>
        /// Per-day summary for the scheduler, holding one meeting per distinct Background per date,
        /// built in LoadCalendarEvents.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Meeting> events;
        /// <summary>
        /// Every meeting built from the loaded appointments, the source CvItems is filtered from.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Meeting> eventsSelected;
        /// <summary>
        /// Meetings of the currently selected date, shown while CvItemsVisibility is true.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Meeting> cvItems;

        [ObservableProperty]
        private DateTime selectedDate;
        [ObservableProperty]
        private SchedulerView viewCalendar;
        [ObservableProperty]
        private decimal schedularHeight;
        /// <summary>
        /// 6 means the month layout and 1 the single-week layout; the messenger handler tests these
        /// exact values.
        /// </summary>
        [ObservableProperty]
        private decimal numberOfVisibleWeek = 6;
        [ObservableProperty]
        private bool cvItemsVisibility;

        #region Calendar Init

        public CalendarViewModel(IAPIService apiService, IAlertService alertService, IAppStateService appStateService)
        {
            _appStateService = appStateService;
            _apiService = apiService;
            _alertService = alertService;
            
                            // Loads data before the messenger handlers are registered, so the
                            // first population comes from this call and not from a message.
                            LoadCalendarDetails();
                            Title = "Calendar";
                            // Assigns the generated property's backing field, so no change
                            // notification is raised for this initial value.
                            schedularHeight = 400;

            
            // Only the "UpdateList" payload triggers a reload; other values are ignored.
            WeakReferenceMessenger.Default.Register<AppointmentsRefreshedMessage>(this, (r, m) =>
            {
                if (m.Value == "UpdateList")
                    ReloadAllAppointments();
            });

            // WeekView switches to one week only from the six-week layout, and any other value
            // returns to the month layout only from the one-week layout, so repeated messages
            // cause no extra resets.
            WeakReferenceMessenger.Default.Register<CalendarViewMessageSerivce>(this, (r, m) =>
            {
                if (m.Value is "WeekView")
                {
                    if (NumberOfVisibleWeek==6)
                    {
                        ResetDayCalendar();
                    }             
                }
                else
                {
                    if (NumberOfVisibleWeek == 1)
                    {
                        ResetMonthCalendar();
                    }
                }
            });

        }

        /// <summary>
        /// Restores the month-layout size without clearing the selection or CvItems, unlike
        /// ResetMonthCalendar.
        /// </summary>
        public void ResetCalendar()
        {
            SchedularHeight = 400;
            NumberOfVisibleWeek = 6;
        }

        /// <summary>
        /// used when WeekView is initialized
        /// </summary>
        public void ResetDayCalendar()
        {
            SchedularHeight = 150;
            NumberOfVisibleWeek = 1;

        }

        /// <summary>
        /// used when MonthView is initialized
        /// </summary>
        public void ResetMonthCalendar()
        {
            try
            {
                SchedularHeight = 400;
                NumberOfVisibleWeek = 6;
                CvItemsVisibility = false;

                // DateTime.MinValue marks no selection, and SelectionChanged makes no change for
                // it.
                SelectedDate = DateTime.MinValue;
                if (CvItems != null)
                    CvItems.Clear();
            }
            catch (Exception)
            {
            }
        }



    

        /// <summary>
        /// Contains no await, so it runs synchronously to completion; it replaces Appointments and
        /// AppointmentsData with new collections instead of modifying the existing ones.
        /// </summary>
        public async void LoadCalendarDetails()
        {
            var defaultOldestAppointmentDate = BehaviourConstants.OldestAppointmentDate;
            var defaultNewestAppointmentDate = BehaviourConstants.NewestAppointmentDate;
          
            // Requests every appointment, unfiltered, between the oldest and newest dates set in
            // BehaviourConstants.
            var appointmentsTemp = _appStateService.GetCalendar
                        (defaultOldestAppointmentDate, defaultNewestAppointmentDate, CalendarFilterBy.All).ToObservableCollection();

            if (appointmentsTemp != null)
            {
                Appointments = appointmentsTemp.ToObservableCollection();
                AppointmentsData = appointmentsTemp.ToObservableCollection();
                LoadCalendarEvents(appointmentsTemp);
            }

        }

        #endregion Calendar Init
        /// <summary>
        /// Turns each appointment into a Meeting; one that is neither shift nor holiday still
        /// yields a Meeting with only Appointment and default values set. A null argument leaves
        /// Events and EventsSelected unchanged.
        /// </summary>
        private void LoadCalendarEvents(ObservableCollection<Appointment>? appointments)
        {
            if (appointments != null)
            {

                var allMeetings = new ObservableCollection<Meeting>();


                foreach (var appointment in appointments)
                {

                    var currentMeeting = new Meeting();

                    if (appointment.IsShift)
                    {
                        currentMeeting.From = DateTimeHelpers.GetUKDateTime(appointment.Shift.StartTime).DateTime;
                        // Meetings last one hour, but one starting in the 23:00 hour is cut to the
                        // last tick of its day, e.g. 23:30 ends at 23:59:59.9999999, so From and
                        // To share a date as SelectionChanged requires.
                        currentMeeting.To = currentMeeting.From.Hour < 23 ? currentMeeting.From.AddHours(1) : currentMeeting.From.Date.AddDays(1).AddTicks(-1);
                        currentMeeting.EventName = appointment.SiteName;
                        currentMeeting.AddressLine1 = appointment.AddressLine1;
                        currentMeeting.AddressLine2 = appointment.AddressLine2;
                        currentMeeting.PostCode = appointment.PostCode;
                        currentMeeting.Status = appointment.Shift.StatusText;
                        // Background takes the shift's IndicatorColour and IndicatorColour takes
                        // its FrameColour; Background is also the grouping key for Events.
                        currentMeeting.Background = appointment.Shift.IndicatorColour;
                        currentMeeting.IndicatorColour = appointment.Shift.FrameColour;
                        currentMeeting.ShiftHours = appointment.ShiftHours;
                        currentMeeting.Duration = appointment.Duration;
                        currentMeeting.TextColor = Colors.White;
                        currentMeeting.ShowShiftHours = appointment.ShowShiftHours;
                        currentMeeting.ShowControlRoomNumber = appointment.ShowControlRoomNumber;
                        currentMeeting.IsShift = appointment.IsShift;
                    }
                    else if (appointment.IsHoliday)
                    {
                        currentMeeting.From = DateTimeHelpers.GetUKDateTime(appointment.Holiday.StartTime).DateTime;
                        currentMeeting.To = currentMeeting.From.Hour < 23 ? currentMeeting.From.AddHours(1) : currentMeeting.From.Date.AddDays(1).AddTicks(-1);
                        currentMeeting.EventName = appointment.Holiday.StatusText;
                        currentMeeting.Background = new SolidColorBrush((Color)Application.Current.Resources["HolidayColour"]);
                        currentMeeting.IndicatorColour = (Color)Application.Current.Resources["HolidayColour"];
                        currentMeeting.ShiftHours = appointment.Holiday.HolidayHours;
                        currentMeeting.ShowShiftHours = true;
                        currentMeeting.AddressLine2 = appointment.AddressLine2;
                        currentMeeting.Status = appointment.Holiday.HolidayStatus.ToString();
                        currentMeeting.TextColor = Colors.White;
                        currentMeeting.IsHoliday = appointment.IsHoliday;
                    }

                    currentMeeting.Appointment = appointment;

                    allMeetings.Add(currentMeeting);
                }

                EventsSelected = allMeetings;

                // Groups by the calendar date of From, so dates with no meetings produce no group.
                var groupedMeetingDates = allMeetings.GroupBy(m => m.From.Date)
                    .Select(g => new { Key = g.Key, Meetings = g.ToList() }).ToList();

                var allMeetingsFormatted = new ObservableCollection<Meeting>();

                foreach (var meetingDate in groupedMeetingDates)
                {
                    // Within a date, meetings sharing a Background form one group, ordered largest
                    // first, and the first meeting of each group is kept. E.g. three meetings with
                    // brush A and one with brush B give A's first meeting, then B's.
                    var distinctStatuses =
                        meetingDate.Meetings.GroupBy(m => m.Background).OrderByDescending(g => g.Count()).ToList();

                    foreach (var statusGroup in distinctStatuses)
                    {
                        allMeetingsFormatted.Add(statusGroup.First());
                    }
                }

                Events = allMeetingsFormatted;
            }
        }

        [RelayCommand]
        public async Task SelectionChanged()
        {
            if (SelectedDate != DateTime.MinValue)
            {
                CvItemsVisibility = true;

                // Switches to the one-week layout while the day's list is shown.
                SchedularHeight = 150;
                NumberOfVisibleWeek = 1;


                // Keeps only meetings whose start and end both fall on the selected date.
                CvItems = EventsSelected.Where(X => X.From.Date == SelectedDate.Date &&
                            X.To.Date == SelectedDate.Date).ToObservableCollection();
            }

        }

        [RelayCommand]
        public async Task RequestBtn()
        {
            // Passes the selected date, DateTime.MinValue when nothing is selected, to
            // RequestHolidayView under the "SelectedDate" key.
            var navigationParameter = new Dictionary<string, object>
            {
                { "SelectedDate", SelectedDate }
            };

            await Shell.Current.GoToAsync(nameof(RequestHolidayView), navigationParameter);
        }

        private void ReloadAllAppointments()
        {
            // Runs on the main thread so the bound collections are replaced there;
            // SelectionChanged then rebuilds CvItems from the new EventsSelected for the current
            // selection.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                LoadCalendarDetails();
                await SelectionChanged();
            });
        }

    }
}
