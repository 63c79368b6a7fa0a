// Part of the stand-in for the Unity engine: Resources.Load and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {

	public sealed class TextAsset : Object {
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	public sealed class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		/// <summary>
		/// The asset at a path under StandIn.ResourcesPath, without its extension: a sound file gives
		/// an AudioClip, any other file a TextAsset. With no file, "UI/X" gives a
		/// blank prefab named X (not in the scene) carrying the game's component class X if one exists.
		/// Otherwise null. The same path gives the same asset.
		/// </summary>
		public static Object Load(string path) {
			if (loaded.TryGetValue(path, out Object asset) && asset) return asset;
			asset = LoadFile(path) ?? MakePrefab(path);
			if (asset != null) loaded[path] = asset;
			return asset;
		}

		static Object LoadFile(string path) {
			string full = Path.Combine(StandIn.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(dir, name + ".*")) {
				if (Path.GetFileNameWithoutExtension(file) != name || file.EndsWith(".meta")) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				byte[] bytes = File.ReadAllBytes(file);
				Object asset;
				if (Array.IndexOf(audioExtensions, ext) >= 0) asset = new AudioClip();
				else asset = new TextAsset(bytes);
				asset.name = name;
				return asset;
			}
			return null;
		}

		static Object MakePrefab(string path) {
			if (!path.StartsWith("UI/")) return null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			GameObject prefab = new GameObject(name);
			prefab.m_IsPrefab = true;
			Type script = FindScript(name);
			if (script != null) prefab.AddComponent(script);
			return prefab;
		}

		static Type FindScript(string name) {
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly == typeof(Object).Assembly || assembly.IsDynamic) continue;
				Type[] types;
				try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(MonoBehaviour).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void Clear() { loaded.Clear(); }
	}
}
