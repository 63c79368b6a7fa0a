/*
 * Shows a friend row without the GenericDisplay base: setting Friendship refreshes the name,
 * avatar and Facebook frame and rebinds the row's button. A click raises OnVisitFriendProfile when
 * visitProfileOnClick is set and OnButtonClicked otherwise, passing the Friendship. Awake caches
 * the children and subscribes to Facebook picture loads, so it must run before Friendship is
 * assigned.
 */
using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;

public class ObtebexFriend : MonoBehaviour
{
	public delegate void FriendButtonClicked(Friendship fs);
	public static event FriendButtonClicked OnButtonClicked;

	public delegate void VisitFriendProfile(Friendship fs);
	public static event VisitFriendProfile OnVisitFriendProfile;

	Text friendNameDisplay;
	Button button;
	Image friendAvatar;
	Image facebookImageFrame;

	Friendship friendship;
    public bool visitProfileOnClick;

	public Friendship Friendship
	{
		get
		{
			return friendship;
		}
		set
		{
			friendship = value;
			UpdateComponent();
		}
	}

	void Awake()
	{
		friendNameDisplay = transform.FindChild ("FriendName").GetComponent<Text> ();
		button = GetComponent<Button>();
		friendAvatar = transform.FindChild ("AvatarCanvas/ImageMask/Avatar").GetComponent<Image>();
		facebookImageFrame = transform.FindChild ("AvatarCanvas/ImageMask/FacebookImageFrame").GetComponent<Image> ();

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}

	void OnDestroy ()
	{
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string facebookId, Texture2D avatarTexture)
	{
		// GetComponentsInChildren includes the avatar's own Image, so a count of 1 means no child
		// Image exists; the Facebook picture is applied only then, and only for the matching
		// avatarValue.
		if (string.Compare(facebookId, friendship.friend.avatarValue) == 0 && friendAvatar.GetComponentsInChildren<Image>().Length <= 1)
		{
			Sprite sprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
			friendAvatar.sprite = sprite;	
		}		
	}

	void UpdateComponent()
	{
		friendNameDisplay.text = friendship.friend.pseudo;
		friendAvatar.sprite = AvatarsManager.Instance.GetAvatar(friendship.friend.avatarType, friendship.friend.avatarValue, friendAvatar, friendship.friend);
		if(friendship.friend.avatarType.Contains("facebook"))
		{
			facebookImageFrame.enabled = true;
		}
		else
		{
			facebookImageFrame.enabled = false;
		}

		button.onClick.RemoveAllListeners ();

		// visitProfileOnClick is read only here, so changing it takes effect on the next
		// Friendship assignment.
		if (!visitProfileOnClick)
		{
			button.onClick.AddListener (delegate {
				if (OnButtonClicked != null)
				{
					OnButtonClicked (friendship);
				}
			});
		}
		else
		{
			button.onClick.AddListener (delegate {
				if (OnVisitFriendProfile != null)
				{
					OnVisitFriendProfile (friendship);
				}
			});
		}
	}
}
