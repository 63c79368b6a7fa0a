/*
 * Builds the theme choice list: once ThemesManager has themes, it derives a seed from the current
 * challenge round and opponent, asks for themeCount random themes, instantiates one ToSelectTheme
 * prefab per theme and stacks them vertically in the container. When any theme is clicked, every
 * item is hidden along with the choose-theme label and the back button.
 */
using UnityEngine;
using Obtebex.DataStructs;
using System.Collections.Generic;

public class RandomThemeSelection : MonoBehaviour {
	
	public GameObject themeSelectPrefab;
	public GameObject container;
	
	private Transform chooseThemeText;
	
	public int themeCount = 3;
	public float topPadding = 50;
	public float spacing = 50;
	
	private List<ToSelectTheme> themes = new List<ToSelectTheme>();
	
	void OnEnable () {
		Debug.Log ("OnEnable RandomThemeSelection");
		chooseThemeText = transform.parent.FindChild("ChooseTheme");
		chooseThemeText.gameObject.SetActive (true);
		
		// If no themes are loaded yet, building waits for OnThemesManagerReady; OnDisable removes
		// that subscription.
		if(ThemesManager.AvailableThemes.Count > 0) {
			CreateDisplayObjects();
		} else {
			ThemesManager.OnThemesManagerReady += CreateDisplayObjects;
		}
		
		ToSelectTheme.OnThemeSelected += HandleOnThemeSelected;
	}
	
	void HandleOnThemeSelected (Theme theme) {
		Debug.Log ("Selected theme " + theme.name);
		chooseThemeText.gameObject.SetActive (false);

		if(UIController.Instance != null) {
			UIController.Instance.HideBackButton ();
		}

		foreach(ToSelectTheme toSelect in themes) {
			toSelect.Disappear();
		}
	}
	
	void OnDisable () {
		ThemesManager.OnThemesManagerReady -= CreateDisplayObjects;
		ToSelectTheme.OnThemeSelected -= HandleOnThemeSelected;
	}
	
	private void CreateDisplayObjects () {
		themes.Clear ();
		List<Theme> randomThemes = new List<Theme> ();
		
		int seed = -1;
		int roundId = 10;
		int opponentId = -1;
		bool shouldConsumeSeed = false;
		
		Challenge challenge = GamesManager.CurrentGameParams.challenge;
		if(challenge != null && GamesManager.CurrentGameParams.challenge.rounds.Count > 0) {
			roundId = challenge.GetLastRound().id;
		} else {
			roundId = Random.Range(0, 5000);
		}
		
		if(GamesManager.CurrentGameParams.opponent != null && challenge != null	) {
			opponentId = GamesManager.CurrentGameParams.opponent.id;
		}
		
		// Equals (roundId + 1) * (opponentId + 1) - 1, so roundId 4 and opponentId 7 give 39, the
		// same round and opponent always give the same seed, and an opponentId left at -1 always
		// gives -1.
		seed = roundId + opponentId + roundId * opponentId;
		
		// Reached when there is no challenge or no opponent; the shared SeedProvider seed is used
		// instead and each item regenerates it when clicked.
		if(seed == -1) {
			//On partie contre l'ordi, on prends un seed aléatoire
			seed = SeedProvider.CurrentSeed;
			shouldConsumeSeed = true;
			Debug.Log ("SHOULD CONSUME SEED : " + shouldConsumeSeed);
			
			if(GamesManager.CurrentGameParams.opponent != null) {
				seed += GamesManager.CurrentGameParams.opponent.id;
			}
		}
		
		Debug.Log ("roundId : " + roundId + " opponentId : " + opponentId + " seed : " + seed);
		
		randomThemes = ThemesManager.Instance.GetRandomThemes(themeCount, seed);
		
		int i = 0;
		foreach(Theme theme in randomThemes) {
			GameObject themeSelectGO = Instantiate(themeSelectPrefab);
			ToSelectTheme themeSelect = themeSelectGO.GetComponent<ToSelectTheme>();
			themeSelect.ShouldConsumeSeed = shouldConsumeSeed;
			themeSelect.Theme = theme;
			// Items 0 and 2 get Odd true, item 1 gets false.
			themeSelect.Odd = i % 2 == 0;
			themes.Add(themeSelect);
			i++;
		}
		
		UpdateScene ();
	}
	
	private void UpdateScene () {
		// Destroy is deferred to the end of the frame and this loop runs before the new items are
		// parented, so only items from an earlier build are removed.
		foreach (Transform child in container.transform) {
			Destroy(child.gameObject);
		}
		int i = 0;
		foreach(ToSelectTheme toSelect in themes) {
			RectTransform rectTransform = toSelect.transform as RectTransform;
			toSelect.transform.SetParent(container.transform, false);
			
			// Centers each item below the previous one: with height 100, topPadding 50 and spacing
			// 50, items sit at y -100, -250 and -400.
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -(topPadding + rectTransform.rect.height/2 + (rectTransform.rect.height + spacing) * i));
			i++;
		}
	}
}
