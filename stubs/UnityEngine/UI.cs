// Part of the stand-in for the Unity engine: the UI components (UnityEngine.UI, Canvas and
// UIBehaviour). They keep their values; nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine {
	public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI {

	public abstract class Graphic : UIBehaviour {
		[field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Image : Graphic {
		public enum Type { Simple = 0, Sliced = 1 }

		[field: SerializeField] public Sprite sprite { get; set; }
		[SerializeField] Sprite m_OverrideSprite;
		[field: SerializeField] public Type type { get; set; }
		[SerializeField] float m_FillAmount = 1f;

		/// <summary>The sprite shown: the override when set, else the sprite.</summary>
		public Sprite overrideSprite {
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
			set { m_OverrideSprite = value; }
		}

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Selectable : UIBehaviour {
		[field: SerializeField] public bool interactable { get; set; } = true;

		public virtual void Select() { }
	}

	public class Button : Selectable {
		[System.Serializable]
		public class ButtonClickedEvent : Events.UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		/// <summary>A click is onClick.Invoke().</summary>
		public ButtonClickedEvent onClick {
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	public class InputField : Selectable {
		[SerializeField] string m_Text = "";

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public void ActivateInputField() { }
	}

	public class Slider : Selectable {
		[SerializeField] float m_Value;

		/// <summary>Kept between 0 and 1 (the default range).</summary>
		public float value {
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}

	public class ScrollRect : UIBehaviour {
		[SerializeField] RectTransform m_Content;
		[SerializeField] float m_VerticalNormalizedPosition = 1f;

		/// <summary>The scrolled content: when none was set, the child named "Content" (made blank if missing).</summary>
		public RectTransform content {
			get {
				if (m_Content == null) m_Content = (RectTransform)transform.Find("Content");
				return m_Content;
			}
			set { m_Content = value; }
		}

		/// <summary>1 at the top, 0 at the bottom; a change raises onValueChanged (x 0, y the new position).</summary>
		public float verticalNormalizedPosition {
			get { return m_VerticalNormalizedPosition; }
			set {
				float position = Mathf.Clamp01(value);
				if (position == m_VerticalNormalizedPosition) return;
				m_VerticalNormalizedPosition = position;
				onValueChanged.Invoke(new Vector2(0f, position));
			}
		}

		[System.Serializable]
		public class ScrollRectEvent : UnityEngine.Events.UnityEvent<Vector2> { }

		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}

	public class LayoutElement : UIBehaviour {
		[field: SerializeField] public bool ignoreLayout { get; set; }
		[field: SerializeField] public float preferredWidth { get; set; } = -1f;
		[field: SerializeField] public float preferredHeight { get; set; } = -1f;
	}

	public class VerticalLayoutGroup : UIBehaviour { }

	public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine.SocialPlatforms {
	// Imported by the game's scripts, which use nothing from it.
	static class Placeholder { }
}
