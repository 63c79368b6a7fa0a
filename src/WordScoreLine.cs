/*
 * Shows one word row of the end-of-game recap: the word, each side's score, combo multiplier and
 * tries, and a background tinted by row parity. Every property setter stores its value and
 * refreshes the matching widgets right away. While animationStarted is true, Update waits
 * startTime in scaled seconds, then scrolls the recap to this row, reveals it and plays a sound;
 * animateInstant reveals it at once.
 */
using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;

public class WordScoreLine : MonoBehaviour {

	public int UserScore { 
			get{ return userScore; }
			set{ userScore = value; UpdateScore(userScoreDisplay, userScoreBackground, userScore); } 
		}

	public int UserCombos { 
			get{ return userCombos; }
			// The combo display reads the score as it is when combos are set, so the score must be
			// set first; with combos 3 and score 0 the combo is hidden.
			set{ userCombos = value; UpdateCombos(userCombosDisplay, userCombosBackground, userCombos, userScore); } 
		}

	public int OpponentCombos { 
			get{ return opponentCombos; }
			set{ opponentCombos = value; UpdateCombos(opponentCombosDisplay, opponentCombosBackground, opponentCombos, opponentScore); } 
		}
    private int userScore;
    private int userCombos;
    private int opponentCombos;

	public int OpponentScore { 
			get{ return opponentScore; }
			set{ opponentScore = value; UpdateScore(opponentScoreDisplay, opponentScoreBackground, opponentScore); } 
		}

    public int UserTries {
        get { return userTries; }
        set {
            userTries = value;
            UpdateTries(userTriesDisplay, userTries);
        }
    }
    public int OpponentTries {
        get { return opponentTries; }
        set {
            opponentTries = value;
            UpdateTries(opponentTriesDisplay, opponentTries);
        }
    }

    public string Word{
        get { return word; }
        set {
            word = value;
            UpdateWord();
        }
    }

	private int opponentScore;
    private int userTries;
    private int opponentTries;
	private string word;

    public float startTime = 0.5f;
    public float currentTime = 0;
    public bool animationStarted;

	public Color32 oddColor;
	public Color32 evenColor;

    public Sprite foundScoreBackground;
    public Sprite notFoundScoreBackground;

	public bool IsEven {
		get { return isEven; }
		set {
			isEven = value;
			UpdateBackground();
		}
	}

	private Animator animator;

    private Image background;

    private Text userScoreDisplay;
    private Image userScoreBackground;
    private Text opponentScoreDisplay;
    private Image opponentScoreBackground;

    private Text userCombosDisplay;
    private Image userCombosBackground;

    private Text opponentCombosDisplay;
    private Image opponentCombosBackground;

    private Text userTriesDisplay;
    private Text opponentTriesDisplay;

    private Text wordDisplay;

	private bool isEven = true;

	/// <summary>
	/// Widgets are found by child paths under WordScorePanel; IsEven is set last because its
	/// refresh uses the cached background.
	/// </summary>
	void Awake(){
        Transform userScorePanel = transform.FindChild("WordScorePanel/UserScore");
        Transform opponentScorePanel = transform.FindChild("WordScorePanel/OpponentScore");

        userScoreDisplay = userScorePanel.Find("UserScoreImage").GetComponentInChildren<Text>();
        userScoreBackground = userScorePanel.Find("UserScoreImage").GetComponent<Image>();

        opponentScoreDisplay = opponentScorePanel.Find("OpponentScoreImage").GetComponentInChildren<Text>();
        opponentScoreBackground = opponentScorePanel.Find("OpponentScoreImage").GetComponent<Image>();

        wordDisplay = transform.FindChild("WordScorePanel/WordFound").GetComponent<Text>();
        background = GetComponent<Image>();

        userCombosDisplay = userScorePanel.Find("UserCombos").GetComponentInChildren<Text>();
        userCombosBackground = userScorePanel.Find("UserCombos").GetComponent<Image>();

        opponentCombosDisplay = opponentScorePanel.Find("OpponentCombos").GetComponentInChildren<Text>();
        opponentCombosBackground = opponentScorePanel.Find("OpponentCombos").GetComponent<Image>();

        userTriesDisplay = transform.Find("WordScorePanel/UserWordsCount/Text").GetComponentInChildren<Text>();
        opponentTriesDisplay = transform.Find("WordScorePanel/OpponentWordsCount").GetComponentInChildren<Text>();

		animator = transform.GetComponentInChildren<Animator>();
		IsEven = true;
	}

    void UpdateWord()
    {
        wordDisplay.text = word;
    }

	void UpdateScore(Text textDisplay, Image background, int score){
        // A score of exactly 1 gets the singular text, e.g. 1 gives "1 pt" and 2 gives "2 pts".
        if (score == 1)
        {
            textDisplay.text = TextManager._GetTextWithParams("{0} pt", "Point du joueur dans le récap de fin de partie", score.ToString());
        }
        else
        {
            textDisplay.text = TextManager._GetTextWithParams("{0} pts", "Point du joueur dans le récap de fin de partie", score.ToString());
        }

		// Any positive score takes the found sprite; zero or less takes the not-found sprite.
		background.sprite = (score > 0) ? foundScoreBackground : notFoundScoreBackground;
	}

	void UpdateBackground(){
		background.color = (isEven) ? evenColor : oddColor; 
	}

    void UpdateCombos(Text textDisplay, Image background, int comboScore, int score)
    {
        // A multiplier appears only above 1 and only for a word that scored, e.g. combos 3 with
        // score 10 gives "x3".
        if (comboScore > 1 && score > 0)
        {
			textDisplay.text = "x" + comboScore;
        }
        else
        {
            // Otherwise the combo's text, image and object are all switched off.
            textDisplay.enabled = false;
            background.enabled = false;
            background.gameObject.SetActive(false);
            if (textDisplay == opponentCombosDisplay)
            {
                // For the opponent only, the score badge moves to the combo's horizontal position,
                // keeping its own y and z, to fill the space the hidden combo leaves.
                opponentScoreBackground.transform.position = new Vector3(opponentCombosBackground.transform.position.x, opponentScoreBackground.transform.position.y, opponentScoreBackground.transform.position.z);
            }
        }
	}

    void UpdateTries(Text textDisplay, int tries)
    {
        textDisplay.text = tries.ToString();
    }

    public void animateInstant()
    {
        animator.SetBool("isHidden", false);
        // A speed of 1000 makes the reveal animation finish almost immediately.
        animator.speed = 1000.0f;
    }

    void Update(){
        if (animationStarted)
        {
            // Time advances by the recap's speed modifier, so with modifier 1 and startTime 0.5
            // the row appears after half a second.
            currentTime += Time.deltaTime * NewGameRecapController.speedModifier;
            if (currentTime >= startTime)
            {
                // Scrolls the recap to this row's anchored y before revealing it; turning
                // animationStarted off makes the reveal, scroll and sound happen once.
                NewGameRecapController.Instance.ScrollTo((transform as RectTransform).anchoredPosition.y, false);
                animationStarted = false;
                animator.SetBool("isHidden", false);
                EventManager.Instance.TriggerPlaySoundEffect("apparition_mot_avec_score");
            }
        }
    }
}
