// Part of the stand-in for the Unity engine: PlayerPrefs, kept in memory and written by Save to a
// file under StandIn.PersistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public sealed class PlayerPrefs {
		sealed class Store {
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
		}

		static Store store;

		static string FilePath { get { return Path.Combine(StandIn.PersistentDataPath, "PlayerPrefs.json"); } }

		static Store Prefs {
			get {
				if (store == null) {
					try {
						store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null;
					} catch (JsonException) {
						store = null;
					}
					if (store == null) store = new Store();
				}
				return store;
			}
		}

		public static void SetString(string key, string value) {
			Prefs.ints.Remove(key);
			Prefs.strings[key] = value ?? "";
		}

		public static string GetString(string key) {
			return Prefs.strings.TryGetValue(key, out string value) ? value : "";
		}

		public static void SetInt(string key, int value) {
			Prefs.strings.Remove(key);
			Prefs.ints[key] = value;
		}

		public static bool HasKey(string key) { return Prefs.strings.ContainsKey(key) || Prefs.ints.ContainsKey(key); }

		public static void DeleteKey(string key) {
			Prefs.strings.Remove(key);
			Prefs.ints.Remove(key);
		}

		public static void Save() {
			Directory.CreateDirectory(StandIn.PersistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		// What was not saved is lost; the file is read again on next use.
		internal static void Reload() { store = null; }
	}
}
