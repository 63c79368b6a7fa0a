// Part of the stand-in for the Unity engine: StandIn, the host that drives it (not an engine
// class): the frame loop, end-of-frame destroys, the quit step, and the settings the engine
// would hold.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine {

	public static class StandIn {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static string persistentDataPath;
		static string resourcesPath;

		/// <summary>Application.persistentDataPath (PlayerPrefs live there). Default: the environment
		/// variable PERSISTENT_DATA_PATH, else a folder under the temp dir.</summary>
		public static string PersistentDataPath {
			get {
				if (persistentDataPath == null) {
					string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : env;
				}
				return persistentDataPath;
			}
			set { persistentDataPath = value; }
		}

		/// <summary>The folder Resources.Load reads files from. Default: Resources beside the running program.</summary>
		public static string ResourcesPath {
			get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesPath = value; }
		}

		/// <summary>The level last asked for by Application.LoadLevel (no scene is loaded); null when none.</summary>
		public static string LoadedLevel { get; internal set; }

		internal static int FrameCount { get; private set; }

		/// <summary>The fingers on the touch screen (Input.touchCount): 0 until the host sets it.</summary>
		public static int TouchCount;

		/// <summary>
		/// One frame: game time advances by dt (scaled by Time.timeScale); Start for the scripts that
		/// have not started, Update, the coroutines whose wait is over, OnGUI, then the destroys asked for.
		/// </summary>
		public static void Frame(float dt = 1f / 60f) {
			FrameCount++;
			Time.Advance(dt);

			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (mb.m_Started || !Runs(mb) || DestroyQueued(mb)) continue;
					any = true;
					Lifecycle.CallStart(mb);
				}
				if (!any) break;
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.m_Started && Runs(mb)) Lifecycle.Call(mb, "Update");
			Coroutines.Resume();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.m_Started && Runs(mb)) Lifecycle.Call(mb, "OnGUI");
			DestroyDue();
		}

		/// <summary>
		/// Runs frames, with real time passing (a few ms a frame, for network replies), until the
		/// condition holds or `seconds` of real time are out; returns the condition.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, float seconds = 10f) {
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition()) {
				if (watch.Elapsed.TotalSeconds >= seconds) return false;
				Frame();
				Thread.Sleep(2);
			}
			return true;
		}

		/// <summary>The engine's quit step: OnApplicationQuit to every live script, then PlayerPrefs
		/// written to their file.</summary>
		public static void Quit() {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy) Lifecycle.Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every object now (for tests) and clears the engine's state: time 0, time
		/// scale 1, PlayerPrefs reloaded from their file, no level asked for, no finger on the screen.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray())
				if (go.m_Transform.m_Parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			Coroutines.running.Clear();
			Resources.Clear();
			Time.Reset();
			FrameCount = 0;
			PlayerPrefs.Reload();
			LoadedLevel = null;
			TouchCount = 0;
		}

		static bool Runs(MonoBehaviour mb) {
			return !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.InScene && mb.gameObject.activeInHierarchy;
		}

		// A script destroyed in the frame it woke up in does not start.
		static bool DestroyQueued(MonoBehaviour mb) {
			if (mb.m_DestroyQueued) return true;
			for (Transform t = mb.transform; t != null; t = t.m_Parent)
				if (t.gameObject.m_DestroyQueued) return true;
			return false;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

		internal static IEnumerable<GameObject> SceneObjects() {
			foreach (GameObject go in objects.ToArray())
				if (go.InScene) yield return go;
		}

		internal static void QueueDestroy(Object obj) { pendingDestroys.Add(obj); }

		// What OnDestroy/OnDisable destroy in turn goes too, in the same frame.
		static void DestroyDue() {
			for (int pass = 0; pass < 100 && pendingDestroys.Count > 0; pass++) {
				Object[] due = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object obj in due) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.m_Destroyed) return;
			if (obj is GameObject go) {
				var tree = new List<GameObject>();
				Collect(go, tree);
				bool inScene = go.InScene;
				var enabledOnes = new List<MonoBehaviour>();
				foreach (GameObject g in tree) {
					bool active = g.activeInHierarchy;
					foreach (Component c in g.m_Components)
						if (c is MonoBehaviour mb && inScene && active && mb.m_Awoken && mb.enabled) enabledOnes.Add(mb);
				}
				foreach (MonoBehaviour mb in enabledOnes) Lifecycle.Call(mb, "OnDisable");
				foreach (GameObject g in tree) {
					foreach (Component c in g.m_Components.ToArray()) {
						if (!(c is MonoBehaviour mb)) continue;
						Coroutines.StopAll(mb);
						if (mb.m_Awoken && inScene) Lifecycle.Call(mb, "OnDestroy");
					}
				}
				go.m_Transform.AttachTo(null);
				foreach (GameObject g in tree) {
					foreach (Component c in g.m_Components) {
						c.m_Destroyed = true;
						if (c is MonoBehaviour mb) behaviours.Remove(mb);
					}
					g.m_Destroyed = true;
					objects.Remove(g);
				}
			} else if (obj is Component comp) {
				if (comp is Transform) {
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				GameObject owner = comp.gameObject;
				if (comp is MonoBehaviour mb) {
					bool inScene = owner.InScene;
					if (inScene && owner.activeInHierarchy && mb.m_Awoken && mb.enabled) Lifecycle.Call(mb, "OnDisable");
					Coroutines.StopAll(mb);
					if (inScene && mb.m_Awoken) Lifecycle.Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				owner.m_Components.Remove(comp);
				comp.m_Destroyed = true;
			} else {
				obj.m_Destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> tree) {
			tree.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) Collect(child.gameObject, tree);
		}
	}
}
