/*
 * Lets the user choose a holiday date range, shows how many days in it have shifts, and sends the
 * request to the API. Navigation supplies SelectedDate, and OnAppearing copies it into both ends
 * of the range before building the summary. The submit command checks that the device is online
 * and the dates are in order, then sends whole days to the API. On success it adds the returned
 * holidays to app state and broadcasts a refresh; otherwise it re-authorises the user or shows an
 * error.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace ValviRel.Mobile.ViewModels
{
    public partial class RequestHolidayViewModel : BaseViewModel, IQueryAttributable
    {
        IAPIService _apiService;
        IAppStateService _appStateService;
        IAlertService _alertService;

        [ObservableProperty]
        string summary;

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The query must hold a DateTime under "SelectedDate": a missing key throws
            // KeyNotFoundException and any other type throws InvalidCastException. SelectedDate is
            // a plain property, so the change is raised by hand.
            SelectedDate = (DateTime)query["SelectedDate"];
            OnPropertyChanged(nameof(SelectedDate));
        }

        public DateTime SelectedDate { get; private set; }

        [ObservableProperty]
        DateTime _startDate = DateTime.Now;

        [ObservableProperty]
        DateTime _endDate = DateTime.Now;

        public RequestHolidayViewModel(IAPIService apiService, IAppStateService appStateService, IAlertService alertService)
        {
            _apiService = apiService;
            _appStateService = appStateService;
            _alertService = alertService;
        }

        public void OnAppearing()
        {
            // A default value means no date was passed, so the range keeps the DateTime.Now set at
            // construction.
            if (SelectedDate != default)
            {
                StartDate = SelectedDate;
                EndDate = SelectedDate;
            }

            Summary = SummaryData();
        }

        public string SummaryData()
        {
            var summary = string.Format(CoreStringResources.RequestHoliday_Summary, StartDate.ToString("d"), EndDate.ToString("d"));

            // Fetches shifts from a window one day wider on each side, keeps those starting inside
            // the range, and counts distinct start dates. For example, with a range of 3rd–5th,
            // two shifts on the 3rd and one on the 5th give 2.
            var days = _appStateService.GetCalendar(
                    new DateTimeOffset(StartDate.AddDays(-1)), new DateTimeOffset(EndDate.AddDays(1)),
                    CalendarFilterBy.Shifts).Where(s => s.StartTime.Date >= StartDate.Date && s.StartTime.Date <= EndDate)
                        .GroupBy(s => s.StartTime.Date).Select(g => (g.Key)).Count();

            return $"{summary}\r\n{CoreStringResources.RequestHoliday_SummaryDays}: {days}";
        }

        [RelayCommand]
        async Task SubmitFunction()
        {
            if (await AlertIfOfflineAsync())
                return;

            // A reversed range is rejected before the loading dialog is shown or the API is
            // called.
            if (StartDate > EndDate)
            {
                await _alertService.ShowAlertAsync("", CoreStringResources.RequestHoliday_EndDate_Before_StartDate, CoreStringResources.Alert_Button_OK);
                return;
            }

            HttpResult<Models.Response.CreateHolidayResponseSet> response;
            IProgressDialog loading = UserDialogs.Instance.Loading(CoreStringResources.Loading_RequestHoliday);
             
            try
            {
                using var CTS = CTSHelper.CreateCts();

                var dateFrom = StartDate.Date;
                var dateTo = EndDate.Date;

                // Sends whole days, so 3rd–5th becomes 3rd 00:00:00 to 5th 23:59:59 in UK time.
                var startDate = DateTimeHelpers.GetUKDateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day, 0, 0, 0);
                var endDate = DateTimeHelpers.GetUKDateTime(dateTo.Year, dateTo.Month, dateTo.Day, 23, 59, 59);
               
                response = await _apiService.CreateHolidayAsync(startDate, endDate, null, cancellationToken: CTS.Token);
            }
            finally
            {
                // Runs even if the API call throws, so the loading dialog is always closed.
                loading?.Dispose();
            }

            // Success needs both a completed call and a response header whose Error is false; any
            // other outcome goes to the error branch.
            if (response?.IsCompleted == true && response.Response?.ResponseHeader?.Error == false)
            {
                await _alertService.ShowAlertAsync("", CoreStringResources.RequestHoliday_Success_AlertMessage, CoreStringResources.Alert_Button_OK);

                await Shell.Current.GoToAsync("..");

                // Each returned holiday becomes an Appointment in app state, and listeners are
                // then told to reload their lists. A null result skips both steps.
                var appStateAppts = response.Response?.HolidayResult?.Select(h => new Appointment(h, null, null)).ToArray();
                if (appStateAppts != null)
                {
                    _appStateService.AddAppointments(appStateAppts);
                    _ = WeakReferenceMessenger.Default.Send(new AppointmentsRefreshedMessage("UpdateList"));
                }
            }
            else
            {
                if (response.IsUnauthorised(_apiService))
                {
                    await ReAuthoriseUserAsync();
                    return;
                }

                var title = "";

                if (await AlertIfOfflinePostFailAsync(title))
                    return;

                var message = new ErrorMessageHelper().HttpErrorMessage<Models.Response.CreateHolidayResponseSet>(response, ErrorMessageHelper.ModuleType.Holiday);
                // Falls back to the generic failure text when the helper finds no specific
                // message.
                if (string.IsNullOrWhiteSpace(message))
                    message = CoreStringResources.RequestHoliday_Failed_AlertMessage;

                await _alertService.ShowAlertAsync(title, message, CoreStringResources.Alert_Button_OK);
            }
        }
    }
}
