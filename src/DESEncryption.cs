using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// DES in CBC mode, with the key and the IV drawn from the MD5 hash of the key string. The
/// encrypted text is in base64.
/// </summary>
public class DESEncryption {

	public string Encrypt(string value, string key) {
		using (DES des = CreateDES(key)) {
			byte[] encrypted = des.EncryptCbc(Encoding.UTF8.GetBytes(value), des.IV);
			return Convert.ToBase64String(encrypted);
		}
	}

	/// <summary>
	/// False, with a null value, for a text that is not base64 or not encrypted with this key.
	/// </summary>
	public bool TryDecrypt(string text, string key, out string value) {
		value = null;
		if (string.IsNullOrEmpty(text)) {
			return false;
		}

		try {
			using (DES des = CreateDES(key)) {
				byte[] decrypted = des.DecryptCbc(Convert.FromBase64String(text), des.IV);
				value = Encoding.UTF8.GetString(decrypted);
				return true;
			}
		} catch (FormatException) {
			return false;
		} catch (CryptographicException) {
			return false;
		}
	}

	private static DES CreateDES(string key) {
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
		}

		DES des = DES.Create();
		des.Key = new ArraySegment<byte>(hash, 0, 8).ToArray();
		des.IV = new ArraySegment<byte>(hash, 8, 8).ToArray();
		return des;
	}
}
