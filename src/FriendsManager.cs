using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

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
	public Dictionary<string, List<Friendship>> Friendslist { get { return friendslist; } }

	void Awake() {
		instance = this;
	}

	public int GetFriendRequestsNumber() {
		return friendslist.ContainsKey("received") ? friendslist["received"].Count : 0;
	}

	public bool IsFriend(Player player) {
		return false;
	}
}
