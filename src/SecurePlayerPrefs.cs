/*
 * Wraps PlayerPrefs so that each key is stored as its MD5 hex digest, and string, int and float
 * values are stored as text encrypted through DESEncryption. Each setter hashes the key, derives
 * the cipher key as the Base64 SHA-1 of a fixed ASCII string, encrypts the value and saves at
 * once. Each getter repeats the same derivation and decrypts. Bool values are stored as plain
 * "true" or "false" under the hashed key. Missing keys return an empty string, 0 or false.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class SecurePlayerPrefs {

    public static void SetString(string key, string value) {
        var des = new DESEncryption();
        string secureKey = GenerateMD5(key);
        // This derivation must match in every setter and getter, or values written earlier no
        // longer decrypt.
        string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
        string secureValue = des.Encrypt(value, vectorKey);

        PlayerPrefs.SetString(secureKey, secureValue);
        // Save writes the change to disk on every call instead of waiting for application exit.
        PlayerPrefs.Save();
    }

    public static string GetString(string key) {
        string secureKey = GenerateMD5(key);
        if (PlayerPrefs.HasKey(secureKey)) {
            var des = new DESEncryption();

            string secureValue = PlayerPrefs.GetString(secureKey);
            string value;

            string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
            // The value is returned as TryDecrypt leaves it in the out parameter.
            des.TryDecrypt(secureValue, vectorKey, out value);

            return value;
        } else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Checks HasKey first, so an absent key yields defaultValue instead of the empty string.
    /// </summary>
    public static string GetString(string key, string defaultValue) {
        if (HasKey(key)) {
            return GetString(key);
        } else {
            return defaultValue;
        }
    }

    public static void SetInt(string key, int value) {
        var des = new DESEncryption();
        string secureKey = GenerateMD5(key);
        string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
        string secureValue = des.Encrypt(value.ToString(), vectorKey);

        PlayerPrefs.SetString(secureKey, secureValue);
        PlayerPrefs.Save();
    }

    public static int GetInt(string key) {
        string secureKey = GenerateMD5(key);
        if (PlayerPrefs.HasKey(secureKey)) {
            var des = new DESEncryption();

            string secureValue = PlayerPrefs.GetString(secureKey);
            string value;

            string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
            des.TryDecrypt(secureValue, vectorKey, out value);
            // int.Parse throws if the decrypted text is not an integer.
            return int.Parse(value);
        } else {
            return 0;
        }
    }

    public static void SetFloat(string key, float value) {
        var des = new DESEncryption();
        string secureKey = GenerateMD5(key);
        string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
        string secureValue = des.Encrypt(value.ToString(), vectorKey);

        PlayerPrefs.SetString(secureKey, secureValue);
        PlayerPrefs.Save();
    }

    public static float GetFloat(string key) {
        string secureKey = GenerateMD5(key);
        if (PlayerPrefs.HasKey(secureKey)) {
            var des = new DESEncryption();

            string secureValue = PlayerPrefs.GetString(secureKey);
            string value;

            string vectorKey = Hash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
            des.TryDecrypt(secureValue, vectorKey, out value);
            // float.Parse uses the current culture, matching SetFloat, which formats the value
            // with ToString() in the current culture.
            return float.Parse(value);
        } else {
            return 0f;
        }
    }

    public static void SetBool(string key, bool value) {
        string secureKey = GenerateMD5(key);
        string secureValue;
        // Unlike the other setters, this value is stored unencrypted; only the key is hashed.
        if (value) {
            secureValue = "true";
        } else {
            secureValue = "false";
        }

        PlayerPrefs.SetString(secureKey, secureValue);
        PlayerPrefs.Save();
    }

    public static bool getBool(string key) {
        string secureKey = GenerateMD5(key);
        string secureValue = PlayerPrefs.GetString(secureKey);
        bool b = false;
        // Only the exact text "true" counts as true. An absent key returns PlayerPrefs' empty
        // default and so gives false.
        if (string.Compare(secureValue, "true") == 0) {
            b = true;
        }
        return b;
    }

    /// <summary>
    /// The 20-byte SHA-1 digest becomes 28 Base64 characters.
    /// </summary>
    public static string Hash(byte[] bytes) {
        using (var sha = new SHA1Managed()) {
            byte[] hashedBytes = sha.ComputeHash(bytes);
            return System.Convert.ToBase64String(hashedBytes);
        }
    }

    public static bool HasKey(string key) {
        string secureKey = GenerateMD5(key);
        return PlayerPrefs.HasKey(secureKey);
    }

    /// <summary>
    /// Each of the 16 digest bytes is written as two uppercase hex digits, giving a 32-character
    /// key. The same input key always maps to the same stored key.
    /// </summary>
    private static string GenerateMD5(string text) {
        MD5 md5 = MD5.Create();
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        byte[] hash = md5.ComputeHash(bytes);
        var sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++) {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
