// Part of the stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>).
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	/// <summary>Listeners added by code, called in order by Invoke (an exception goes to the caller).</summary>
	[System.Serializable]
	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Listeners.Add(call); }

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		public void Invoke() {
			foreach (UnityAction call in m_Listeners.ToArray()) call();
		}
	}

	/// <summary>The same, with one argument given to the listeners.</summary>
	[System.Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

		public void RemoveAllListeners() { m_Listeners.Clear(); }

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in m_Listeners.ToArray()) call(arg0);
		}
	}
}
