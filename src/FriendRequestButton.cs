/*
 * Displays one incoming friend request: the friend's pseudo, the avatar, and a Facebook frame when
 * the avatar type contains "facebook". The accept and decline buttons raise the static
 * OnAcceptFriendClicked or OnRefuseFriendClicked with the current Friendship and leave the
 * handling to subscribers. Awake caches the children and subscribes to Facebook picture loads, and
 * it must run before Model is set because assigning Model calls UpdateDisplay. A later picture
 * whose id equals the friend's avatarValue replaces the avatar.
 */
using UnityEngine;
using Obtebex;
using Obtebex.DataStructs;
using UnityEngine.UI;

public class FriendRequestButton : GenericDisplay<Friendship>
{
	public delegate void AcceptFriendClicked(Friendship f);
	public delegate void RefuseFriendClicked(Friendship f);

	public static event AcceptFriendClicked OnAcceptFriendClicked;
	public static event RefuseFriendClicked OnRefuseFriendClicked;

	Text friendName;
	Button acceptButton;
	Button declineButton;
	Image friendAvatar;
	Image facebookImageFrame;

	void Awake()
	{
		friendName = transform.FindChild ("FriendName").GetComponent<Text> ();
		acceptButton = transform.FindChild ("ButtonValidate").GetComponent<Button> ();
		declineButton = transform.FindChild ("ButtonDecline").GetComponent<Button> ();
		friendAvatar = transform.FindChild ("AvatarCanvas/ImageMask/Avatar").GetComponent<Image> ();
		facebookImageFrame = transform.FindChild ("AvatarCanvas/ImageMask/FacebookImageFrame").GetComponent<Image> ();

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}

	void OnDestroy ()
	{
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		// The Model check ignores pictures that arrive before any request has been assigned.
		if (Model != null && string.Compare(facebookId, Model.friend.avatarValue) == 0)
		{
			// Whole texture, bottom-left pivot, 100 pixels per unit: a 100x100 picture spans one
			// unit.
			Sprite sprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
			friendAvatar.sprite = sprite;	
		}		
	}
	
	public override void UpdateDisplay()
	{
		friendName.text = Model.friend.pseudo;
		Debug.Log("friendId : " + Model.friend.id);

		friendAvatar.sprite = AvatarsManager.Instance.GetAvatar(Model.friend.avatarType, Model.friend.avatarValue, friendAvatar, Model.friend);
		if(Model.friend.avatarType.Contains("facebook"))
		{
			facebookImageFrame.enabled = true;
		}
		else
		{
			facebookImageFrame.enabled = false;
		}

		// Clearing before adding keeps one listener per button when Model is reassigned, and each
		// delegate reads Model when clicked.
		acceptButton.onClick.RemoveAllListeners ();
		acceptButton.onClick.AddListener (delegate {
			if (OnAcceptFriendClicked != null)
			{
				OnAcceptFriendClicked(Model);
			}
		});

		declineButton.onClick.RemoveAllListeners ();
		declineButton.onClick.AddListener (delegate {
			if (OnRefuseFriendClicked != null)
			{
				OnRefuseFriendClicked(Model);
			}
		});
	}
}
