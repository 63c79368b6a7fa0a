/*
 * Shows the leaderboard of one scope in a scroll list and, after a full load, scrolls so the
 * current player's row is in view. Handlers on LeaderboardManager's static events are added in
 * Start before base.Start and removed in OnDestroy before base.OnDestroy. Each handler acts only
 * when the event's scope equals the public scope field; earlier entries are prepended and later
 * ones appended.
 */
using UnityEngine;
using System.Collections.Generic;

using Obtebex.DataStructs;

public class LeaderboardScrollList : ScrollList<Player> {

	public string scope;

	private void Start() {
		LeaderboardManager.OnLeaderboardLoaded += HandleOnLeaderboardLoaded;
		LeaderboardManager.OnAddEntriesAfter += HandleOnAddEntriesAfter;
		LeaderboardManager.OnAddEntriesBefore += HandleOnAddEntriesBefore;
		base.Start();
	}

	private void HandleOnAddEntriesBefore(List<Player> entries, string scope) {
		if (this.scope == scope) {
			AddModelsBefore(entries);
		}
	}

	private void HandleOnAddEntriesAfter(List<Player> entries, string scope) {
		if (this.scope == scope) {
			AddModels(entries);
		}
	}

	/// <summary>
	/// Matches the current player by rank, not identity: returns the first model whose rank equals
	/// the player's statistics rank, or -1 when none does.
	/// </summary>
	private int GetCurrentPlayerIndex() {
		Player player = LoginController.Instance.CurrentPlayer;
		
		for (int i = 0; i < models.Count; ++i) {
			if (models[i].rank == player.statistics.rank)
				return i;
		}
		
		return -1;
	}

	private void HandleOnLeaderboardLoaded(List<Player> entries, string scope) {
		if (this.scope == scope) {
			SetModels(entries);
			int currIndex = GetCurrentPlayerIndex();
			int totalEntries = entries.Count;

			// Normalized vertical position is 1 at the top, so index 0 gives 1; index 25 of 100
			// entries gives 0.75. When nothing matches, -1 yields a value above 1, which the clamp
			// brings back to 1.
			float newPos = 1f - ((float)currIndex / (float)totalEntries);
			// Kept between 0 and 1.
			if (newPos < 0f)
				newPos = 0f;
			if (newPos > 1f)
				newPos = 1f;

			scrollRect.verticalNormalizedPosition = newPos;

			// The scroll rect and the list's own scroll state both get the same position before
			// the rows are refreshed.
			UpdateScrollPos(new Vector2(0f, newPos));

			UpdateScrollList();
		}
	}

	private void OnDestroy() {
		LeaderboardManager.OnLeaderboardLoaded -= HandleOnLeaderboardLoaded;
		LeaderboardManager.OnAddEntriesAfter -= HandleOnAddEntriesAfter;
		LeaderboardManager.OnAddEntriesBefore -= HandleOnAddEntriesBefore;
		base.OnDestroy();
	}
}
