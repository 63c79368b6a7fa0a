/*
 * Vertical list of suggested players: each list FriendsManager publishes replaces the shown
 * models, from Start until OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

using Obtebex.DataStructs;

public class PlayersFeed : VerticalListFeed<Player> {

	void Start() {
		FriendsManager.OnFriendsSuggestionsLoaded += HandleOnFriendsSuggestionsLoaded;
	}

	void OnDestroy() {
		FriendsManager.OnFriendsSuggestionsLoaded -= HandleOnFriendsSuggestionsLoaded;
	}

	void HandleOnFriendsSuggestionsLoaded (List<Player> suggestions) {
		SetModels(suggestions);
	}
}
