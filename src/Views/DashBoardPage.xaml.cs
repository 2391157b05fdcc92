/*
 * Code-behind for the dashboard page. It turns tab changes into view-model header state (title,
 * back button, action icon) and broadcasts which tab and picker mode are active through the
 * weak-reference messenger. The header action button sends an SOS message, opens a payslip link,
 * or toggles the calendar between month and week view. While the page is shown, a timer obtained
 * from App re-downloads the calendar, and each finished download starts that timer again. Back
 * presses either step back inside the view model or ask before quitting.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Enums;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels;
using ValviRel.Services.Common;
using Microsoft.Maui.Dispatching;
using Syncfusion.Maui.TabView;

namespace ValviRel.Mobile.Views;

public partial class DashBoardPage : ContentPage
{
    /// <summary>
    /// Stays null until the first visible start of the background refresh, so its Tick handler is
    /// attached only once.
    /// </summary>
    private IDispatcherTimer _timer;
    private readonly DashBoardViewModel _dashBoardViewModel;
    private readonly App _app;
    /// <summary>
    /// Set by each tab change and read by the action button handler to decide which action applies.
    /// </summary>
    public TabEnum SelectedTab { get; private set; }

    /// <summary>
    /// Filled from SummaryMessageService messages. It stops updating once the summary action
    /// unregisters this page.
    /// </summary>
    public string SummaryBuissinessStream { get; private set; }

    /// <summary>
    /// Cycles between "MonthView" and "WeekView" on each calendar action click, starting at month
    /// view. It is the value sent to the calendar.
    /// </summary>
    public string CalendarViewData = "MonthView";

    /// <summary>
    /// Declaring this shadows the inherited IsVisible, so setting it does not show or hide the
    /// page. It only gates the refresh timers and their ticks, and is switched by OnAppearing and
    /// OnDisappearing.
    /// </summary>
    public bool IsVisible { get; set; } = true;
    public DashBoardPage(DashBoardViewModel dashBoardViewModel)
    {
        InitializeComponent();

        BindingContext = dashBoardViewModel;
        _dashBoardViewModel = dashBoardViewModel;
        _app = (App)Application.Current;

        // The page itself is the recipient, so the summary action must unregister it by this same
        // message type.
        WeakReferenceMessenger.Default.Register<SummaryMessageService>(this,
            async (r, m) =>
            {
                SummaryBuissinessStream = m.Value;
            });
    }

    /// <summary>
    /// Tab indices map to LogTime (0), Calendar (1), Summary (2), Feed (3) and Settings (4). Any
    /// other index changes nothing.
    /// </summary>
    private void tab_main_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
    {
        var tabView = (SfTabView)sender;

        try
        {
            // Base page selected
            if (e.NewIndex == 0)
            {
                // Each tab sends its own picker mode. Only Summary sends true.
                WeakReferenceMessenger.Default.Send(new MessageService("LogTime"));
                WeakReferenceMessenger.Default.Send(new PickerMessageService(false));

                // The on-site shift flag wins on this tab. For example, with the shift flag false
                // and the calendar flag true, control reaches the last else: the title becomes
                // "Shift List" and the action image keeps whatever the previous tab set.
                if (_dashBoardViewModel.IsOnSiteTabShift)
                {
                    _dashBoardViewModel.Title = "On Site";
                    _dashBoardViewModel.BackbuttonVisible = true;
                    _dashBoardViewModel.ActionVisible = true;
                    _dashBoardViewModel.ActionImage = "sos.png";
                }
                else if (_dashBoardViewModel.IsOnSiteTabCalendar && _dashBoardViewModel.IsOnSiteTabShift)
                {
                    _dashBoardViewModel.Title = "On Site";
                    _dashBoardViewModel.BackbuttonVisible = true;
                    _dashBoardViewModel.ActionVisible = true;
                    _dashBoardViewModel.ActionImage = "sos.png";
                }
                else if(_dashBoardViewModel.IsOnSiteTabCalendar == false) 
                {
                    _dashBoardViewModel.Title = "Shift List";
                    _dashBoardViewModel.BackbuttonVisible = false;
                    _dashBoardViewModel.ActionVisible = false;
                    _dashBoardViewModel.ActionImage = "sos.png";
                }
                else
                {
                    _dashBoardViewModel.Title = "Shift List";
                    _dashBoardViewModel.BackbuttonVisible = false;
                    _dashBoardViewModel.ActionVisible = false;
                }

                SelectedTab = TabEnum.LogTime;
            }
            // Calendar page selected
            if (e.NewIndex == 1)
            {
                // Cleared first, so the back button shows only if the on-site branch below turns
                // it on again.
                _dashBoardViewModel.BackbuttonVisible = false;

                SelectedTab = TabEnum.Calendar;
                WeakReferenceMessenger.Default.Send(new MessageService("Calendar"));
                WeakReferenceMessenger.Default.Send(new PickerMessageService(false));
                // An on-site calendar swaps the view toggle for the SOS icon. Otherwise the
                // month-view icon is shown, whatever CalendarViewData currently holds.
                if (_dashBoardViewModel.IsOnSiteTabCalendar)
                {
                    _dashBoardViewModel.Title = "On Site";
                    _dashBoardViewModel.BackbuttonVisible = true;
                    _dashBoardViewModel.ActionVisible = true;
                    _dashBoardViewModel.ActionImage = "sos.png";
                }
                else if (_dashBoardViewModel.IsOnSiteTabCalendar && _dashBoardViewModel.IsOnSiteTabShift)
                {
                    _dashBoardViewModel.Title = "On Site";
                    _dashBoardViewModel.BackbuttonVisible = true;
                    _dashBoardViewModel.ActionVisible = true;
                    _dashBoardViewModel.ActionImage = "sos.png";
                }
                else if (_dashBoardViewModel.IsOnSiteTabShift == false)
                {
                    _dashBoardViewModel.Title = "Calendar";
                    _dashBoardViewModel.BackbuttonVisible = false;
                    _dashBoardViewModel.ActionVisible = true;
                    _dashBoardViewModel.ActionImage = "calendarmonthviewicon.png";
                }
                else
                {
                    _dashBoardViewModel.ActionImage = "calendarmonthviewicon.png";
                    _dashBoardViewModel.Title = "Calendar";
                    _dashBoardViewModel.BackbuttonVisible = false;
                    _dashBoardViewModel.ActionVisible = true;
                }
            }

            // Summary page selected
            if (e.NewIndex == 2)
            {
                SelectedTab = TabEnum.Summary;
                WeakReferenceMessenger.Default.Send(new MessageService("Summary"));
                WeakReferenceMessenger.Default.Send(new PickerMessageService(true));

                _dashBoardViewModel.Title = "Summary";
                _dashBoardViewModel.ActionImage = "payslips.png";
                _dashBoardViewModel.ActionVisible = true;
                _dashBoardViewModel.BackbuttonVisible = false;
            }

            if (e.NewIndex == 3)
            {
                // Unlike the other tabs, this one sends no MessageService naming the tab.
                WeakReferenceMessenger.Default.Send(new PickerMessageService(false));
                _dashBoardViewModel.BackbuttonVisible = false;
                SelectedTab = TabEnum.Feed;

                // The title is the same either way. Only an open announcement shows the back
                // button.
                if (_dashBoardViewModel.IsAnnouncementTab)
                {
                    _dashBoardViewModel.Title = "Announcements";
                    _dashBoardViewModel.ActionVisible = false;
                    _dashBoardViewModel.BackbuttonVisible = true;
                }
                else
                {
                    _dashBoardViewModel.Title = "Announcements";
                    _dashBoardViewModel.ActionVisible = false;
                    _dashBoardViewModel.BackbuttonVisible = false;
                }
            }

            // Settings page selected
            if (e.NewIndex == 4)
            {
                WeakReferenceMessenger.Default.Send(new PickerMessageService(false));
                SelectedTab = TabEnum.Settings;
                _dashBoardViewModel.Title = "Settings";
                _dashBoardViewModel.ActionVisible = false;
                _dashBoardViewModel.BackbuttonVisible = false;
            }
        }
        catch (Exception)
        {
        }

    }

    private async void ImgTitleIcon_Clicked(object sender, EventArgs e)
    {
        // The button stays disabled for at least the one-second delay, and the finally block
        // re-enables it even if launching a link throws. This blocks repeated taps.
        var button = (ImageButton)sender;
        button.IsEnabled = false;

        try
        {
            await Task.Delay(1000);
            button.Source.ToString();
            
            // Relies on the image source's text form, which for a file source reads "File: "
            // followed by the file name.
            if (button.Source.ToString().Contains("File: sos.png"))
            {
                WeakReferenceMessenger.Default.Send(new SosMessageService("Distress")); 
            }

            // Summary View
            if (SelectedTab == TabEnum.Summary)
            {
                // Unregistering before opening the link means later stream changes no longer reach
                // SummaryBuissinessStream while this page lives.
                WeakReferenceMessenger.Default.Unregister<SummaryMessageService>(this);

                // Only the exact stream text "Cleaning" opens the fixed external address. Every
                // other value, null included, opens the WebHelper payslip address.
                if (SummaryBuissinessStream == "Cleaning")
                {
                    await Launcher.Default.OpenAsync(new Uri("https://performancemanager.successfactors.eu/login?company=mitieshare#/login"));
                }
                else
                {
                    await Launcher.Default.OpenAsync(new Uri(WebHelper.WPPPaySlipsUrl));
                }
            }

            // Calendar View
            if (SelectedTab == TabEnum.Calendar && !button.Source.ToString().Contains("File: sos.png"))
            {
                if (CalendarViewData == "WeekView")
                {
                    _dashBoardViewModel.ActionImage = "calendarmonthviewicon.png";
                    CalendarViewData = "MonthView";
                }
                else if (CalendarViewData == "MonthView")
                {
                    _dashBoardViewModel.ActionImage = "calendardayviewicon.png";
                    CalendarViewData = "WeekView";
                }
                else
                {
                    _dashBoardViewModel.ActionImage = "calendarmonthviewicon.png";
                    CalendarViewData = "MonthView";
                }

                WeakReferenceMessenger.Default.Send(new CalendarViewMessageSerivce(CalendarViewData));
            }

        }
        finally
        {
            button.IsEnabled = true;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Must be set before starting the timer, because StartBackgroundRefreshTimer does nothing
        // while the flag is false.
        IsVisible = true;

        StartBackgroundRefreshTimer();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        IsVisible = false;
        // The app is asked to stop its timer. The flag also stops any tick that still fires from
        // starting a download.
        _app.StopTimer();
    }

    private void StartBackgroundRefreshTimer()
    {
        if (IsVisible)
        {
            // The app's timer repeats: its tick is subscribed once, not at every restart.
            if (_timer == null)
            {
                _timer = _app.GetTimerAccess();
                // The tick's bool result is discarded here.
                _timer.Tick += (s, e) => RefreshData_Tick() ;
            }
            _timer.Start();
        }
    }

    private bool RefreshData_Tick()
    {
        if (IsVisible)
        {
            // Starts the download without awaiting it, so the tick returns at once.
            DownloadAndRecacheCalendar().ConfigureAwait(false);
        }

        return false;
    }

    private async Task DownloadAndRecacheCalendar()
    {
        // The call passes false. The timer is restarted after the result is handled, whether or
        // not the download succeeded.
        CalendarBehaviour.CalendarRecacheResult result = await _dashBoardViewModel.DownloadAndRecacheCalendarAsync(false);

        if (result.Success)
        {
            // A null DataChanged counts as no change. The toast's action button asks listeners to
            // reload their appointment lists with "UpdateList".
            if (result.DataChanged == true)
            {
                UserDialogs.Instance.Toast(new ToastConfig(CoreStringResources.New_Shifts_Toast_Message)
                {
                    Duration = BehaviourConstants.ToastDuration,
                    Position = ToastPosition.Top,
                    Action = new ToastAction() 
                    { 
                        Action = () => { WeakReferenceMessenger.Default.Send(new AppointmentsRefreshedMessage("UpdateList")); }, 
                        Text = CoreStringResources.New_Shifts_Toast_Action_Button 
                    }
                });
            }
        }

        // Restart background refresh
        StartBackgroundRefreshTimer();
    }

    private void StartInProgressRefreshTimer()
    {
        if (IsVisible)
        {
            // The tick returns false, so each Device.StartTimer call fires once. RefreshInProgress
            // re-arms it, forming a chain that ends when a tick finds the page hidden.
            Device.StartTimer(BehaviourConstants.AppOpen_InProgressCheckInterval, RefreshInProgress_Tick);
        }
    }

    private bool RefreshInProgress_Tick()
    {
        if (IsVisible)
        {
            RefreshInProgress().ConfigureAwait(false);
        }

        // Bool true restarts background refresh, false ends it.
        return false;
    }

    private async Task RefreshInProgress()
    {
        _dashBoardViewModel.RefressInProgressShift();

        StartInProgressRefreshTimer();
    }

    private void ImgBackIcon_Clicked(object sender, EventArgs e)
    {
    }

    protected override bool OnBackButtonPressed()
    {
        // Dispatched because the confirmation dialog is awaited, while this override must return
        // synchronously.
        Dispatcher.Dispatch(async () =>
        {
            // Any on-site or announcement sub-view is closed through the view model first. Only
            // from a top-level tab does back offer to quit.
            if (_dashBoardViewModel.IsOnSiteTabCalendar || _dashBoardViewModel.IsOnSiteTabShift || _dashBoardViewModel.IsAnnouncementTab)
            {
                _dashBoardViewModel.Backbutton();
            }
            else
            {
                if (await DisplayAlert("Leave Application?", "Are you sure you want to close?", "Yes", "No"))
                {
                    Application.Current.Quit();
                }
            }

        });

        // Override the base method and do nothing
        return true;
    } 
}
