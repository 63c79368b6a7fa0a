/*
 * Checks the profile screens and the experience and premium flows, signed in through the local
 * Start helper with the default account unless another is given. Tests reach screens by clicking
 * their buttons and read shown texts through TextOf, so they rest on the UI hierarchy paths rather
 * than on component fields. ClickLockedPremiumAvatar goes from the account screen to the avatar
 * list and taps the premium avatar's lock to open the premium popup; the last test opens it
 * through the payment event instead.
 */
using System.Linq;
using System.Text;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests {

	static Transform Profile { get { return Scene.Menus.transform.Find("MyProfileMenu/ScrollRect/VerticalList"); } }

	static string TextOf(Transform parent, string path) {
		return parent.Find(path).GetComponent<Text>().text;
	}

	static void Click(Transform parent, string path) {
		parent.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	/// <summary>Clicks the locked premium avatar of the list that the account screen's avatar
	/// button opens; returns the premium popup.</summary>
	static Transform ClickLockedPremiumAvatar() {
		// The avatar list is built in the frame after the click, hence the frame before it is
		// searched.
		Click(Scene.Menus.transform, "PersonalInformations/ChangeAvatarButton");
		StandIn.Frame();
		// The avatar with id 7 is the locked premium one this helper relies on.
		AvatarButton premium = Scene.Menus.transform.Find("SelectAvatar/ScrollRect/AvatarsFeed").GetComponentsInChildren<AvatarButton>().First(row => row.Model.id == 7);
		Click(premium.transform, "AvatarLocked");
		return PopupCanvas.Instance.transform.Find("PremiumPopup");
	}

	static void Start(string login = "camille@example.com", string password = "soleil42") {
		TestGame.Start();
		// English texts are loaded before sign-in so assertions on labels such as "91 min" hold.
		TextManager.LoadLanguage("us_US");
		TestGame.SignIn(login, password);
	}

	[Fact]
	public void OwnProfileShowsItsBoxesBestScoresRatioAndBestOpponent() {
		Start();
		Click(Scene.UI.menuBar.transform, "ProfileButton");
		TestGame.Settle();

		Assert.Equal("MyProfileMenu", Scene.CurrentMenu());
		Transform view = Profile;
		Assert.Equal("Camille", TextOf(view, "PlayerPresentation/UserRankingBox/TopBar/PlayerRanked/PlayerName"));
		Assert.Equal("5", TextOf(view, "PlayerPresentation/LevelBackground/Text"));
		// On one's own profile the user ranking box shows and the friend one stays hidden.
		Assert.Equal("3", TextOf(view, "PlayerPresentation/UserRankingBox/Ranking/Panel/RankingText"));
		Assert.False(view.Find("PlayerPresentation/FriendRankingBox").gameObject.activeInHierarchy);
		Assert.Equal("183", TextOf(view, "Statistics/StatsGrid/WordsFound/ScoreBackground/Text"));
		Assert.Equal("300", TextOf(view, "Statistics/StatsGrid/AverageScore/ScoreBackground/Text"));
		Assert.Equal("91 min", TextOf(view, "Statistics/StatsGrid/TimeInGame/ScoreBackground/Text"));

		BestScoreLine[] rows = view.Find("BestScores/List").GetComponentsInChildren<BestScoreLine>();
		Assert.Equal(new[] { "Animaux", "Sport", "Musique" }, rows.Select(row => TextOf(row.transform, "ThemeBackground/Text")));
		Assert.Equal("520", TextOf(rows[0].transform, "ScoreImage/ScoreText"));
		// The Color32 bytes become a Color of 0..1 floats, each byte over 255, to compare with the
		// Text's color.
		Assert.Equal((Color)new Color32(0xE5, 0x73, 0x73, 255), rows[0].transform.Find("ThemeBackground/Text").GetComponent<Text>().color);

		Transform ratio = view.Find("Statistics/Ratio");
		Assert.Equal("12", TextOf(ratio, "GamesWon/WonScoreBackground/Text"));
		Assert.Equal("8", TextOf(ratio, "GamesLost/LostScoreBackground/Text"));
		// 12 won out of 12 + 8 games gives a fill of 12 / 20 = 0.6, compared to three decimal
		// places.
		Assert.Equal(0.6f, ratio.Find("WonImage").GetComponent<Image>().fillAmount, 3);
		// For this 12 to 8 record the up thumb shows and the down one does not.
		Assert.True(ratio.Find("UpThumbImage").GetComponent<Image>().enabled);
		Assert.False(ratio.Find("DownThumbImage").GetComponent<Image>().enabled);

		Transform opponent = view.Find("Statistics/StatsGrid/BestOpponent");
		Assert.Equal("Emma", TextOf(opponent, "OpponentName"));
		Assert.Equal("1", TextOf(opponent, "UserScoreBackground/UserText"));
		Assert.Equal("0", TextOf(opponent, "OpponentScoreBackground/OpponentText"));

		// Unloaded with its scene, the profile's best scores and boxes no longer listen.
		BestScoresFeed bestScores = view.GetComponentInChildren<BestScoresFeed>();
		StatBox box = view.GetComponentInChildren<StatBox>();
		// Object.Destroy takes effect at the end of the frame, so a frame runs before the event
		// lists are checked.
		Object.Destroy(Scene.Menus.transform.Find("MyProfileMenu").gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(StatsManager), "OnPlayerUpdated", bestScores));
		Assert.False(TestGame.Listens(typeof(StatsManager), "OnLoadPlayerInfos", box));
	}

	[Fact]
	public void FriendRowOrTappedAvatarShowsThatPlayersProfileWithItsButtons() {
		Start();
		// A friend row is built from its resource and given an accepted friendship;
		// visitProfileOnClick makes its click open that player's profile.
		ObtebexFriend row = Object.Instantiate(Resources.Load("UI/ObtebexFriend") as GameObject).GetComponent<ObtebexFriend>();
		row.visitProfileOnClick = true;
		row.Friendship = FriendsManager.Instance.Friendslist["accepted"].First(friendship => friendship.friend.pseudo == "Lucas");
		row.GetComponent<Button>().onClick.Invoke();
		Assert.Equal("MyProfileMenu", Scene.CurrentMenu());
		Assert.Equal("Lucas", TextOf(Profile, "PlayerPresentation/FriendRankingBox/TopBar/PlayerRanked/PlayerName"));
		// An accepted friend's profile hides the add-friend button.
		Assert.False(Profile.Find("PlayerPresentation/FriendRankingBox/AddFriendButton").gameObject.activeInHierarchy);

		Player nathan = new Player { id = 6, pseudo = "Nathan", avatarType = "normal", avatarValue = "1" };
		Image avatar = new GameObject("OpponentAvatar").AddComponent<Image>();
		// The object was created with an Image only, so GetAvatar, given the player, adds the
		// Button whose tap opens that player's profile.
		AvatarsManager.Instance.GetAvatar(nathan.avatarType, nathan.avatarValue, avatar, nathan);
		avatar.GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Assert.Equal("MyProfileMenu", Scene.CurrentMenu());
		Transform view = Profile;
		Assert.Equal("Nathan", TextOf(view, "PlayerPresentation/FriendRankingBox/TopBar/PlayerRanked/PlayerName"));
		Assert.False(view.Find("PlayerPresentation/UserRankingBox").gameObject.activeInHierarchy);
		// Another player's profile hides the user ranking box and the best scores.
		Assert.False(view.Find("BestScores").gameObject.activeInHierarchy);
		Assert.Equal("0", TextOf(view, "Statistics/Ratio/GamesWon/WonScoreBackground/Text"));
		Assert.Equal("Camille", TextOf(view, "Statistics/StatsGrid/BestOpponent/OpponentName"));

		Player challenged = null, asked = null;
		StatsManager.OnChallengePlayerAction += player => challenged = player;
		StatsManager.OnAskFriendAction += player => asked = player;
		// A player who is not a friend gets the add-friend button; both buttons hand the shown
		// player to StatsManager's static events.
		Assert.True(view.Find("PlayerPresentation/FriendRankingBox/AddFriendButton").gameObject.activeInHierarchy);
		Click(view, "PlayerPresentation/FriendRankingBox/AddFriendButton");
		Click(view, "PlayerPresentation/FriendRankingBox/ChallengeButton");
		Assert.Equal(6, asked.id);
		Assert.Equal(6, challenged.id);
	}

	[Fact]
	public void GameEventsMoveTheExperienceBarAndOpenTheLevelUpPopup() {
		Start();
		Transform bar = Scene.UI.topBar.transform.Find("ExperienceDisplay");
		Assert.Equal("5", TextOf(bar, "LevelBackground/Text"));
		Assert.Equal("90%", TextOf(bar, "Slider/Text"));

		// Camille plays her game of challenge 1 (theme 5): 10 + 800 / 20 xp take her to level 6.
		RemoteRequest request = RemoteRequest.GetNewRequest("PostGame");
		// The game's result is posted by hand, and the success callback passes the response's
		// data.events to EventsManager, which moves the bar and opens the level-up popup.
		request.SetRequest(new APIRequest {
			url = "/challenge/1/game",
			method = HTTPMethod.POST,
			payload = Encoding.UTF8.GetBytes("themeId=5&score=800&words=501,502&scores=400,400&tries=2,3&times=10.5,12"),
			successCallback = (r, args) => EventsManager.Instance.HandleEvents(JSON.Parse(r.body)["data"]["events"])
		});
		// The request carries the signed-in player's authorization.
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
		TestGame.Settle();

		Assert.Equal("6", TextOf(bar, "LevelBackground/Text"));
		// Reaching level 6 restarts the bar at 0%.
		Assert.Equal("0%", TextOf(bar, "Slider/Text"));
		Assert.Equal(6, LoginController.Instance.CurrentPlayer.statistics.level);

		LevelUpPopup popup = PopupCanvas.Instance.GetComponentInChildren<LevelUpPopup>();
		Assert.Equal("6", TextOf(popup.transform, "Icon/LevelText"));
		Assert.True(popup.transform.Find("Unlockables").gameObject.activeInHierarchy);
		Click(popup.transform, "Share");
		// Share posts a link whose title names the new level; FB.SharedLinks records it.
		Assert.Equal("I just reached level 6 on Obtebex!", Facebook.Unity.FB.SharedLinks.Last().title);
		Click(popup.transform, "Continue");
		StandIn.Frame();
		Assert.Null(PopupCanvas.Instance.GetComponentInChildren<LevelUpPopup>());
	}

	[Fact]
	public void PremiumPopupIsUnavailableUnpaidThenUnlocksWhenTheStoreSells() {
		Start();
		Click(Scene.UI.menuBar.transform, "ProfileButton");
		// MyAccountButton leads to the account screen whose avatar button the helper clicks.
		Click(Profile, "PlayerPresentation/UserRankingBox/MyAccountButton");
		Transform popup = ClickLockedPremiumAvatar();
		TestGame.Settle();
		// Without a store price the button reads as unavailable and cannot be pressed.
		Assert.Equal("Currently unavailable", TextOf(popup, "Background/PriceButton/Text"));
		Assert.False(popup.Find("Background/PriceButton").GetComponent<Button>().interactable);
		Click(popup, "QuitButton");
		StandIn.Frame();

		StoreManager.SetProductPriceForTest("0,99 €");
		StoreManager.SetPurchaseSucceedsForTest(true);
		popup = ClickLockedPremiumAvatar();
		Assert.Equal("0,99 €", TextOf(popup, "Background/PriceButton/Text"));
		Click(popup, "Background/PriceButton");

		// The purchase makes the player premium at once, opens a success popup and turns the
		// premium popup to its unlocked state.
		Assert.True(UserManager.Instance.IsPremium());
		Assert.Equal("SuccessPremium", TestGame.LastPopup().name);
		Assert.False(popup.Find("Background/PriceButton").gameObject.activeInHierarchy);
		Assert.Equal("Premium Pack unlocked", TextOf(popup, "Background/PremiumUnlockedText"));
	}

	[Fact]
	public void BetaPlayerIsPremiumAtSignInAndSeesThePackUnlocked() {
		// This account is premium from sign-in, with no purchase.
		Start("emma@example.com", "etoile8");
		Assert.True(UserManager.Instance.IsPremium());

		// The payment event opens the premium popup directly, already in its unlocked state.
		EventsManager.Instance.LaunchPaymentEvent();
		Transform popup = PopupCanvas.Instance.transform.Find("PremiumPopup");
		Assert.Equal("Premium Pack unlocked", TextOf(popup, "Background/PremiumUnlockedText"));
		Assert.False(popup.Find("Background/PriceButton").gameObject.activeInHierarchy);
	}
}
