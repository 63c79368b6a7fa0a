/*
 * Fills one leaderboard row from its Player model, then swaps in the avatar when a Facebook
 * profile picture arrives whose id matches the model's avatar value.
 */
using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard: the player's rank, avatar, pseudo and elo. A row of the scroll list's
/// pool waits without a model.
/// </summary>
public class LeaderboardEntry : GenericDisplay<Player> {

	private Text rankText;
	private Image avatar;
	private Text pseudoText;
	private Text eloText;

	/// <summary>
	/// The child paths must match the row prefab: for a missing one, Find returns null and
	/// GetComponent throws.
	/// </summary>
	void Awake() {
		rankText = transform.Find("Rank").GetComponent<Text>();
		avatar = transform.Find("AvatarCanvas/ImageMask/Avatar").GetComponent<Image>();
		pseudoText = transform.Find("Pseudo").GetComponent<Text>();
		eloText = transform.Find("Elo").GetComponent<Text>();

		FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
	}

	void OnDestroy() {
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
	}

	void HandleOnFacebookFriendProfilePictureLoaded(string facebookId, Texture2D avatarTexture) {
		// Each loaded picture reaches every row, so only a row whose model's avatar value equals
		// that id takes it; pooled rows without a model skip it.
		if (Model != null && string.Compare(facebookId, Model.avatarValue) == 0) {
			avatar.sprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0, 0), 100);
		}
	}

	public override void UpdateDisplay() {
		rankText.text = Model.rank.ToString();
		pseudoText.text = Model.pseudo;
		eloText.text = Model.elo.ToString();
		avatar.sprite = AvatarsManager.Instance.GetAvatar(Model.avatarType, Model.avatarValue, avatar, Model);
	}
}
