// Part of the stand-in for the Unity engine: GameObject (components, activation, lookups, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly RectTransform m_Transform;
		internal bool m_ActiveSelf = true;
		// Set on the root of a prefab (an asset, not in the scene: no messages, not found).
		internal bool m_IsPrefab;

		public int layer { get; set; }

		public GameObject(string name) {
			this.name = name;
			m_Transform = new RectTransform();
			Attach(m_Transform);
			StandIn.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeInHierarchy {
			get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}

		/// <summary>In the scene (not part of a prefab asset) and not destroyed.</summary>
		internal bool InScene {
			get { return !m_Destroyed && !m_Transform.root.gameObject.m_IsPrefab; }
		}

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!was && now) Lifecycle.Activate(this);
			else if (was && !now) Lifecycle.Deactivate(this);
		}

		internal void Attach(Component c) {
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) StandIn.Register(mb);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (required != null && FindComponent(required) == null) AddComponent(required);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && InScene && activeInHierarchy) Lifecycle.Wake(mb);
			return c;
		}

		internal Component FindComponent(Type type) {
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// The engine's own components (Text, Image, Animator...) that a scene would have held are
		// made blank when missing; the game's components never are.
		static bool IsMadeWhenMissing(Type type) {
			return type.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(type)
				&& !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour)
				&& !typeof(Transform).IsAssignableFrom(type);
		}

		public T GetComponent<T>() {
			Component c = FindComponent(typeof(T));
			if (c == null && IsMadeWhenMissing(typeof(T))) c = AddComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public T GetComponentInChildren<T>() {
			Component c = FindInChildren(this, typeof(T));
			if (c == null && IsMadeWhenMissing(typeof(T))) c = AddComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		// The object itself, then its active children, depth first.
		static Component FindInChildren(GameObject go, Type type) {
			Component c = go.FindComponent(type);
			if (c != null) return c;
			foreach (Transform child in go.m_Transform.m_Children) {
				if (!child.gameObject.activeInHierarchy) continue;
				c = FindInChildren(child.gameObject, type);
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>The components of type T on the object and its children, active objects only
		/// unless includeInactive.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			CollectInChildren(this, found, includeInactive);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> found, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T t) found.Add(t);
			foreach (Transform child in go.m_Transform.m_Children) CollectInChildren(child.gameObject, found, includeInactive);
		}

		public void SendMessage(string methodName) {
			Messages.Send(this, methodName, null, false);
		}

		public void SendMessage(string methodName, object value) {
			Messages.Send(this, methodName, value, true);
		}

		/// <summary>An active object of the scene by name, or by path from a root ("A/B"); null when none.</summary>
		public static GameObject Find(string name) {
			if (name == null) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in StandIn.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (slash < 0) {
					if (go.name == first) return go;
				} else if (go.m_Transform.m_Parent == null && go.name == first) {
					Transform t = go.m_Transform.FindExisting(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}
	}
}
