using System.Collections;

namespace Obtebex.Remote {

	/// <summary>
	/// A call of the game's API. Requests run in the background unless isInBackground is cleared,
	/// and then the loading overlay shows while they run.
	/// </summary>
	public class APIRequest {
		public string url;
		public HTTPMethod method = HTTPMethod.GET;
		public byte[] payload;
		public APICallback successCallback;
		public Hashtable successCallbackArgs;
		public APICallback failureCallback;
		public Hashtable failureCallbackArgs;
		public bool isInBackground = true;
	}
}
