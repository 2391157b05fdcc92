using Acr.UserDialogs;
using Android;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices.Sensors;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Mobile.Views;
using ValviRel.Mobile.Views.FeedBack;
using ValviRel.Mobile.Views.LogTime;
using ValviRel.StandIn.Server;
using ValviRel.ViewModels;
using Xunit;
using R = ValviRel.Mobile.Resources.CoreStringResources;

namespace ValviRel.Mobile.Tests;

/// <summary>On site: start a shift, check calls, duress, shift note, end a shift, calls.</summary>
[Collection("app")]
public class OnSiteTests
{
    /// <summary>
    /// OnSite is where a start counts as on site. Away is about half a degree off in each axis, so
    /// a start there asks for a photo. Both report 10 metres accuracy.
    /// </summary>
    static readonly Location OnSite = new(53.4808, -2.2426) { Accuracy = 10 }, Away = new(53.0, -2.0) { Accuracy = 10 };

    /// <summary>
    /// Awaits async relay commands to completion and runs plain ICommands directly, both through
    /// OnMain.
    /// </summary>
    static Task Run(System.Windows.Input.ICommand command, object arg = null) => TestApp.OnMain(async () =>
    {
        if (command is IAsyncRelayCommand a) await a.ExecuteAsync(arg); else command.Execute(arg);
    });

    /// <summary>
    /// Read afresh on each access because the current page changes as the tests navigate.
    /// </summary>
    static DashBoardViewModel Dashboard => TestApp.OnMain(() => (DashBoardViewModel)TestApp.CurrentPage.BindingContext);

    /// <summary>
    /// Reads the backend's copy of a shift. Tests that change it do so under a lock on the state.
    /// </summary>
    static Shift Server(TestApp app, long id = 1001) => app.Backend.State.Shifts.Single(s => s.ShiftId == id);

    /// <summary>
    /// Logs in, finds shift 1001 among the list's shift items and taps it, then waits for the start
    /// page and returns its view model.
    /// </summary>
    static async Task<StartShiftViewModel> OpenShiftAsync()
    {
        await TestApp.LoginAsync();
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        var item = TestApp.OnMain(() => ((LogTimeViewModel)Dashboard.Items[0].Content.BindingContext)
            .Shifts.OfType<ShiftItemViewModel>().Single(s => s.Appointment.Shift.ShiftId == 1001));
        await TestApp.OnMain(() => item.ShiftTapped(item.Appointment));
        await TestApp.Until(() => TestApp.CurrentPage is StartShiftPage);
        return TestApp.OnMain(() => (StartShiftViewModel)TestApp.CurrentPage.BindingContext);
    }

