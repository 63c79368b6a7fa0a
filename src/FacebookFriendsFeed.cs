using UnityEngine;
using System.Collections.Generic;

using Obtebex.DataStructs;

/// <summary>
/// The player's Facebook friends as InviteFacebookFriendButton rows. A row's invite button opens
/// the Facebook invitation.
/// </summary>
public class FacebookFriendsFeed : VerticalListFeed<FacebookFriend> {

	void Start() {
		FacebookManager.OnFacebookFriendsLoaded += HandleOnFacebookFriendsLoaded;
		InviteFacebookFriendButton.OnInviteFacebookFriend += HandleOnInviteFacebookFriend;
	}

	/// <summary>
	/// Each load replaces the whole list; the empty list of a sign-out empties it.
	/// </summary>
	void HandleOnFacebookFriendsLoaded (List<FacebookFriend> facebookFriends) {
		SetModels(facebookFriends);
	}

	void HandleOnInviteFacebookFriend (string facebookId) {
		FacebookManager.Instance.InviteFriend();
	}
}
