using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

public class ChallengeSummary : MonoBehaviour {

	public delegate void LoadRoundScore(List<Round> rounds);
	public static event LoadRoundScore OnLoadRoundScore;
}
