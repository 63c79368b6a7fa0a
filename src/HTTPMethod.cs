/*
 * HTTP verbs an APIRequest can name; RemoteRequest sends PUT as POST.
 */
namespace Obtebex.Remote {

	public enum HTTPMethod {
		GET,
		POST,
		PUT
	}
}
