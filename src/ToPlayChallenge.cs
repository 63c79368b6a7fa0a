/*
 * Shows one challenge the player can play: the opponent's name and avatar, a Facebook frame when
 * the avatar type contains "facebook", and a button label chosen from the challenge status. Both
 * the small button and the whole row raise the static OnChallengeClicked event with the current
 * Model. When FacebookManager reports a loaded friend picture whose id equals the opponent's
 * avatarValue, that texture replaces the avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;

public class ToPlayChallenge : GenericDisplay<Challenge>
{
    Text opponentName;
    Button largeButton;
    Button challengeButton;
    Text challengeButtonText;

    Image avatar;
    Image facebookImageFrame;

    public delegate void ChallengeClicked(Challenge c);
    public static event ChallengeClicked OnChallengeClicked;

    void Awake()
    {
        opponentName = transform.FindChild("OpponentName").GetComponent<Text>();
        challengeButton = transform.FindChild("ChallengeButton").GetComponent<Button>();
        challengeButtonText = challengeButton.GetComponentInChildren<Text>();
        largeButton = GetComponent<Button>();

        avatar = transform.FindChild("AvatarCanvas/ImageMask/Avatar").GetComponent<Image>();
        facebookImageFrame =  transform.FindChild("AvatarCanvas/ImageMask/FacebookImageFrame").GetComponent<Image>();

        // Static event subscription; OnDestroy removes it so destroyed rows are not called back.
        FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
    }

    void OnDestroy()
    {
        FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
    }

    void HandleOnFacebookFriendProfilePictureLoaded(string facebookId, Texture2D avatarTexture)
    {
        if (Model != null && Model.opponent != null && string.Compare(facebookId, Model.opponent.avatarValue) == 0)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite realAvatarSprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0));
            avatar.sprite = realAvatarSprite;
        }
    }
	
	public override void UpdateDisplay ()
	{
        opponentName.text = Model.opponent.pseudo;
        challengeButtonText.text = GetChallengeButtonText(Model.challengeStatusId); 
        avatar.sprite = AvatarsManager.Instance.GetAvatar(Model.opponent.avatarType, Model.opponent.avatarValue, avatar, Model.opponent);

        if (Model.opponent.avatarType.Contains("facebook")) {
            facebookImageFrame.enabled = true;
        }
        else {
            facebookImageFrame.enabled = false;
        }

        // Listeners are cleared first so that calling UpdateDisplay again does not add a second
        // handler and fire the event twice per click.
        challengeButton.onClick.RemoveAllListeners();
        // The delegate reads Model when clicked, so it sends whatever challenge the row holds at
        // that moment.
        challengeButton.onClick.AddListener(delegate {
            if (OnChallengeClicked != null)
                OnChallengeClicked(Model);
        });
        largeButton.onClick.RemoveAllListeners();
        largeButton.onClick.AddListener(delegate {
            if (OnChallengeClicked != null)
                OnChallengeClicked(Model);
        });
	}

    string GetChallengeButtonText(string challengeStatus)
    {
        // "accepted" and "waiting" give the same play label, "finished" gives the finish label,
        // and any other status, null included, falls to the N/A label.
        switch (challengeStatus)
        {
            case "accepted":
                return TextManager._GetText("Jouer", "Bouton de défi");
            case "waiting":
                return TextManager._GetText("Jouer", "Bouton de défi");
            case "finished":
                return TextManager._GetText("Terminer", "Bouton de défi (Terminer un défi)");
            default:
                return TextManager._GetText("N/A", "Bouton de défi");
        }
    }
}
