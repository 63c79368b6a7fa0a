/*
 * Turns a player's avatarType and avatarValue into a sprite on a UI Image. LoadAvatars fills the
 * avatar list, and GetAvatar then either serves a Facebook picture or looks up a numbered avatar,
 * sets its Animator and fetches its image through SynchronizationManager. A chosen avatar is sent
 * with PUT /user/{id}, and the reply is copied onto the signed-in player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;

/// <summary>
/// The avatars from the server, the sprites that show a player's avatar, and the player's choice
/// of avatar.
/// </summary>
public class AvatarsManager : MonoBehaviour {

	public delegate void AvatarsManagerReady();
	public static event AvatarsManagerReady OnAvatarsManagerReady;

	public delegate void UpdateAvatarsButtons(int avatarId);
	public static event UpdateAvatarsButtons OnUpdateAvatarsButtons;

	public delegate void AvatarImageLoaded(string avatarValue, Sprite img);
	public static event AvatarImageLoaded OnAvatarImageLoaded;

	public delegate void AvatarTouched(Player player);
	public static event AvatarTouched OnAvatarTouched;

	static AvatarsManager instance = null;
	public static AvatarsManager Instance { get { return instance; } }

	/// <summary>
	/// Replaced in full by each successful load and empty until then, so GetById returns null and
	/// GetAvatar shows the placeholder.
	/// </summary>
	List<AvatarImage> avatars = new List<AvatarImage>();
	public List<AvatarImage> Avatars { get { return avatars; } }

	// Shown while an avatar's picture is not there yet.
	public Sprite placeholderAvatar;

	// The player's own Facebook picture, once loaded.
	Sprite facebookPicture = null;
	string facebookPictureId = null;

	/// <summary>
	/// The handlers go on static events, which outlive this component; OnDestroy takes off the same
	/// three so that a destroyed manager is not called.
	/// </summary>
	void Awake() {
		instance = this;
		AvatarButton.OnAvatarChosen += HandleOnAvatarChosen;
		NewAvatarButton.OnAvatarChosen += HandleOnAvatarChosen;
		FacebookManager.OnFacebookProfilePictureLoaded += HandleOnFacebookProfilePictureLoaded;
	}

	void OnDestroy() {
		AvatarButton.OnAvatarChosen -= HandleOnAvatarChosen;
		NewAvatarButton.OnAvatarChosen -= HandleOnAvatarChosen;
		FacebookManager.OnFacebookProfilePictureLoaded -= HandleOnFacebookProfilePictureLoaded;
	}

	public void LoadAvatars() {
		RemoteRequest request = RemoteRequest.GetNewRequest("GetAvatars");
		request.SetRequest(new APIRequest {
			url = "/avatar",
			successCallback = OnAvatarsLoaded,
			failureCallback = OnAvatarsFailure
		});
		request.SendRequest();
	}

	void OnAvatarsLoaded(APIResponse r, Hashtable args) {
		JSONNode json = JSON.Parse(r.body);

		// Cleared first so that a second load replaces the list instead of appending duplicates;
		// the ready event follows only after every entry is parsed.
		avatars.Clear();
		foreach (JSONNode jsonAvatar in json["data"].AsArray) {
			avatars.Add(JSONParser.ParseJSONAvatarImage(jsonAvatar));
		}

		if (OnAvatarsManagerReady != null) {
			OnAvatarsManagerReady();
		}
	}

	/// <summary>
	/// Only logs: the list keeps its previous contents and OnAvatarsManagerReady is not raised.
	/// </summary>
	void OnAvatarsFailure(APIResponse r, Hashtable args) {
		Debug.LogError("Avatars loading failed : " + r.body);
	}

	public AvatarImage GetById(int id) {
		foreach (AvatarImage avatar in avatars) {
			if (avatar.id == id) {
				return avatar;
			}
		}
		return null;
	}

	/// <summary>
	/// state is the round result shown by the avatar: "wait", "win" or "loose".
	/// </summary>
	public Sprite GetAvatar(string avatarType, string avatarValue, Image image, string state = "wait") {
		// Any type containing "facebook" counts, and avatarValue is then read as a Facebook id;
		// the Animator is stopped because the picture is a still image.
		if (avatarType != null && avatarType.Contains("facebook")) {
			DisableAnimatedAvatar(image);
			return GetFacebookPicture(avatarValue);
		}

		int id;
		// avatarValue holds the avatar's id as text: "12" looks up id 12, while a non-numeric
		// value or an id missing from the list gives the placeholder.
		AvatarImage avatar = int.TryParse(avatarValue, out id) ? GetById(id) : null;
		if (avatar == null) {
			return GetPlaceholderAvatar();
		}

		// Any type other than "normal" is animated, and plays the state.
		if (!avatar.type.Contains("normal")) {
			// Animated types need an Animator on the image; the trigger named by state picks what
			// it plays.
			Animator animator = image.GetComponent<Animator>();
			animator.enabled = true;
			animator.SetTrigger(state);
		} else {
			DisableAnimatedAvatar(image);
		}

		// The callback covers an image that is not ready yet: it sets the sprite later and raises
		// OnAvatarImageLoaded keyed by avatarValue, so other views can swap it in; meanwhile a
		// null result falls back to the placeholder.
		Sprite sprite = SynchronizationManager.Instance.GetImage(avatar.imageUrl, loaded => {
			image.sprite = loaded;
			if (OnAvatarImageLoaded != null) {
				OnAvatarImageLoaded(avatarValue, loaded);
			}
		});
		return (sprite != null) ? sprite : GetPlaceholderAvatar();
	}

	/// <summary>
	/// A tap on the image raises OnAvatarTouched for that player.
	/// </summary>
	public Sprite GetAvatar(string avatarType, string avatarValue, Image image, Player player) {
		// The image needs a Button; its old listeners are removed so that a reused image reports
		// only the current player.
		Button button = image.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => {
			if (OnAvatarTouched != null) {
				OnAvatarTouched(player);
			}
		});

		return GetAvatar(avatarType, avatarValue, image);
	}

	public Sprite GetPlayerAvatar(Image image, bool animated) {
		Player player = LoginController.Instance.CurrentPlayer;
		Sprite sprite = GetAvatar(player.avatarType, player.avatarValue, image);
		// Done after GetAvatar because that call may have just enabled the Animator for an
		// animated avatar.
		if (!animated) {
			DisableAnimatedAvatar(image);
		}
		return sprite;
	}

	public Sprite GetPlaceholderAvatar() {
		return placeholderAvatar;
	}

	public void DisableAnimatedAvatar(Image image) {
		Animator animator = image.GetComponent<Animator>();
		if (animator != null) {
			animator.enabled = false;
		}
	}

	/// <summary>
	/// A Facebook picture not loaded yet is requested; the rows put it in when it arrives.
	/// </summary>
	Sprite GetFacebookPicture(string facebookId) {
		// Only one Facebook picture is cached, the last one loaded; a different id skips the
		// cache.
		if (facebookPicture != null && facebookPictureId == facebookId) {
			return facebookPicture;
		}

		Texture2D texture;
		if (FacebookManager.Instance.FacebookProfilePictures.TryGetValue(facebookId, out texture)) {
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), 100);
		}

		StartCoroutine(FacebookManager.Instance.GetProfilePictureCallback(facebookId));
		return GetPlaceholderAvatar();
	}

	/// <summary>
	/// The player's own picture: kept, and shown wherever the player's avatar is.
	/// </summary>
	void HandleOnFacebookProfilePictureLoaded(string facebookId, Texture2D profilePicture) {
		facebookPictureId = facebookId;
		facebookPicture = Sprite.Create(profilePicture, new Rect(0, 0, profilePicture.width, profilePicture.height), new Vector2(0, 0), 100);

		if (OnAvatarImageLoaded != null) {
			// Raised with the Facebook id in the avatarValue position, the same key that Facebook
			// avatars carry in GetAvatar.
			OnAvatarImageLoaded(facebookId, facebookPicture);
		}
	}

	void HandleOnAvatarChosen(PlayerAvatar avatarChosen) {
		WWWForm form = new WWWForm();
		form.AddField("avatarType", avatarChosen.avatarType);
		form.AddField("avatarValue", avatarChosen.id.ToString());

		RemoteRequest request = RemoteRequest.GetNewRequest("UpdateAvatar");
		request.SetRequest(new APIRequest {
			url = "/user/" + LoginController.Instance.CurrentPlayer.id,
			method = HTTPMethod.PUT,
			payload = form.data,
			successCallback = OnAvatarUpdated,
			successCallbackArgs = new Hashtable { { "avatar", avatarChosen } },
			failureCallback = OnAvatarUpdateFailure
		});
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnAvatarUpdated(APIResponse r, Hashtable args) {
		// The chosen avatar travels through successCallbackArgs, because the reply only holds the
		// updated player.
		PlayerAvatar avatarChosen = (PlayerAvatar)args["avatar"];
		Player player = JSONParser.ParseJSONPlayer(JSON.Parse(r.body)["data"]);

		// Copied from the server's reply, not from the chosen avatar, so the local player matches
		// what the server stored.
		LoginController.Instance.CurrentPlayer.avatarType = player.avatarType;
		LoginController.Instance.CurrentPlayer.avatarValue = player.avatarValue;

		SecurePlayerPrefs.SetString("actualAvatar", avatarChosen.imageString);

		if (OnUpdateAvatarsButtons != null) {
			OnUpdateAvatarsButtons(avatarChosen.id);
		}
	}

	void OnAvatarUpdateFailure(APIResponse r, Hashtable args) {
		Popup popup = Popup.GetNewPopup("AvatarUpdateFailure");
		popup.InitWith(ApiErrorCodes.GetMessageForResponse(r.body));
		popup.SetAsErrorPopup(true);
		popup.Open();
	}
}
