using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecapTests {

	static string Text(Component parent, string path) {
		return parent.transform.Find(path).GetComponent<Text>().text;
	}

	static Transform Menu(string name) {
		return Scene.Menus.transform.Find(name);
	}

	/// <summary>One text of each word line of the recap, top to bottom.</summary>
	static string[] RecapColumn(string path) {
		return Menu("NewGameRecapController").GetComponentsInChildren<WordScoreLine>().Select(line => Text(line, "WordScorePanel/" + path)).ToArray();
	}

	[Fact]
	public void RecapOfTheLastGameShowsTheLinesThePointThenTheResult() {
		TestGame.Start();
		TestGame.SignIn();
		// Camille won challenge 2 with its last round, 360 against Emma's 310; Emma played last.
		ToPlayChallenge toFinish = TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", 2);
		// A challenge the player can close with its last round is labelled Finish rather than
		// Play.
		Assert.Equal("Finish", Text(toFinish, "ChallengeButton"));
		toFinish.GetComponent<Button>().onClick.Invoke();
		Transform scoreLine = Menu("NewGameRecapController/ChallengeScoreLine");
		// Before the result, the score line still shows the rounds won before this one.
		Assert.Equal("2", Text(scoreLine, "UserText"));
		Assert.Equal("Métiers", Text(Menu("NewGameRecapController"), "ThemeBar/ThemeName"));

		// The expected words come from ThemesManager by id, so the check does not rest on the
		// words' text.
		Assert.Equal(new[] { "601", "604", "606" }.Select(id => ThemesManager.GetWordById(id).word), RecapColumn("WordFound"));
		Assert.Equal(new[] { "120 pts", "130 pts", "110 pts" }, RecapColumn("UserScore/UserScoreImage"));
		Assert.Equal(new[] { "100 pts", "100 pts", "110 pts" }, RecapColumn("OpponentScore/OpponentScoreImage"));
		TotalScoresLine total = Menu("NewGameRecapController").GetComponentInChildren<TotalScoresLine>();
		Assert.Equal("360 pts", Text(total, "UserScore"));
		// Totals are the sums of the lines: 120 + 130 + 110 = 360 against 100 + 100 + 110 = 310.
		Assert.Equal("310 pts", Text(total, "OpponentScore"));

		// The recap of the last round moves on to the result screen by itself; the score line then
		// shows 3 with its animation triggered.
		Assert.True(StandIn.RunUntil(() => Scene.CurrentMenu() == "ResultScreen"));
		Assert.Equal("3", Text(scoreLine, "UserTextNew"));
		Assert.True(scoreLine.GetComponent<Animator>().HasTrigger("AnimateUser"));
		ResultScreen result = Menu("ResultScreen").GetComponent<ResultScreen>();
		Assert.Equal("You won!", result.bottomMessage.text);
		// The won icon must be the very sprite shown, not just an equal one.
		Assert.Same(result.wonIcon, result.resultIcon.sprite);

		result.shareButton.onClick.Invoke();
		// The shared title names the opponent.
		Assert.Contains("Emma", Facebook.Unity.FB.SharedLinks.Last().title);
		Menu("ResultScreen/Continue").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
	}

	[Fact]
	public void SummaryListsTheRoundsAndOpensTheRecapOfOne() {
		TestGame.Start();
		TestGame.SignIn();
		// A challenge opened from a row and left before playing.
		TestGame.ChallengeSuggested("Léa");
		Assert.Equal("VersusMenu", Scene.CurrentMenu());
		Scene.UI.backButton.transform.Find("HomeButton").GetComponent<Button>().onClick.Invoke();
		// Listed once to finish, challenge 2 is then among the finished ones.
		TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", 2);
		FinishedChallenge finished = TestGame.ChallengeRow<FinishedChallenge>("FinishedChallenges", 2);
		Assert.Equal("3 : 0", Text(finished, "Scores"));
		Assert.Equal("Emma", Text(finished, "Text/OpponentName"));
		Assert.Same(finished.wonIcon, finished.transform.Find("ResultIcon").GetComponent<Image>().sprite);
		finished.GetComponent<Button>().onClick.Invoke();
		Assert.Equal("ChallengeSummary", Scene.CurrentMenu());
		ChallengeSummaryScoreLine[] rounds = Menu("ChallengeSummary").GetComponentsInChildren<ChallengeSummaryScoreLine>();
		Assert.Equal(new[] { "Cuisine", "Nature", "Métiers" }, rounds.Select(round => Text(round, "ThemeName")));
		// Emma played round 2 first: Camille's score still comes first.
		Assert.Equal("340 pts", Text(rounds[1], "UserScore"));
		Assert.Equal("300 pts", Text(rounds[1], "OpponentScore"));

		rounds[1].GetComponent<Button>().onClick.Invoke();
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
		Transform recap = Menu("NewGameRecapController");
		Assert.Equal("Nature", Text(recap, "ThemeBar/ThemeName"));
		// A recap opened from the summary does not move on: 100 frames of 0.1 s, ten seconds of
		// game time, leave it showing.
		for (int i = 0; i < 100; i++) {
			StandIn.Frame(0.1f);
		}
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
		// Round 2 lines add up to 110 + 120 + 110 = 340 for the player, the summary's total.
		Assert.Equal(new[] { "110 pts", "120 pts", "110 pts" }, RecapColumn("UserScore/UserScoreImage"));
		Assert.Equal(new[] { "100 pts", "90 pts", "110 pts" }, RecapColumn("OpponentScore/OpponentScoreImage"));
		Assert.Equal("340 pts", Text(recap.GetComponentInChildren<TotalScoresLine>(), "UserScore"));

		// A game's recap entered later shows its lines again.
		TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", 1).transform.Find("ChallengeButton").GetComponent<Button>().onClick.Invoke();
		// Entering a recap again rebuilds its lines rather than showing an empty list.
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
		Assert.NotEmpty(RecapColumn("UserScore/UserScoreImage"));

		// Unloaded with its scene, the summary's rounds no longer listen.
		ChallengeScoreFeed feed = Menu("ChallengeSummary").GetComponentInChildren<ChallengeScoreFeed>();
		// Destroy is deferred to the end of the frame, so one frame runs before the listener
		// check.
		Object.Destroy(Menu("ChallengeSummary").gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(ChallengeSummary), "OnLoadRoundScore", feed));
	}

	[Fact]
	public void ChallengeRowsShowTheirChallengeAndOpenIt() {
		TestGame.Start();
		TestGame.SignIn();
		WaitingChallenge waiting = TestGame.ChallengeRow<WaitingChallenge>("WaitingChallenges", 3);
		Assert.Equal("0 : 0", Text(waiting, "Scores"));
		// A challenge waiting on the opponent names them after "for".
		Assert.Equal("for Nathan", Text(waiting, "Text/OpponentName"));
		waiting.GetComponent<Button>().onClick.Invoke();
		Assert.Equal("ChallengeSummary", Scene.CurrentMenu());
		// The single round has the player's score and a waiting text in place of the opponent's.
		ChallengeSummaryScoreLine round = Menu("ChallengeSummary").GetComponentsInChildren<ChallengeSummaryScoreLine>().Single();
		Assert.Equal("270 pts", Text(round, "UserScore"));
		Assert.Equal("Waiting for the opponent", Text(round, "OpponentScore"));

		ToPlayChallenge toPlay = TestGame.ChallengeRow<ToPlayChallenge>("ToPlayChallenges", 1);
		Assert.Equal("Lucas", Text(toPlay, "OpponentName"));
		Assert.Equal("Play", Text(toPlay, "ChallengeButton"));
		// Lucas won the round before and opened this one on Musique: its recap comes before the game.
		toPlay.transform.Find("ChallengeButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("NewGameRecapController", Scene.CurrentMenu());
		// The recap comes first and the game starts after it; the game's theme is already chosen
		// while the recap shows the previous round's.
		Assert.True(GamesManager.Instance.ShouldStartGameAfterRecap);
		Assert.Equal("Musique", GamesManager.CurrentGameParams.theme.name);
		Assert.Equal("Sport", Text(Menu("NewGameRecapController"), "ThemeBar/ThemeName"));
		// The opponent's won rounds go from 0 to 1 as the recap runs, before it hands over to
		// VersusMenu.
		Assert.Equal("0", Text(Menu("NewGameRecapController"), "ChallengeScoreLine/OpponentText"));
		Assert.True(StandIn.RunUntil(() => Scene.CurrentMenu() == "VersusMenu"));
		Assert.Equal("1", Text(Menu("NewGameRecapController"), "ChallengeScoreLine/OpponentTextNew"));
		Assert.Equal(1, GamesManager.CurrentGameParams.challenge.id);
	}

	[Fact]
	public void PullingToRefreshMovesARowTheOpponentHasJustAnswered() {
		TestGame.Start();
		TestGame.SignIn();
		// The challenge is first listed as waiting so its move can be seen.
		TestGame.ChallengeRow<WaitingChallenge>("WaitingChallenges", 3);
		GameServer.Store store = TestGame.Server.Store;
		// Nathan answers round 1 of challenge 3, then opens round 2.
		foreach (int themeId in new[] { 2, 3 }) {
			// Two games by player 6: the first answers the waiting round and the second opens a
			// new one for the player to play.
			store.PostGame(store.challenges.First(c => c.id == 3), store.Player(6), new GameServer.GameRec { userId = 6, themeId = themeId }, 0, 0);
		}
		// Pulling the screen's scroll rect refreshes the lists from the server.
		TestGame.PullToRefresh(Menu("ChallengesScreen/ScrollRect"));
		TestGame.Settle();

		Transform lists = Menu("ChallengesScreen/ScrollRect/Content");
		Assert.Empty(lists.Find("WaitingChallenges").GetComponentsInChildren<WaitingChallenge>());
		Assert.Contains(lists.Find("ToPlayChallenges").GetComponentsInChildren<ToPlayChallenge>(), row => row.Model.id == 3);
	}
}
