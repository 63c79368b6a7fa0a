/*
 * Feeds leaderboard entries of one scope into a vertical list. Handlers subscribed in Start act
 * only when the event's scope equals the public scope string: a full load replaces the list, and
 * entries-before events prepend to it, while entries-after events are received and dropped. After
 * a full load, the static OnEntriesDisplayed event reports the shown list. Handlers are removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardEntriesFeed : VerticalListFeed<Obtebex.DataStructs.Player> {

	public string scope;

	public delegate void EntriesDisplayedEvent(List<Obtebex.DataStructs.Player> entries);
	/// <summary>
	/// Static, so a listener hears the loads of every feed instance, not of a single one.
	/// </summary>
	public static event EntriesDisplayedEvent OnEntriesDisplayed;

	private void Start() {
		LeaderboardManager.OnLeaderboardLoaded += HandleOnLeaderboardLoaded;
		LeaderboardManager.OnAddEntriesAfter += HandleOnAddEntriesAfter;
		LeaderboardManager.OnAddEntriesBefore += HandleOnAddEntriesBefore;
	}

	private void HandleOnAddEntriesBefore(List<Obtebex.DataStructs.Player> entries, string scope) {
		if (this.scope == scope) {
			AddModelsBefore(entries);
		}
	}

	private void HandleOnAddEntriesAfter(List<Obtebex.DataStructs.Player> entries, string scope) {}

	private void HandleOnLeaderboardLoaded(List<Obtebex.DataStructs.Player> entries, string scope) {
		if (this.scope == scope) {
			SetModels(entries);

			if (OnEntriesDisplayed != null) {
				OnEntriesDisplayed(entries);
			}
		}
	}

	private void OnDestroy() {
		LeaderboardManager.OnLeaderboardLoaded -= HandleOnLeaderboardLoaded;
		LeaderboardManager.OnAddEntriesAfter -= HandleOnAddEntriesAfter;
		LeaderboardManager.OnAddEntriesBefore -= HandleOnAddEntriesBefore;
	}
}
