/*
 * Animates the switch between the global ("all") and friends leaderboards. When a load arrives for
 * a scope other than the current one, the scroll rect of each child LeaderboardScrollList is
 * disabled, the Animator is enabled and the trigger for that direction fires. The two
 * animation-completion methods re-enable the scroll rects and, when the current scope matches the
 * direction just played, switch the Animator off after 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Obtebex.DataStructs;

public class LeaderboardSwitcher : MonoBehaviour {

	private Animator anim;
	private string currentScope;

	private LeaderboardScrollList[] scrollLists;

	private void Start() {
		anim = GetComponent<Animator>();
		// Stays disabled until a scope change starts a transition; the initial scope is taken to
		// be "all".
		anim.enabled = false;
		currentScope = "all";

		scrollLists = GetComponentsInChildren<LeaderboardScrollList>();

		LeaderboardManager.OnLeaderboardLoaded += HandleOnLeaderboardLoaded;
	}

	private void HandleOnLeaderboardLoaded(List<Player> entries, string scope) {
		if (scope != currentScope) {
			SetScrollListsActive(false);
			anim.enabled = true;
			currentScope = scope;

			// Any scope other than "all" plays the friends transition.
			if (scope == "all") {
				anim.SetTrigger("FriendsToGlobal");
			} else {
				anim.SetTrigger("GlobalToFriends");
			}
		}
	}

	private void SetScrollListsActive(bool enabled) {
		for (int i = 0; i < scrollLists.Length; ++i) {
			scrollLists[i].SetScrollRectActive(enabled);
		}
	}

	/// <summary>
	/// Waits before disabling so the animation's last frame is applied.
	/// </summary>
	private IEnumerator DelayedAnimatorDeactivate(float delay) {
		yield return new WaitForSeconds(delay);
		anim.enabled = false;
	}

	private void OnToFriendsAnimationComplete() {
		SetScrollListsActive(true);

		if (currentScope == "friends") {
			StartCoroutine(DelayedAnimatorDeactivate(0.1f));
		}
	}

	private void OnToGlobalAnimationEnd() {
		SetScrollListsActive(true);
		
		if (currentScope == "all") {
			StartCoroutine(DelayedAnimatorDeactivate(0.1f));
		}
	}

	private void OnDestroy() {
		LeaderboardManager.OnLeaderboardLoaded -= HandleOnLeaderboardLoaded;
	}
}
