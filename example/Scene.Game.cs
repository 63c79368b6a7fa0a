// The host's part, playing a round: the versus menu (theme choice, both players, countdown), and
// the two prefabs that GamesManager instantiates outside the menus when the countdown ends:
// GameLogic (music, found-letter notes) and GameCanvas (the word to find, the tried word, the
// keyboard, the clock, the score, the hint and quit buttons), with the pictures of the letters'
// and keys' states. Prefabs are the engine's (Resources.Load("UI/X")); their content and
// inspector values are set here.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static partial void GameMenus() {
		Object.FindObjectOfType<GamesManager>().gameDuration = 60f;

		Menu("VersusMenu", menu => {
			VersusMenu versus = menu.gameObject.AddComponent<VersusMenu>();

			// Both panels wait hidden until the menu shows one of them.
			GameObject themeSelect = Inactive("ThemeSelect", menu.transform);
			themeSelect.AddComponent<ThemeSelectAnimation>();
			themeSelect.transform.Find("ChooseTheme/Text").gameObject.AddComponent<Text>();
			GameObject selectionObject = Inactive("RandomThemeSelection", themeSelect.transform);
			RandomThemeSelection selection = selectionObject.AddComponent<RandomThemeSelection>();
			selection.themeSelectPrefab = Resources.Load("UI/ToSelectTheme") as GameObject;
			selection.container = selectionObject.transform.Find("Themes").gameObject;
			selectionObject.SetActive(true);

			GameObject gameInfos = Inactive("GameInfos", menu.transform);
			SelectedTheme selectedTheme = gameInfos.AddComponent<SelectedTheme>();
			GameObject themeObject = Inactive("SelectedTheme", gameInfos.transform);
			selectedTheme.selectedTheme = themeObject.AddComponent<ToSelectTheme>();
			themeObject.SetActive(true);

			GameObject playersObject = Inactive("PlayersLine", gameInfos.transform);
			PlayersLine playersLine = playersObject.AddComponent<PlayersLine>();
			// VersusAnimation plays it on each entry.
			playersLine.launchAnimationOnEnable = false;
			playersObject.AddComponent<VersusAnimation>();
			playersObject.transform.Find("UserEmoticonBackground/Emoticon").gameObject.AddComponent<Emoticons>();
			playersObject.transform.Find("OpponentEmoticonBackground/Emoticon").gameObject.AddComponent<Emoticons>();
			playersObject.SetActive(true);

			GameObject countdownObject = Inactive("Countdown", gameInfos.transform);
			countdownObject.AddComponent<Countdown>();
			countdownObject.transform.Find("Seconds").gameObject.AddComponent<Text>();
			countdownObject.SetActive(true);

			menu.OnWillEnter.AddListener(versus.OnMenuEnters);
			menu.OnWillExit.AddListener(versus.OnMenuExits);
		});

		GameObject gameLogic = Resources.Load("UI/GameLogic") as GameObject;
		RandomMusic music = gameLogic.AddComponent<RandomMusic>();
		music.musics = new AudioClip[] { Resources.Load("Sounds/musique_partie") as AudioClip };
		gameLogic.AddComponent<PitchIncreaser>();

		GameObject gameCanvas = Resources.Load("UI/GameCanvas") as GameObject;
		gameCanvas.AddComponent<Canvas>();
		KemoKeyboard keyboard = gameCanvas.transform.Find("Keyboard").gameObject.AddComponent<KemoKeyboard>();
		keyboard.keyPrefab = Resources.Load("UI/KemoKey") as GameObject;
		keyboard.slotPrefab = Resources.Load("UI/Slot") as GameObject;
		keyboard.keysNb = 14;
		KemoWord triedWord = gameCanvas.transform.Find("TriedWord").gameObject.AddComponent<KemoWord>();
		triedWord.letterPrefab = Resources.Load("UI/KemoLetter") as GameObject;
		InputWord inputWord = gameCanvas.transform.Find("InputWord").gameObject.AddComponent<InputWord>();
		inputWord.keyboard = keyboard;
		inputWord.triedWord = triedWord;
		inputWord.timeDisplay = gameCanvas.transform.Find("Time").gameObject.AddComponent<Text>();
		inputWord.scoreDisplay = gameCanvas.transform.Find("Score").gameObject.AddComponent<Text>();
		inputWord.hintButton = gameCanvas.transform.Find("HintButton").gameObject.AddComponent<Button>();
		inputWord.hintButton.transform.Find("Text").gameObject.AddComponent<Text>();
		inputWord.highlightDelay = 0.1f;
		// Each state of a tried letter and of a key has its picture.
		foreach (GameObject letterPrefab in new[] { triedWord.letterPrefab, keyboard.keyPrefab }) {
			KemoLetter letter = letterPrefab.GetComponent<KemoLetter>();
			letter.absentStateBackground = Placeholder(letterPrefab.name + "Absent");
			letter.misplacedStateBackground = Placeholder(letterPrefab.name + "Misplaced");
			letter.correctStateBackground = Placeholder(letterPrefab.name + "Correct");
			letter.keyboardKeyStateBackground = Placeholder(letterPrefab.name + "KeyboardKey");
		}
		gameCanvas.transform.Find("QuitButton").gameObject.AddComponent<QuitButton>();
	}
}
