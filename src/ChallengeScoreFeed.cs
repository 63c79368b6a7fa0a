/*
 * Shows the rounds sent by ChallengeSummary.OnLoadRoundScore and replaces the list's models on
 * each event. It subscribes from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

[RequireComponent(typeof(VerticalList))]
public class ChallengeScoreFeed : VerticalListFeed<Round> {

	// Use this for initialization
	void Start () {
        ChallengeSummary.OnLoadRoundScore += HandleOnLoadRoundScore;
	}

	void OnDestroy () {
		ChallengeSummary.OnLoadRoundScore -= HandleOnLoadRoundScore;
	}

    void HandleOnLoadRoundScore(List<Round> rounds)
    {
        SetModels(rounds);
    } 

}
