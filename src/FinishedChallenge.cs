/*
 * Shows one finished challenge as a row: both scores, the opponent's name, a won or lost icon, and
 * both avatars, each with a Facebook frame that is shown when its avatar type contains "facebook".
 * Awake caches the child components and must run before Model is assigned, because the base Model
 * setter calls UpdateDisplay. Clicking the row raises OnShowChallengeSummary with the current
 * Model, and a later Facebook picture that matches the opponent replaces the opponent avatar.
 */
using UnityEngine;
using Obtebex.DataStructs;
using Obtebex;
using System;
using UnityEngine.UI;


public class FinishedChallenge : GenericDisplay<Obtebex.DataStructs.Challenge>
{
	public Sprite wonIcon;
	public Sprite lostIcon;

	public delegate void ShowChallengeSummary(Challenge c);
	public static event ShowChallengeSummary OnShowChallengeSummary;

	Text scores;
	Image avatar;
	Image opponentAvatar;
	Image playerFacebookImageFrame;
	Image opponentFacebookImageFrame;
	Image resultIcon;
	Text opponentName;
	Button button;

	/// PRIVATE FUNCTIONS ///
	void Awake()
	{
		scores = transform.FindChild ("Scores").GetComponent<Text> ();
		avatar = transform.FindChild ("PlayerCanvas/ImageMask/Avatar").GetComponent<Image> ();
		playerFacebookImageFrame = transform.FindChild ("PlayerCanvas/ImageMask/FacebookImageFrame").GetComponent<Image> ();
		opponentAvatar = transform.FindChild ("OpponentCanvas/ImageMask/Avatar").GetComponent<Image> ();
		opponentFacebookImageFrame = transform.FindChild ("OpponentCanvas/ImageMask/FacebookImageFrame").GetComponent<Image> ();
		resultIcon = transform.FindChild ("ResultIcon").GetComponent<Image> ();
		opponentName = transform.FindChild ("Text/OpponentName").GetComponent<Text> ();
		button = GetComponent<Button> ();

		transform.FindChild ("Text/Contre").GetComponent<Text> ().text = TextManager._GetText ("Contre", "Bouton défi terminé");

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}

	void OnDestroy ()
	{
		// The events are static, so they would keep calling into this destroyed row unless
		// detached here.
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;

		AvatarsManager.OnAvatarImageLoaded -= HandleOnAvatarImageLoaded;
	}

	void HandleOnAvatarImageLoaded (string avatarValue, Sprite img)
	{
		// The opponent and the current player are checked independently, so if both share one
		// avatarValue, both images receive the sprite.
		if(Model.opponent.avatarValue == avatarValue)
		{
			opponentAvatar.sprite = img;
		}
		if(LoginController.Instance.CurrentPlayer.avatarValue == avatarValue)
		{
			avatar.sprite = img;
		}
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		if (Model != null && Model.opponent != null && string.Compare(facebookId, Model.opponent.avatarValue) == 0)
		{
			// Builds a sprite from the whole texture with a bottom-left pivot at 100 pixels per
			// unit, so a 200x200 picture becomes a sprite two units wide.
			Sprite sprite = Sprite.Create (avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
			opponentAvatar.sprite = sprite;
		}
	}

	/// OVERRIDE FUNCTIONS ///
	public override void UpdateDisplay()
	{
		scores.text = Model.userScore + " : " + Model.opponentScore;
		opponentName.text = Model.opponent.pseudo;
		// A tie counts as a loss: a score of 3 : 3 fails the strict greater-than test and shows
		// lostIcon.
		resultIcon.sprite = (Model.userScore > Model.opponentScore) ? wonIcon : lostIcon;
		opponentAvatar.sprite = AvatarsManager.Instance.GetAvatar (Model.opponent.avatarType, Model.opponent.avatarValue, opponentAvatar, Model.opponent);
		if(Model.opponent.avatarType.Contains("facebook"))
		{
			opponentFacebookImageFrame.enabled = true;
		}
		else
		{
			opponentFacebookImageFrame.enabled = false;
		}

		avatar.sprite = AvatarsManager.Instance.GetPlayerAvatar(avatar, true);
		if(LoginController.Instance.CurrentPlayer.avatarType.Contains("facebook"))
		{
			playerFacebookImageFrame.enabled = true;
		}
		else
		{
			playerFacebookImageFrame.enabled = false;
		}

		// Clearing first keeps a single listener when Model is reassigned; the delegate reads
		// Model at click time, so it reports the challenge currently shown.
		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (delegate {
			if (OnShowChallengeSummary != null)
			{
				OnShowChallengeSummary(Model);
			}
		});
	}
}
