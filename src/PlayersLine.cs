/*
 * Shows the current user and the opponent side by side for a match: names, avatars with a result
 * state, Facebook frames and per-round emoticons. Awake caches child objects by fixed hierarchy
 * paths and subscribes to Facebook profile-picture loads; OnDestroy unsubscribes. Assigning Params
 * stores the game params and refreshes both the player line and the emoticons. OnEnable pulls
 * params from GamesManager.CurrentGameParams and, if launchAnimationOnEnable is set, starts the
 * versus coroutine. That coroutine re-reads the params, fires the Animator trigger, and shows the
 * emoticons 0.75 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DataStructs = Obtebex.DataStructs;

public class PlayersLine : MonoBehaviour
{
    /// <summary>
    /// Signature of the static event raised when the versus animation ends; it carries no data.
    /// </summary>
    public delegate void VersusPlayerAnimationEnd();

    /// <summary>
    /// Static, so a subscriber hears the end of the animation from any PlayersLine instance. It is
    /// raised only by VersusAnimationEnd.
    /// </summary>
    public static event VersusPlayerAnimationEnd OnVersusPlayerAnimationEnd;

    private Image userAvatar;
    private Image opponentAvatar;

	private Image userFacebookFrame;
	private Image opponentFacebookFrame;

    private Text userName;
    private Text opponentName;

    private Text versus;

    private GameObject userEmoticonBackground;
    private GameObject opponentEmoticonBackground;

    private GameObject userEmoticon;
    private GameObject opponentEmoticon;

    private Animator anim;

    /// <summary>
    /// Source for the opponent info and the emoticons. It is replaced by the Params setter and
    /// again by VersusAnim, which copies GamesManager.CurrentGameParams even when that is null.
    /// </summary>
    private DataStructs.GameParams gameParams;

	/// <summary>
	/// When false, enabling the object only refreshes the line, and PlayVersusAnimation must be
	/// called separately to run the animation.
	/// </summary>
	public bool launchAnimationOnEnable = true;

    /// <summary>
    /// Write-only property. Assigning it redraws names, avatars and emoticons in one step.
    /// </summary>
    public DataStructs.GameParams Params 
    { 
        set
        {
            gameParams = value;
            SetPlayersLine();
            DisplayEmoticons();
        }
    }


    /// <summary>
    /// transform.Find returns null when a child path does not match the hierarchy, so renaming any
    /// of these children makes the chained GetComponent or gameObject access throw.
    /// </summary>
    void Awake()
    {
        anim = GetComponent<Animator>();

        // Avatars
        userAvatar = transform.Find("Avatars/UserAvatar/AvatarPlayersLine/ImageMask/Avatar").GetComponent<Image>();
        opponentAvatar = transform.Find("Avatars/OpponentAvatar/AvatarPlayersLine/ImageMask/Avatar").GetComponent<Image>();

		// Facebook frames
		userFacebookFrame = transform.Find("Avatars/UserAvatar/AvatarPlayersLine/ImageMask/FacebookImageFrame").GetComponent<Image>();
		opponentFacebookFrame = transform.Find("Avatars/OpponentAvatar/AvatarPlayersLine/ImageMask/FacebookImageFrame").GetComponent<Image>();

        // Names
        userName = transform.Find("Names/UserName").GetComponent<Text>();
        opponentName = transform.Find("Names/OpponentName").GetComponent<Text>();

        // Emoticons
        userEmoticonBackground = transform.Find("UserEmoticonBackground").gameObject;
        opponentEmoticonBackground = transform.Find("OpponentEmoticonBackground").gameObject;

        userEmoticon = transform.Find("UserEmoticonBackground/Emoticon").gameObject;
        opponentEmoticon = transform.Find("OpponentEmoticonBackground/Emoticon").gameObject;

        // Versus
        versus = transform.Find("Avatars/VS/Text").GetComponent<Text>();

        // Shows the placeholder names before any params arrive, so the line reads as waiting until
        // SetPlayersLine fills it in.
        SetStrings();

        // Emoticons and Facebook frames start hidden; DisplayEmoticons and SetPlayersLine turn
        // them on only when the data supports it.
        userEmoticonBackground.SetActive(false);
        opponentEmoticonBackground.SetActive(false);

		userFacebookFrame.enabled = false;
		opponentFacebookFrame.enabled = false;

		// Stays subscribed for the object's whole lifetime, including while inactive, so a picture
		// that finishes loading later still reaches the opponent avatar.
		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
    }

    /// <summary>
    /// Resets both names to the localized placeholder and sets the VS label. SetPlayersLine calls
    /// it first, so a missing player or opponent keeps the placeholder name.
    /// </summary>
    private void SetStrings()
    {
        userName.text = TextManager._GetText("En attente", "Nom de joueur");
        opponentName.text = TextManager._GetText("En attente", "Nom de joueur");

        versus.text = TextManager._GetText("VS", "Symbole signifiant 'versus' lors de l'affrontement entre deux joueurs");
    }

	/// <summary>
	/// Applies a loaded Facebook picture only when its id equals the opponent's avatarValue; the
	/// user's own picture and any other ids are ignored. The sprite covers the whole texture, with
	/// its pivot at the bottom-left corner and 100 pixels per unit.
	/// </summary>
	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		if(gameParams != null && gameParams.opponent != null)
		{
			if(string.Compare(facebookId, gameParams.opponent.avatarValue) == 0)
			{
                Sprite avatarSprite = Sprite.Create(avatarTexture, new Rect(0.0f, 0.0f, avatarTexture.width, avatarTexture.height), new Vector2(0f, 0f), 100f);
				opponentAvatar.sprite = avatarSprite;
			}
		}
	}

	void OnDestroy()
	{
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

    /// <summary>
    /// Assigning Params already runs SetPlayersLine and DisplayEmoticons. SetPlayersLine then runs
    /// again unconditionally, so the user's info is refreshed even when there are no current
    /// params.
    /// </summary>
    void OnEnable()
    {
        if(GamesManager.CurrentGameParams != null)
        {
            Params = GamesManager.CurrentGameParams;
        }

        SetPlayersLine();

		if(launchAnimationOnEnable)
		{
			PlayVersusAnimation();
		}
    }

    /// <summary>
    /// First derives the avatar result states from the shown round, then writes the user's info and
    /// the opponent's info.
    /// </summary>
    private void SetPlayersLine()
    {
		SetStrings();

		// Retrieve results state
		string userResultAvatarState = "wait";
		string opponentResultAvatarState = "wait";
		
		if(GamesManager.CurrentGameParams != null && GamesManager.CurrentGameParams.challenge != null)
		{
			DataStructs.Round round = null;
			bool roundNeedsToBeRestarted = false;
			
			// After a recap the previous round's outcome is shown; otherwise the last round's
			// outcome is shown.
			if(GamesManager.Instance.ShouldStartGameAfterRecap)
			{
                round = gameParams.challenge.GetPrecedentRound();
			}
			else
			{
				round = GamesManager.CurrentGameParams.challenge.GetLastRound();
				
				// If the current player played the last round's second game and that round's theme
				// differs from the current game theme, the results are not shown and both states
				// stay "wait".
				if(round.secondGame != null && round.secondGame.playerId == LoginController.Instance.CurrentPlayer.id && round.GetTheme() != GamesManager.CurrentGameParams.theme)
				{
					roundNeedsToBeRestarted = true;
				}
			}
			
			// Example: first game 1200 points, second game 900, and the first game belongs to the
			// current player; the user gets "win" and the opponent gets "loose". With the scores
			// swapped, the second branch assigns the same states, based on who played the second
			// game.
			if(round.secondGameId != -1 && !roundNeedsToBeRestarted)
			{
				if(round.firstGame.score > round.secondGame.score)
				{
					if(round.firstGame.playerId == LoginController.Instance.CurrentPlayer.id)
					{
						userResultAvatarState = "win";
						opponentResultAvatarState = "loose";
					}
					else
					{
						userResultAvatarState = "loose";
						opponentResultAvatarState = "win";
					}
				}
				else if(round.secondGame.score > round.firstGame.score)
				{
					if(round.secondGame.playerId == LoginController.Instance.CurrentPlayer.id)
					{
						userResultAvatarState = "win";
						opponentResultAvatarState = "loose";
					}
					else
					{
						userResultAvatarState = "loose";
						opponentResultAvatarState = "win";
					}
					
				}
			}
		}

        // Player info
		if (LoginController.Instance != null && LoginController.Instance.CurrentPlayer != null)
        {
            userName.text = LoginController.Instance.CurrentPlayer.pseudo;
			// AvatarsManager receives the target Image together with the result state, and its
			// returned sprite is assigned to that Image.
			userAvatar.sprite = AvatarsManager.Instance.GetAvatar(LoginController.Instance.CurrentPlayer.avatarType, LoginController.Instance.CurrentPlayer.avatarValue, userAvatar, userResultAvatarState);
			// The frame is shown only when the avatar type string contains "facebook"; any other
			// type hides it again, so reused lines don't keep a stale frame.
			if(LoginController.Instance.CurrentPlayer.avatarType.Contains("facebook"))
			{
				userFacebookFrame.enabled = true;
			}
			else
			{
				userFacebookFrame.enabled = false;
			}
        }

        // Opponent info
        if (gameParams != null && gameParams.opponent != null)
        {
            opponentName.text = gameParams.opponent.pseudo;
			opponentAvatar.sprite = AvatarsManager.Instance.GetAvatar(gameParams.opponent.avatarType, gameParams.opponent.avatarValue, opponentAvatar, opponentResultAvatarState);
			if(gameParams.opponent.avatarType.Contains("facebook"))
			{
				opponentFacebookFrame.enabled = true;
			}
			else
			{
				opponentFacebookFrame.enabled = false;
			}
        }
        else
        {
            opponentName.text = TextManager._GetText("En attente", "Nom de joueur");

            if (opponentAvatar.sprite != null)
            {
				opponentAvatar.sprite = AvatarsManager.Instance.GetPlaceholderAvatar();
            }

			AvatarsManager.Instance.DisableAnimatedAvatar(opponentAvatar);

			opponentFacebookFrame.enabled = false;
        }
    }

    /// <summary>
    /// Chooses the same round as SetPlayersLine, hides all emoticons, then re-enables only those
    /// with a nonzero emotionId. It does this only when the round's theme id equals the game theme
    /// id.
    /// </summary>
    private void DisplayEmoticons()
    {
        if (gameParams != null && gameParams.challenge != null)
        {
			DataStructs.Round shownRound = new DataStructs.Round ();
			if (GamesManager.Instance.ShouldStartGameAfterRecap) {
                shownRound = gameParams.challenge.GetPrecedentRound();
			} else {
				shownRound = gameParams.challenge.GetLastRound();
			}
			
			DataStructs.Theme roundTheme = shownRound.GetTheme();

            Debug.Log("Theme : " + gameParams.challenge.GetLastRound().GetTheme());

            // We hide the emoticons
            userEmoticon.GetComponent<Image>().enabled = false;
            userEmoticonBackground.SetActive(false);
            userEmoticon.GetComponent<Animator>().enabled = false;

            opponentEmoticon.GetComponent<Image>().enabled = false;
            opponentEmoticonBackground.SetActive(false);
            opponentEmoticon.GetComponent<Animator>().enabled = false;

            // If the theme of the round is the theme of the game, we want to show the emoticons
            if(gameParams != null && roundTheme != null && roundTheme.id == gameParams.theme.id)
            {
				// Slot mapping: if the user played the first game, the first game's emotion goes
				// to the user slot and the second game's to the opponent slot. If the opponent
				// played first, the mapping flips. If neither id matches, nothing is shown.
				if (shownRound.firstGame.playerId == LoginController.Instance.CurrentPlayer.id)
                {
					if (shownRound.firstGame.emotionId != 0)
                    {
                        Emoticons userEmoticonComponent = userEmoticon.GetComponent<Emoticons>();
						userEmoticonComponent.SetEmoticonStateById(shownRound.firstGame.emotionId);
                        Image imageComponent = userEmoticon.GetComponent<Image>();
                        imageComponent.enabled = true;
                        userEmoticonBackground.SetActive(true);
                        Animator animator = userEmoticon.GetComponent<Animator>();
                        animator.enabled = true;
                    }

					// A secondGameId of -1 marks the second game as unplayed. It is checked first,
					// so secondGame is only read once that game exists.
					if (shownRound.secondGameId != -1 && shownRound.secondGame.emotionId != 0)
                    {
                        Emoticons opponentEmoticonComponent = opponentEmoticon.GetComponent<Emoticons>();
						opponentEmoticonComponent.SetEmoticonStateById(shownRound.secondGame.emotionId);
                        Image imageComponent = opponentEmoticon.GetComponent<Image>();
                        imageComponent.enabled = true;
                        opponentEmoticonBackground.SetActive(true);
                        Animator animator = opponentEmoticon.GetComponent<Animator>();
                        animator.enabled = true;
                    }
                }
				else if (shownRound.firstGame.playerId == gameParams.opponent.id)
                {
					if (shownRound.firstGame.emotionId != 0)
                    {
                        Emoticons opponentEmoticonComponent = opponentEmoticon.GetComponent<Emoticons>();
						opponentEmoticonComponent.SetEmoticonStateById(shownRound.firstGame.emotionId);
                        Image imageComponent = opponentEmoticon.GetComponent<Image>();
                        imageComponent.enabled = true;
                        opponentEmoticonBackground.SetActive(true);
                        Animator animator = opponentEmoticon.GetComponent<Animator>();
                        animator.enabled = true;
                    }

					if (shownRound.secondGameId != -1 && shownRound.secondGame.emotionId != 0)
                    {
                        Emoticons userEmoticonComponent = userEmoticon.GetComponent<Emoticons>();
						userEmoticonComponent.SetEmoticonStateById(shownRound.secondGame.emotionId);
                        Image imageComponent = userEmoticon.GetComponent<Image>();
                        imageComponent.enabled = true;
                        userEmoticonBackground.SetActive(true);
                        Animator animator = userEmoticon.GetComponent<Animator>();
                        animator.enabled = true;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Hides only the two emoticon backgrounds; the images and animators keep their state until
    /// DisplayEmoticons runs again.
    /// </summary>
    public void OnExit()
    {
        userEmoticonBackground.SetActive(false);
        opponentEmoticonBackground.SetActive(false);
    }

    /// <summary>
    /// Unity cannot start a coroutine on an inactive GameObject, so the object is activated before
    /// StartCoroutine.
    /// </summary>
    public void PlayVersusAnimation()
    {
        // Our container must be enabled for our code to be executed
        gameObject.SetActive(true);

        StartCoroutine(VersusAnim());
    }

    /// <summary>
    /// Fetches the Animator again if Awake has not cached it. It refreshes the line from the
    /// current game params and fires the "VersusAnimation" trigger. It then waits 0.75 seconds of
    /// scaled time before showing the emoticons.
    /// </summary>
    IEnumerator VersusAnim()
    {
        if(anim == null)
        {
            anim = GetComponent<Animator>();
        }

        gameParams = GamesManager.CurrentGameParams;
        SetPlayersLine();
		anim.enabled = true;
        anim.SetTrigger("VersusAnimation");

        yield return new WaitForSeconds(0.75f);

        DisplayEmoticons();
    }

    /// <summary>
    /// Plays the "apparition_avatars" sound effect through EventManager.
    /// </summary>
    void PlayAvatarsPopSound()
    {
        EventManager.Instance.TriggerPlaySoundEffect("apparition_avatars");
    }

    /// <summary>
    /// The null check makes a run with no subscribers a no-op instead of throwing.
    /// </summary>
    void VersusAnimationEnd()
    {
        if (OnVersusPlayerAnimationEnd != null)
        {
            OnVersusPlayerAnimationEnd();
        }
    }
}
