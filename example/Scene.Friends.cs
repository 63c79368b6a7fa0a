// The host's part, friends: FriendsMenu holds the friend requests (FriendRequestButton rows), the
// friends (ObtebexFriend rows), the suggestions and the player search (FriendSuggestion rows), and
// the Facebook friends to invite (InviteFacebookFriendButton rows), loaded by its button. The menu
// bar's friends button opens it and carries the friend requests badge.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static partial void FriendsMenus() {
		Menu("FriendsMenu", menu => {
			Transform root = menu.transform;

			FriendRequestsFeed requests = root.Find("FriendRequests/List").gameObject.AddComponent<FriendRequestsFeed>();
			requests.displayObjectPrefab = Resources.Load("UI/FriendRequestButton") as GameObject;

			GameObject friends = root.Find("Friends/List").gameObject;
			friends.AddComponent<VerticalList>();
			friends.AddComponent<ObtebexFriendsFeed>().obtebexFriendPrefab = Resources.Load("UI/ObtebexFriend") as GameObject;

			PlayersFeed suggestions = root.Find("Suggestions/List").gameObject.AddComponent<PlayersFeed>();
			suggestions.displayObjectPrefab = Resources.Load("UI/FriendSuggestion") as GameObject;

			SearchInputField search = root.Find("Search/SearchInputField").gameObject.AddComponent<SearchInputField>();
			search.noResults = root.Find("Search/NoResults").GetComponent<Text>();
			search.noResults.text = TextManager._GetText("Aucun joueur trouvé", "Recherche de joueurs");
			search.cancelButton = root.Find("Search/SearchInputField/CancelButton").GetComponent<Button>();
			search.cancelButton.onClick.AddListener(search.ClearTextField);
			SearchUsersFeed results = root.Find("Search/Results").gameObject.AddComponent<SearchUsersFeed>();
			results.displayObjectPrefab = Resources.Load("UI/FriendSuggestion") as GameObject;

			FacebookFriendsFeed facebookFriends = root.Find("FacebookFriends/List").gameObject.AddComponent<FacebookFriendsFeed>();
			facebookFriends.displayObjectPrefab = Resources.Load("UI/InviteFacebookFriendButton") as GameObject;
			// The load button asks for the player's Facebook picture: a player not connected to
			// Facebook gets the offer to connect; a connected one's picture, once loaded, loads the friends.
			root.Find("FacebookFriends/LoadButton").GetComponent<Button>().onClick.AddListener(FacebookManager.Instance.GetProfilePicture);
			FacebookManager.OnFacebookProfilePictureLoaded += (facebookId, picture) => FacebookManager.Instance.LoadFacebookFriends();
		});

		Button friendsButton = new GameObject("FriendsButton").AddComponent<Button>();
		friendsButton.transform.SetParent(UI.menuBar.transform, false);
		friendsButton.onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("FriendsMenu"));
		GameObject badge = Inactive("Notifications", friendsButton.transform);
		badge.AddComponent<Text>();
		badge.AddComponent<FriendRequestsNotifications>();
		badge.SetActive(true);
	}
}
