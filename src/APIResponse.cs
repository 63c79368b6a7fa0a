/*
 * Reply body that APICallback handlers receive with the request's argument table.
 */
namespace Obtebex.Remote {

	public delegate void APICallback(APIResponse response, System.Collections.Hashtable args);

	public class APIResponse {
		public string body;
	}
}
