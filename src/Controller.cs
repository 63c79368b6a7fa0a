using System;
using System.Text;

/// <summary>
/// Encodings for the API's Basic authorization header.
/// </summary>
public static class Controller {

	public static string Base64Encode(string text) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// The password is never sent as typed: the server receives its SHA1 hash, in base64.
	/// </summary>
	public static string EncodePassword(string password) {
		return SecurePlayerPrefs.Hash(Encoding.UTF8.GetBytes(password));
	}
}
