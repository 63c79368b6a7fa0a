using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;

/// <summary>
/// The themes and their words, from the server. Themes are loaded first: a word names its theme.
/// </summary>
public class ThemesManager : MonoBehaviour {

	public delegate void ThemesManagerReady();
	public static event ThemesManagerReady OnThemesManagerReady;

	static ThemesManager instance = null;
	public static ThemesManager Instance { get { return instance; } }

	static List<Theme> themes = new List<Theme>();

	static List<Theme> availableThemes = new List<Theme>();
	public static List<Theme> AvailableThemes { get { return availableThemes; } }

	static Dictionary<string, Word> words = new Dictionary<string, Word>();

	void Awake() {
		instance = this;
	}

	public void LoadThemes() {
		RemoteRequest request = RemoteRequest.GetNewRequest("GetThemes");
		request.SetRequest(new APIRequest {
			url = "/theme",
			successCallback = OnThemesLoaded,
			failureCallback = OnLoadingFailure
		});
		request.SendRequest();
	}

	void OnThemesLoaded(APIResponse r, Hashtable args) {
		JSONNode json = JSON.Parse(r.body);

		themes.Clear();
		availableThemes.Clear();
		foreach (JSONNode jsonTheme in json["data"].AsArray) {
			Theme theme = JSONParser.ParseJSONTheme(jsonTheme);
			themes.Add(theme);
			if (theme.enabled) {
				availableThemes.Add(theme);
			}
		}

		RemoteRequest request = RemoteRequest.GetNewRequest("GetWords");
		request.SetRequest(new APIRequest {
			url = "/word",
			successCallback = OnWordsLoaded,
			failureCallback = OnLoadingFailure
		});
		request.SendRequest();
	}

	void OnWordsLoaded(APIResponse r, Hashtable args) {
		JSONNode json = JSON.Parse(r.body);

		words.Clear();
		foreach (JSONNode jsonWord in json["data"].AsArray) {
			Word word = JSONParser.ParseJSONWord(jsonWord);
			words[word.id.ToString()] = word;
		}

		if (OnThemesManagerReady != null) {
			OnThemesManagerReady();
		}
	}

	void OnLoadingFailure(APIResponse r, Hashtable args) {
		Debug.LogError("Themes loading failed : " + r.body);
	}

	public static Theme GetThemeById(string id) {
		foreach (Theme theme in themes) {
			if (theme.id.ToString() == id) {
				return theme;
			}
		}
		return null;
	}

	public static Word GetWordById(string id) {
		Word word;
		words.TryGetValue(id, out word);
		return word;
	}

	/// <summary>
	/// A new list of the theme's words that are not deleted, by id.
	/// </summary>
	public static List<Word> GetWordsForTheme(Theme theme) {
		List<Word> themeWords = new List<Word>();
		foreach (Word word in words.Values) {
			if (word.themeId == theme.id && !word.deleted) {
				themeWords.Add(word);
			}
		}
		themeWords.Sort((a, b) => a.id.CompareTo(b.id));
		return themeWords;
	}

	public Sprite GetImageFor(Theme theme, ThemeImageType type, Image image) {
		foreach (ThemeImage themeImage in theme.images) {
			if (themeImage.type == type) {
				return SynchronizationManager.Instance.GetImage(themeImage.remoteUrl, sprite => image.sprite = sprite);
			}
		}
		return null;
	}

	public Sprite GetBackgroundFor(Theme theme, Image image) {
		return GetImageFor(theme, ThemeImageType.Background, image);
	}

	public Sprite GetIconFor(Theme theme, Image image) {
		return GetImageFor(theme, ThemeImageType.Icon, image);
	}

	/// <summary>
	/// That many different available themes, each drawn by its weight. The same seed always draws
	/// the same themes, so both players of a round are offered the same ones.
	/// </summary>
	public List<Theme> GetRandomThemes(int count, int seed) {
		System.Random random = new System.Random(seed);
		List<Theme> pool = new List<Theme>(availableThemes);
		List<Theme> drawn = new List<Theme>();

		while (drawn.Count < count && pool.Count > 0) {
			int totalWeight = 0;
			foreach (Theme theme in pool) {
				totalWeight += theme.weight;
			}

			int draw = random.Next(totalWeight);
			Theme chosen = pool[pool.Count - 1];
			foreach (Theme theme in pool) {
				if (draw < theme.weight) {
					chosen = theme;
					break;
				}
				draw -= theme.weight;
			}

			drawn.Add(chosen);
			pool.Remove(chosen);
		}

		return drawn;
	}
}
