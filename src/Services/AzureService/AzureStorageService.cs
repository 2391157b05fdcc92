/*
 * Fetches a SAS token through IAPIService for every upload. It builds a container client from
 * BlobContainerUrl plus that token, writes the bytes as a named blob and returns the blob's
 * address.
 */
using Azure.Storage.Blobs;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Services.APIService;

namespace ValviRel.Mobile.Services.AzureService
{
    /// <summary>
    /// Uploads blobs to the photo container with a SAS token from the API.
    /// </summary>
    public class AzureStorageService : IAzureStorageService
    {
        private readonly IAPIService _apiService;

        public AzureStorageService(IAPIService apiService)
        {
            _apiService = apiService;
        }

        public async Task<string> UploadAsync(byte[] data, string filename, CancellationToken cancellationToken)
        {
            var sas = await _apiService.GetSasAsync(cancellationToken);
            // A failed SAS request is rethrown, so the caller sees an exception.
            if (sas.Error != null)
                throw sas.Error;

            // The token is appended directly, so it has to begin with "?" for the result to be a
            // query string.
            var container = new BlobContainerClient(new Uri(WebHelper.BlobContainerUrl + sas.Response.SasToken));
            var blob = container.GetBlobClient(filename);
            // Passing true overwrites any existing blob with the same name.
            await blob.UploadAsync(new BinaryData(data), true, cancellationToken);
            // Clearing the query also strips the SAS token from the returned address.
            return new UriBuilder(blob.Uri) { Query = string.Empty }.Uri.ToString();
        }
    }
}
