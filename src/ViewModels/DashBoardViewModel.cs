/*
 * Builds the dashboard's five tabs from pages resolved out of the app's service provider, and
 * swaps tab content in response to messages. Each tab shows a page's Content with that page's
 * binding context. A "ShiftInNavigation" message replaces the shift-list or calendar tab with a
 * shift-in-progress page, and "DetailsPageNavigation" replaces the announcements tab with a
 * details page. Backbutton, invoked by the back command or a "BackAction" message, puts the
 * original page back. The view model also refreshes the cached calendar through the calendar
 * behaviour, with an optional loading dialog and an alert on failure.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Models;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.Firebase;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Mobile.Views.Announcement;
using ValviRel.Mobile.Views.Calendar;
using ValviRel.Mobile.Views.Calendar.ShiftInProgress;
using ValviRel.Mobile.Views.LogTime;
using ValviRel.Mobile.Views.Setting;
using ValviRel.Mobile.Views.Summary;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Maui.TabView;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ValviRel.Mobile.ViewModels
{
    public partial class DashBoardViewModel : BaseViewModel
    {
        private ICalendarBehaviour _calendarBehaviour;
        private readonly IAPIService _apiService;
        private readonly IAlertService _alertService;
        private readonly IFirebaseCrashlyticsService firebaseCrashlyticsService;
        private readonly IFirebaseAnalyticsService firebaseAnalyticsService;  


        /// <summary>
        /// Tabs shown by the dashboard; SetItems adds them in a fixed order, so positions 0 to 4
        /// are shift list, calendar, summary, announcements and settings.
        /// </summary>
        [ObservableProperty]
        public TabItemCollection items;

        /// <summary>
        /// Position of the tab the user is on; the message handlers and Backbutton act only for 0,
        /// 1 and 3.
        /// </summary>
        [ObservableProperty]
        private decimal selectedIndex;

        /// <summary>
        /// Kept after SetItems so Backbutton can resolve the list, calendar and feed pages again
        /// when restoring a tab.
        /// </summary>
        [ObservableProperty]
        private IServiceProvider serviceProvider;

        [ObservableProperty]
        private bool backbuttonVisible;

        [ObservableProperty]
        private bool actionVisible;

        [ObservableProperty]
        private bool isOnSiteTabShift;

        [ObservableProperty]
        private bool isOnSiteTabCalendar;

        [ObservableProperty]
        private string actionImage;

        /// <summary>
        /// Set to "OnSiteTabShift", "OnSiteTabCalendar" or "AnnouncementTab" when a tab's content
        /// is swapped; Backbutton does not reset it.
        /// </summary>
        [ObservableProperty]
        private string currentTab;

        [ObservableProperty]
        private bool isAnnouncementTab;

        /// <summary>
        /// Pages whose Content is placed into the tabs; the fields keep the pages so their Content
        /// and BindingContext can be reused when a tab is swapped back.
        /// </summary>
        LogTimePage logTimePage;

        CalendarPage calendarPage;

        SummaryViewPage summaryView;

        FeedView feedView;

        SettingPage settings;

        ShiftInProgressPage shiftInProgressPage;

        /// <summary>
        /// Second reference to a shift-in-progress page, used only by the calendar tab; whether it
        /// is the same object as shiftInProgressPage depends on how the page is registered.
        /// </summary>
        ShiftInProgressPage shiftInProgressPageCalendar;

        FeedDetails feedDetails;

        public DashBoardViewModel(ICalendarBehaviour calendarBehaviour, IAPIService apiService, IAlertService alertService, IFirebaseCrashlyticsService firebaseCrashlyticsService, IFirebaseAnalyticsService firebaseAnalyticsService)
        {
            _calendarBehaviour = calendarBehaviour;
            _apiService = apiService;
            _alertService = alertService;
            this.firebaseCrashlyticsService = firebaseCrashlyticsService;
            this.firebaseAnalyticsService = firebaseAnalyticsService;
            // Tabs are built before the title is set; "Shift List" matches tab 0, which SetItems
            // fills with the log-time page.
            SetItems();
            Title = "Shift List";

            // Registered per instance through weak references; only the value "BackAction"
            // triggers Backbutton, and any other value is ignored.
            WeakReferenceMessenger.Default.Register<DashBoardViewModel, DashBoardMessageService>(this, (r, m) =>
            {
                if (m.Value == "BackAction")
                {
                    Backbutton();
                }
            });
        }

        internal void SetItems()
        {
            try
            {
                ServiceProvider = IPlatformApplication.Current.Services;
                // Reading this resource or resolving any page below can throw; the catch logs it
                // and leaves Items empty, partly filled or null, and the later Items[n] lookups
                // then throw into their own catch blocks.
                Microsoft.Maui.Graphics.Color tabBackgroundColor = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ZalvaraPurple"];
                Items = new TabItemCollection()
                {
                };
                logTimePage = ServiceProvider.GetService(typeof(LogTimePage)) as LogTimePage;
                shiftInProgressPage = ServiceProvider.GetService(typeof(ShiftInProgressPage)) as ShiftInProgressPage;
                shiftInProgressPageCalendar = ServiceProvider.GetService(typeof(ShiftInProgressPage)) as ShiftInProgressPage;
                calendarPage = ServiceProvider.GetService(typeof(CalendarPage)) as CalendarPage;
                summaryView = ServiceProvider.GetService(typeof(SummaryViewPage)) as SummaryViewPage;
                feedView = ServiceProvider.GetService(typeof(FeedView)) as FeedView;
                settings = ServiceProvider.GetService(typeof(SettingPage)) as SettingPage;
                feedDetails = ServiceProvider.GetService(typeof(FeedDetails)) as FeedDetails;

                // The tab shows the page's Content, not the page itself. Its binding context is
                // set explicitly so that it stays bound to the page's view model instead of
                // inheriting one from the tab.
                SfTabItem shiftListTab = new SfTabItem { Content = logTimePage.Content, Header = "",ImageSource="shiftlist.png",BackgroundColor=tabBackgroundColor,TextColor=Colors.White};
                shiftListTab.Content.BindingContext = logTimePage.BindingContext;

                SfTabItem calendarTab = new SfTabItem { Content = calendarPage.Content, Header = "" ,ImageSource="calendartab.png",BackgroundColor = tabBackgroundColor, TextColor = Colors.White };
                calendarTab.Content.BindingContext = calendarPage.BindingContext;

                SfTabItem summaryTab = new SfTabItem { Content = summaryView.Content, Header = "",ImageSource= "summary.png", BackgroundColor = tabBackgroundColor, TextColor = Colors.White };
                summaryTab.Content.BindingContext = summaryView.BindingContext;

                SfTabItem announcementTab = new SfTabItem { Content = feedView.Content, Header = "", ImageSource = "announcements.png", BackgroundColor = tabBackgroundColor, TextColor = Colors.White };
                announcementTab.Content.BindingContext = feedView.BindingContext;

                SfTabItem settingsTab = new SfTabItem { Content = settings.Content, Header = "",ImageSource= "settingstabicon.png", BackgroundColor = tabBackgroundColor, TextColor = Colors.White };
                settingsTab.Content.BindingContext = settings.BindingContext;

                // The order of these adds fixes the indices 0, 1 and 3 that the message handler
                // and Backbutton test against SelectedIndex.
                Items.Add(shiftListTab);
                Items.Add(calendarTab);
                Items.Add(summaryTab);
                Items.Add(announcementTab);
                Items.Add(settingsTab);
            }
            catch (Exception ex)
            {
                firebaseCrashlyticsService.Log(ex);
                firebaseAnalyticsService.Log(ex.Message, "screen_view", "screen_name");
            }

            // Registered outside the try above, so it runs even if building the tabs failed.
            WeakReferenceMessenger.Default.Register<DashBoardViewModel, TabNavMessageService>(this, async (r, m) =>
            {
                try
                {
                    if (m.Value == "ShiftInNavigation")
                    {
                        // Example: while on the calendar tab (index 1), this message puts the
                        // shift-in-progress content into Items[1]. It sets the title to "On Site"
                        // and shows the back button and the "sos.png" action. On any index other
                        // than 0 or 1, the message changes nothing.
                        if (SelectedIndex == 0)
                        {
                            BackbuttonVisible = true;
                            ActionVisible = true;
                            ActionImage = "sos.png";
                            // The current view is removed from its parent's Children before it is
                            // replaced. This only happens when that parent is a Layout; under any
                            // other parent the view is left where it is.
                            if (Items[0].Content is Microsoft.Maui.Controls.View tab)
                            {
                                if (tab.Parent != null)
                                {
                                    (tab.Parent as Layout)?.Children.Remove(tab);
                                }
                            }
                            Items[0].Content = shiftInProgressPage.Content;
                            // Here the binding context goes on the tab item itself, unlike in
                            // SetItems, where it is set on the tab's content.
                            Items[0].BindingContext = shiftInProgressPage.BindingContext;
                            CurrentTab = "OnSiteTabShift";
                            IsOnSiteTabShift =  true;
                            Title = "On Site";
                        }
                        else if (SelectedIndex == 1)
                        {
                            BackbuttonVisible = true;
                            ActionVisible = true;
                            if (Items[1].Content is Microsoft.Maui.Controls.View tab)
                            {
                                if (tab.Parent != null)
                                {
                                    (tab.Parent as Layout)?.Children.Remove(tab);
                                }
                            }
                            Items[1].Content = shiftInProgressPageCalendar.Content;
                            Items[1].BindingContext = shiftInProgressPageCalendar.BindingContext;
                            CurrentTab = "OnSiteTabCalendar";
                            IsOnSiteTabCalendar = true;
                            Title = "On Site";
                            ActionImage = "sos.png";
                        }
                    }

                    if (m.Value == "DetailsPageNavigation")
                    {
                        // The back button is shown on any tab, but content is swapped only on the
                        // announcements tab.
                        BackbuttonVisible = true;
                        if (SelectedIndex == 3)
                        {
                            if (Items[3].Content is Microsoft.Maui.Controls.View tab)
                            {
                                if (tab.Parent != null)
                                {
                                    (tab.Parent as Layout)?.Children.Remove(tab);
                                }
                            }
                            Items[3].Content = feedDetails.Content;
                            Items[3].BindingContext = feedDetails.BindingContext;
                            CurrentTab = "AnnouncementTab";
                            IsAnnouncementTab = true;
                            Title = "Announcements";
                        }
                    }
                }
                catch (Exception ex)
                {
                    firebaseCrashlyticsService.Log(ex);
                    firebaseAnalyticsService.Log(ex.Message, "screen_view", "screen_name");
                }
            });
        }

        [RelayCommand]
        public void Backbutton()
        {
            try
            {
                // The shift timer is told to stop before any tab is checked, so leaving any tab
                // this way stops it.
                WeakReferenceMessenger.Default.Send(new ShiftInTimerMessageService("Stop"));
                // The action is hidden first and shown again only on the calendar branch, which
                // restores the month-view icon.
                ActionVisible = false;
                if (SelectedIndex == 0)
                {
                    // Ends this instance's handling of shift data messages while the shift list is
                    // restored.
                    WeakReferenceMessenger.Default.Unregister<ShiftInDataMessenger>(this);
                    if (Items[0].Content is Microsoft.Maui.Controls.View tab)
                    {
                        if (tab.Parent != null)
                        {
                            (tab.Parent as Layout)?.Children.Remove(tab);
                        }
                    }
                    // The page is resolved again, not reused from SetItems, and the field is
                    // updated so later swaps use the resolved page.
                    logTimePage = ServiceProvider.GetService(typeof(LogTimePage)) as LogTimePage;
                    Items[0].Content = logTimePage.Content;
                    Items[0].BindingContext = logTimePage.BindingContext;
                    Title = "Shift List";
                    IsOnSiteTabShift = false;
                }
                else if(SelectedIndex == 1)
                {
                    WeakReferenceMessenger.Default.Unregister<ShiftInDataMessenger>(this);
                    if (Items[1].Content is Microsoft.Maui.Controls.View tab)
                    {
                        if (tab.Parent != null)
                        {
                            (tab.Parent as Layout)?.Children.Remove(tab);
                        }
                    }
                    calendarPage = ServiceProvider.GetService(typeof(CalendarPage)) as CalendarPage;
                    Items[1].Content = calendarPage.Content;
                    Items[1].BindingContext = calendarPage.BindingContext;
                    IsOnSiteTabCalendar = false;
                    Title = "Calendar";
                    ActionImage = "calendarmonthviewicon.png";
                    // Example: back from "On Site" on the calendar tab leaves the title as
                    // "Calendar", the month-view icon visible and the back button hidden.
                    ActionVisible = true;
                }
                else if (SelectedIndex == 3)
                {
                    // Ends this instance's handling of detail-page refresh messages before the
                    // feed list is restored.
                    WeakReferenceMessenger.Default.Unregister<DetailPageDashBoardRefreshedMessage>(this);
                    if (Items[3].Content is Microsoft.Maui.Controls.View tab)
                    {
                        if (tab.Parent != null)
                        {
                            (tab.Parent as Layout)?.Children.Remove(tab);
                        }
                    }
                    feedView = ServiceProvider.GetService(typeof(FeedView)) as FeedView;
                    Items[3].Content = feedView.Content;
                    Items[3].BindingContext = feedView.BindingContext;
                    Title = "Announcements";
                    IsAnnouncementTab = false;
                }
                // Runs for every index, including 2 and 4, where stopping the timer and hiding the
                // action are the only other effects.
                BackbuttonVisible = false;
            }
            catch (Exception ex)
            {
                firebaseCrashlyticsService.Log(ex);
                firebaseAnalyticsService.Log(ex.Message, "screen_view", "screen_name");
            }
        }

        /// <summary>
        /// Asks the calendar behaviour to download and re-cache calendar data, and returns its
        /// result unchanged.
        /// </summary>
        public async Task<CalendarBehaviour.CalendarRecacheResult> DownloadAndRecacheCalendarAsync(bool showLoading)
        {
            CalendarBehaviour.CalendarRecacheResult result;

            if (showLoading)
            {
                // The loading dialog stays up while UpdateAsync runs and is disposed when the
                // using block exits, even if the update throws.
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

        /// <summary>
        /// Reports failure only through an alert; callers get no result back, and exceptions from
        /// the update propagate.
        /// </summary>
        public async Task ReloadDataAsync(bool showLoading)
        {
            var result = await DownloadAndRecacheCalendarAsync(showLoading);
            if (!result.Success)
            {
                await _alertService.ShowAlertAsync(CoreStringResources.DataRefresh_Failed_AlertTitle, CoreStringResources.DataRefresh_Failed_AlertMessage, CoreStringResources.Alert_Button_OK);
            }
        }

        /// <summary>
        /// Delegates to the calendar behaviour's RefreshInProgress.
        /// </summary>
        public void RefressInProgressShift()
        {
            _calendarBehaviour.RefreshInProgress();
        }
    }
}
