/*
 * Displays a Facebook friend with an invite button that raises OnInviteFacebookFriend with the
 * friend's Facebook id. The avatar is requested by that id, and a later
 * OnFacebookFriendProfilePictureLoaded for the same id replaces it with a sprite built from the
 * loaded texture. Awake caches the children and subscribes, so it must run before Model is set,
 * since the Model setter calls UpdateDisplay.
 */
using UnityEngine;
using Obtebex;
using Facebook;
using Obtebex.DataStructs;
using UnityEngine.Events;
using UnityEngine.UI;

public class InviteFacebookFriendButton : GenericDisplay<FacebookFriend>
{
	public delegate void InviteFacebookFriend(string FacebookId);
	public static event InviteFacebookFriend OnInviteFacebookFriend;

	Text friendName;
	Button askButton;
	Image friendAvatar;
	Image facebookImageFrame;

	void Awake()
	{
		friendName = transform.FindChild ("FriendName").GetComponent<Text> ();
		askButton = transform.FindChild ("ButtonAsk").GetComponent<Button>();
		friendAvatar = transform.FindChild ("AvatarCanvas/ImageMask/Avatar").GetComponent<Image> ();
		facebookImageFrame = transform.FindChild ("AvatarCanvas/ImageMask/FacebookImageFrame").GetComponent<Image> ();

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}
	void OnDestroy()
	{
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		// The friend's id is compared with the event's id string.
		if (string.Compare(facebookId, Model.id) == 0)
		{
			// Whole texture, bottom-left pivot, 100 pixels per unit: a 100x100 picture spans one
			// unit.
			Sprite sprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
			friendAvatar.sprite = sprite;	
		}		
	}

	public override void UpdateDisplay()
	{
		friendName.text = Model.name;

		// Clearing first keeps a single listener after Model is reassigned.
		askButton.onClick.RemoveAllListeners();
		askButton.onClick.AddListener(delegate {
			OnInviteFacebookFriend(Model.id);
		});

		// The avatar is always requested as a Facebook picture keyed by the id, which is
		// why the frame is always enabled.
		friendAvatar.sprite = AvatarsManager.Instance.GetAvatar("facebook", Model.id, friendAvatar);

		facebookImageFrame.enabled = true;										
	}
}
