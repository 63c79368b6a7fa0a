using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Obtebex.DataStructs;

/// <summary>
/// Shows both challenge scores and animates the side that gained a point in the shown round. The
/// pre-round score goes to UserText and OpponentText, and the new total goes to the matching "New"
/// text.
/// </summary>
public class ChallengeScoreLine : MonoBehaviour {

    // Event used to know when the score was displayed
    public delegate void ChallengeScoreDisplayed();
    public static event ChallengeScoreDisplayed OnChallengeScoreDisplayed;

	private Text challengeScores;
	private Text userScore;
	private Text opponentScore;
    private Text userScoreNow;
    private Text opponentScoreNow;

    private Animator scoreAnimator;
	private Challenge challenge;

	void Start () {

		// Kept across scene loads, so the subscription made here stays live until OnDestroy
		// removes it.
		DontDestroyOnLoad (this.gameObject);

        NewGameRecapController.OnDisplayChallengeScoreLine += HandleOnDisplayChallengeScoreLine;

		// GetComponentInChildren returns the first Text found, and that search includes this
		// object itself.
		challengeScores = this.GetComponentInChildren<Text> ();
		userScore = transform.FindChild ("UserText").GetComponent<Text> ();
		opponentScore = transform.FindChild ("OpponentText").GetComponent<Text> ();
        userScoreNow = transform.FindChild("UserTextNew").GetComponent<Text>();
        opponentScoreNow = transform.FindChild("OpponentTextNew").GetComponent<Text>();

        scoreAnimator = this.transform.GetComponent<Animator>();

        SetInitialScores(null);
	}

    // When we ask the score line to display, start an coroutine
    private void HandleOnDisplayChallengeScoreLine(GameParams gp)
    {
        StartCoroutine(UpdateDisplay(gp));
    }

    // Set the intial scores, without animation
	public void SetInitialScores(Challenge c){

        // Every call first resets all four texts and the animator, so a null challenge leaves 0 -
        // 0.
        userScore.text = "0";
        opponentScore.text = "0";

        userScoreNow.text = "0";
        opponentScoreNow.text = "0";

        scoreAnimator.SetTrigger("Reset");

        // A secondGameId of -1 means the last round has no second game yet. When it has one, the
        // last round is used if the current player played that second game or the challenge is
        // finished or reviewed. Otherwise the round before it is used, if there is one: in the
        // first round the score stays 0 - 0.
        if (c != null){

            Debug.LogError("Score de la manche précédente : " + c.userScore.ToString() + " - " + c.opponentScore.ToString());

            challenge = c;

            // If a round is ongoing
            if (c.GetLastRound().secondGameId != -1)
            {

                // If the round is finished, display the last round score. If not, display the precedent one (or 0/0 if it's the first round). Do the same if the challenge is finished.
                if (c.GetLastRound().secondGame.playerId == LoginController.Instance.CurrentPlayer.id || c.challengeStatusId == "finished" || c.challengeStatusId == "reviewed")
                {
                    SetScoreWithRound(c, c.GetLastRound());
                }
                else if (c.GetPrecedentRound() != null)
                {
                    SetScoreWithRound(c, c.GetPrecedentRound());
                }
            }
            else if (c.GetPrecedentRound() != null && c.GetPrecedentRound().secondGame.playerId != LoginController.Instance.CurrentPlayer.id)
            {
                SetScoreWithRound(c, c.GetPrecedentRound());
            } else
            {
                // With no round to roll back, the challenge totals are shown as they stand.
                userScore.text = c.userScore.ToString();
                opponentScore.text = c.opponentScore.ToString();
            }
        }
        
		
	}

    // Set the scores, depending on the round
    private void SetScoreWithRound(Challenge c, Round r){

        // The totals in c already include round r. Taking 1 from the round winner shows the score
        // before that round, which UpdateDisplay later animates. With totals 3 - 2 and the
        // player's first game at 120 against 90, this shows 2 - 2. A tie takes nothing away.
        if (r.firstGame.playerId == LoginController.Instance.CurrentPlayer.id)
        {
            if (r.firstGame.score > r.secondGame.score)
            {

                userScore.text = (c.userScore - 1).ToString();
                opponentScore.text = c.opponentScore.ToString();

            }
            else if (r.firstGame.score < r.secondGame.score)
            {

                userScore.text = c.userScore.ToString();
                opponentScore.text = (c.opponentScore - 1).ToString();

            }
            else
            {

                userScore.text = c.userScore.ToString();
                opponentScore.text = c.opponentScore.ToString();

            }
        }
        else
        {
            // Here the first game is the opponent's, so a higher first score is the opponent's
            // point.
            if (r.firstGame.score > r.secondGame.score)
            {

                userScore.text = c.userScore.ToString();
                opponentScore.text = (c.opponentScore - 1).ToString();

            }
            else if (r.firstGame.score < r.secondGame.score)
            {

				userScore.text = (c.userScore - 1).ToString();
				opponentScore.text = c.opponentScore.ToString();

			}
			else 
			{
				
				userScore.text = c.userScore.ToString();
				opponentScore.text = c.opponentScore.ToString();

			}
        }
    }

