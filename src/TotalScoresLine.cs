/*
 * Shows the user's and opponent's total scores on a recap screen and reveals them one after the
 * other. Setting UserScore or OpponentScore rewrites its text at once. Update then runs a timed
 * reveal while animationStarted is true, and AnimateInstant skips it. Both ways end by raising the
 * static OnTotalScoreDisplayed event.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalScoresLine : MonoBehaviour {
	public int UserScore { get{ return userScore; } set{ userScore = value; UpdateUserScore(); } }
	public int OpponentScore { get{ return opponentScore; } set{ opponentScore = value; UpdateOpponentScore(); } }
    private int userScore;
	private int opponentScore;

    private Animator userScoreAnimator;
    private Animator opponentScoreAnimator;

    public Sprite wonBackground;
    public Sprite lostBackground;
	
	Text userScoreDisplay;
	Text opponentScoreDisplay;
	Image userScoreBackground;
	Image opponentScoreBackground;

    public float startTime = .5f;
    public float currentTime = 0;
    public bool animationStarted;

    public int soundPlayed = 0;

    public delegate void TotalScoreDisplayed();
    public static event TotalScoreDisplayed OnTotalScoreDisplayed;

	// Use this for initialization
	void Awake () {
		userScoreDisplay = transform.FindChild("UserScore").GetComponentInChildren<Text>();
		opponentScoreDisplay = transform.FindChild("OpponentScore").GetComponentInChildren<Text>();

		userScoreBackground = transform.FindChild("UserScore").GetComponent<Image>();
		opponentScoreBackground = transform.FindChild("OpponentScore").GetComponent<Image>();

        userScoreAnimator = transform.FindChild("UserScore").GetComponent<Animator>();
        opponentScoreAnimator = transform.FindChild("OpponentScore").GetComponent<Animator>();

        // Both texts show the waiting message until a score is set.
        userScoreDisplay.text = TextManager._GetText("En attente de l'adversaire", "Résumé de challenge");
        opponentScoreDisplay.text = TextManager._GetText("En attente de l'adversaire", "Résumé de challenge");
	}
	
	void Start () {
	}

    void Update()
    {
        if (animationStarted)
        {
            // Time is scaled by the recap's speed modifier, so a modifier of 2 halves every delay
            // below.
            currentTime += Time.deltaTime * NewGameRecapController.speedModifier;
            // With startTime 0.5 and a modifier of 1: from 0.5 to 1.0 the user score appears, from
            // 1.0 the opponent score appears, and at 1.5 the reveal stops and the event fires.
            if (currentTime >= startTime && currentTime < startTime + 0.5f)
            {
                // soundPlayed counts the sounds already played, so each of the two sounds plays
                // once even though this block runs every frame of its window.
                if (soundPlayed < 1)
                {
                    soundPlayed = 1;
                    EventManager.Instance.TriggerPlaySoundEffect("apparition_score_total");
                }
                userScoreAnimator.SetBool("isHidden", false);
            }

            if (currentTime >= startTime + 0.5f)
            {
                if (soundPlayed < 2)
                {
                    soundPlayed = 2;
                    EventManager.Instance.TriggerPlaySoundEffect("apparition_score_total");
                }
                opponentScoreAnimator.SetBool("isHidden", false);
            }

            // Turning animationStarted off here stops the timer, so the event is raised only once.
            if (currentTime >= startTime + 1.0f)
            {
                animationStarted = false;
                OnTotalScoreDisplayed();
            }
        }
    }

    public void AnimateInstant()
    {
        // Also stops any running timed reveal so Update cannot raise the event a second time.
        animationStarted = false;
        userScoreAnimator.SetBool("isHidden", false);
        opponentScoreAnimator.SetBool("isHidden", false);
        OnTotalScoreDisplayed();
    }

    void UpdateUserScore()
    {
        // Only a score of exactly 1 takes the singular text; 0 gives "0 pts".
        if (userScore == 1)
        {
            userScoreDisplay.text = TextManager._GetTextWithParams("{0} pt", "Score remporté par un mot", userScore.ToString());
        }
        else
        {
            userScoreDisplay.text = TextManager._GetTextWithParams("{0} pts", "Score remporté par un mot", userScore.ToString());
        }
    }

	void UpdateOpponentScore()
    {
        if (opponentScore == 1)
        {
            opponentScoreDisplay.text = TextManager._GetTextWithParams("{0} pt", "Score remporté par un mot", opponentScore.ToString());
        }
        else
        {
            opponentScoreDisplay.text = TextManager._GetTextWithParams("{0} pts", "Score remporté par un mot", opponentScore.ToString());
        }
    }

    public void SetUserWonBackground(bool won)
    {
        // The same two sprites serve both sides; the caller passes who won.
        if (won)
        {
            userScoreBackground.sprite = wonBackground;
        }
        else
        {
            userScoreBackground.sprite = lostBackground;
        }
    }

    public void SetOpponentWonBackground(bool won)
    {
        if (won) 
        {
            opponentScoreBackground.sprite = wonBackground;
        }
        else
        {
            opponentScoreBackground.sprite = lostBackground;
        }
    }
}
