using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Obtebex.DataStructs;

public class ThemesManager : MonoBehaviour {

	public delegate void ThemesManagerReady();
	public static event ThemesManagerReady OnThemesManagerReady;

	static ThemesManager instance = null;
	public static ThemesManager Instance { get { return instance; } }

	static List<Theme> availableThemes = new List<Theme>();
	public static List<Theme> AvailableThemes { get { return availableThemes; } }

	void Awake() {
		instance = this;
	}

	public static Theme GetThemeById(string id) {
		return null;
	}

	public static Word GetWordById(string id) {
		return null;
	}

	public Sprite GetImageFor(Theme theme, ThemeImageType type, Image image) {
		return null;
	}

	public Sprite GetBackgroundFor(Theme theme, Image image) {
		return null;
	}

	public Sprite GetIconFor(Theme theme, Image image) {
		return null;
	}

	public List<Theme> GetRandomThemes(int count, int seed) {
		return new List<Theme>();
	}
}
