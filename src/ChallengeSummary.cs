using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

/// <summary>
/// The summary of one challenge: a waiting or finished challenge row opens it with the rounds
/// played so far (ChallengeScoreFeed lists them).
/// </summary>
public class ChallengeSummary : MonoBehaviour {

	public delegate void LoadRoundScore(List<Round> rounds);
	public static event LoadRoundScore OnLoadRoundScore;

	void Awake() {
		WaitingChallenge.OnShowChallengeSummary += HandleOnShowChallengeSummary;
		FinishedChallenge.OnShowChallengeSummary += HandleOnShowChallengeSummary;
	}

	void OnDestroy() {
		WaitingChallenge.OnShowChallengeSummary -= HandleOnShowChallengeSummary;
		FinishedChallenge.OnShowChallengeSummary -= HandleOnShowChallengeSummary;
	}

	/// <summary>
	/// A round nobody has played yet has no theme and no score: it is left out.
	/// </summary>
	void HandleOnShowChallengeSummary(Challenge c) {
		EventManager.Instance.TriggerRequestMenu("ChallengeSummary");

		List<Round> playedRounds = c.rounds.FindAll(round => round.firstGame != null);
		if (OnLoadRoundScore != null) {
			OnLoadRoundScore(playedRounds);
		}
	}
}
