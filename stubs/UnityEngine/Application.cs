// Part of the stand-in for the Unity engine: Application, SystemLanguage, Debug, Time, Input,
// LayerMask and Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {

	public enum SystemLanguage {
		English, Finnish, French, German, Hungarian, Italian, Polish, Portuguese, Romanian, Russian, Spanish, Unknown
	}

	public sealed class Application {
		public static string persistentDataPath {
			get {
				string path = StandIn.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The language of the machine's UI culture (English for the invariant culture).</summary>
		public static SystemLanguage systemLanguage {
			get {
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
					case "iv":
					case "en": return SystemLanguage.English;
					case "fi": return SystemLanguage.Finnish;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "hu": return SystemLanguage.Hungarian;
					case "it": return SystemLanguage.Italian;
					case "pl": return SystemLanguage.Polish;
					case "pt": return SystemLanguage.Portuguese;
					case "ro": return SystemLanguage.Romanian;
					case "ru": return SystemLanguage.Russian;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>There are no scenes to load: the name is recorded in StandIn.LoadedLevel.</summary>
		public static void LoadLevel(string name) {
			StandIn.LoadedLevel = name;
		}
	}

	/// <summary>Each call writes one line to standard output.</summary>
	public sealed class Debug {
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }

		internal static void LogExceptionInternal(Exception e) { Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Replace(Environment.NewLine, " | ")); }

		static void Write(string prefix, object message) {
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}

	public sealed class Time {
		static float s_Time;
		static float s_DeltaTime;
		static float s_TimeScale = 1f;

		internal static float time { get { return s_Time; } }

		public static float deltaTime { get { return s_DeltaTime; } }

		public static float timeScale {
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt) {
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset() {
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
		}
	}

	public struct Touch {
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
	}

	/// <summary>The fingers the host puts on the screen (StandIn.TouchCount); no mouse button down.</summary>
	public sealed class Input {
		public static int touchCount { get { return StandIn.TouchCount; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool GetMouseButton(int button) { return false; }
	}

	public struct LayerMask {
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		/// <summary>The built-in layers keep their numbers; a project's own layer names get the next user layers (8...).</summary>
		public static int NameToLayer(string layerName) {
			if (!layers.TryGetValue(layerName, out int layer)) {
				layer = 8 + layers.Count - 5;
				if (layer > 31) return -1;
				layers[layerName] = layer;
			}
			return layer;
		}

		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (string n in layerNames) {
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public sealed class Camera : Behaviour {
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public bool orthographic { get; set; }

		/// <summary>The first enabled camera on an active object of the scene (no tags here), or null.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in StandIn.SceneObjects()) {
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components)
						if (c is Camera cam && !cam.m_Destroyed && cam.enabled) return cam;
				}
				return null;
			}
		}

		// Not a renderer: a point is returned as it is.
		public Vector3 ScreenToViewportPoint(Vector3 position) { return position; }
	}
}
