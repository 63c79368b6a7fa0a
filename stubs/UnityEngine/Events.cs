// Part of the stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent).
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();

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
}
