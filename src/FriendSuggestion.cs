/*
 * Shows a suggested player with a pseudo, an avatar and a Facebook frame, and raises
 * OnChallengeButtonClicked with that player from either the challenge button or the row's own
 * button. Awake caches the children and subscribes to Facebook picture loads before Model is set,
 * and later pictures whose id matches the player's avatarValue replace the avatar.
 */
using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;

public class FriendSuggestion : GenericDisplay<Player>
{
	public delegate void NewFriendChallenge(Player player);
	public static event NewFriendChallenge OnChallengeButtonClicked;

	Button challengeButton;
	private Button largeButton;
	Image avatar;
	Image facebookImageFrame;
	Text friendName;
	

	void Awake ()
	{
		challengeButton = transform.FindChild ("ChallengeButton").GetComponent<Button>();
		avatar = transform.FindChild ("AvatarCanvas/ImageMask/Avatar").GetComponent<Image>();
		facebookImageFrame = transform.FindChild ("AvatarCanvas/ImageMask/FacebookImageFrame").GetComponent<Image>();
		friendName = transform.FindChild ("FriendName").GetComponent<Text>();
		largeButton = GetComponent<Button>();

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}

	void OnDestroy ()
	{
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		if (Model != null && string.Compare(facebookId, Model.avatarValue) == 0)
		{
			// Whole texture, bottom-left pivot, 100 pixels per unit.
			Sprite sprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
			avatar.sprite = sprite;	
		}		
	}

	public override void UpdateDisplay()
	{
		friendName.text = Model.pseudo;
		// Both buttons are cleared and given the same handler, so the row and its challenge button
		// act the same and never stack listeners when Model is reassigned.
		challengeButton.onClick.RemoveAllListeners ();
		challengeButton.onClick.AddListener (delegate {
			if (OnChallengeButtonClicked != null)
			{
				OnChallengeButtonClicked(Model);
			}
		});

		largeButton.onClick.RemoveAllListeners();
		largeButton.onClick.AddListener(delegate() {
			if (OnChallengeButtonClicked != null)
			{
				OnChallengeButtonClicked(Model);
			}
		});
		avatar.sprite = AvatarsManager.Instance.GetAvatar(Model.avatarType, Model.avatarValue, avatar, Model);
		if(Model.avatarType.Contains("facebook"))
		{
			facebookImageFrame.enabled = true;
		}
		else
		{
			facebookImageFrame.enabled = false;
		}
		// The challenge label is localized again each time a model is shown.
		challengeButton.transform.FindChild("Text").GetComponent<Text>().text = TextManager._GetText("Défier", "Bouton permettant de défier un adversaire");
	}
}
