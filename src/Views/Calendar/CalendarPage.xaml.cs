/*
 * Code-behind for a calendar page: it binds the injected view model, reloads it when a "Calendar"
 * message arrives on the default weak-reference messenger, and retitles the page whenever the
 * scheduler's visible dates change, based on how many weeks the month view shows.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.ViewModels;
using ValviRel.Services.Common;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Scheduler;

namespace ValviRel.Mobile.Views.Calendar
{
    public partial class CalendarPage : ContentPage
    {
        private CalendarViewModel calendarViewModel;

        public CalendarPage(CalendarViewModel calendarViewModel)
        {
            InitializeComponent();
            BindingContext = calendarViewModel;
            this.calendarViewModel = calendarViewModel;

            // The lambda uses the constructor parameter, not the field.
            WeakReferenceMessenger.Default.Register<MessageService>(this, async (r, m) =>
            {
                if (m.Value == "Calendar")
                {
                    calendarViewModel.LoadCalendarDetails();
                    // The month reset runs only when CvItems is non-null after loading.
                    if (calendarViewModel.CvItems != null)
                    {
                        calendarViewModel.ResetMonthCalendar();
                    }
                }
            });
        }

        private void eve_main_ViewChanged(object sender, SchedulerViewChangedEventArgs e)
        {
            // Any other week count leaves the title and icon unchanged.
            if (eve_main.MonthView.NumberOfVisibleWeeks == 6)
            {
                // The seventh visible date is used because the first date in a six-week grid can
                // fall in the previous month.
                string monthTitle = e.NewVisibleDates[6].ToString("MMMM yyyy");
                Title = monthTitle;
                IconImageSource = "calendartab.png";
                return;
            }

            if (eve_main.MonthView.NumberOfVisibleWeeks == 1)
            {
                DateTime firstDate = e.NewVisibleDates.First();
                DateTime lastDate = e.NewVisibleDates.Last();
                string firstMonth = firstDate.ToString("MMMM yyyy");
                string lastMonth = lastDate.ToString("MMMM yyyy");
                // A week from Jan 29 to Feb 4, 2024 gives "Jan - Feb 2024", and a year-spanning
                // week shows only the later year.
                if (firstMonth == lastMonth)
                {
                    Title = firstMonth;
                }
                else
                {
                    Title = $"{firstDate:MMM} - {lastDate:MMM yyyy}";
                }
                IconImageSource = "calendartab.png";
            }
        }

        private async void cv_main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
