/*
 * Shows a challenge that waits on the opponent. It displays the scores as "user : opponent", a
 * waiting label with the opponent's name, and both avatars, each with a Facebook frame when the
 * avatar type contains "facebook". Its button raises the static OnShowChallengeSummary event with
 * the current Model. Once FacebookManager reports a loaded friend picture whose id equals the
 * opponent's avatarValue, that picture replaces the opponent avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;
using System;

public class WaitingChallenge : GenericDisplay<Challenge>
{
    Text scores;
    Text waitingText;

    Image myAvatar;
    Image opponentAvatar;
    Image playerFacebookImageFrame;
    Image opponentFacebookImageFrame;
    Text opponentName;
    Button button;

    public delegate void ShowChallengeSummary(Challenge c);
    public static event ShowChallengeSummary OnShowChallengeSummary;

    void Awake()
    {
        scores = transform.FindChild("Scores").GetComponent<Text>();

        myAvatar = transform.FindChild("PlayerCanvas/ImageMask/Avatar").GetComponent<Image>();
        playerFacebookImageFrame = transform.FindChild("PlayerCanvas/ImageMask/FacebookImageFrame").GetComponent<Image>();

        opponentAvatar = transform.FindChild("OpponentCanvas/ImageMask/Avatar").GetComponent<Image>();
        opponentFacebookImageFrame = transform.FindChild("OpponentCanvas/ImageMask/FacebookImageFrame").GetComponent<Image>();
        opponentName = transform.FindChild("Text/OpponentName").GetComponent<Text>();

        button = GetComponent<Button>();
        waitingText = transform.FindChild("Text/WaitingText").GetComponent<Text>();

        // OnDestroy removes this static event handler so destroyed rows are not called back.
        FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
    }

    void OnDestroy()
    {
        FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
    }

    void HandleOnFacebookFriendProfilePictureLoaded(string facebookId, Texture2D avatarTexture)
    {
        // Checks Model and opponent first because a picture can arrive while no challenge is
        // assigned.
        if (Model != null && Model.opponent != null && string.Compare(facebookId, Model.opponent.avatarValue) == 0)
        {
            Sprite realAvatarSprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0));
            opponentAvatar.sprite = realAvatarSprite;
        }
    }
	
	public override void UpdateDisplay ()
	{
        // For example, scores of 3 and 5 display as "3 : 5".
        scores.text = Model.userScore + " : " + Model.opponentScore;
        waitingText.text = TextManager._GetText("En attente", "En attente de l'adversaire");
        opponentName.text = TextManager._GetTextWithParams("de {0}", "En attente de l'adversaire (nom de l'adversaire après le 'de')", Model.opponent.pseudo);
        opponentAvatar.sprite = AvatarsManager.Instance.GetAvatar(Model.opponent.avatarType, Model.opponent.avatarValue, opponentAvatar, Model.opponent);
        if (Model.opponent.avatarType.Contains("facebook")) {
            opponentFacebookImageFrame.enabled = true;
        }
        else {
            opponentFacebookImageFrame.enabled = false;
        }

        // The player's own avatar and frame come from the logged-in player, not from the
        // challenge.
        myAvatar.sprite = AvatarsManager.Instance.GetPlayerAvatar(myAvatar, true);
        if (LoginController.Instance.CurrentPlayer.avatarType.Contains("facebook")) {
            playerFacebookImageFrame.enabled = true;
        }
        else {
            playerFacebookImageFrame.enabled = false;
        }

        // Cleared before adding so repeated updates keep one handler per click.
        button.onClick.RemoveAllListeners();
        // Model is read at click time, so the event carries the challenge held then.
        button.onClick.AddListener(delegate {
            if (OnShowChallengeSummary != null)
                OnShowChallengeSummary(Model);
        });
	}
}
