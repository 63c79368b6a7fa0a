using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Obtebex.DataStructs;
using Obtebex.Remote;

/// <summary>
/// Loads a leaderboard ("all" or "friends") around the player, then the entries above its first
/// rank or below its last one. The board shown is the one loaded last.
/// </summary>
public class LeaderboardManager : MonoBehaviour {

	public delegate void LeaderboardEntries(List<Player> entries, string scope);
	public static event LeaderboardEntries OnLeaderboardLoaded;
	public static event LeaderboardEntries OnAddEntriesAfter;
	public static event LeaderboardEntries OnAddEntriesBefore;

	private string currentScope = "all";

	// Ranks of the first and the last entry loaded, by scope.
	private Dictionary<string, int> firstRanks = new Dictionary<string, int>();
	private Dictionary<string, int> lastRanks = new Dictionary<string, int>();

	private bool isLoadingMore = false;

	/// <summary>
	/// Called by the leaderboard's tabs.
	/// </summary>
	public void LoadLeaderboard(string scope) {
		currentScope = scope;
		SendLeaderboardRequest("LoadLeaderboard", "", OnLeaderboardReceived, false);
	}

	/// <summary>
	/// Called by the pull to refresh: the entries above the first one.
	/// </summary>
	public void LoadEntriesBefore() {
		if (!isLoadingMore && firstRanks.ContainsKey(currentScope)) {
			isLoadingMore = true;
			SendLeaderboardRequest("LoadEntriesBefore", "?before=" + firstRanks[currentScope], OnEntriesBeforeReceived, true);
		}
	}

	/// <summary>
	/// The entries below the last one.
	/// </summary>
	public void LoadEntriesAfter() {
		if (!isLoadingMore && lastRanks.ContainsKey(currentScope)) {
			isLoadingMore = true;
			SendLeaderboardRequest("LoadEntriesAfter", "?after=" + lastRanks[currentScope], OnEntriesAfterReceived, true);
		}
	}

	/// <summary>
	/// Called from the OnValueChanged of the leaderboard's Scroll Rect: the list's end (0 at the
	/// bottom) loads the entries after.
	/// </summary>
	public void OnScrollValueChanged(Vector2 scrollPos) {
		if (scrollPos.y <= 0f) {
			LoadEntriesAfter();
		}
	}

	private void SendLeaderboardRequest(string name, string query, APICallback callback, bool inBackground) {
		RemoteRequest request = RemoteRequest.GetNewRequest(name);
		request.SetRequest(new APIRequest {
			url = "/leaderboard/" + currentScope + query,
			successCallback = callback,
			successCallbackArgs = new Hashtable { { "scope", currentScope } },
			failureCallback = OnLeaderboardFailed
		}, inBackground);
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	private List<Player> ParseEntries(APIResponse response) {
		List<Player> entries = new List<Player>();
		foreach (JSONNode entry in JSON.Parse(response.body)["data"].AsArray) {
			entries.Add(entry.ParseJSONPlayer());
		}
		return entries;
	}

	private void OnLeaderboardReceived(APIResponse response, Hashtable args) {
		string scope = (string)args["scope"];
		List<Player> entries = ParseEntries(response);

		firstRanks.Remove(scope);
		lastRanks.Remove(scope);
		if (entries.Count > 0) {
			firstRanks[scope] = entries[0].rank;
			lastRanks[scope] = entries[entries.Count - 1].rank;
		}

		if (OnLeaderboardLoaded != null) {
			OnLeaderboardLoaded(entries, scope);
		}
	}

	private void OnEntriesBeforeReceived(APIResponse response, Hashtable args) {
		string scope = (string)args["scope"];
		List<Player> entries = ParseEntries(response);
		isLoadingMore = false;

		if (entries.Count > 0) {
			firstRanks[scope] = entries[0].rank;

			if (OnAddEntriesBefore != null) {
				OnAddEntriesBefore(entries, scope);
			}
		}
	}

	private void OnEntriesAfterReceived(APIResponse response, Hashtable args) {
		string scope = (string)args["scope"];
		List<Player> entries = ParseEntries(response);
		isLoadingMore = false;

		if (entries.Count > 0) {
			lastRanks[scope] = entries[entries.Count - 1].rank;

			if (OnAddEntriesAfter != null) {
				OnAddEntriesAfter(entries, scope);
			}
		}
	}

	private void OnLeaderboardFailed(APIResponse response, Hashtable args) {
		isLoadingMore = false;

		Popup popup = Popup.GetNewPopup("LeaderboardFailure");
		popup.InitWith(ApiErrorCodes.GetMessageForResponse(response.body));
		popup.SetAsErrorPopup(true);
		popup.Open();
	}
}
