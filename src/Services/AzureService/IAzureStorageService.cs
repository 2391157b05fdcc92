/*
 * Uploads a byte array under a file name and returns a string, and can be cancelled through a
 * token.
 */
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.AzureService
{
    public interface IAzureStorageService
    {
        Task<string> UploadAsync(byte[] data, string filename, CancellationToken cancellationToken);
    }
}
