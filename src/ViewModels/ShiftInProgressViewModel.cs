/*
 * Drives the screen for a shift that is under way. It finds the appointment by unique id in app
 * state and exposes timing, progress, site contact and check-call values for binding. It also runs
 * the check-call, duress and end-shift flows against the API. Prepare loads the appointment and
 * rebuilds the check-call lists from the shift data cache, then OnAppearing starts a 15-second
 * dispatcher timer whose Tick re-raises the time-based properties, and OnDisappearing stops it.
 * Messenger handlers registered in the constructor let other screens reload the shift, stop the
 * timer, refresh the note or start a duress call.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Behaviours.EndShift;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.LocationService;
using ValviRel.Mobile.Services.MediaService;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.Services.SecureStorageService;
using ValviRel.Mobile.ViewModels.Base;
using ValviRel.Extensions;

namespace ValviRel.Mobile.ViewModels;

public partial class ShiftInProgressViewModel : BaseViewModel, IQueryAttributable
{
    /// <summary>
    /// Set either by Shell query attributes or by Prepare; the parameterless OnAppearing reloads
    /// the shift from this value.
    /// </summary>
    public string UniqueId { get; private set; }

    /// <summary>
    /// Thickness values used as progress-bar corner radii; the full variant has a 3 in the third
    /// slot that the partial variant leaves at 0, and ProgressCornerRadius picks between them.
    /// </summary>
    private static Thickness cornerRadiusFullProgress = new(0, 0, 3, 3);
    private static Thickness cornerRadiusPartProgress = new(0, 0, 0, 3);

    [ObservableProperty] public string shiftWindow;
    [ObservableProperty] public string loggedDurationRef;
    [ObservableProperty] public bool hasDuration = false;
    [ObservableProperty] public SiteInfo site;
    [ObservableProperty] public string shiftDuration;
    [ObservableProperty] public bool managerHasPhoneNumber;
    [ObservableProperty] public string managerHeader;
    [ObservableProperty] public bool hasControlRoomNumber;
    /// <summary>
    /// Display rows for the check-call list, kept in step with CheckCallTimes and fed the same
    /// formatted strings.
    /// </summary>
    [ObservableProperty] ObservableCollection<CheckCallLog> checkCallLogs = new ObservableCollection<CheckCallLog>();

    /// <summary>
    /// The appointment found by Prepare; it stays null until then or when the id matches nothing,
    /// which makes HasNeededData false.
    /// </summary>
    Appointment _appointment = default;
    /// <summary>
    /// Created on the application dispatcher, so Tick runs on the UI thread where it can raise
    /// property changes.
    /// </summary>
    readonly IDispatcherTimer timer = Application.Current.Dispatcher.CreateTimer();
    /// <summary>
    /// Marks that OnAppearing has started the timer; OnDisappearing clears it so the next
    /// appearance starts the timer again.
    /// </summary>
    bool _timerStarted;
    /// <summary>
    /// Chooses between the one-line summary and the full list; it starts false and only
    /// ViewAllCheckCalls sets it.
    /// </summary>
    bool _showExpandedCheckCall;
    /// <summary>
    /// Re-entry guard for CheckCallProcess, cleared in its finally block.
    /// </summary>
    private bool _inCheckCall;
    /// <summary>
    /// Re-entry guard for Duress, cleared in its finally block.
    /// </summary>
    private bool _inDuress;
    readonly IAPIService _apiService;
    readonly IAppStateService _appStateService;
    readonly IGeoLocatorService _locationService;
    readonly IEndShiftBehaviour _endShiftBehaviour;
    readonly IPhotoUploadService _photoUploadService;
    private ISecureStorageService _secureStorage;
    /// <summary>
    /// Key that GetNavData uses in navigation data and that HandleMissingNavObject receives when no
    /// id arrives.
    /// </summary>
    private static string AppointmentIdNavKey = "AppointmentIdNavKey";
    
    /// <summary>
    /// Duress and check calls are offered only to accounts in the security business stream.
    /// </summary>
    public bool IsSecurityUser => _apiService.LoggedInAccount?.BusinessStream == BusinessStream.Security;
    public bool ShowDuressButton => IsSecurityUser;
    public bool CanCheckCall => IsSecurityUser;
    public bool BookOffRequired => _appointment?.Shift != null && _appointment.Shift.BookOffRequired;
    /// <summary>
    /// These three flags are mutually exclusive, so at most one of the book-off and check-call
    /// button layouts shows.
    /// </summary>
    public bool ShowBookOffAndCheckCallButton => BookOffRequired && CanCheckCall;
    public bool ShowBookOffOnlyButton => BookOffRequired && CanCheckCall == false;
    public bool ShowCheckCallOnlyButton => BookOffRequired == false && CanCheckCall;

    public bool IsLoaded => true;
    /// <summary>
    /// Getters and flows below that dereference _appointment.Shift rely on this check or on
    /// null-conditional access.
    /// </summary>
    public override bool HasNeededData => _appointment?.Shift != null;

    public string ShiftStart
    {
        get
        {
            // The start time shows only while the shift is in progress, as a 24-hour HH:mm string.
            if (HasNeededData && _appointment.Shift.ShiftStatus == ShiftStatus.InProgress)
            {
                return _appointment.Shift.StartTime.ToString("HH:mm");
            }

            return string.Empty;
        }
    }

    public string ShiftEnd
    {
        get
        {
            if (HasNeededData)
            {
                // ScheduledHours is added as seconds: a start of 09:00 with ScheduledHours 28800
                // gives 17:00. Without a value, or when not in progress, the end is blank.
                if (_appointment.Shift.ScheduledHours.HasValue && _appointment.Shift.ShiftStatus == ShiftStatus.InProgress)
                {
                    return ((DateTimeOffset)_appointment.Shift.StartTime).AddSeconds(_appointment.Shift.ScheduledHours.Value).ToString("HH:mm");
                }
            }

            return string.Empty;
        }
    }

    public Double ProgressPercent
    {
        get
        {
            if (HasNeededData == false)
            {
                return 0.0;
            }

            // The pattern test rejects a null ScheduledHours, and a missing anticipated end time
            // also yields 0.
            if (_appointment.Shift.ScheduledHours is not long || _appointment?.Shift?.GetAnticipatedShiftEndTime() is null)
            {
                return 0.0;
            }

            // A zero scheduled length counts as complete, which also keeps the division below from
            // dividing by zero.
            if (_appointment.Shift.ScheduledHours == 0)
                return 100.0;

            var anticipatedShiftEndTime = _appointment.Shift.GetAnticipatedShiftEndTime();

            if (anticipatedShiftEndTime == null)
            {
                return 0.0;
            }

            // Once the anticipated end has passed, the bar is full.
            if (anticipatedShiftEndTime.Value < DateTimeOffset.UtcNow)
            {
                return 100.0;
            }

            // Progress is the share of the scheduled length already used: with ScheduledHours
            // 28800 and 7200 seconds left, remaining is 25 and progress 75. Limit clamps the
            // result into 0 to 100, for example when more time remains than the scheduled length.
            var timeRemaining = anticipatedShiftEndTime.Value - DateTimeOffset.UtcNow;
            var remainingPercent = timeRemaining.TotalSeconds / _appointment.Shift.ScheduledHours.Value * 100;

            return NumberExtensions.Limit(100.0 - remainingPercent, 0.0, 100.0);
        }
    }

    public Thickness ProgressCornerRadius
    {
        get
        {
            // Values from 99.9 up count as full, so a bar that has not quite reached 100 still
            // gets the full rounding.
            return ProgressPercent < 99.9 ? cornerRadiusPartProgress : cornerRadiusFullProgress;
        }
    }

    /// <summary>
    /// Summary and list are mutually exclusive through _showExpandedCheckCall, and neither shows
    /// until at least one check call is recorded.
    /// </summary>
    public bool ShowCheckCallSummary => CanCheckCall && this.CheckCallTimes.Count > 0 && !_showExpandedCheckCall;
    public bool ShowCheckCallList => CanCheckCall && this.CheckCallTimes.Count > 0 && _showExpandedCheckCall;

    public string CheckCallSummary
    {
        get
        {
            // Uses the newest entry, since entries are appended in the order calls are made; an
            // empty list gives an empty string.
            string lastTime = CheckCallTimes.LastOrDefault();
            if (!string.IsNullOrWhiteSpace(lastTime))
            {
                return "Last check call made at " + lastTime;
            }
            return "";
        }
    }

    public string ShiftNote
    {
        get
        {
            // Read from the shift data cache on every get, so raising PropertyChanged for
            // ShiftNote is enough to show an edited note; an absent or blank note falls back to
            // the placeholder text.
            var dataCache = _appStateService.GetShiftDataCache(_appointment?.UniqueId);
            var str = dataCache?.ShiftNote;

            if (string.IsNullOrWhiteSpace(str))
            {
                return CoreStringResources.ShiftInProgress_ShiftNotePlaceholder;
            }

            return str;
        }
    }

    /// <summary>
    /// While the shift is in progress with a scheduled length, this shows the time elapsed since
    /// StartTime, or Unknown for a zero length. In every other case, including a null appointment,
    /// it shows a zero span in the same format.
    /// </summary>
    public string LoggedDuration =>
        _appointment?.Shift.ShiftStatus == ShiftStatus.InProgress && _appointment?.Shift.ScheduledHours != null
            ? _appointment.Shift.ScheduledHours == 0
                ? "Unknown"
                : (DateTimeOffset.UtcNow - _appointment.Shift.StartTime).FormatTime()
            : TimeSpan.Zero.FormatTime();


    /// <summary>
    /// Formatted times of recorded check calls, oldest first; the property is read-only, so entries
    /// are added through this field within the class.
    /// </summary>
    ObservableCollection<string> _checkCallTimes = [];
    public ObservableCollection<string> CheckCallTimes { get => _checkCallTimes; }

    /// <summary>
    /// Shell navigation entry point. The query must contain a UniqueId entry, since the dictionary
    /// indexer throws on a missing key. It only stores the id; loading happens in Prepare.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        UniqueId = query["UniqueId"].ToString();
        OnPropertyChanged(nameof(UniqueId));
    }

    public ShiftInProgressViewModel(IAppStateService appStateService,
                                    IAPIService apiService,
                                    IGeoLocatorService locationService,
                                    IEndShiftBehaviour endShiftBehaviour,
                                    IPhotoUploadService photoUploadService,
                                    ISecureStorageService secureStorage)
    {
        _apiService = apiService;
        _appStateService = appStateService;
        _locationService = locationService;
        _endShiftBehaviour = endShiftBehaviour;
        _photoUploadService = photoUploadService;
        _secureStorage = secureStorage;
        _showExpandedCheckCall = false;
        Title = CoreStringResources.PageTitle_ShiftInProgress;
        // Arms the SOS flag that the SosMessageService handler consumes before it starts a duress
        // call.
        _secureStorage.AddOrUpdateValue(MessageContants.SOS, "SOS");
        // Each registration is guarded so this instance registers each message type only once.
        if (!WeakReferenceMessenger.Default.IsRegistered<ShiftInDataMessenger>(this))
        {
            WeakReferenceMessenger.Default.Register<ShiftInDataMessenger>(this, (r, m) =>
            {
                // Another part of the app can load and show a shift by sending its unique id.
                this.OnAppearing(m.Value);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ShiftInTimerMessageService>(this))
        {
            WeakReferenceMessenger.Default.Register<ShiftInTimerMessageService>(this, async (r, m) =>
            {
                // Only a Stop payload stops the timer; other values are ignored.
                if (m.Value == "Stop")
                {
                    OnDisappearing();
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<SosMessageService>(this))
        {
            WeakReferenceMessenger.Default.Register<SosMessageService>(this, (r, m) =>
            {
                // A Distress message starts Duress only while the flag still reads SOS. Clearing
                // the flag first stops further Distress messages from starting a second duress
                // call until Duress re-arms it in its finally block.
                if (m.Value.Contains("Distress"))
                {
                    if (_secureStorage.GetValueOrDefault(MessageContants.SOS, "") == "SOS")
                    {
                        _secureStorage.AddOrUpdateValue(MessageContants.SOS, "");
                        Duress();
                    }
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ShiftNoteMessageService>(this))
        {
            WeakReferenceMessenger.Default.Register<ShiftNoteMessageService>(this, (r, m) =>
            {
                // The note text lives in the cache, so a change notification is all the view
                // needs.
                OnPropertyChanged(nameof(ShiftNote));
              
            });
        }
    }

    public void Prepare(string inputid)
    {
        // The pattern fails only for null, which takes the missing-navigation path instead of a
        // lookup.
        if (inputid is not string uniqueId)
        {
            HandleMissingNavObject(CoreStringResources.NavigationFailed_ShiftNotFound_AlertMessage, AppointmentIdNavKey);
            return;
        }

        UniqueId = inputid;
        // Looks up the unique id in the in-memory appointment list; no match leaves _appointment
        // null and leads to HandleMissingAppointment.
        _appointment = _appStateService.Appointments?.FirstOrDefault(a => a.UniqueId == uniqueId);

        if (_appointment?.Shift == null || HasNeededData == false)
        {
            HandleMissingAppointment();
            return;
        }
        // Both lists are cleared before being rebuilt from the cache, so repeated Prepare calls do
        // not duplicate entries.
        _checkCallTimes.Clear();
        this.CheckCallLogs.Clear();
        var dataCache = _appStateService.GetShiftDataCache(_appointment.UniqueId);

        if (dataCache is not null && dataCache.CheckCallTimes is not null)
        {
            foreach (var checkCallTime in dataCache.CheckCallTimes)
            {
                // Each stored time is formatted relative to today by GetCheckCallTime.
                _checkCallTimes.Add(GetCheckCallTime(checkCallTime));
                this.CheckCallLogs.Add(new CheckCallLog { Status = GetCheckCallTime(checkCallTime) });
            }
        }
        // Bindable fields are set before RefreshCheckCall raises the check-call visibility
        // properties.
        loadData();
        RefreshCheckCall();
    }

    public void OnAppearing(string uniqueId)
    {
        // Prepare returns early when the appointment cannot be found, so the HasNeededData check
        // below keeps the timer off for a missing shift.
        Prepare(uniqueId);
        Task.Delay(1000);
        if (HasNeededData == false)
        {
            return;
        }

        //This is only for updating the note
        OnPropertyChanged(nameof(ShiftNote));
        // Starts the timer once per appearance; removing Tick before adding it keeps a single
        // handler even after OnDisappearing and a restart.
        if (!_timerStarted)
        {
            if (!timer.IsRunning)
            {
                timer.Interval = TimeSpan.FromSeconds(15);
                timer.Tick -= Tick;
                timer.Tick += Tick;
                timer.Start();
                _timerStarted = true;
            }
        }
        // An immediate Tick refreshes the time values without waiting for the first 15-second
        // interval.
        Tick();
        // Leaves the screen if app state already shows the shift as ended.
        CheckForNonMandatoryBookOffs();
        // Later appointment refreshes re-run the ended-shift check; only the UpdateList payload is
        // acted on.
        if (!WeakReferenceMessenger.Default.IsRegistered<AppointmentsRefreshedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<AppointmentsRefreshedMessage>(this, async (r, m) =>
            {
                if (m.Value == "UpdateList")
                {
                    this.AppointmentsRefreshedMessageReceived(m);
                }
            });
        }
    }

    /// <summary>
    /// Same flow as the overload taking an id, but it reloads from UniqueId and does not check
    /// IsRunning before starting the timer.
    /// </summary>
    public void OnAppearing()
    {
        Prepare(UniqueId);
        Task.Delay(1000);
        if (HasNeededData == false)
        {
            return;
        }

        //This is only for updating the note
        OnPropertyChanged(nameof(ShiftNote));
        if (!_timerStarted)
        {
            timer.Interval = TimeSpan.FromSeconds(15);
            timer.Tick -= Tick;
            timer.Tick += Tick;
            timer.Start();
            _timerStarted = true;
        }
        Tick();
        CheckForNonMandatoryBookOffs();
        if (!WeakReferenceMessenger.Default.IsRegistered<AppointmentsRefreshedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<AppointmentsRefreshedMessage>(this, (r, m) =>
            {
                if (m.Value == "UpdateList")
                {
                    this.AppointmentsRefreshedMessageReceived(m);
                }
            });
        }
    }

    private void loadData()
    {
        // Copies appointment values into observable properties on each Prepare; the time-dependent
        // values are refreshed again by Tick.
        Site = _appointment?.Site;
        ShiftDuration = _appointment?.Shift?.GetDuration();
        ShiftWindow = _appointment?.Shift?.GetShiftTimes();
        HasDuration = HasNeededData && _appointment.Shift.ScheduledHours.HasValue;
        ManagerHasPhoneNumber = !string.IsNullOrWhiteSpace(_appointment.Site?.OpAreaManagerPhone);

        // The manager header stays empty unless a phone number exists, so the header and
        // PhoneContactProcess share one condition.
        ManagerHeader = ManagerHasPhoneNumber ? CoreStringResources.ShiftInProgress_ManagerPrefix + " " + _appointment.Site?.OpAreaManagerName : "";
        HasControlRoomNumber = !string.IsNullOrWhiteSpace(_appointment?.Site?.ControlRoomNumber);
        LoggedDurationRef = LoggedDuration;
    }

    /// <summary>
    /// Stopping the timer and clearing _timerStarted lets the next OnAppearing start it again.
    /// </summary>
    public void OnDisappearing()
    {
        timer.Stop();
        _timerStarted = false;
    }

    private void AppointmentsRefreshedMessageReceived(AppointmentsRefreshedMessage message)
    {
        CheckForNonMandatoryBookOffs();
    }

    private async void CheckForNonMandatoryBookOffs()
    {
        // Runs only while the page is visible. It reads the appointment again from app state,
        // since a refresh may have replaced it, and closes the screen after an alert when the
        // shift is no longer in progress and needs no book-off.
        if (IsVisible == false)
        {
            return;
        }

        var id = _appointment?.UniqueId;
        var updatedAppointment = _appStateService.Appointments?.FirstOrDefault(a => a.UniqueId == id);

        if (updatedAppointment?.Shift is not null && updatedAppointment.Shift.ShiftStatus != ShiftStatus.InProgress && !updatedAppointment.Shift.BookOffRequired)
        {
            await _alertService.ShowAlertAsync("Shift Ended", "This shift has ended. Return to Today tab to see up coming shifts", CoreStringResources.Alert_Button_OK);
            Close();
        }
    }

    [RelayCommand]
    private void AddShiftNote()
    {
        // Passes the whole appointment to the note page under the ShiftNote key; the edited note
        // comes back through ShiftNoteMessageService.
        var data = new Dictionary<string, object> { ["ShiftNote"] = _appointment };
        Shell.Current.GoToAsync("ShiftNoteView", data);
       
    }

    /// <summary>
    /// The optional parameters let this serve both as the timer's Tick handler and as a direct
    /// call. LoggedDurationRef is reassigned because it is an observable copy, and the view
    /// receives its own change notification.
    /// </summary>
    void Tick(object sender = null, EventArgs e = null)
    {
        OnPropertyChanged(nameof(LoggedDuration));
        OnPropertyChanged(nameof(ProgressPercent));
        OnPropertyChanged(nameof(ProgressCornerRadius));
        LoggedDurationRef = LoggedDuration;
    }

    private async void CheckCallProcess()
    {
        // If already in the check call process do nothing, this stops the user from spamming the check call button
        if (_inCheckCall is true)
        {
            return;
        }

        try
        {
            // Set inside try so the finally block clears it on every exit, including early returns
            // and exceptions.
            _inCheckCall = true;
            if (await AlertIfOfflineAsync() == false)
            {
                // inStore stays false, and position is filled only after the location check
                // passes.
                GeoPosition position = null;
                var inStore = false;

                // Determine the current location
                var confirmLocationResult = await _locationService.ConfirmLocation(_appointment.Site?.GeoPosition(), _appointment.Site?.LatLongRadius ?? 0.0, false, _appointment.Shift.IsSecurityUser);

                // Check the location is adequate, if not return
                if (confirmLocationResult.Success is false)
                {
                    await _alertService.ShowAlertAsync("", CoreStringResources.CheckCall_FailedAlertMessage, CoreStringResources.Alert_Button_OK);
                    return;
                }

                // Get the GPS image
                position = confirmLocationResult.Location;
                // The image comes back from the location check and is uploaded first so the check
                // call can carry its URL.
                byte[] image = confirmLocationResult.Image;

                // CTSHelper.CreateCts may yield null, so a fresh source is substituted inside the
                // loading scope.
                var cts = CTSHelper.CreateCts();
                HttpResult<BookResponseSet> bookRequestSetResult;
                using (UserDialogs.Instance.Loading(CoreStringResources.Loading_CheckCall))
                {
                    cts ??= new CancellationTokenSource();
                    string imageURL = "";
                    if (image is not null)
                    {
                        // The file name joins the UTC tick count and a new GUID so each upload
                        // gets a distinct name; the local image reference is then dropped.
                        imageURL = await _photoUploadService.Upload(new UploadRequest(image, $"{DateTime.UtcNow.Ticks}{Guid.NewGuid()}.jpg"));
                        image = null;
                    }

                    var bookRequestSet = new BookRequestSet();
                    var request = new BookRequestSet.Request();
                    request.SiteCode = _appointment.Site.SiteCode;
                    request.WeekEndingDate = _appointment.Shift.WeekEndingDate;
                    // A missing shift id is sent as 0.
                    request.ShiftID = _appointment.Shift.ShiftId ?? 0;
                    request.ClockType = ClockType.CheckCall;
                    request.Latitude = position?.Latitude;
                    request.Longitude = position?.Longitude;
                    request.PositionAccuracy = position?.Accuracy;
                    request.EvidenceImageURL = imageURL;
                    request.BookOffShiftNote = null;
                    request.BookOffFeedbackScore = 0;
                    request.BookOffFeedbackComment = null;
                    request.InStore = inStore;
                    request.ShiftEvidenceURLs = new string[0];
                    bookRequestSet.ClockRequest = request;

                    bookRequestSetResult = await _apiService.BookAsync(bookRequestSet, cts.Token);
                }

                // Success needs a completed call, no transport error and a response header that
                // reports no error.
                if (bookRequestSetResult?.IsCompleted == true && bookRequestSetResult.Error == null && bookRequestSetResult.Response?.ResponseHeader?.Error == false)
                {
                    // Recorded in local time only after the server accepts the call, so only
                    // acknowledged check calls are kept.
                    var checkCallTime = DateTimeOffset.Now;
                    var dataCache = _appStateService.GetShiftDataCache(_appointment.UniqueId);

                    // The cache entry and its list are created on demand, then written to file
                    // before the on-screen lists are updated.
                    if (dataCache is null)
                    {
                        dataCache = new ExtraAppointmentData(_appointment.UniqueId);
                        _appStateService.SetShiftDataCache(dataCache);
                    }

                    if (dataCache.CheckCallTimes is null)
                    {
                        dataCache.CheckCallTimes = new List<DateTimeOffset>();
                    }

                    dataCache.CheckCallTimes.Add(checkCallTime);
                    _appStateService.SaveToFile();
                    _checkCallTimes.Add(GetCheckCallTime(checkCallTime));
                    this.CheckCallLogs.Add(new CheckCallLog { Status = GetCheckCallTime(checkCallTime) });
                    RefreshCheckCall();
                }
                else if (bookRequestSetResult.IsUnauthorised(_apiService))
                {
                    // After an expired session the user is re-authorised and the check call is not
                    // retried.
                    await ReAuthoriseUserAsync();
                    return;
                }
                else
                {
                    // Falls back to the generic failure text when the helper yields nothing; the
                    // plain alert is shown only when the offline-after-failure check has not
                    // already alerted.
                    var errorHelper = new ErrorMessageHelper();
                    string errorMessage = errorHelper.HttpErrorMessage<BookResponseSet>(bookRequestSetResult, ErrorMessageHelper.ModuleType.Book);

                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        errorMessage = CoreStringResources.CheckCall_FailedAlertMessage;
                    }

                    if (await AlertIfOfflinePostFailAsync(errorMessage) is false)
                    {
                        await _alertService.ShowAlertAsync("", errorMessage, CoreStringResources.Alert_Button_OK);
                    }
                }
            }
        }
        finally
        {
            _inCheckCall = false;
        }
    }

    private string GetCheckCallTime(DateTimeOffset now)
    {
        // Calls made today show only HH:mm. Calls from an earlier day put the day, month and year
        // in dd/MM/yyyy form ahead of the time. Each date is taken in its own offset.
        if (DateTimeOffset.Now.Date == now.Date)
        {
            return $"{now:HH:mm}";
        }

        return $"{now:dd/MM/yyyy} {now:HH:mm}";
    }

    private void PhoneContactProcess()
    {
        // Uses the flag set in loadData, so the dialer opens only when the manager has a phone
        // number.
        if (!ManagerHasPhoneNumber)
        {
            return;
        }

        OpenDialer(_appointment.Site.OpAreaManagerName, _appointment.Site.OpAreaManagerPhone);
    }

    private void CallControlRoom()
    {
        // Uses the flag set in loadData, so the dialer opens only when the site has a control room
        // number.
        if (!HasControlRoomNumber)
        {
            return;
        }

        OpenDialer("Control Centre", _appointment.Site.ControlRoomNumber);
    }

    [RelayCommand]
    private void ViewAllCheckCalls()
    {
        // Once expanded, the list stays expanded for this instance.
        _showExpandedCheckCall = true;
        RefreshCheckCall();
    }

    private void RefreshCheckCall()
    {
        // Re-raises every property the check-call section binds to after its data changes.
        OnPropertyChanged(nameof(CheckCallSummary));
        OnPropertyChanged(nameof(ShowCheckCallList));
        OnPropertyChanged(nameof(ShowCheckCallSummary));
        OnPropertyChanged(nameof(CanCheckCall));
        OnPropertyChanged(nameof(CheckCallLogs));
    }

    [RelayCommand]
    private async void Duress()
    {
        // This guard sits before the try block, so a second trigger while a duress call runs
        // returns without touching the SOS flag.
        if (_inDuress is true)
        {
            return;
        }

        try
        {
            _inDuress = true;
            if (await AlertIfOfflineAsync() == false)
            {
                // The user must confirm; declining skips the call, and the finally block still
                // re-arms the SOS flag.
                var yesNo = await _alertService.ShowAlertAsync(CoreStringResources.Duress_AreYouSureAlertTitle,
                                                               CoreStringResources.Duress_AreYouSureAlertMessage,
                                                               CoreStringResources.Duress_AreYouSureAlertPositiveButton,
                                                               CoreStringResources.Duress_AreYouSureAlertNegativeButton);
                
                if (yesNo)
                {
                    HttpResult<DuressCallResponseSet> duressCallResult;
                    using (UserDialogs.Instance.Loading(CoreStringResources.Loading_DuressCall))
                    {
                        var cts = CTSHelper.CreateCts() ?? new CancellationTokenSource();
                        // The first call sends no coordinates or duress id, only the shift's site
                        // code, so the alert goes out without waiting for a GPS fix.
                        duressCallResult = await _apiService.DuressCallAsync(null, null, null, _appointment?.Shift?.SiteCode, cts.Token);
                    }

                    if (duressCallResult?.IsCompleted == true
                        && duressCallResult.Error is null
                        && duressCallResult.Response?.ResponseHeader?.Error == false)
                    {
                        var duressId = duressCallResult.Response?.DuressResult?.DuressID;
                        var siteCode = duressCallResult.Response?.DuressResult?.SiteCode;
                        // With a duress id, a background task follows up with coordinates for that
                        // record, and the confirmation shows without waiting for it.
                        if (duressId is not null)
                        {
                            UpdateDuressGPS(_locationService, _apiService, duressId.Value, siteCode.Value);
                            await _alertService.ShowAlertAsync("", "SOS Sent", CoreStringResources.Alert_Button_OK);
                        }
                      
                    }
                    else if (duressCallResult.IsUnauthorised(_apiService))
                    {
                        await ReAuthoriseUserAsync();
                        return;
                    }
                    else
                    {
                        var errorHelper = new ErrorMessageHelper();
                        string errorMessage = errorHelper.HttpErrorMessage<DuressCallResponseSet>(duressCallResult, ErrorMessageHelper.ModuleType.Durress);
                        if (string.IsNullOrWhiteSpace(errorMessage))
                        {
                            errorMessage = CoreStringResources.DuressCall_FailedAlertMessage;
                        }

                        if (await AlertIfOfflinePostFailAsync(errorMessage) is false)
                        {
                            await _alertService.ShowAlertAsync("", errorMessage, CoreStringResources.Alert_Button_OK);
                        }
                    }
                }
            }
        }
        finally
        {
            _inDuress = false;
            // Re-arms the SOS flag so a later Distress message can start a new duress call.
            _secureStorage.AddOrUpdateValue(MessageContants.SOS, "SOS");
        }
    }

    /// <summary>
    /// Static and fire-and-forget: it runs on the thread pool, takes the services as arguments, and
    /// swallows any failure, including a failed location lookup, so the caller is never affected.
    /// The second DuressCallAsync carries the position plus the duress id and site code from the
    /// first response.
    /// </summary>
    static void UpdateDuressGPS(IGeoLocatorService locationService, IAPIService apiService, long duressId, long siteCode)
    {
        _ = Task.Run(async () =>
        {
            try
            {
                var position = await locationService.AquireLocationAsync(500, TimeSpan.FromSeconds(60));
                using var cts = CTSHelper.CreateCts() ?? new CancellationTokenSource();

                await apiService.DuressCallAsync(position?.Latitude, position?.Longitude, duressId, siteCode, cts.Token);
            }

            catch { }
        });
    }

    /// <summary>
    /// Builds navigation data keyed by AppointmentIdNavKey.
    /// </summary>
    public static Dictionary<string, string> GetNavData(string uniqueId) => new()
    {
        [AppointmentIdNavKey] = uniqueId
    };

    async Task EndShiftAsync()
    {
        // While offline, nothing happens beyond the alert from AlertIfOfflineAsync.
        ExtraAppointmentData? dataCache = null;
        if (await AlertIfOfflineAsync() == false)
        {
            dataCache = _appStateService?.GetShiftDataCache(_appointment?.UniqueId);

            // A missing cache entry is created with an empty check-call list and note, so later
            // steps have an entry to update and save.
            if (dataCache is null)
            {
                dataCache = new ExtraAppointmentData(_appointment?.UniqueId)
                {
                    CheckCallTimes = [],
                    ShiftNote = "",
                };
                _appStateService.SetShiftDataCache(dataCache);
            }

            var yesNo = await _alertService.ShowAlertAsync(CoreStringResources.EndShift_CompleteAlertTitle,
                                                           CoreStringResources.EndShift_CompleteAlertMessage,
                                                           CoreStringResources.Alert_Button_Yes,
                                                           CoreStringResources.Alert_Button_No);

            if (yesNo)
            {
                // The location is confirmed with the third argument true here, where a check call
                // passes false; a failed confirmation ends the flow.
                var confirmLocationResult = await _locationService.ConfirmLocation(_appointment?.Site?.GeoPosition(), _appointment.Site?.LatLongRadius ?? 0.0, true, _appointment.Shift.IsSecurityUser);

                if (confirmLocationResult.Success)
                {

                    var position = confirmLocationResult.Location;
                    var image = confirmLocationResult.Image;

                    // Feedback is requested only when none is stored for this shift and none was
                    // requested earlier today; LastestEndShiftFeedbackDate holds the local date of
                    // the last request.
                    if (dataCache.Feedback.Score == FeedbackModalViewModel.FeedbackScore.None)
                    {
                        if (_appStateService.LastestEndShiftFeedbackDate != DateTime.Now.Date)
                        {
                            FeedbackModalViewModel.FeedbackRequest feedbackRequest = new FeedbackModalViewModel.FeedbackRequest
                            {
                                Screen1Title = CoreStringResources.EndShift_Feedback_Screen1_Title,
                                Screen2Title = CoreStringResources.EndShift_Feedback_Screen2_Title,
                                Screen2SubTitle = CoreStringResources.EndShift_Feedback_Screen2_Subtitle
                            };
                            var nav = new FeedbackModalViewModel.NavData
                            {
                                Request = feedbackRequest
                            };

                            var data = new Dictionary<string, object> { ["NavDatas"] = nav };
                            // After navigating to the feedback modal, the date is recorded and a
                            // FeedBackMessages handler is registered. The shift is ended from that
                            // handler once the modal sends its result, with the feedback saved
                            // first.
                            await Shell.Current.GoToAsync("FeedbackModalPage", true, data);
                            _appStateService.LastestEndShiftFeedbackDate = DateTime.Now.Date;

                            if (!WeakReferenceMessenger.Default.IsRegistered<FeedBackMessages>(this))
                            {
                                WeakReferenceMessenger.Default.Register<FeedBackMessages>(this, async (r, m) =>
                                {
                                    dataCache.Feedback = m.Value;
                                    _appStateService.SaveToFile();
                                    EndShifFunction(confirmLocationResult);
                                });
                            }
                        }
                        else
                        {
                            // When feedback was already requested today, an empty None result is
                            // stored and the shift ends straight away.
                            dataCache.Feedback = new FeedbackModalViewModel.FeedbackResult { Score = FeedbackModalViewModel.FeedbackScore.None, Comment = "" };
                            _appStateService.SaveToFile();
                            EndShifFunction(confirmLocationResult);
                        }
                    }
                    else
                        EndShifFunction(confirmLocationResult);
                    // Saves the cache again once the chosen branch has run.
                    _appStateService.SaveToFile();
                }
            }
        }
        return;
    }

    /// <summary>
    /// Books the shift off through the end-shift behaviour, using the location result that
    /// EndShiftAsync already confirmed.
    /// </summary>
    public async void EndShifFunction(ConfirmLocationResult confirmLocationResult)
    {
        HttpResult<BookResponseSet> bookRequestSetResult;
        using (UserDialogs.Instance.Loading(CoreStringResources.Loading_EndShift))
        {
            bookRequestSetResult = await _endShiftBehaviour.EndShiftAsync(_appointment, CTSHelper.CreateCts(),confirmLocationResult);
        }

        // Success here also needs the clock result to carry a shift; the timer then stops and a
        // BackAction message asks the dashboard to go back.
        if (bookRequestSetResult?.IsCompleted == true && bookRequestSetResult.Error == null
            && bookRequestSetResult.Response?.ClockResult?.Shift is not null && bookRequestSetResult.Response?.ResponseHeader?.Error == false)
        {
            timer.Stop();
            WeakReferenceMessenger.Default.Send(new DashBoardMessageService("BackAction"));
        }
        else if (bookRequestSetResult.IsUnauthorised(_apiService))
        {
            await ReAuthoriseUserAsync();
            return;
        }
        else
        {
            var errorHelper = new ErrorMessageHelper();
            var errorMessage = errorHelper.HttpErrorMessage<BookResponseSet>(bookRequestSetResult, ErrorMessageHelper.ModuleType.Book);

            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                errorMessage = CoreStringResources.EndShift_Failed_AlertMessage;
            }

            // The failure title is passed to the offline check, and the full message appears only
            // when that check did not alert.
            var title = CoreStringResources.EndShift_Failed_AlertTitle;

            if (await AlertIfOfflinePostFailAsync(title) is false)
            {
                await _alertService.ShowAlertAsync(title, errorMessage, CoreStringResources.EndShift_Failed_AlertButton);
            }
        }
    }

    [RelayCommand]
    private async Task EndShift()
    {
        await EndShiftAsync();
    }

    [RelayCommand]
    private void PhoneContact()
    {
        PhoneContactProcess();
    }

    [RelayCommand]
    private void CallControl()
    {
        CallControlRoom();
    }

    [RelayCommand]
    private void CheckCall()
    {
        // CheckCallProcess is async void, so the command returns at once and the _inCheckCall
        // guard absorbs repeated taps.
        CheckCallProcess();
    }
}
