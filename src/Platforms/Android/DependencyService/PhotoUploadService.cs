/*
 * Prepares photo bytes and hands them to IAzureStorageService. The bytes come from the request or
 * are read from its path, then are downscaled and re-encoded. They are stored under the file name
 * taken from the path.
 */
using Android.Graphics;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.AzureService;
using ValviRel.Mobile.Services.MediaService;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

/// <summary>
/// Scales a photo down to PhotoConstants.MaxDimension, compresses it as JPEG and uploads it.
/// Returns the blob's address, or "" when the upload fails.
/// </summary>
public class PhotoUploadService : IPhotoUploadService
{
    private readonly IAzureStorageService _azureStorageService;

    public PhotoUploadService(IAzureStorageService azureStorageService)
    {
        _azureStorageService = azureStorageService;
    }

    public async Task<string> Upload(UploadRequest request)
    {
        try
        {
            // Data takes precedence over Path, but Path still supplies the blob's file name.
            var data = request.Data ?? await File.ReadAllBytesAsync(request.Path, request.CancellationToken);
            return await _azureStorageService.UploadAsync(Resize(data), System.IO.Path.GetFileName(request.Path), request.CancellationToken);
        }
        catch (Exception)
        {
            // Any failure, including cancellation, a failed read or a failed upload, returns an
            // empty string instead of throwing.
            return "";
        }
    }

    private static byte[] Resize(byte[] data)
    {
        using var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
        // Bytes that Android cannot decode as an image are uploaded unchanged.
        if (bitmap == null)
            return data;

        // The scale shrinks the longer side to MaxDimension and never enlarges. If MaxDimension
        // were 1024, a 4000x3000 photo would get 0.256 and become 1024x768. An 800x600 photo keeps
        // scale 1 but is still re-encoded as JPEG at StandardQuality.
        var scale = Math.Min(1.0, (double)PhotoConstants.MaxDimension / Math.Max(bitmap.Width, bitmap.Height));
        using var scaled = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);
        using var stream = new MemoryStream();
        scaled.Compress(Bitmap.CompressFormat.Jpeg, PhotoConstants.StandardQuality, stream);
        return stream.ToArray();
    }
}
