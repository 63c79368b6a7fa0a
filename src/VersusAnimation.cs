/*
 * Replays the PlayersLine versus animation on each enable; its end starts Countdown.
 */
using UnityEngine;

public class VersusAnimation : MonoBehaviour {

	private PlayersLine playersLine;

	void Awake () {
		playersLine = GetComponent<PlayersLine> ();
	}

	// Use this for initialization
	void OnEnable () {
		playersLine.PlayVersusAnimation ();
	}
}
