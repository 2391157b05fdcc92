/*
 * Describes a file upload with a path, optional bytes and a cancellation token. The byte-array
 * constructor chains to the path constructor, so Path and the token are set before Data.
 */
using System.Threading;

namespace ValviRel.Mobile.Models.Common
{
	public class UploadRequest
	{
		public UploadRequest(string filePath, CancellationToken cancellationToken = default(CancellationToken))
			=> (Path, CancellationToken) = (filePath, cancellationToken);

		public UploadRequest(byte[] data, string filePath, CancellationToken cancellationToken = default(CancellationToken))
			: this(filePath, cancellationToken)
			=> Data = data;

		public byte[] Data { get; set; }

		public string Path { get; }

		public CancellationToken CancellationToken { get; }
	}
}
