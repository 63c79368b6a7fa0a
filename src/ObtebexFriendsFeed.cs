/*
 * Rebuilds the friend list each time FriendsManager raises OnFriendshipsLoaded, creating one row
 * per Friendship, Facebook friends first and then accepted ones, and replacing the VerticalList
 * contents. Nothing is shown until the first load event after Start.
 */
using UnityEngine;
using Obtebex.DataStructs;
using Obtebex;
using System.Collections.Generic;

public class ObtebexFriendsFeed : MonoBehaviour 
{
	public GameObject obtebexFriendPrefab;

	VerticalList list;

	List<GameObject> friendRows;

	// Use this for initialization
	void Start () 
	{
		list = transform.GetComponent<VerticalList> ();
	
		FriendsManager.OnFriendshipsLoaded += HandleOnFriendshipsLoaded;
	}

	void OnDestroy ()
	{
		FriendsManager.OnFriendshipsLoaded -= HandleOnFriendshipsLoaded;
	}

	void HandleOnFriendshipsLoaded (Dictionary<string, List<Friendship>> friendslist)
	{
		friendRows = new List<GameObject>();

		// Both keys must be present, because the dictionary indexer throws KeyNotFoundException
		// for a missing one; when both lists are empty, friendRows stays empty and the list is
		// cleared.
		if (friendslist ["accepted"].Count > 0 || friendslist ["facebook"].Count > 0)
		{ 
			foreach (Friendship f in friendslist["facebook"]) 
			{					
				GameObject obj = Instantiate (obtebexFriendPrefab);
				ObtebexFriend friendRow = obj.GetComponent<ObtebexFriend> ();
				// A prefab instance without ObtebexFriend is still added, just without data.
				if (friendRow != null) 
				{
					friendRow.Friendship = f;
				}
				friendRows.Add (obj); 
			}

			foreach (Friendship f in friendslist["accepted"]) 
			{					
				GameObject obj = Instantiate (obtebexFriendPrefab);
				ObtebexFriend friendRow = obj.GetComponent<ObtebexFriend> ();
				if (friendRow != null) 
				{
					friendRow.Friendship = f;
				}
				friendRows.Add (obj); 
			}
		} 

		UpdateList ();
	}

	void UpdateList()
	{
		list.Empty ();
		list.AddElements (friendRows);
	}
}
