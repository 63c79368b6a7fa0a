/*
 * Refills the list with the player's best scores whenever StatsManager raises OnPlayerUpdated. It
 * subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

[RequireComponent(typeof(VerticalList))]
public class BestScoresFeed : VerticalListFeed<BestScore> {

	// Use this for initialization
	void Start () {
        StatsManager.OnPlayerUpdated += HandleOnPlayerUpdated;
	}

	void OnDestroy () {
		StatsManager.OnPlayerUpdated -= HandleOnPlayerUpdated;
	}

    void HandleOnPlayerUpdated(Statistics statistics)
    {

        LoadBestScores(statistics);

    }

	private void LoadBestScores(Statistics statistics) {

		// SetModels runs only with an active player and a non-empty list, so a null or empty list
		// leaves the rows already shown in place.
		if(StatsManager.Instance.ActualPlayer != null && statistics.bestScores != null && statistics.bestScores.Count > 0) {	
			HandleOnLoadBestScores(statistics.bestScores);
		}
			
	}

	void HandleOnLoadBestScores (List<BestScore> bestScores)
	{		
		SetModels(bestScores);   
	}

}
