using System.Linq;
using Obtebex.DataStructs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests {

	/// <summary>Clicks a row of the challenges to play.</summary>
	static void ClickChallenge(int id) {
		TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", id).GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
	}

	static Transform Versus(string path) {
		return Scene.Menus.transform.Find("VersusMenu/" + path);
	}

	static ToSelectTheme[] OfferedThemes() {
		return Versus("ThemeSelect/RandomThemeSelection/Themes").GetComponentsInChildren<ToSelectTheme>();
	}

	/// <summary>Challenge 1's round 3 (Lucas played Musique): the recap of round 2 leads to the
	/// versus menu; the versus animation ends and the countdown starts the game.</summary>
	static void StartGameOfChallenge1() {
		TestGame.Start();
		TestGame.SignIn();
		ClickChallenge(1);
		EventManager.Instance.TriggerRequestMenu("VersusMenu");
		TestGame.Settle();
		Versus("GameInfos/PlayersLine").gameObject.SendMessage("VersusAnimationEnd");
		Assert.True(StandIn.RunUntil(() => GameObject.Find("GameCanvas") != null));
	}

	static KemoKey[] KeyboardKeys() {
		return Object.FindObjectOfType<KemoKeyboard>().GetComponentsInChildren<KemoKey>();
	}

	/// <summary>The word's places: letters, '_' where free.</summary>
	static string Placed() {
		return new string(Object.FindObjectOfType<InputWord>().GetComponentsInChildren<Slot>().Select(s => s.HasKey ? s.Key.Letter : '_').ToArray());
	}

	/// <summary>The theme's words that fit the placed letters.</summary>
	static Word[] Fitting() {
		string placed = Placed();
		return ThemesManager.GetWordsForTheme(GamesManager.CurrentGameParams.theme)
			.Where(w => w.word.Length == placed.Length && Enumerable.Range(0, placed.Length).All(i => placed[i] == '_' || placed[i] == w.word[i])).ToArray();
	}

	/// <summary>The word to find (Musique's words each have their own first letter).</summary>
	static Word Target() {
		return Fitting().Single();
	}

	static void Press(char letter) {
		KeyboardKeys().First(k => k.Letter == letter && k.IsInKeyboard).GetComponent<Button>().onClick.Invoke();
	}

	static void Type(string letters) {
		foreach (char letter in letters) {
			Press(letter);
		}
		StandIn.Frame();
	}

	[Fact]
	public void SuggestedPlayerIsChallengedAndTheSameRoundOffersTheSameThemes() {
		TestGame.Start();
		TestGame.SignIn();
		TestGame.ChallengeSuggested("Léa");
		GameServer.ChallengeRec challenge = TestGame.Server.Store.challenges.Single(c => c.userId == 1 && c.opponentId == 5);
		Assert.Equal("VersusMenu", Scene.CurrentMenu());
		string[] offered = OfferedThemes().Select(t => t.Theme.name).ToArray();
		Assert.Equal(3, offered.Length);

		// Left, the challenge waits among those to play; its round offers the same themes again.
		ClickChallenge(challenge.id);
		Assert.Equal(offered, OfferedThemes().Select(t => t.Theme.name));
		// Round 8 against Léa (5): seed (8 + 1) * (5 + 1) - 1.
		Assert.Equal(ThemesManager.Instance.GetRandomThemes(3, 53).Select(t => t.name), offered);

		ToSelectTheme[] themes = OfferedThemes();
		themes[1].GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
		Assert.Same(themes[1].Theme, GamesManager.CurrentGameParams.theme);
		Assert.True(Versus("GameInfos").gameObject.activeInHierarchy);
		Assert.Equal("Léa", Versus("GameInfos/PlayersLine/Names/OpponentName").GetComponent<Text>().text);

		// Unloaded with its scene, the theme choice's animation no longer listens.
		ThemeSelectAnimation animation = Versus("ThemeSelect").GetComponent<ThemeSelectAnimation>();
		Object.Destroy(Versus("ThemeSelect").gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(ToSelectTheme), "OnThemeSelected", animation));
	}

	[Fact]
	public void GameOutOfTurnIsRefusedWithAPopup() {
		TestGame.Start();
		TestGame.SignIn();
		TestGame.ChallengeSuggested("Léa");
		GameServer.Store store = TestGame.Server.Store;
		GameServer.ChallengeRec challenge = store.challenges.Single(c => c.userId == 1 && c.opponentId == 5);
		ToPlayChallenge row = TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", challenge.id);
		// Meanwhile, Camille plays that game on another phone.
		store.PostGame(challenge, store.Player(1), new GameServer.GameRec { userId = 1, themeId = 1 }, 0, 0);
		row.GetComponent<Button>().onClick.Invoke();
		OfferedThemes()[0].GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Popup popup = TestGame.LastPopup();
		Assert.Equal(TextManager._GetText("Ce défi ne peut pas être lancé", "Erreur API"), popup.Text);
		Assert.False(Versus("GameInfos").gameObject.activeInHierarchy);
		popup.transform.Find("Box/Buttons/CancelButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
	}

	/// <summary>Runs frames of a tenth of a second until the condition holds.</summary>
	static void RunFastUntil(System.Func<bool> condition) {
		for (int i = 0; i < 1000 && !condition(); i++) {
			StandIn.Frame(0.1f);
		}
		Assert.True(condition());
	}

	/// <summary>Plays the challenge's row of the list to play, on the first theme offered where
	/// one is to choose; finds one word or none; then runs the recap to the screen it leads to.</summary>
	static void PlayRow(int id, bool findWord) {
		ClickChallenge(id);
		RunFastUntil(() => Scene.CurrentMenu() == "VersusMenu");
		if (OfferedThemes().Length > 0) {
			OfferedThemes()[0].GetComponent<Button>().onClick.Invoke();
		}
		TestGame.Settle();
		Versus("GameInfos/PlayersLine").gameObject.SendMessage("VersusAnimationEnd");
		RunFastUntil(() => GameObject.Find("GameCanvas") != null);
		if (findWord) {
			if (Fitting().Length > 1) {
				GameObject.Find("GameCanvas/HintButton").GetComponent<Button>().onClick.Invoke();
				StandIn.Frame();
			}
			string placed = Placed();
			Type(new string(Target().word.Where((c, i) => placed[i] == '_').ToArray()));
			RunFastUntil(() => GamesManager.CurrentGameParams.scores.wordsFound.Count == 1);
		}
		StandIn.Frame(GamesManager.Instance.gameDuration);
		TestGame.Settle();
		RunFastUntil(() => Scene.CurrentMenu() != "NewGameRecapController");
		TestGame.Settle();
	}

	static void SignInAs(string login, string password) {
		LoginController.Instance.Logout();
		TestGame.SignIn(login, password);
	}

	[Fact]
	public void AChallengeIsPlayedThroughTheListsUntilItsResult() {
		TestGame.Start();
		TestGame.SignIn();
		TestGame.ChallengeSuggested("Nathan");
		int id = TestGame.Server.Store.challenges.Last().id;
		Assert.NotNull(TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", id));
		PlayRow(id, true);
		Assert.NotNull(TestGame.ChallengeRow<WaitingChallenge>("WaitingChallenges", id));

		// Nathan answers round 1, then opens round 2; Camille answers it, then opens round 3.
		SignInAs("nathan@example.com", "nuage55");
		PlayRow(id, false);
		PlayRow(id, false);
		SignInAs("camille@example.com", "soleil42");
		PlayRow(id, true);
		PlayRow(id, true);
		// Nathan's game ends the challenge: Camille won its three rounds.
		SignInAs("nathan@example.com", "nuage55");
		PlayRow(id, false);
		Assert.Equal("ResultScreen", Scene.CurrentMenu());
		Assert.Equal("You lost!", Scene.Menus.transform.Find("ResultScreen").GetComponent<ResultScreen>().bottomMessage.text);
		Scene.Menus.transform.Find("ResultScreen/Continue").GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
		Assert.Equal("0 : 3", TestGame.ChallengeRow<FinishedChallenge>("FinishedChallenges", id).transform.Find("Scores").GetComponent<Text>().text);
	}

	[Fact]
	public void GuessShowsMisplacedAndAbsentLettersThenTheFoundWordScoresAndTheNextComes() {
		StartGameOfChallenge1();
		Assert.Equal(LayerMask.NameToLayer("Default"), Scene.UI.gameObject.layer);
		string target = Target().word;
		Assert.Equal(target[0] + new string('_', target.Length - 1), Placed());
		Assert.Equal(14, KeyboardKeys().Length);

		char absent = KeyboardKeys().Select(k => k.Letter).First(l => !target.Contains(l));
		Type(target[2] + "" + target[1] + absent + target.Substring(4));
		KemoState[] states = Object.FindObjectOfType<KemoWord>().GetComponentsInChildren<KemoLetter>().Select(l => l.State).ToArray();
		Assert.Equal(new[] { KemoState.Correct, KemoState.Misplaced, KemoState.Misplaced, KemoState.Absent }, states.Take(4));
		// The validated letters stay, the others go back to the keyboard.
		Assert.Equal(target[0] + "___" + target.Substring(4), Placed());

		Type(target.Substring(1, 3));
		StandIn.RunUntil(() => GamesManager.CurrentGameParams.scores.wordsFound.Count == 1);
		// The round's first word is GUITARE: G is worth 2, its six other letters 1.
		Assert.Equal(8, GamesManager.CurrentGameParams.scores.wordsScores[0]);
		Assert.Equal(2, GamesManager.CurrentGameParams.scores.wordsTries[0]);
		StandIn.Frame();
		Assert.NotEqual(target[0], Placed()[0]);
		Assert.Equal("8", GameObject.Find("GameCanvas/Score").GetComponent<Text>().text);
	}

	[Fact]
	public void EachLetterStateAndTheLogoShowAPictureOfTheirOwn() {
		StartGameOfChallenge1();
		string target = Target().word;
		Assert.Equal("KemoKeyKeyboardKey", KeyboardKeys()[0].GetComponent<Image>().sprite.name);
		char absent = KeyboardKeys().Select(k => k.Letter).First(l => !target.Contains(l));
		Type(target[2] + "" + target[1] + absent + target.Substring(4));
		Assert.Equal(new[] { "KemoLetterCorrect", "KemoLetterMisplaced", "KemoLetterMisplaced", "KemoLetterAbsent" },
			Object.FindObjectOfType<KemoWord>().GetComponentsInChildren<KemoLetter>().Take(4).Select(l => l.GetComponent<Image>().sprite.name));
		Assert.Contains(Scene.UI.topBar.transform.Find("Logo").GetComponent<Image>().sprite.name, new[] { "UsualLogo", "SpecialLogo" });

		// The logo, destroyed with its scene, no longer listens to the locale or the back button.
		ObtebexLogo logo = Scene.UI.topBar.transform.Find("Logo").GetComponent<ObtebexLogo>();
		Object.Destroy(logo.gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(Languages), "OnLocaleChanged", logo));
		Assert.False(TestGame.Listens(typeof(BackButton), "OnActiveStateChange", logo));
	}

	[Fact]
	public void HintGivesTheNextLetterAndTheKeyboardDropsIt() {
		StartGameOfChallenge1();
		string target = Target().word;
		Press(target[1]);

		GameObject.Find("GameCanvas/HintButton").GetComponent<Button>().onClick.Invoke();
		StandIn.Frame();
		Assert.Equal(target.Substring(0, 2) + new string('_', target.Length - 2), Placed());
		Assert.Equal(13, KeyboardKeys().Length);
		Assert.Equal(2, LoginController.Instance.CurrentPlayer.hints);
		Assert.Equal("2", GameObject.Find("GameCanvas/HintButton/Text").GetComponent<Text>().text);
	}

	[Fact]
	public void GameEndIsPostedAndItsRecapOpens() {
		StartGameOfChallenge1();
		Word target = Target();
		GameObject.Find("GameCanvas/HintButton").GetComponent<Button>().onClick.Invoke();
		Type(target.word.Substring(2));
		StandIn.RunUntil(() => GamesManager.CurrentGameParams.scores.wordsFound.Count == 1);

		KemoKeyboard keyboard = Object.FindObjectOfType<KemoKeyboard>();
		StandIn.Frame(GamesManager.Instance.gameDuration);
		TestGame.Settle();
		Assert.Null(GameObject.Find("GameCanvas"));
		// The game's keyboard went with it: a hint of a later game no longer reaches it.
		Assert.False(TestGame.Listens(typeof(InputWord), "OnLetterRevealed", keyboard));
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
		Assert.Equal(LayerMask.NameToLayer("UI"), Scene.UI.gameObject.layer);

		GameServer.GameRec game = TestGame.Server.Store.challenges.First(c => c.id == 1).rounds[2].secondGame;
		Assert.Equal(1, game.userId);
		Assert.Equal(new[] { target.id }, game.words);
		Assert.Equal(new[] { 1 }, game.tries);
		Assert.Equal(2, TestGame.Server.Store.Player(1).clue);
		// Lucas's 300 won round 3: the reply's challenge is the current one.
		Assert.Equal(2, GamesManager.CurrentGameParams.challenge.opponentScore);
		Assert.Equal(new[] { target.word }, GamesManager.CurrentGameParams.scores.wordsFound.Select(w => w.word));
	}
}
