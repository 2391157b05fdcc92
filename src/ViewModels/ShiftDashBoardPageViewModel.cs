/*
 * Builds the shift dashboard's tab view and refreshes its calendar data. At construction, SetItems
 * resolves five pages from the app's service provider. It moves each page's Content and
 * BindingContext into a new tab item and fills Items in a fixed order: shift list, calendar,
 * summary, announcements, settings. Shell navigation passes a UniqueId in through
 * ApplyQueryAttributes. ReloadDataAsync asks the calendar behaviour to update, optionally behind a
 * loading dialog, and shows an alert when the result reports failure.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.Views.Announcement;
using ValviRel.Mobile.Views.Calendar;
using ValviRel.Mobile.Views.Calendar.ShiftInProgress;
using ValviRel.Mobile.Views.Setting;
using ValviRel.Mobile.Views.Summary;
using Microsoft.Extensions.DependencyInjection;
using static ValviRel.Behaviours.CalendarBehaviour.CalendarBehaviour;

namespace ValviRel.Mobile.ViewModels
{
    public partial class ShiftDashBoardPageViewModel : BaseViewModel, IQueryAttributable
    {


        readonly ICalendarBehaviour _calendarBehaviour;
        readonly IAPIService _apiService;
        readonly IAlertService _alertService;

        /// <summary>
        /// The generated Items property raises change notification when SetItems replaces the
        /// collection, so a bound tab view picks up the new set.
        /// </summary>
        [ObservableProperty]
        public Syncfusion.Maui.TabView.TabItemCollection items;

        /// <summary>
        /// This is not injected. SetItems fills it from the platform application's container, and
        /// every tab page is resolved from it.
        /// </summary>
        [ObservableProperty]
        IServiceProvider serviceProvider;

        /// <summary>
        /// Throws KeyNotFoundException if the query has no "UniqueId" entry, and
        /// NullReferenceException if that entry is null.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            UniqueId = query["UniqueId"].ToString();
            OnPropertyChanged("UniqueId");
        }

        string UniqueId;

        public ShiftDashBoardPageViewModel(ICalendarBehaviour calendarBehaviour, IAPIService apiService, IAlertService alertService)
        {
            _calendarBehaviour = calendarBehaviour;
            _apiService = apiService;
            _alertService = alertService;
            // Tabs are built during construction, so IPlatformApplication.Current and the
            // application resources must already be available by then.
            SetItems();
        }

        internal void SetItems()
        {
            ServiceProvider = IPlatformApplication.Current.Services;
            // Throws if the "ZalvaraPurple" resource is missing or is not a Color. Every tab uses
            // this same background.
            Color tabBackgroundColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["ZalvaraPurple"];

            Items = new Syncfusion.Maui.TabView.TabItemCollection();

            // GetService returns null for an unregistered type, and each as-cast returns null on a
            // type mismatch. Either case makes the Content access below throw
            // NullReferenceException.
            var myshiftlist = ServiceProvider.GetService(typeof(ShiftInProgressPage)) as ShiftInProgressPage;
            var calendarTabs = ServiceProvider.GetService(typeof(CalendarPage)) as CalendarPage;
            var summaryTabs = ServiceProvider.GetService(typeof(SummaryViewPage)) as SummaryViewPage;
            var announcementTabs = ServiceProvider.GetService(typeof(FeedView)) as FeedView;
            var settingTabs = ServiceProvider.GetService(typeof(SettingPage)) as SettingPage;

            // The header is empty, so each tab is identified only by its image.
            var MyShiftListTabItem = new Syncfusion.Maui.TabView.SfTabItem
            {
                Content = myshiftlist.Content,
                Header = "",
                ImageSource = "shiftlist.png",
                BackgroundColor = tabBackgroundColor,
                TextColor = Colors.White,
            };

            // Once the content sits in the tab instead of its page, it no longer inherits the
            // page's BindingContext. It is set explicitly so its bindings keep pointing at the
            // page's view model.
            MyShiftListTabItem.Content.BindingContext = myshiftlist.BindingContext;

            var calendarTabItem = new Syncfusion.Maui.TabView.SfTabItem
            {
                Content = calendarTabs.Content,
                Header = "",
                ImageSource = "calendartab.png",
                BackgroundColor = tabBackgroundColor,
                TextColor = Colors.White,
            };

            calendarTabItem.Content.BindingContext = calendarTabs.BindingContext;

            var summaryTabItem = new Syncfusion.Maui.TabView.SfTabItem
            {
                Content = summaryTabs.Content,
                Header = "",
                ImageSource = "summary.png",
                BackgroundColor = tabBackgroundColor,
                TextColor = Colors.White,
            };

            summaryTabItem.Content.BindingContext = summaryTabs.BindingContext;

            var announcementTabItem = new Syncfusion.Maui.TabView.SfTabItem
            {
                Content = announcementTabs.Content,
                Header = "",
                ImageSource = "announcements.png",
                BackgroundColor = tabBackgroundColor,
                TextColor = Colors.White,
            };

            announcementTabItem.Content.BindingContext = announcementTabs.BindingContext;

            var settingTabsItem = new Syncfusion.Maui.TabView.SfTabItem
            {
                Content = settingTabs.Content,
                Header = "",
                ImageSource = "settingstabicon.png",
                BackgroundColor = tabBackgroundColor,
                TextColor = Colors.White,
            };

            settingTabsItem.Content.BindingContext = settingTabs.BindingContext;

            // The order of these calls sets the tab order: index 0 is the shift list and index 4
            // is settings.
            Items.Add(MyShiftListTabItem);
            Items.Add(calendarTabItem);
            Items.Add(summaryTabItem);
            Items.Add(announcementTabItem);
            Items.Add(settingTabsItem);
        }

        /// <summary>
        /// Both branches make the same UpdateAsync call. They differ only in whether a loading
        /// dialog is shown during it.
        /// </summary>
        public async Task<CalendarRecacheResult> DownloadAndRecacheCalendarAsync(bool showLoading)
        {
            CalendarRecacheResult result;

            if (showLoading)
            {
                // The using disposes the dialog when the awaited update completes or throws, so
                // the dialog never outlives the call.
                using (UserDialogs.Instance.Loading(CoreStringResources.Loading_RefreshingData))
                {
                    result = await _calendarBehaviour.UpdateAsync();
                }
            }
            else
            {
                result = await _calendarBehaviour.UpdateAsync();

            }

            return result;
        }

        public async Task ReloadDataAsync(bool showLoading)
        {
            var result = await DownloadAndRecacheCalendarAsync(showLoading);
            // Only Success is checked, and a failure produces a single OK alert. Exceptions thrown
            // by UpdateAsync are not caught and reach the caller.
            if (!result.Success)
                await _alertService.ShowAlertAsync(CoreStringResources.DataRefresh_Failed_AlertTitle,
                                                    CoreStringResources.DataRefresh_Failed_AlertMessage,
                                                    CoreStringResources.Alert_Button_OK);
        }
    }
}
