/*
 * Uploads a photo described by an UploadRequest and returns a URL. EndShiftBehaviour treats a
 * blank result as a failed upload.
 */
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.AzureService;
using ValviRel.Mobile.Services.BioAuth;

namespace ValviRel.Mobile.Services.MediaService;

public interface IPhotoUploadService
{
    Task<string> Upload(UploadRequest request);
}
