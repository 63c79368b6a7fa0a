// Part of the stand-in for the Unity engine: MonoBehaviour, and the messages the engine sends
// by reflection (Awake, OnEnable, OnDisable, Start, Update, OnGUI, OnDestroy, SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class MonoBehaviour : Behaviour {
		internal bool m_Awoken;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.InScene || !m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started: the game object '" + name + "' is inactive.");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		internal void StopAllCoroutinesInternal() { Coroutines.StopAll(this); }
	}

	/// <summary>The engine's calls into scripts, in the order the engine makes them.</summary>
	static class Lifecycle {

		// Awake (once) then OnEnable (if enabled), for a script on an active object of the scene.
		internal static void Wake(MonoBehaviour mb) {
			if (!mb.m_Awoken) {
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		// The object (just made active in the hierarchy) and its active children wake up.
		internal static void Activate(GameObject go) {
			if (!go.InScene) return;
			foreach (Component c in go.m_Components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) Wake(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.gameObject);
		}

		// The object (just made inactive in the hierarchy) and its children that were active.
		internal static void Deactivate(GameObject go) {
			if (!go.InScene) return;
			foreach (Component c in go.m_Components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.m_Destroyed) {
					if (mb.m_Awoken && mb.enabled) Call(mb, "OnDisable");
					mb.StopAllCoroutinesInternal();
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
		}

		internal static object Call(MonoBehaviour mb, string method) {
			MethodInfo m = Messages.Find(mb.GetType(), method, 0);
			if (m == null) return null;
			return Messages.Invoke(mb, m, null);
		}

		internal static void CallStart(MonoBehaviour mb) {
			mb.m_Started = true;
			if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
		}
	}

	static class Messages {
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// A method of the script's class or its bases, public or not, taking `parameters` arguments.
		internal static MethodInfo Find(Type type, string name, int parameters) {
			var key = (type, name, parameters);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == parameters) { found = m; break; }
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		// An exception in a script is logged and the engine goes on, like the engine does.
		internal static object Invoke(MonoBehaviour target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogExceptionInternal(e.InnerException ?? e);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, object value, bool withValue) {
			bool received = false;
			foreach (Component c in go.m_Components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				MethodInfo m = null;
				object[] args = null;
				if (withValue) {
					m = Find(mb.GetType(), name, 1);
					if (m != null && (value == null ? m.GetParameters()[0].ParameterType.IsValueType : !m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) m = null;
					if (m != null) args = new[] { value };
				}
				if (m == null) m = Find(mb.GetType(), name, 0);
				if (m == null) continue;
				received = true;
				if (Invoke(mb, m, args) is IEnumerator routine) mb.StartCoroutine(routine);
			}
			if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
