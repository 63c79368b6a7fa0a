/*
 * Feeds the received friend requests into the list, once at Start from FriendsManager's current
 * list and again on every OnFriendshipsLoaded.
 */
using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

[RequireComponent(typeof(VerticalList))]
public class FriendRequestsFeed : VerticalListFeed<Friendship>
{		
	// Use this for initialization
	void Start ()
	{
		FriendsManager.OnFriendshipsLoaded += SetFriendRequests;
		SetFriendRequests(FriendsManager.Instance.Friendslist);
	}

	void OnDestroy ()
	{
		FriendsManager.OnFriendshipsLoaded -= SetFriendRequests;
	}

	void SetFriendRequests(Dictionary<string, List<Friendship>> allFriendRequests)
	{
		// When there is no "received" key, the list keeps its previous rows.
		if(allFriendRequests.ContainsKey("received"))
		{
			SetModels (allFriendRequests["received"]);
		}
		else
		{
				
		}
	}
}
