/*
 * The friendships reply rebuilds the status dictionary that GetFriendRequestsNumber and IsFriend
 * read, then raises OnFriendshipsLoaded and OnFriendsRequestsNotifications. Suggestions are not
 * kept; they are only passed on through their event. An answer to a request goes out as a PUT on
 * the friendship, and a new request goes out as a POST naming the player. The POST shows a
 * confirmation popup, and both show an error popup on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;

/// <summary>
/// The signed-in player's friendships and friend suggestions. Both are loaded after each sign-in,
/// and again after a friend request is answered.
/// </summary>
public class FriendsManager : MonoBehaviour {

	public delegate void FriendshipsLoaded(Dictionary<string, List<Friendship>> friendslist);
	public static event FriendshipsLoaded OnFriendshipsLoaded;

	public delegate void FriendsRequestsNotifications();
	public static event FriendsRequestsNotifications OnFriendsRequestsNotifications;

	public delegate void FriendsSuggestionsLoaded(List<Player> suggestions);
	public static event FriendsSuggestionsLoaded OnFriendsSuggestionsLoaded;

	static FriendsManager instance = null;
	public static FriendsManager Instance { get { return instance; } }

	/// <summary>
	/// Friendships by status: "received", "accepted" and "facebook".
	/// </summary>
	Dictionary<string, List<Friendship>> friendslist = new Dictionary<string, List<Friendship>>();
	/// <summary>
	/// Returns the live dictionary; each load swaps in a new one, so a reference kept from an
	/// earlier call keeps the old data.
	/// </summary>
	public Dictionary<string, List<Friendship>> Friendslist { get { return friendslist; } }

	void Awake() {
		instance = this;
		LoginController.OnUserLoggedIn += HandleOnUserLoggedIn;
		FriendRequestButton.OnAcceptFriendClicked += HandleOnAcceptFriendClicked;
		FriendRequestButton.OnRefuseFriendClicked += HandleOnRefuseFriendClicked;
		StatsManager.OnAskFriendAction += HandleOnAskFriendAction;
	}

	void HandleOnUserLoggedIn(Player userInfos) {
		LoadFriends();
	}

	public int GetFriendRequestsNumber() {
		// Gives 0 before the first load. Afterwards the key exists, so this is the length of the
		// received list, possibly 0.
		return friendslist.ContainsKey("received") ? friendslist["received"].Count : 0;
	}

	/// <summary>
	/// True for an accepted friend, Facebook or not. A request still waiting does not count.
	/// </summary>
	public bool IsFriend(Player player) {
		if (player == null) {
			return false;
		}
		foreach (string status in new string[] { "accepted", "facebook" }) {
			if (friendslist.ContainsKey(status)) {
				foreach (Friendship friendship in friendslist[status]) {
					// Matched by player id, so a different Player object for the same account
					// still counts.
					if (friendship.friend.id == player.id) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Loads the friendships, then the suggestions.
	/// </summary>
	void LoadFriends() {
		RemoteRequest request = RemoteRequest.GetNewRequest("GetFriendships");
		request.SetRequest(new APIRequest {
			url = "/friend",
			successCallback = OnFriendshipsReceived,
			failureCallback = OnFriendsLoadingFailure
		});
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();

		RemoteRequest suggestionsRequest = RemoteRequest.GetNewRequest("GetFriendsSuggestions");
		suggestionsRequest.SetRequest(new APIRequest {
			url = "/friend/suggestion",
			successCallback = OnSuggestionsReceived,
			failureCallback = OnFriendsLoadingFailure
		});
		suggestionsRequest.SetAuthorization(LoginController.Auth);
		suggestionsRequest.SendRequest();
	}

	void OnFriendshipsReceived(APIResponse r, Hashtable args) {
		JSONNode data = JSON.Parse(r.body)["data"];
		// Built apart and swapped in at the end, so readers never see a half-filled dictionary;
		// afterwards all three statuses have a key, even when the list is empty.
		Dictionary<string, List<Friendship>> loaded = new Dictionary<string, List<Friendship>>();
		foreach (string status in new string[] { "received", "accepted", "facebook" }) {
			List<Friendship> friendships = new List<Friendship>();
			// data[status] holds an array of {"id", "friend"} objects, and the friend is parsed as
			// a Player.
			foreach (JSONNode node in data[status].AsArray) {
				friendships.Add(new Friendship {
					id = node["id"].AsInt,
					friend = node["friend"].ParseJSONPlayer()
				});
			}
			loaded[status] = friendships;
		}
		friendslist = loaded;

		if (OnFriendshipsLoaded != null) {
			OnFriendshipsLoaded(friendslist);
		}
		// Raised after the swap, so a listener calling GetFriendRequestsNumber reads the new
		// count.
		if (OnFriendsRequestsNotifications != null) {
			OnFriendsRequestsNotifications();
		}
	}

	/// <summary>
	/// Suggestions are not stored here; a listener that needs them must keep the list itself.
	/// </summary>
	void OnSuggestionsReceived(APIResponse r, Hashtable args) {
		List<Player> suggestions = new List<Player>();
		foreach (JSONNode node in JSON.Parse(r.body)["data"].AsArray) {
			suggestions.Add(node.ParseJSONPlayer());
		}

		if (OnFriendsSuggestionsLoaded != null) {
			OnFriendsSuggestionsLoaded(suggestions);
		}
	}

	/// <summary>
	/// Shared by both loads and only logs, so a failed load leaves the previous friendslist in
	/// place and raises no event.
	/// </summary>
	void OnFriendsLoadingFailure(APIResponse r, Hashtable args) {
		Debug.Log("Friends loading failure : " + r.body);
	}

	void HandleOnAcceptFriendClicked(Friendship friendship) {
		AnswerFriendRequest(friendship, "accepted");
	}

	void HandleOnRefuseFriendClicked(Friendship friendship) {
		AnswerFriendRequest(friendship, "refused");
	}

	/// <summary>
	/// status is "accepted" or "refused"; the URL uses the friendship's id, not the friend's player
	/// id.
	/// </summary>
	void AnswerFriendRequest(Friendship friendship, string status) {
		WWWForm form = new WWWForm();
		form.AddField("status", status);

		RemoteRequest request = RemoteRequest.GetNewRequest("AnswerFriendRequest");
		request.SetRequest(new APIRequest {
			url = "/friend/" + friendship.id,
			method = HTTPMethod.PUT,
			payload = form.data,
			successCallback = OnFriendRequestAnswered,
			failureCallback = OnFriendRequestFailure
		}, false);
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnFriendRequestAnswered(APIResponse r, Hashtable args) {
		// Reloads both lists from the server rather than editing the dictionary locally.
		LoadFriends();
	}

	void HandleOnAskFriendAction(Player player) {
		WWWForm form = new WWWForm();
		// The player is named by id in the form; the pseudo goes into successCallbackArgs only for
		// the confirmation text.
		form.AddField("userId", player.id);

		RemoteRequest request = RemoteRequest.GetNewRequest("AskFriend");
		request.SetRequest(new APIRequest {
			url = "/friend",
			method = HTTPMethod.POST,
			payload = form.data,
			successCallback = OnFriendRequestSent,
			successCallbackArgs = new Hashtable { { "pseudo", player.pseudo } },
			failureCallback = OnFriendRequestFailure
		}, false);
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnFriendRequestSent(APIResponse r, Hashtable args) {
		Popup popup = Popup.GetNewPopup("FriendRequestSent");
		// args["pseudo"] fills {0} in the message.
		popup.InitWith(TextManager._GetTextWithParams("Demande d'ami envoyée à {0} !", "Popup demande d'ami", args["pseudo"]));
		popup.Open();
	}

	/// <summary>
	/// Shared by answering and asking; a reply with code 704, for instance, shows the
	/// already-friends message.
	/// </summary>
	void OnFriendRequestFailure(APIResponse r, Hashtable args) {
		Popup popup = Popup.GetNewPopup("FriendRequestFailure");
		popup.InitWith(ApiErrorCodes.GetMessageForResponse(r.body));
		popup.SetAsErrorPopup(true);
		popup.Open();
	}
}
