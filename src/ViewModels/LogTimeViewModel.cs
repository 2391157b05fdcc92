/*
 * Builds the log-time shift list from the appointments held in app state, as one flat collection
 * mixing header and shift item view models. The list is rebuilt from scratch on construction, on a
 * MessageService message whose value is "LogTime" and on every AppointmentsRefreshedMessage. The
 * refresh commands first fetch the calendar again through the calendar behaviour and return to
 * login when the API reports the session as unauthorised.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Services.Common;

namespace ValviRel.ViewModels
{
    /// <summary>
    /// The shift list: today's and upcoming shifts, then missed, then completed ones, each under
    /// its header.
    /// </summary>
    public partial class LogTimeViewModel : BaseViewModel
    {
        readonly IAppStateService _appStateService;
        readonly ICalendarBehaviour _calendarBehaviour;

        /// <summary>
        /// Setting Shifts also raises change notices for the two availability flags, which are
        /// derived from its count.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShiftsAvailable), nameof(NoShiftsAvailable))]
        private ObservableCollection<object> shifts = new();

        [ObservableProperty]
        private bool isRefreshing;

        public bool ShiftsAvailable => Shifts.Count > 0;

        public bool NoShiftsAvailable => !ShiftsAvailable;

        public LogTimeViewModel(IAppStateService appStateService, ICalendarBehaviour calendarBehaviour)
        {
            _appStateService = appStateService;
            _calendarBehaviour = calendarBehaviour;

            // Inside a tab the page's OnAppearing never runs, so the list loads here and again
            // when the tab is shown or the appointments change.
            LoadShifts();
            WeakReferenceMessenger.Default.Register<LogTimeViewModel, MessageService>(this, (r, m) =>
            {
                if (m.Value == "LogTime")
                    LoadShifts();
            });
            WeakReferenceMessenger.Default.Register<LogTimeViewModel, AppointmentsRefreshedMessage>(this, (r, m) => LoadShifts());
        }

        public void LoadShifts()
        {
            // Only appointments that are shifts and carry shift data are kept, so the filters
            // below read a.Shift without null checks.
            var appointments = (_appStateService.Appointments ?? new List<Appointment>()).Where(a => a.IsShift && a.Shift != null).ToList();
            var items = new ObservableCollection<object>();
            // Shifts neither missed nor completed form the first group, soonest first; the other
            // two groups list latest first, and a shift flagged both missed and completed appears
            // in both.
            AddGroup(items, CoreStringResources.LogTime_Header_Today, appointments.Where(a => !a.Shift.IsMissed && !a.Shift.IsCompleted).OrderBy(a => a.StartTime));
            AddGroup(items, CoreStringResources.LogTime_Header_MissedShifts, appointments.Where(a => a.Shift.IsMissed).OrderByDescending(a => a.StartTime));
            AddGroup(items, CoreStringResources.LogTime_Header_CompletedShifts, appointments.Where(a => a.Shift.IsCompleted).OrderByDescending(a => a.StartTime));
            Shifts = items;
        }

        private static void AddGroup(ObservableCollection<object> items, string header, IEnumerable<Appointment> appointments)
        {
            // An empty group adds no header, so with no shifts at all the collection stays empty
            // and NoShiftsAvailable is true.
            if (!appointments.Any())
                return;
            items.Add(new ShiftItemHeaderViewModel(header));
            foreach (var appointment in appointments)
                items.Add(new ShiftItemViewModel(appointment));
        }

        [RelayCommand]
        async Task RefreshCV()
        {
            IsRefreshing = true;
            var result = await _calendarBehaviour.UpdateAsync();
            LoadShifts();
            // The list is rebuilt whether or not the update succeeded, from whatever appointments
            // app state now holds.
            IsRefreshing = false;
            if (result.ApiResponse.IsUnauthorised(null))
                await ReAuthoriseUserAsync();
        }

        [RelayCommand]
        async Task RefreshAndShowBusy()
        {
            using (UserDialogs.Instance.Loading(CoreStringResources.Loading_RefreshingData))
                await RefreshCV();
        }
    }
}
