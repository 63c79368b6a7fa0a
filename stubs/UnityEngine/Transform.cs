// Part of the stand-in for the Unity engine: Transform (hierarchy, paths, sibling order, a plain
// position) and RectTransform (size and anchors, no layout pass).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Transform keeps a parent link and an ordered child list, which Find, the sibling moves and
	/// SetParent edit; SetParent calls Lifecycle.Activate or Deactivate when the move changes
	/// whether the object is active in the scene.
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		/// <summary>
		/// This property is read-only in this stub, unlike Unity, where assigning parent reparents
		/// the transform; use SetParent here.
		/// </summary>
		public Transform parent {
			get { return m_Parent; }
		}

		internal Transform root {
			get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; }
		}

		// Positions only add up along the hierarchy (no rotation or scale applied: not a renderer).
		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
			set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
		}

		internal Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		void SetSiblingIndex(int index) {
			if (m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			if (index < 0) index = 0;
			if (index > m_Parent.m_Children.Count) index = m_Parent.m_Children.Count;
			m_Parent.m_Children.Insert(index, this);
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, m_Parent)) return;
			for (Transform t = parent; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of itself."); return; }
			GameObject go = gameObject;
			bool wasInScene = go.InScene;
			bool wasActive = go.activeInHierarchy;
			Vector3 world = position;
			AttachTo(parent);
			// Only the world position is kept here, whereas Unity's worldPositionStays also keeps
			// the world rotation and scale.
			if (worldPositionStays) position = world;
			bool inScene = go.InScene, active = go.activeInHierarchy;
			if (wasInScene && inScene) {
				if (!wasActive && active) Lifecycle.Activate(go);
				else if (wasActive && !active) Lifecycle.Deactivate(go);
			} else if (!wasInScene && inScene && active) {
				Lifecycle.Activate(go);
			}
		}

		// Moves the transform under a parent (last sibling), with no messages.
		internal void AttachTo(Transform parent) {
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (parent != null) parent.m_Children.Add(this);
		}

		/// <summary>
		/// The child at a path ("A/B/C"). A child missing from the path is made blank (with its own
		/// blank children down the path), as a placeholder for what the scene would have held.
		/// </summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = t.ChildNamed(part);
				if (next == null) {
					GameObject blank = new GameObject(part);
					blank.m_Transform.AttachTo(t);
					next = blank.m_Transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		internal Transform FindExisting(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				if (part.Length == 0) continue;
				t = t.ChildNamed(part);
				if (t == null) return null;
			}
			return t;
		}

		Transform ChildNamed(string part) {
			foreach (Transform child in m_Children)
				if (!child.gameObject.m_Destroyed && child.name == part) return child;
			return null;
		}

		// Enumerates a snapshot of the children, so that the loop may move or destroy them.
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		internal virtual void CopyFrom(Transform other) {
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
		}
	}

	public sealed class RectTransform : Transform {
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		public Vector2 sizeDelta {
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		// The anchored position is kept as the local position (anchors meeting at the parent's pivot).
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		Vector2 ParentSize {
			get { return m_Parent is RectTransform p ? p.rect.size : Vector2.zero; }
		}

		public Rect rect {
			get {
				Vector2 parentSize = ParentSize;
				float w = m_SizeDelta.x + parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			int i = (int)axis;
			Vector2 parentSize = ParentSize;
			Vector2 delta = m_SizeDelta;
			delta[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = delta;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) {
			int i = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 min = m_AnchorMin, max = m_AnchorMax, delta = m_SizeDelta;
			min[i] = anchor;
			max[i] = anchor;
			delta[i] = size;
			m_AnchorMin = min;
			m_AnchorMax = max;
			m_SizeDelta = delta;
			Vector2 pos = anchoredPosition;
			pos[i] = end ? -inset - size * (1f - m_Pivot[i]) : inset + size * m_Pivot[i];
			anchoredPosition = pos;
		}

		internal override void CopyFrom(Transform other) {
			base.CopyFrom(other);
			if (other is RectTransform r) {
				m_AnchorMin = r.m_AnchorMin;
				m_AnchorMax = r.m_AnchorMax;
				m_Pivot = r.m_Pivot;
				m_SizeDelta = r.m_SizeDelta;
			}
		}
	}
}