    // Coroutine used to update the display
    private IEnumerator UpdateDisplay(GameParams gp)
    {

        // The stored challenge is replaced by gp.challenge before the null check.
        challenge = gp.challenge;

        // If the challenge exists
        if (challenge != null){

            // Picks the round the same way SetInitialScores does, so the animation starts from the
            // score that was shown there.
            if (challenge.GetLastRound().secondGameId != -1)
            {

                // If the round is finished, display the last round score. If not, display the precedent one. If the challenge is finished, display the last round score
                if (challenge.GetLastRound().secondGame.playerId == LoginController.Instance.CurrentPlayer.id || challenge.challengeStatusId == "finished" || challenge.challengeStatusId == "reviewed")
                {
                    UpdateScore(challenge.GetLastRound());
                }
                else if (challenge.GetPrecedentRound() != null)
                {
                    UpdateScore(challenge.GetPrecedentRound());
                }
            }
            else if (challenge.GetPrecedentRound() != null && challenge.GetPrecedentRound().secondGame.playerId != LoginController.Instance.CurrentPlayer.id)
            {
                UpdateScore(challenge.GetPrecedentRound());
            }

            // Wait for the animation to end, and then trigger the OnChallengeScoreDisplayed event
            yield return new WaitForSeconds(1f);

        }
        // Listeners are told in every case. With no challenge they are told at once, without the
        // one-second wait.
        if (OnChallengeScoreDisplayed != null)
        {
            OnChallengeScoreDisplayed();
        }

    }

    // Setting the score, in order to be able to update it
    private void UpdateScore(Round r)
    {

        // Writes the pre-round score to the old texts and the new total only to the winner's "New"
        // text, then animates that side. With totals 3 - 2 and the player winning the round, the
        // old texts show 2 - 2 and UserTextNew shows 3. A tie sets no "New" text and plays neither
        // sound nor animation.
        if (r.firstGame.playerId == LoginController.Instance.CurrentPlayer.id)
        {
            if (r.firstGame.score > r.secondGame.score)
            {

                Debug.Log("CASE 1 : You played the first game, and the opponent didn't beat you (" + r.firstGame.score + " > " + r.secondGame.score + ")");
                userScore.text = (challenge.userScore - 1).ToString();
                opponentScore.text = challenge.opponentScore.ToString();

                userScoreNow.text = challenge.userScore.ToString();
                ScoreAnimation(true);

            }
            else if (r.firstGame.score < r.secondGame.score)
            {

                Debug.Log("CASE 2 : You played the first game, and the opponent beat you (" + r.firstGame.score + " < " + r.secondGame.score + ")");
                userScore.text = challenge.userScore.ToString();
                opponentScore.text = (challenge.opponentScore - 1).ToString();

                opponentScoreNow.text = challenge.opponentScore.ToString();
                ScoreAnimation(false);

            }
            else
            {

                userScore.text = challenge.userScore.ToString();
                opponentScore.text = challenge.opponentScore.ToString();

            }
        }
        else
        {
            if (r.firstGame.score > r.secondGame.score)
            {
                Debug.Log("CASE 3 : You played the second game, and you didn't beat the opponent (" + r.firstGame.score + " > " + r.secondGame.score + ")");
                userScore.text = challenge.userScore.ToString();
                opponentScore.text = (challenge.opponentScore - 1).ToString();

                opponentScoreNow.text = challenge.opponentScore.ToString();
                ScoreAnimation(false);


            }
            else if (r.firstGame.score < r.secondGame.score)
            {

                Debug.Log("CASE 4 : You played the second game, and you beat the opponent (" + r.firstGame.score + " < " + r.secondGame.score + ")");
                userScore.text = (challenge.userScore - 1).ToString();
                opponentScore.text = challenge.opponentScore.ToString();

                userScoreNow.text = challenge.userScore.ToString();
                ScoreAnimation(true);


            }
            else
            {

                userScore.text = challenge.userScore.ToString();
                opponentScore.text = challenge.opponentScore.ToString();

            }
        }

    }

    // Launch the score animation
    private void ScoreAnimation(bool isUser)
    {

        // The sound plays once for each animated score change.
        EventManager.Instance.TriggerPlaySoundEffect("maj_score");

        if (isUser)
        {

            scoreAnimator.SetTrigger("AnimateUser");

        }
        else
        {

            scoreAnimator.SetTrigger("AnimateOpponent");

        }
    }

    /// <summary>
    /// The event is static, so without this it would keep a reference to the destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        NewGameRecapController.OnDisplayChallengeScoreLine -= HandleOnDisplayChallengeScoreLine;
    }
}
