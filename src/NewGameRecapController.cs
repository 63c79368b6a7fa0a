using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;

/// <summary>
/// The round recap. Entering it shows the challenge score before the round and starts the word
/// lines; once the total is shown, the challenge point is animated, then the recap leads on to the
/// result screen (finished challenge), to the game (ShouldStartGameAfterRecap) or to the challenges.
/// A round opened from a challenge summary is only shown: it leads nowhere.
/// </summary>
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

	public ScrollRect scrollRect;
	public ChallengeScoreLine challengeScoreLine;
	public ThemeBarDisplay themeBar;

	private bool leadsOn;

	void Awake() {
		instance = this;
		TotalScoresLine.OnTotalScoreDisplayed += HandleOnTotalScoreDisplayed;
		ChallengeScoreLine.OnChallengeScoreDisplayed += HandleOnChallengeScoreDisplayed;
		ChallengeSummaryScoreLine.OnLoadRecap += HandleOnLoadRecap;
	}

	void OnDestroy() {
		TotalScoresLine.OnTotalScoreDisplayed -= HandleOnTotalScoreDisplayed;
		ChallengeScoreLine.OnChallengeScoreDisplayed -= HandleOnChallengeScoreDisplayed;
		ChallengeSummaryScoreLine.OnLoadRecap -= HandleOnLoadRecap;
	}

	/// <summary>
	/// Bound to the menu's entry, after RoundScoresFeed.OnGameRecapEnters.
	/// </summary>
	public void OnEnter() {
		leadsOn = true;
		challengeScoreLine.gameObject.SetActive(true);
		GameParams gameParams = GamesManager.CurrentGameParams;
		if (gameParams != null) {
			challengeScoreLine.SetInitialScores(gameParams.challenge);
			// The recap before a game shows the round before it.
			if (GamesManager.Instance.ShouldStartGameAfterRecap) {
				themeBar.ThemeDisplayed = gameParams.challenge.GetPrecedentRound().GetTheme();
			} else if (gameParams.theme != null) {
				themeBar.ThemeDisplayed = gameParams.theme;
			}
		}
		ScrollTo(0f, false);

		if (OnDisplayRoundScoresFeed != null) {
			OnDisplayRoundScoresFeed();
		}
	}

	public void OnExit() {
		leadsOn = false;
	}

	/// <summary>
	/// Scrolls the list so that the line at y (its anchored position, negative downwards) is in the
	/// middle of the view, or as near as the top allows. Every caller asks for no animation: the
	/// view jumps there.
	/// </summary>
	public void ScrollTo(float y, bool animated) {
		RectTransform view = scrollRect.transform as RectTransform;
		RectTransform content = scrollRect.content;
		content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Max(0f, -y - view.rect.height / 2f));
	}

	/// <summary>
	/// A round of a challenge summary: no challenge point to animate and nothing to lead on to.
	/// </summary>
	void HandleOnLoadRecap(Round round) {
		leadsOn = false;
		challengeScoreLine.gameObject.SetActive(false);
	}

	void HandleOnTotalScoreDisplayed() {
		if (leadsOn && OnDisplayChallengeScoreLine != null) {
			OnDisplayChallengeScoreLine(GamesManager.CurrentGameParams);
		}
	}

	void HandleOnChallengeScoreDisplayed() {
		if (!leadsOn) {
			return;
		}

		Challenge challenge = GamesManager.CurrentGameParams.challenge;
		if (challenge != null && challenge.challengeStatusId == "finished") {
			EventManager.Instance.TriggerRequestMenu("ResultScreen");
		} else if (GamesManager.Instance.ShouldStartGameAfterRecap) {
			EventManager.Instance.TriggerRequestMenu("VersusMenu");
		} else {
			EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
		}
	}
}
