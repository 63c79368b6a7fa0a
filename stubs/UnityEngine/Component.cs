// Part of the stand-in for the Unity engine: Component and Behaviour.
namespace UnityEngine {

	public class Component : Object {
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

		internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }
		internal override void SetName(string value) { if (m_GameObject == null) base.SetName(value); else m_GameObject.name = value; }

		/// <summary>
		/// Through GameObject.GetComponent, a missing component of a type this stub's assembly
		/// defines (such as a Text or an Animator) is added blank and returned, where Unity returns
		/// null.
		/// </summary>
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.InScene && m_GameObject.activeInHierarchy && mb.m_Awoken) {
					if (value) Lifecycle.Call(mb, "OnEnable");
					else Lifecycle.Call(mb, "OnDisable");
				}
			}
		}
	}

	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : System.Attribute {
		internal readonly System.Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(System.Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2, System.Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute { }
}
