/*
 * Edits a shift note and up to five photos for one appointment received through Shell navigation.
 * ApplyQueryAttributes must run first, because it stores the appointment that every other member
 * reads. Until that appointment has a site with a first address line and a post code, the note,
 * times and photo folder all come back empty. The note text lives in the app state's
 * per-appointment shift cache. Photos are JPEG files in a per-appointment folder, mirrored in
 * ImageUrls for the view. Submitting saves the app state, navigates back and sends a message.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Enums;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Interfaces;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;
using ImageSource = Microsoft.Maui.Controls.ImageSource;

namespace ValviRel.Mobile.ViewModels
{
    public partial class ShiftNoteViewModel : BaseViewModel, IQueryAttributable
    {
        /// <summary>
        /// Key under which GetNavData places the appointment's unique id.
        /// </summary>
        private static string AppointmentIdNavKey = "AppointmentIdNavKey";
        /// <summary>
        /// CanAddPhotos compares ImageUrls.Count with this, so once five paths are listed AddPhoto
        /// returns at once.
        /// </summary>
        private const int maxNumberOfImages = 5;

        /// <summary>
        /// LoadPhotos sets this so a later call, such as on another appearing, does not add the
        /// folder's files a second time.
        /// </summary>
        [ObservableProperty] private bool _photosLoaded;
        [ObservableProperty] private bool _noteSaved;

        readonly IAlertService _alertService;
        public string Title => CoreStringResources.PageTitle_ShiftNote;

        public string Placeholder => CoreStringResources.ShiftNote_Feedback_Placeholder;
        public string ShiftNote { get; set; }

        IAppStateService AppState;
        IPopupService _popupService;

        /// <summary>
        /// Changes to ImageUrls do not raise this on their own, so each load, add, remove or
        /// replace calls OnPropertyChanged for it.
        /// </summary>
        public bool CanAddPhotos => ImageUrls.Count < maxNumberOfImages;

        public ObservableCollection<string> ImageUrls { get; set; }

        private Appointment _appointment;
        /// <summary>
        /// Holds the picked or captured file across the awaits in TakeOrChoosePicture.
        /// </summary>
        private FileResult photo;
        private string PhotoStorePath
        {
            get
            {
                // LoadPhotos treats the empty result as "nothing to load"; for a UniqueId of "A1"
                // the path is the shift photo cache path joined with "A1".
                if (!HasNeededData) return string.Empty;
                return Path.Combine(FileConstants.ShiftPhotoCachePath, _appointment.UniqueId);
            }
        }

        public bool HasNeededData
        {
            get
            {
                // All three must hold: a site, a non-empty first address line and a non-empty post
                // code.
                if (_appointment?.Site is not null && !string.IsNullOrEmpty(_appointment.Site.AddressLine1)
                                                   && !string.IsNullOrEmpty(_appointment.Site.PostCode)) return true;
                return false;
            }
        }
        public string Note
        {
            get 
            {   
                if (!HasNeededData) return string.Empty;
                // Null when the cache has no entry for this appointment yet.
                return AppState.GetShiftDataCache(_appointment?.UniqueId)?.ShiftNote;
            }
            set
            {
                // The editor can hand back its placeholder text as a value, and that text is never
                // stored as a note.
                if (value != Placeholder)
                {
                    if (_appointment is not null)
                    {
                        //save to our shift cache
                        var shiftData = AppState.GetShiftDataCache(_appointment.UniqueId);
                        // The first write for an appointment creates its cache entry and registers
                        // it with the app state, so later reads of Note find it.
                        if (shiftData is null)
                        {
                            shiftData = new ExtraAppointmentData(_appointment.UniqueId);
                            AppState.SetShiftDataCache(shiftData);
                        }
                        shiftData.ShiftNote = value;
                    }
                }
            }
        }

        /// <summary>
        /// Both are blank until the site data is present, and null when the appointment has no
        /// shift.
        /// </summary>
        public string ShiftWindow => HasNeededData ? _appointment?.Shift?.GetShiftTimes(false) : string.Empty;
        public string ShiftDuration => HasNeededData ? _appointment?.Shift?.GetDuration() : string.Empty;

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The cast fails if the value under "ShiftNote" is not an Appointment; the
            // notification makes the view re-read the cached note for this appointment.
            _appointment = (Appointment)query["ShiftNote"];
            OnPropertyChanged(nameof(Note));
        }

        public ShiftNoteViewModel(IAlertService alertService, IAppStateService appState, IPopupService popupService)
        {
            _alertService = alertService;
            AppState = appState;
            _popupService = popupService;

            ImageUrls = new ObservableCollection<string>();
        }
        
        public static Dictionary<string, string> GetNavData(string uniqueId)
            => new Dictionary<string, string>
            {
                { AppointmentIdNavKey, uniqueId }
            };

        public void OnAppearing()
        {
            Task.Delay(1000);
            if (!HasNeededData) return;
            OnPropertyChanged(nameof(Note));
            LoadPhotos();
        }

        public void LoadPhotos()
        {
            if (string.IsNullOrEmpty(PhotoStorePath)) return;
            // Only files already on disk are listed, and a missing folder means no photos have
            // been saved yet.
            if (!_photosLoaded && Directory.Exists(PhotoStorePath))
            {
                var fileNames = Directory.GetFiles(PhotoStorePath).Select(Path.GetFileName).ToList();
                if (fileNames is not null)
                {
                    foreach (var imageFile in fileNames)
                    {
                        // Any name containing ".jpg" is taken, so "a.jpg" is listed and "a.png" is
                        // not.
                        if (imageFile.Contains(".jpg"))
                        {
                            ImageUrls.Add(Path.Combine(PhotoStorePath, imageFile));
                        }
                    }
                }
            }
            // Set even when the folder is missing, so later calls skip the disk scan.
            _photosLoaded = true;
            OnPropertyChanged(nameof(CanAddPhotos));
        }

        [RelayCommand]
        async void AddPhoto()
        {
            if (!CanAddPhotos) return;
            string[] buttons = [CoreStringResources.TaskNote_FromCamera, CoreStringResources.TaskNote_FromPhotoLibrary];
            var result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(null, CoreStringResources.Alert_Button_Cancel, null, null, buttons);
            // The action sheet returns the chosen button's text, so a cancel or dismissal matches
            // neither button and nothing is taken.
            if (result == buttons[0]) { await TakeOrChoosePicture(CameraMode.TakePicture); }
            else if (result == buttons[1]) { await TakeOrChoosePicture(CameraMode.ChoosePicture); }
            OnPropertyChanged(nameof(CanAddPhotos));
        }

        [RelayCommand]
        async Task PhotoTapped(string photoPath)
        {
            string[] buttons = [CoreStringResources.TaskNote_Photo_Remove, CoreStringResources.TaskNote_Photo_ReplaceFromCamera, CoreStringResources.TaskNote_Photo_ReplaceFromPhotoLibrary];
            var result = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(null, CoreStringResources.Alert_Button_Cancel, null, null, buttons);
            if (result == buttons[0])
            {
                // The path leaves the list first and then its file is deleted from disk.
                ImageUrls.Remove(photoPath);
                DeletePhoto(photoPath);
            }
            else if (result == buttons[1]) { await TakeOrChoosePicture(CameraMode.TakePicture, photoPath); }
            else if (result == buttons[2]) { await TakeOrChoosePicture(CameraMode.ChoosePicture, photoPath); }
            OnPropertyChanged(nameof(CanAddPhotos));
        }

        private async Task TakeOrChoosePicture(CameraMode mode, string? urlToReplace = null)
        {
            // Picker failures end the method after an alert, and the photo list stays unchanged.
            try
            {
                if (mode == CameraMode.TakePicture) photo = await MediaPicker.Default.CapturePhotoAsync();
                else photo = await MediaPicker.PickPhotoAsync(); 
            }
            catch (Exception ex)
            {
                // A denied permission or a failed picker: tell the user rather than crash.
                await _alertService.ShowAlertAsync("", ex.Message, CoreStringResources.Alert_Button_OK);
                return;
            }
            // A cancelled picker gives null, so nothing is written.
            if (photo != null)
            {
                // save the file into local storage
                Directory.CreateDirectory(PhotoStorePath);
                // A fresh GUID name keeps a replacement from colliding with the file it replaces,
                // and the ".jpg" ending lets LoadPhotos find it later.
                string localFilePath = Path.Combine(PhotoStorePath, $"{Guid.NewGuid()}.jpg");
                string _fileName = Path.GetFileName(localFilePath);

                // FileResult.OpenReadAsync has no implementation on this build: read the picture from its path.
                using Stream sourceStream = File.OpenRead(photo.FullPath);

                using FileStream localFileStream = File.OpenWrite(localFilePath);

                // The whole picture is read into memory, then the same bytes go to the local file
                // and to SavePicture under the same file name.
                MemoryStream memoryStream = new MemoryStream();
                await sourceStream.CopyToAsync(memoryStream);

                Byte[] data = memoryStream.ToArray();

                await localFileStream.WriteAsync(data, 0, data.Length);
                Platforms.Android.DependencyService.SavePictureService.SavePicture(data, _fileName);

                // A replaced photo gives up its place and its file; a new one goes last.
                int index = ImageUrls.IndexOf(urlToReplace);
                // With no urlToReplace, IndexOf finds nothing and the new path is appended; with
                // three photos, replacing the second gives index 1, so the new path takes its
                // slot.
                if (index >= 0) { ImageUrls.RemoveAt(index); DeletePhoto(urlToReplace); }
                else index = ImageUrls.Count;
                ImageUrls.Insert(index, localFilePath);
            }
            OnPropertyChanged(nameof(CanAddPhotos));
        }

        private void DeletePhoto(string url)
        {
            // A path whose file is already gone is skipped.
            if (File.Exists(url))
            {
                File.Delete(url);
            }
        }

        [RelayCommand]
        private async Task SubmitNote()
        {
            // The popup stays up while the app state is written to file and the page navigates
            // back; the "On Site" message is sent after navigation, and only then is the popup
            // hidden.
            _popupService.ShowPopup(CoreStringResources.Loading_SavingNote);
            AppState.SaveToFile();
            NoteSaved = true;
            await Shell.Current.GoToAsync("..");
            WeakReferenceMessenger.Default.Send(new ShiftNoteMessageService("On Site"));
            _popupService.HidePopup();
        }
    }
}
