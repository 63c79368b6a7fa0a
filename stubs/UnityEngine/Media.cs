// Part of the stand-in for the Unity engine: textures, sprites, sound, the Animator and GUIText.
// Nothing is drawn, played or animated: each keeps what it is given, for a test to read.
using System.Collections.Generic;

namespace UnityEngine {

	public enum TextureFormat { ARGB32 = 5 }

	/// <summary>Keeps the image bytes it is given; its size is read from a PNG or JPEG header.</summary>
	public sealed class Texture2D : Object {
		byte[] m_Bytes;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }

		/// <summary>The bytes the texture was loaded with (not re-encoded); empty for a blank texture.</summary>
		public byte[] EncodeToJPG() {
			return m_Bytes == null ? new byte[0] : (byte[])m_Bytes.Clone();
		}

		internal void LoadImage(byte[] data) {
			m_Bytes = (byte[])data.Clone();
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8) {
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF) {
					byte marker = data[i + 1];
					bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (startOfFrame) {
						height = BigEndian(data, i + 5, 2);
						width = BigEndian(data, i + 7, 2);
						return;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			}
		}

		static int BigEndian(byte[] data, int offset, int count) {
			int value = 0;
			for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
			return value;
		}
	}

	/// <summary>Wraps a texture.</summary>
	public sealed class Sprite : Object {
		Sprite() { }

		internal Texture2D m_Texture;
		internal Rect m_Rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { m_Texture = texture, m_Rect = rect, name = texture == null ? "" : texture.name };
		}
	}

	public sealed class AudioClip : Object {
		internal AudioClip() { }
	}

	/// <summary>Plays nothing: keeps the clip it is given.</summary>
	public sealed class AudioSource : Behaviour {
		[field: SerializeField] public AudioClip clip { get; set; }

		public void Play() { }

		public void Stop() { }

		public void PlayOneShot(AudioClip clip) { }
	}

	/// <summary>
	/// Plays no clip: records speed, triggers, bools and ints. A trigger stays set (no transition
	/// consumes it); HasTrigger, GetBool and GetInteger let a test read them back.
	/// </summary>
	public sealed class Animator : Behaviour {
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

		[field: SerializeField] public float speed { get; set; } = 1f;

		public void SetTrigger(string name) { m_Triggers.Add(name); }

		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		public void SetInteger(string name, int value) { m_Ints[name] = value; }

		/// <summary>For tests: whether SetTrigger(name) was called on this animator.</summary>
		public bool HasTrigger(string name) { return m_Triggers.Contains(name); }

		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool value) && value; }

		public int GetInteger(string name) { return m_Ints.TryGetValue(name, out int value) ? value : 0; }
	}

	public sealed class Material : Object {
		[field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public sealed class GUIText : Behaviour {
		Material m_Material;

		public Material material {
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}
	}
}
