using UnityEngine;
using Obtebex.DataStructs;

public class NewGameRecapController : MonoBehaviour {

	public delegate void DisplayChallengeScoreLine(GameParams gp);
	public static event DisplayChallengeScoreLine OnDisplayChallengeScoreLine;

	public delegate void DisplayRoundScoresFeed();
	public static event DisplayRoundScoresFeed OnDisplayRoundScoresFeed;

	/// <summary>
	/// Multiplies the time of the recap animations: 1 is normal speed.
	/// </summary>
	public static float speedModifier = 1f;

	static NewGameRecapController instance = null;
	public static NewGameRecapController Instance { get { return instance; } }

	void Awake() {
		instance = this;
	}

	public void ScrollTo(float y, bool instant) {
	}
}
