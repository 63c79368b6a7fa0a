/*
 * Exercises the friends menu and the Facebook features through the UI: friend requests sent from a
 * profile, the lists and their badge, player search, and Facebook sign-in, registration,
 * migration, friend listing and invites. List rows are found by the text of their FriendName
 * child. Click settles the game after every button press. A Facebook identity is chosen by setting
 * two environment variables before the Facebook button is pressed. Outcomes are checked both on
 * screen and in the server's Store, by friendship or player id. One test destroys the menu and
 * badge and uses TestGame.Listens to check that no static event still holds their components.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FriendsTests {

	/// <summary>
	/// Token of the existing Facebook account, always used with user id 100004200000004.
	/// </summary>
	const string HugoToken = "EAAT0kHugo7f3c9a1d5e2b8c4f6a0d";

	static Transform Friends(string path) {
		return Scene.Menus.transform.Find("FriendsMenu/" + path);
	}

	/// <summary>The names shown by the rows of a list of FriendsMenu.</summary>
	static string[] Names(string list) {
		// Cast<Transform> walks the list's direct children in sibling order; a row without a
		// FriendName Text throws NullReferenceException.
		return Friends(list).Cast<Transform>().Select(row => row.Find("FriendName").GetComponent<Text>().text).ToArray();
	}

	static Transform Row(string list, string name) {
		// First throws InvalidOperationException when no row shows the name; with duplicate names
		// the earliest row wins.
		return Friends(list).Cast<Transform>().First(row => row.Find("FriendName").GetComponent<Text>().text == name);
	}

	static void Click(Transform button) {
		button.GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();
	}

	static void ClickPopup(string button) {
		// Popup buttons are looked up under Box/Buttons by name.
		Click(TestGame.LastPopup().transform.Find("Box/Buttons/" + button));
	}

	static void FacebookSignIn() {
		Click(Scene.Menus.transform.Find("HomeScreen/FacebookButton"));
	}

	static void FacebookUser(string token, string userId) {
		// Environment variables are process-wide, so the identity stays set for later sign-ins
		// until changed.
		Environment.SetEnvironmentVariable("FACEBOOK_TOKEN", token);
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", userId);
	}

	static string Status(int friendshipId) {
		// First throws if the Store has no friendship with that id.
		return TestGame.Server.Store.friendships.First(f => f.id == friendshipId).status;
	}

	[Fact]
	public void ARequestIsSentFromAProfileThenAcceptedOrRefused() {
		TestGame.Start();
		TestGame.SignIn("nathan@example.com", "nuage55");
		// Clicking a suggestion's avatar opens that player's profile, where the add button must be
		// shown.
		Click(Row("Suggestions/List", "Camille").Find("AvatarCanvas/ImageMask/Avatar"));
		Transform addFriend = Scene.Menus.transform.Find("MyProfileMenu/ScrollRect/VerticalList/PlayerPresentation/FriendRankingBox/AddFriendButton");
		Assert.True(addFriend.gameObject.activeInHierarchy);
		Click(addFriend);
		Assert.Equal("FriendRequestSent", TestGame.LastPopup().name);
		// A second request to the same player is expected to fail with code 704's message.
		Click(addFriend);
		Assert.Equal(ApiErrorCodes.GetMessageForResponse("{\"error\": {\"code\": 704}}"), TestGame.LastPopup().Text);

		// Signing back in as the default account shows both pending requests, the one just sent
		// among them.
		LoginController.Instance.Logout();
		TestGame.SignIn();
		Assert.Equal(new[] { "Léa", "Nathan" }, Names("FriendRequests/List"));
		Click(Row("FriendRequests/List", "Léa").Find("ButtonValidate"));
		Click(Row("FriendRequests/List", "Nathan").Find("ButtonDecline"));
		// Friendship 4 is the accepted request and 6 the refused one; both rows leave the requests
		// list.
		Assert.Equal("accepted", Status(4));
		Assert.Equal("refused", Status(6));
		Assert.Empty(Names("FriendRequests/List"));
		Assert.Contains("Léa", Names("Friends/List"));
		// IsFriend is checked with bare Player objects holding only an id: 5 is now a friend, 6 is
		// not.
		Assert.True(FriendsManager.Instance.IsFriend(new Obtebex.DataStructs.Player { id = 5 }));
		Assert.False(FriendsManager.Instance.IsFriend(new Obtebex.DataStructs.Player { id = 6 }));
	}

	[Fact]
	public void TheFriendsMenuListsFriendsAndSuggestionsWithTheRequestsBadge() {
		TestGame.Start();
		Text badge = Scene.UI.menuBar.transform.Find("FriendsButton/Notifications").GetComponent<Text>();
		StandIn.Frame();
		// Before sign-in the badge shows 0; after it, the count of pending requests.
		Assert.Equal("0", badge.text);

		TestGame.SignIn();
		Click(Scene.UI.menuBar.transform.Find("FriendsButton"));
		Assert.Equal("FriendsMenu", Scene.CurrentMenu());
		Assert.Equal("1", badge.text);
		Assert.Equal(new[] { "Hugo", "Lucas", "Emma" }, Names("Friends/List"));
		Assert.Equal(new[] { "Léa", "Nathan" }, Names("Suggestions/List"));

		// A scene unload destroys the menu and the badge: the static events let go of them.
		object notifications = badge.GetComponent<FriendRequestsNotifications>();
		object requests = Friends("FriendRequests/List").GetComponent<FriendRequestsFeed>();
		object friends = Friends("Friends/List").GetComponent<ObtebexFriendsFeed>();
		object suggestions = Friends("Suggestions/List").GetComponent<PlayersFeed>();
		object results = Friends("Search/Results").GetComponent<SearchUsersFeed>();
		// Destroy is deferred to the end of the frame, hence the Frame before the listener checks.
		UnityEngine.Object.Destroy(Scene.Menus.transform.Find("FriendsMenu").gameObject);
		UnityEngine.Object.Destroy(badge.gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(FriendsManager), "OnFriendsRequestsNotifications", notifications));
		Assert.False(TestGame.Listens(typeof(FriendsManager), "OnFriendshipsLoaded", requests));
		Assert.False(TestGame.Listens(typeof(FriendsManager), "OnFriendshipsLoaded", friends));
		Assert.False(TestGame.Listens(typeof(FriendsManager), "OnFriendsSuggestionsLoaded", suggestions));
		Assert.False(TestGame.Listens(typeof(SearchInputField), "OnSearchPlayersLoaded", results));
		Assert.False(TestGame.Listens(typeof(SearchInputField), "OnSearchClear", results));
	}

	[Fact]
	public void TheSearchWaitsForThreeLettersAndShowsNoResultsWhenNothingMatches() {
		TestGame.Start();
		TestGame.SignIn();
		InputField field = Friends("Search/SearchInputField").GetComponent<InputField>();
		GameObject noResults = Friends("Search/NoResults").gameObject;

		field.text = "luc";
		// Three letters start a search, and results are awaited for up to 3 seconds.
		Assert.True(StandIn.RunUntil(() => Names("Search/Results").Length > 0, 3f));
		Assert.Equal(new[] { "Lucas" }, Names("Search/Results"));
		Assert.False(noResults.activeInHierarchy);

		// Two letters are too few: the results are expected to be cleared.
		field.text = "lu";
		TestGame.Settle(1f);
		Assert.Empty(Names("Search/Results"));

		field.text = "zzz";
		// A search with no match turns NoResults on and lists nothing.
		Assert.True(StandIn.RunUntil(() => noResults.activeInHierarchy, 3f));
		Assert.Empty(Names("Search/Results"));

		Click(Friends("Search/SearchInputField/CancelButton"));
		Assert.Equal("", field.text);
	}

	[Fact]
	public void AFacebookSignInOfAKnownAccountSignsInAndACancelledOneChangesNothing() {
		TestGame.Start();
		// This first Facebook sign-in is expected to change nothing: still signed out, no popup.
		FacebookSignIn();
		Assert.False(LoginController.IsLoggedIn);
		Assert.Null(TestGame.LastPopup());

		FacebookUser(HugoToken, "100004200000004");
		FacebookSignIn();
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null));
		Assert.Equal("Hugo", LoginController.Instance.CurrentPlayer.pseudo);
		Assert.True(FacebookManager.IsLoggedIn());
	}

	[Fact]
	public void AFacebookSignInOfANewAccountAsksAPseudoAndRegisters() {
		TestGame.Start();
		// An unknown user id asks for a pseudo, then registers a player of type "facebook" whose
		// account is the token.
		FacebookUser("EAATnewPlayerToken42", "100009900000001");
		FacebookSignIn();

		Popup popup = TestGame.LastPopup();
		Assert.Equal("EnterPseudo", popup.name);
		popup.GetComponentInChildren<InputField>().text = "Zoé";
		ClickPopup("ValidationButton");

		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null));
		Assert.Equal("Zoé", LoginController.Instance.CurrentPlayer.pseudo);
		var player = TestGame.Server.Store.players.Single(p => p.pseudo == "Zoé");
		Assert.Equal("facebook", player.accountTypeId);
		Assert.Equal("EAATnewPlayerToken42", player.account);
	}

	[Fact]
	public void AnEmailAccountMigratesToFacebookThenSignsInWithIt() {
		TestGame.Start();
		TestGame.SignIn();
		FacebookUser("EAATcamilleToken77", "100001000000001");
		// On the account screen the Facebook button first shows NotConnectedToFacebook; validating
		// it moves the account to Facebook.
		Click(Scene.Menus.transform.Find("PersonalInformations/FacebookButton"));
		Assert.Equal("NotConnectedToFacebook", TestGame.LastPopup().name);
		ClickPopup("ValidationButton");
		TestGame.Settle();

		var camille = TestGame.Server.Store.Player(1);
		Assert.Equal("facebook", camille.accountTypeId);
		Assert.Equal("EAATcamilleToken77", camille.account);
		Assert.Equal("Camille", LoginController.Instance.CurrentPlayer.pseudo);
		Assert.Equal("facebook", LoginController.Instance.CurrentPlayer.accountTypeId);
		// The header becomes "Basic " plus base64 of "facebook:" and the token, so later requests
		// sign with the Facebook token.
		Assert.Equal("Basic " + Controller.Base64Encode("facebook:EAATcamilleToken77"), LoginController.Auth);
	}

	[Fact]
	public void FacebookFriendsAreListedAndInvitedAndAnEmailPlayerIsOfferedFacebook() {
		TestGame.Start();
		TestGame.SignIn();
		// An email player is offered Facebook instead of a list.
		Click(Friends("FacebookFriends/LoadButton"));
		Assert.Equal("NotConnectedToFacebook", TestGame.LastPopup().name);
		Assert.Empty(Names("FacebookFriends/List"));
		LoginController.Instance.Logout();

		FacebookUser(HugoToken, "100004200000004");
		FacebookSignIn();
		// Index 1 is the second Facebook friend in the Store; the test then waits until a profile
		// picture is cached under that id as a string.
		TestGame.Server.Store.Player(4).facebookFriends[1].id = 10154123456789013;
		Click(Friends("FacebookFriends/LoadButton"));
		Assert.True(StandIn.RunUntil(() => Names("FacebookFriends/List").Length > 0));
		Assert.Equal(new[] { "Julie Martin", "Paul Bernard", "Sarah Petit" }, Names("FacebookFriends/List"));
		Assert.True(StandIn.RunUntil(() => FacebookManager.Instance.FacebookProfilePictures.ContainsKey("10154123456789013")));
		Click(Row("FacebookFriends/List", "Paul Bernard").Find("ButtonAsk"));
		// Asking one listed friend must record exactly one app invite.
		Assert.Single(FB.Mobile.AppInvites);

		LoginController.Instance.Logout();
		TestGame.Settle();
		// Signing out empties the Facebook list and leaves FB signed out.
		Assert.Empty(Names("FacebookFriends/List"));
		Assert.False(FB.IsLoggedIn);
	}
}
