/*
 * Shows player search results in a vertical list. It replaces its models with each loaded result
 * list, empties them when the search is cleared, subscribes on Start and unsubscribes on
 * destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Obtebex.DataStructs;
using Obtebex.Remote;

[RequireComponent (typeof(VerticalList))]
public class SearchUsersFeed : VerticalListFeed<Player>{

	void Start(){
		SearchInputField.OnSearchPlayersLoaded += this.SetSearchUsers;
		SearchInputField.OnSearchClear += this.ClearSearchUsers;
	}

	void OnDestroy(){
		SearchInputField.OnSearchPlayersLoaded -= this.SetSearchUsers;
		SearchInputField.OnSearchClear -= this.ClearSearchUsers;
	}

	private void SetSearchUsers(List<Player> allSearchUsers) {

		Debug.Log("SetSearchUsers FEED");

		this.SetModels(allSearchUsers);

		
	}

	private void ClearSearchUsers() {
		SetModels(new List<Player>());
	}
}
