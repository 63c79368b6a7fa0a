// Part of the stand-in for the Unity engine: Object, the base of every engine object
// (lifetime, Unity's null test, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public string name {
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		// A destroyed object compares equal to null, like the engine's objects.
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y) {
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) {
			if (other == null) return m_Destroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object (with its children, for a GameObject) at the end of the current frame.</summary>
		public static void Destroy(Object obj) {
			if (IsNull(obj) || obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			StandIn.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			// No level is ever unloaded (LoadLevel only records the name), so every object stays.
		}

		public static Object Instantiate(Object original) {
			return Cloner.Instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Cloner.Instantiate(original);
		}

		/// <summary>The first live component of type T on an active object of the scene (prefabs excluded).</summary>
		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in StandIn.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (go is T t) return t;
				foreach (Component c in go.m_Components)
					if (c is T tc && !c.m_Destroyed) return tc;
			}
			return null;
		}

		internal Object ShallowClone() { return (Object)MemberwiseClone(); }
	}

	/// <summary>Copies an object tree the way Instantiate does.</summary>
	static class Cloner {

		public static Object Instantiate(Object original) {
			if (IsNullArg(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) {
				Object copy = original.ShallowClone();
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
			if (root.activeInHierarchy) Lifecycle.Activate(root);
			return map[original];
		}

		static bool IsNullArg(Object o) { return Object.IsNull(o); }

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.m_Transform.CopyFrom(source.m_Transform);
			foreach (Component c in source.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.m_Transform.m_Children) {
				if (child.gameObject.m_Destroyed) continue;
				GameObject childCopy = CloneObject(child.gameObject, map, pairs);
				childCopy.m_Transform.AttachTo(go.m_Transform);
			}
			return go;
		}

		// Copies the fields the engine would serialize: public or [SerializeField], not static,
		// readonly or [NonSerialized], of a serializable type.
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth) {
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
#pragma warning disable SYSLIB0050 // [NonSerialized] is how a script marks a field the engine leaves out
					if (f.IsInitOnly || f.IsNotSerialized) continue;
#pragma warning restore SYSLIB0050
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
				}
			}
		}

		static bool IsSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth) {
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			// Listeners added by code are not serialized: the copy's event starts empty.
			if (value is Events.UnityEventBase) return Activator.CreateInstance(t, true);
			// A struct is copied whole here, so an engine object it holds still points into the
			// original tree and its private, unserialized fields come along too, whereas Unity
			// serializes such a struct field by field and remaps references to the cloned objects.
			if (t.IsValueType) return value;
			if (value is Array array) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CloneValue(item, map, depth));
				return copy;
			}
			// From the eighth level of nested custom classes a value is left null here, while
			// Unity's serializer goes down to a depth of ten.
			if (depth >= 7) return null;
			object nested;
			try { nested = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { nested = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(value, nested, map, depth + 1);
			return nested;
		}
	}
}
