using System.Linq;
using Obtebex.DataStructs;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests {

	/// <summary>Clicks a row of the challenges to play.</summary>
	static void ClickChallenge(int id) {
		ToPlayChallenge row = Object.Instantiate(Resources.Load("UI/ToPlayChallenge") as GameObject).GetComponent<ToPlayChallenge>();
		row.Model = TestGame.ServerChallenge(id);
		row.GetComponent<Button>().onClick.Invoke();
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

	/// <summary>The word to find: Musique's words each have their own first letter.</summary>
	static Word Target() {
		string placed = Placed();
		return ThemesManager.GetWordsForTheme(GamesManager.CurrentGameParams.theme).Single(w => w.word[0] == placed[0]);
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
	public void ChallengeRowPlaysItsRoundAfterTheRecapOfTheRoundBefore() {
		TestGame.Start();
		TestGame.SignIn();
		ClickChallenge(1);

		GameParams gameParams = GamesManager.CurrentGameParams;
		Assert.Equal("Lucas", gameParams.opponent.pseudo);
		Assert.Equal("Musique", gameParams.theme.name);
		// Lucas completed round 2, then opened round 3: its recap comes first.
		Assert.True(GamesManager.Instance.ShouldStartGameAfterRecap);
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
	}

	[Fact]
	public void SuggestedPlayerIsChallengedAndTheirRoundOpensOnAChosenTheme() {
		TestGame.Start();
		TestGame.SignIn();
		GameServer.Store store = TestGame.Server.Store;
		FriendSuggestion row = Object.Instantiate(Resources.Load("UI/FriendSuggestion") as GameObject).GetComponent<FriendSuggestion>();
		row.Model = JSON.Parse(store.PlayerJson(store.Player(5), store.Player(1), false).ToJsonString()).ParseJSONPlayer();
		row.GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Assert.Contains(store.challenges, c => c.userId == 1 && c.opponentId == 5);
		Assert.Equal("VersusMenu", Scene.CurrentMenu());
		ToSelectTheme[] themes = OfferedThemes();
		Assert.Equal(3, themes.Length);

		themes[1].GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
		Assert.Same(themes[1].Theme, GamesManager.CurrentGameParams.theme);
		Assert.True(Versus("GameInfos").gameObject.activeInHierarchy);
		Assert.Equal("Léa", Versus("GameInfos/PlayersLine/Names/OpponentName").GetComponent<Text>().text);
	}

	[Fact]
	public void SameRoundAndOpponentOfferTheSameThemes() {
		TestGame.Start();
		TestGame.SignIn();
		ClickChallenge(3);
		string[] offered = OfferedThemes().Select(t => t.Theme.name).ToArray();

		EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
		ClickChallenge(3);
		Assert.Equal(offered, OfferedThemes().Select(t => t.Theme.name));
		// Round 7 against Nathan (6): seed (7 + 1) * (6 + 1) - 1.
		Assert.Equal(ThemesManager.Instance.GetRandomThemes(3, 55).Select(t => t.name), offered);
	}

	[Fact]
	public void GameOutOfTurnIsRefusedWithAPopup() {
		TestGame.Start();
		TestGame.SignIn();
		ClickChallenge(3);
		OfferedThemes()[0].GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Popup popup = TestGame.LastPopup();
		Assert.Equal(TextManager._GetText("Ce défi ne peut pas être lancé", "Erreur API"), popup.Text);
		Assert.False(Versus("GameInfos").gameObject.activeInHierarchy);
		popup.transform.Find("Box/Buttons/CancelButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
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

		StandIn.Frame(GamesManager.Instance.gameDuration);
		TestGame.Settle();
		Assert.Null(GameObject.Find("GameCanvas"));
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
