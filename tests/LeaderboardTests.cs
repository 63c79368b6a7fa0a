using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests {

	static Transform Boards {
		get { return Scene.Menus.transform.Find("LeaderboardMenu/Boards"); }
	}

	/// <summary>The pseudos of the rows that a board shows, in their order.</summary>
	static string[] Rows(string board) {
		return Boards.Find(board + "/Content").GetComponentsInChildren<LeaderboardEntry>()
			.Select(row => row.transform.Find("Pseudo").GetComponent<Text>().text).ToArray();
	}

	/// <summary>Signs Camille in, with ten players ranked above everyone and ten below, and opens
	/// the leaderboards (the global one: ranks 8 to 17, hers 13).</summary>
	static void OpenLeaderboards() {
		TestGame.Start();
		for (int i = 0; i < 20; i++) {
			TestGame.Server.Store.players.Add(new GameServer.PlayerRec { id = 7 + i, pseudo = "Joueur" + i,
				elo = i < 10 ? 1500 + i : 1000 + i, accountTypeId = "email", avatarType = "normal", avatarValue = "1" });
		}
		TestGame.SignIn();
		Scene.UI.menuBar.transform.Find("LeaderboardButton").GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
	}

	[Fact]
	public void TheGlobalBoardOpensScrolledToThePlayer() {
		OpenLeaderboards();

		Assert.Equal("LeaderboardMenu", Scene.CurrentMenu());
		Assert.Equal(0.5f, Boards.Find("GlobalBoard").GetComponent<ScrollRect>().verticalNormalizedPosition);
		Assert.Equal(new[] { "Camille", "Emma", "Hugo", "Joueur0", "Lucas", "Léa" }, Rows("GlobalBoard").OrderBy(p => p, System.StringComparer.Ordinal));

		// Ten more players climb above her: her rank of the sign-in is no longer among the loaded ones.
		for (int i = 20; i < 30; i++) {
			TestGame.Server.Store.players.Add(new GameServer.PlayerRec { id = 7 + i, pseudo = "Joueur" + i,
				elo = 1600 + i, accountTypeId = "email", avatarType = "normal", avatarValue = "1" });
		}
		Scene.Menus.transform.Find("LeaderboardMenu/Tabs/GlobalTab").GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
		// The board is shown from its top: its first six rows.
		Assert.Equal(1f, Boards.Find("GlobalBoard").GetComponent<ScrollRect>().verticalNormalizedPosition);
		Assert.Equal(new[] { "Camille", "Joueur0", "Joueur1", "Joueur2", "Lucas", "Léa" }, Rows("GlobalBoard").OrderBy(p => p, System.StringComparer.Ordinal));
	}

	[Fact]
	public void PullingToRefreshAddsThePlayersRankedAbove() {
		OpenLeaderboards();

		TestGame.PullToRefresh(Boards.Find("GlobalBoard"));
		TestGame.Settle();

		Assert.Contains("Joueur3", Rows("GlobalBoard"));
		Assert.DoesNotContain("Camille", Rows("GlobalBoard"));
	}

	[Fact]
	public void TheFriendsTabSwitchesToThePlayerAndHerFriends() {
		OpenLeaderboards();

		Scene.Menus.transform.Find("LeaderboardMenu/Tabs/FriendsTab").GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Animator animator = Boards.GetComponent<Animator>();
		Assert.True(animator.enabled && animator.HasTrigger("GlobalToFriends"));
		Assert.False(Boards.Find("GlobalBoard").GetComponent<ScrollRect>().enabled);
		Assert.Equal(new[] { "Lucas", "Camille", "Hugo", "Emma" }, Rows("FriendsBoard"));

		Boards.gameObject.SendMessage("OnToFriendsAnimationComplete");
		Assert.True(Boards.Find("GlobalBoard").GetComponent<ScrollRect>().enabled);
	}
}