    /// <summary>
    /// Once the start succeeds and IsOnSiteTabShift is set, tab 0 holds the shift in progress
    /// instead of the shift list.
    /// </summary>
    static async Task<ShiftInProgressViewModel> StartOnSiteAsync()
    {
        AndroidHost.Location = OnSite;
        await Run((await OpenShiftAsync()).StartShiftCommand);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage && Dashboard.IsOnSiteTabShift);
        return TestApp.OnMain(() => (ShiftInProgressViewModel)Dashboard.Items[0].Content.BindingContext);
    }

    static string Picture()
    {
        // Writes fixed bytes to photo.png in the app data directory. The host hands this file back
        // as the camera picture, and the blob checks compare against its bytes.
        var file = Path.Combine(AndroidHost.AppDataDirectory, "photo.png");
        File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
        return file;
    }

    static async Task<byte[]> Blob(string url) =>
        (await new Azure.Storage.Blobs.BlobClient(new Uri(url), new Azure.Storage.StorageSharedKeyCredential(StandInServer.DevAccountName, StandInServer.DevAccountKey)).DownloadContentAsync()).Value.Content.ToArray();

    [Fact]
    public async Task StartsAShiftOnSite()
    {
        await using var app = await TestApp.StartAsync();
        var onSite = await StartOnSiteAsync();

        // An on-site start moves the backend status to IP and records the start latitude.
        Assert.Equal(("IP", 53.4808), (Server(app).Status, Server(app).GPSLatitudeOn));
        Assert.Equal("Riverside Retail Park", TestApp.OnMain(() => onSite.Site.SiteName));
        Assert.Equal("On Site", Dashboard.Title);
        // The GPS acquiring loader was shown during the start.
        Assert.Contains(UserDialogs.Loadings, l => l.Title == R.Loading_AquiringGPS);
    }

    [Fact]
    public async Task StartsAwayFromSiteWithAPhoto()
    {
        // Photo uploads need the Azurite storage emulator, so it is started for this test.
        await using var app = await TestApp.StartAsync(withAzurite: true);
        AndroidHost.Location = Away;
        AndroidHost.PictureFile = Picture();
        // The queued answer picks the take-photo button on the off-site alert.
        AndroidHost.Answer(R.Location_Take_Photo_Alert_TakePhotoButton);
        await Run((await OpenShiftAsync()).StartShiftCommand);
        await TestApp.Until(() => Server(app).Status == "IP");

        var url = Server(app).BookOnImage;
        // The book-on photo is stored under the backend's blob container. No start latitude is
        // stored when starting away from site.
        Assert.StartsWith(app.Backend.State.BlobContainerUrl, url);
        Assert.Equal(File.ReadAllBytes(AndroidHost.PictureFile), await Blob(url));
        Assert.Null(Server(app).GPSLatitudeOn);
    }

    [Fact]
    public async Task StartIsRefusedOrCancelled()
    {
        await using var app = await TestApp.StartAsync();
        AndroidHost.Location = Away;
        var start = await OpenShiftAsync();
        // Offline, the start stops at the offline alert.
        AndroidHost.IsOnline = false;
        await Run(start.StartShiftCommand);
        Assert.Equal(R.Offline_AlertTitle, TestApp.LastAlert.Title);
        AndroidHost.IsOnline = true;
        // With no answer queued, the off-site alert ends without a photo and the shift stays SH.
        // The recorded title holds the alert title and message joined by a newline.
        await Run(start.StartShiftCommand);
        Assert.Equal((R.Location_Take_Photo_AlertTitle + "\n" + R.Location_Take_Photo_AlertMessage, "SH"), (TestApp.LastAlert.Title, Server(app).Status));
        // Without camera permission, choosing to take a photo ends in a "not granted" alert. The
        // shift stays SH and no host error is recorded.
        AndroidHost.GrantedPermissions.Remove(Manifest.Permission.Camera);
        AndroidHost.Answer(R.Location_Take_Photo_Alert_TakePhotoButton);
        await Run(start.StartShiftCommand);
        Assert.Contains("not granted", TestApp.LastAlert.Message);
        Assert.Equal("SH", Server(app).Status);
        Assert.Empty(AndroidHost.Errors);
        AndroidHost.GrantedPermissions.Add(Manifest.Permission.Camera);

        // Back on site, with the backend start moved three hours ahead, the server refuses the
        // start and its message names the allowed window.
        AndroidHost.Location = OnSite;
        AndroidHost.Answer(R.Location_Take_Photo_Alert_TryAgainButton);
        lock (app.Backend.State)
            Server(app).StartTime = DateTimeOffset.Now.AddHours(3);
        await Run(start.StartShiftCommand);
        Assert.Equal(R.StartShift_Failed_AlertTitle, TestApp.LastAlert.Title);
        Assert.StartsWith("This shift can only be started between", TestApp.LastAlert.Message);
        Assert.Equal("SH", Server(app).Status);
        // Cancel leaves the start page for the dashboard with the shift unchanged.
        await Run(start.CancelCommand);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);

        // Later, past the hour-long window after the start, the earlier tap must not keep the shift startable.
        var item = TestApp.OnMain(() => ((LogTimeViewModel)Dashboard.Items[0].Content.BindingContext)
            .Shifts.OfType<ShiftItemViewModel>().Single(s => s.Appointment.Shift.ShiftId == 1001));
        // Only the app's own copy of the shift is moved, 70 minutes back.
        item.Appointment.Shift.StartTime = DateTimeOffset.UtcNow.AddMinutes(-70);
        await TestApp.OnMain(() => item.ShiftTapped(item.Appointment));
        Assert.Equal(R.LogTime_NotStartYet_AlertTitle, TestApp.LastAlert.Title);
        Assert.IsType<DashBoardPage>(TestApp.CurrentPage);
    }

    [Fact]
    public async Task MakesCheckCallsAndCallsControlAndManager()
    {
        await using var app = await TestApp.StartAsync();
        var onSite = await StartOnSiteAsync();
        // One check call adds one log entry on the phone and one check call on the backend. The
        // full list then shows its "made at" label.
        await Run(onSite.CheckCallCommand);
        await TestApp.Until(() => onSite.CheckCallLogs.Count == 1);
        await Run(onSite.ViewAllCheckCallsCommand);
        Assert.Single(Server(app).CheckCalls);
        Assert.True(TestApp.OnMain(() => onSite.ShowCheckCallList));
        Assert.Contains("label: Check call made at", AndroidHost.Describe());

        // With the backend status at WU, the next check call is refused with this message and the
        // count stays at one.
        lock (app.Backend.State)
            Server(app).Status = "WU";
        await Run(onSite.CheckCallCommand);
        await TestApp.Until(() => TestApp.LastAlert?.Message == "A check call can only be made on a shift in progress.");
        Assert.Single(Server(app).CheckCalls);

        // Calling control and then the site contact opens the two tel: URIs in that order.
        await Run(onSite.CallControlCommand);
        await Run(onSite.PhoneContactCommand);
        Assert.Equal(["tel:03330000100", "tel:01610000001"], AndroidHost.Opened);
    }

    [Fact]
    public async Task SendsADuressCallAndItsPosition()
    {
        await using var app = await TestApp.StartAsync();
        var onSite = await StartOnSiteAsync();
        // Queues the confirming answer for the duress prompt raised by the SOS button.
        AndroidHost.Answer(R.Duress_AreYouSureAlertPositiveButton);
        // On the dashboard during a shift, the SOS button is the last ImageButton in the title
        // view.
        var sos = TestApp.OnMain(() => ((Grid)Shell.GetTitleView(TestApp.CurrentPage)).Children.OfType<ImageButton>().Last());
        TestApp.OnMain(() => { ((IButtonController)sos).SendClicked(); return 0; });
        // Waits until the backend has one duress alert carrying one position. The alert's site
        // code is 1001 and its first latitude is the on-site one.
        await TestApp.Until(() => app.Backend.State.DuressAlerts.FirstOrDefault()?.Positions.Count == 1);
        var alert = app.Backend.State.DuressAlerts.Single();
        Assert.Equal((1001L, 53.4808), (alert.SiteCode, alert.Positions[0].Latitude));
    }

    static async Task<ShiftNoteViewModel> OpenNoteAsync(ShiftInProgressViewModel onSite)
    {
        // Opens the shift note page from the shift in progress and returns its view model.
        await Run(onSite.AddShiftNoteCommand);
        await TestApp.Until(() => TestApp.CurrentPage is ShiftNoteView);
        return TestApp.OnMain(() => (ShiftNoteViewModel)TestApp.CurrentPage.BindingContext);
    }

    [Fact]
    public async Task ANoteLeftWithoutSubmittingIsKeptThroughACheckCall()
    {
        await using var app = await TestApp.StartAsync();
        var onSite = await StartOnSiteAsync();
        var note = await OpenNoteAsync(onSite);
        // The note is typed, the page is left with "..", and a check call then runs. Yet the shift
        // in progress still holds the unsubmitted text.
        TestApp.OnMain(() => note.Note = "Gate open");
        await TestApp.OnMain(() => Shell.Current.GoToAsync(".."));
        await Run(onSite.CheckCallCommand);
        await TestApp.Until(() => onSite.CheckCallLogs.Count == 1);
        Assert.Equal("Gate open", TestApp.OnMain(() => onSite.ShiftNote));
    }

    static async Task<FeedbackModalViewModel> EndAsync(ShiftInProgressViewModel onSite)
    {
        AndroidHost.Answer(R.Alert_Button_Yes);
        await Run(onSite.EndShiftCommand);
        await TestApp.Until(() => TestApp.CurrentPage is FeedbackModalPage);
        return TestApp.OnMain(() => (FeedbackModalViewModel)TestApp.CurrentPage.BindingContext);
    }

    [Fact]
    public async Task WritesANoteWithAPhotoAndEndsTheShift()
    {
        await using var app = await TestApp.StartAsync(withAzurite: true);
        var onSite = await StartOnSiteAsync();
        var note = await OpenNoteAsync(onSite);
        AndroidHost.PictureFile = Picture();
        // Without camera permission, adding a photo ends in a "not granted" alert with no host
        // error. The permission is then restored for the real attempt.
        AndroidHost.GrantedPermissions.Remove(Manifest.Permission.Camera);
        AndroidHost.Answer(R.TaskNote_FromCamera);
        await Run(note.AddPhotoCommand);
        await TestApp.Until(() => TestApp.LastAlert?.Message?.Contains("not granted") == true);
        Assert.Empty(AndroidHost.Errors);
        AndroidHost.GrantedPermissions.Add(Manifest.Permission.Camera);
        AndroidHost.Answer(R.TaskNote_FromCamera);
        TestApp.OnMain(() => note.Note = "All quiet");
        await Run(note.AddPhotoCommand);
        // Waits until the picture lands in the note before submitting.
        await TestApp.Until(() => note.ImageUrls.Count == 1);
        await Run(note.SubmitNoteCommand);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage);
        // Submitting returns to the dashboard with one picture saved and the note text carried to
        // the shift in progress.
        Assert.Single(AndroidHost.SavedPictures);
        Assert.Equal("All quiet", TestApp.OnMain(() => onSite.ShiftNote));

        note = await OpenNoteAsync(onSite);
        // Reopening the note shows the saved text in its editor and the one photo.
        Assert.Contains("editor: All quiet", AndroidHost.Describe());
        var first = Assert.Single(note.ImageUrls);
        AndroidHost.Answer(R.TaskNote_Photo_ReplaceFromCamera);
        // Replacing a photo from the camera swaps its URL and deletes the old file.
        await Run(note.PhotoTappedCommand, first);
        Assert.NotEqual(first, Assert.Single(note.ImageUrls));
        Assert.False(File.Exists(first));
        await TestApp.OnMain(() => Shell.Current.GoToAsync(".."));

        // The photo store refuses the upload: the shift stays in progress with its photo kept.
        var container = WebHelper.BlobContainerUrl;
        WebHelper.BlobContainerUrl = container + "-gone";
        var feedback = await EndAsync(onSite);
        Assert.Equal(R.EndShift_Feedback_Screen1_Title, feedback.Screen1Title);
        await Run(feedback.PickHappyCommand);
        TestApp.OnMain(() => feedback.Comment = "Fine");
        await Run(feedback.SubmitCommand);
        await TestApp.Until(() => TestApp.LastAlert?.Title == R.EndShift_Failed_AlertTitle);
        // The failed end leaves the backend at IP and the one replacement photo still on disk.
        Assert.Equal(("IP", 1), (Server(app).Status, note.ImageUrls.Count(File.Exists)));

        WebHelper.BlobContainerUrl = container;
        AndroidHost.Answer(R.Alert_Button_Yes);
        // This second end goes back to the dashboard without the feedback modal. The earlier happy
        // pick and comment reach the backend as score 3 and Fine.
        await Run(onSite.EndShiftCommand);
        await TestApp.Until(() => TestApp.CurrentPage is DashBoardPage && !Dashboard.IsOnSiteTabShift);

        var shift = Server(app);
        Assert.Equal(("WU", "All quiet", 3, "Fine"), (shift.Status, shift.ShiftNote, shift.FeedbackScore, shift.FeedbackComment));
        Assert.Equal(File.ReadAllBytes(AndroidHost.PictureFile), await Blob(Assert.Single(shift.ShiftEvidenceURLs)));
        // The list item for 1001 is now marked completed.
        Assert.True(TestApp.OnMain(() => ((LogTimeViewModel)Dashboard.Items[0].Content.BindingContext)
            .Shifts.OfType<ShiftItemViewModel>().Single(s => s.Appointment.Shift.ShiftId == 1001).IsCompleted));
    }

    [Fact]
    public async Task EndShiftAlertsThenBooksOffWithTheFeedbackHeld()
    {
        await using var app = await TestApp.StartAsync();
        var onSite = await StartOnSiteAsync();
        // Offline, ending stops at the offline alert.
        AndroidHost.IsOnline = false;
        await Run(onSite.EndShiftCommand);
        Assert.Equal(R.Offline_AlertTitle, TestApp.LastAlert.Title);

        AndroidHost.IsOnline = true;
        // With the backend at SH, the end is refused with a not-in-progress message after the
        // feedback is submitted.
        lock (app.Backend.State)
            Server(app).Status = "SH";
        var feedback = await EndAsync(onSite);
        await Run(feedback.PickSadCommand);
        await Run(feedback.SubmitCommand);
        await TestApp.Until(() => TestApp.LastAlert.Title == R.EndShift_Failed_AlertTitle);
        Assert.Equal("This shift cannot be ended: it is not in progress.", TestApp.LastAlert.Message);

        // Back at IP, ending again skips the feedback modal and books off to WU. The held sad pick
        // is stored as score 1.
        lock (app.Backend.State)
            Server(app).Status = "IP";
        AndroidHost.Answer(R.Alert_Button_Yes);
        await Run(onSite.EndShiftCommand);
        await TestApp.Until(() => Server(app).Status == "WU");
        Assert.Equal(1, Server(app).FeedbackScore);
    }
}
