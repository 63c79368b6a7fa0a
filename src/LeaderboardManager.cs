using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

public class LeaderboardManager : MonoBehaviour {

	public delegate void LeaderboardEntries(List<Player> entries, string scope);
	public static event LeaderboardEntries OnLeaderboardLoaded;
	public static event LeaderboardEntries OnAddEntriesAfter;
	public static event LeaderboardEntries OnAddEntriesBefore;
}
