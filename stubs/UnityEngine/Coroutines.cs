// Part of the stand-in for the Unity engine: coroutines, Coroutine, YieldInstruction, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>A running coroutine; yielding it waits until it is over.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal float m_ResumeAt;
		internal int m_YieldFrame;
		internal bool m_Done;

		internal Coroutine() { }

		// Runs until the next yield that waits, or until the routine ends.
		internal void Step() {
			while (!m_Done) {
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogExceptionInternal(e);
					Finish();
					return;
				}
				if (m_Done) return;
				if (!moved) {
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Finish(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Waiting = current;
				m_YieldFrame = StandIn.FrameCount;
				if (current is WaitForSeconds wait) m_ResumeAt = Time.time + wait.m_Seconds;
				return;
			}
		}

		internal bool Ready {
			get {
				if (StandIn.FrameCount <= m_YieldFrame) return false;
				switch (m_Waiting) {
					case WaitForSeconds _: return Time.time >= m_ResumeAt;
					case WWW www: return www.isDone;
					case Coroutine other: return other.m_Done;
					default: return true;
				}
			}
		}

		internal void Finish() {
			m_Done = true;
			Coroutines.running.Remove(this);
		}
	}

	static class Coroutines {
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			running.Add(co);
			co.Step();
			return co;
		}

		// Resumes the coroutines whose wait is over (each once a frame).
		internal static void Resume() {
			foreach (Coroutine co in running.ToArray()) {
				if (co.m_Done || !co.Ready) continue;
				co.m_Waiting = null;
				co.Step();
			}
		}

		internal static void StopAll(MonoBehaviour owner) {
			foreach (Coroutine co in running.ToArray())
				if (ReferenceEquals(co.m_Owner, owner)) co.Finish();
		}
	}
}
