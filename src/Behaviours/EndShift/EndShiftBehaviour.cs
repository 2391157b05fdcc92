/*
 * Books a shift off and keeps the app's state in step with the result. It first uploads the
 * optional location-check image. It then builds a BookOff request from the appointment, the cached
 * note and feedback for that appointment, and the confirmed position. Every photo cached for the
 * appointment is then uploaded as evidence, and the request goes to the API service only if all of
 * them uploaded. Only a response that carries a shift leads to local cleanup: the cached photos
 * are deleted, the stored shift is replaced, the end-shift notification is cancelled and a
 * ShiftEnded message is broadcast.
 */
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.MediaService;
using ValviRel.Mobile.Services.Messages;

namespace ValviRel.Mobile.Behaviours.EndShift;
public class EndShiftBehaviour : IEndShiftBehaviour
{
    private readonly IAPIService _apiService;
    private readonly IAppStateService _appState;
    private readonly IPhotoUploadService _photoUploadService;

    public EndShiftBehaviour(IAPIService apiService, IAppStateService appStateService, IPhotoUploadService photoUploadService)
    {
        _apiService = apiService;
        _appState = appStateService;
        _photoUploadService = photoUploadService;
    }

    /// <summary>
    /// A null cts is replaced by a fresh source that nothing here cancels. A null
    /// confirmLocationResult leaves latitude, longitude and accuracy null and the evidence image
    /// URL empty.
    /// </summary>
    public async Task<HttpResult<BookResponseSet>> EndShiftAsync(Appointment appointment, CancellationTokenSource cts = null, ConfirmLocationResult? confirmLocationResult = null)
    {
        var lastKnowLocation = confirmLocationResult?.Location;
        cts ??= new CancellationTokenSource();

        byte[] imageData = confirmLocationResult?.Image;
        string imageURL = "";
        if (imageData != null)
        {
            // The name is UTC ticks followed by a new GUID plus ".jpg", so two uploads never share
            // a name. This call has no try, so an exception from it reaches the caller instead of
            // becoming a failed HttpResult.
            imageURL = await _photoUploadService.Upload(new UploadRequest(imageData, $"{DateTime.UtcNow.Ticks}{Guid.NewGuid()}.jpg"));

            imageData = null;
        }

        // May return null for an appointment with no cached extra data. Each field below then
        // falls back: the note and comment become "" and the score becomes 0.
        var shiftExtraData = _appState.GetShiftDataCache(appointment.UniqueId);

        // ShiftId falls back to 0 when the shift has none. ShiftEvidenceURLs starts empty and is
        // replaced by AttachPhotos before the request is sent.
        var request = new BookRequestSet
        {
            ClockRequest = new BookRequestSet.Request
            {
                SiteCode = appointment.Site.SiteCode,
                ClockType = ClockType.BookOff,
                Latitude = lastKnowLocation?.Latitude,
                Longitude = lastKnowLocation?.Longitude,
                PositionAccuracy = lastKnowLocation?.Accuracy,
                EvidenceImageURL = imageURL,
                BookOffShiftNote = shiftExtraData?.ShiftNote ?? "",
                BookOffFeedbackScore = (int?)shiftExtraData?.Feedback.Score ?? 0,
                BookOffFeedbackComment = shiftExtraData?.Feedback.Comment ?? "",
                WeekEndingDate = appointment.Shift.WeekEndingDate,
                ShiftID = appointment.Shift.ShiftId ?? 0,
                InStore = false,
                ShiftEvidenceURLs = Array.Empty<string>()
            }
        };

        // A shift photo that could not be uploaded fails the book off, so the photos are kept
        if (!await AttachPhotos(appointment, request, cts.Token))
            return HttpResult<BookResponseSet>.FromException(new IOException("A shift photo could not be uploaded"));

        // Reached only after every cached photo has a URL, so the server never receives a book off
        // with missing evidence.
        var result = await _apiService.BookAsync(request, cts.Token);

        //Errors are flagged in the result, so no need to check for them here.
        if (result?.IsCompleted == true && result.Error == null)
            if (result.Response?.ClockResult?.Shift != null)
            {
                // The photos are deleted only after the server returned a shift. An incomplete or
                // errored book off leaves them on disk for the next attempt.
                DeletePhotosStorage(appointment.UniqueId);

                _appState.UpdateAppointmentShift(appointment, result.Response.ClockResult.Shift);
                // The notification behaviour is resolved from the platform service container at
                // call time rather than through the constructor.
                IPlatformApplication.Current.Services.GetService<LocalNotificationBehaviour.ILocalNotificationBehaviour>().CancelEndShiftNotification(appointment);

                //DI is fine here.
                WeakReferenceMessenger.Default.Send(new ShiftEndedMessage("ShiftEnded"));
            }

        // The result is returned in every case, and callers read IsCompleted, Error and Response
        // themselves.
        return result;
    }

    /// <summary>
    /// Lists the files in the appointment's folder under the shift photo cache and uploads them one
    /// at a time with the caller's token. An exception from one upload is swallowed, and a blank
    /// URL is not kept. Returns true only when each file produced a URL. A missing folder gives
    /// zero files, which returns true with an empty array. For example, with 3 files where one
    /// upload throws, 2 URLs are stored and the method returns false.
    /// </summary>
    private async Task<bool> AttachPhotos(Appointment appointment, BookRequestSet request, CancellationToken cancellationTkn)
    {
        var shiftDirectory = Path.Combine(FileConstants.ShiftPhotoCachePath, appointment.UniqueId);

        var files = new List<string>();

        if (Directory.Exists(shiftDirectory))
            files.AddRange(Directory.GetFiles(shiftDirectory));

        var uploadedUrls = new List<string>();

        foreach (var file in files)
        {
            try
            {
                var result = await _photoUploadService.Upload(new UploadRequest(file, cancellationTkn));

                if (!string.IsNullOrWhiteSpace(result))
                    uploadedUrls.Add(result);
            }
            catch (Exception ex) { }
        }

        // Set even after a partial failure, but EndShiftAsync then discards the request.
        request.ClockRequest.ShiftEvidenceURLs = uploadedUrls.ToArray();
        return uploadedUrls.Count == files.Count;
    }

    /// <summary>
    /// Removes the appointment's photo folder with everything in it. Returns true whether or not
    /// the folder existed, and EndShiftAsync ignores the result.
    /// </summary>
    private bool DeletePhotosStorage(string uniqueId)
    {
        var shiftDirectory = Path.Combine(FileConstants.ShiftPhotoCachePath, uniqueId);

        //Delete the directory if it exists
        if (Directory.Exists(shiftDirectory))
            Directory.Delete(shiftDirectory, true);

        return true;
    }
}
