using Obtebex.DataStructs;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button showing one PlayerAvatar to choose. UpdateDisplay sets the image and rebinds the click,
/// which raises the static OnAvatarChosen for non-Facebook buttons and highlights the background.
/// That background is the Image on this object: it is shown when the avatar matches the one saved
/// under "actualAvatar", and it is hidden by HideAvatarBackground.
/// </summary>
public class NewAvatarButton : GenericDisplay<PlayerAvatar> {
	public bool isFacebookButton;

	public delegate void ChoseAvatar(PlayerAvatar avatarChosen);
	public static event ChoseAvatar OnAvatarChosen;

	private Image avatarImage;
	private Button avatarButton;

	private void Awake() {
		avatarImage = transform.FindChild("NewAvatarButton").GetComponent<Image>();
		avatarButton = transform.FindChild("NewAvatarButton").GetComponent<Button>();
	}

	private void Start() {
	}
	
	private void Update() {
		
	}

	public override void UpdateDisplay() {
		Sprite sprite = Model.image;

		if (sprite) {
			avatarImage.overrideSprite = sprite;
		} else {
			Debug.LogError("Sprite not found", this);
		}

		// Cleared first because the display is refreshed per model; otherwise earlier listeners
		// would fire too.
		avatarButton.onClick.RemoveAllListeners();
		avatarButton.onClick.AddListener(() => {
			Debug.Log("AVATAR CHOSEN");
			if (!isFacebookButton && OnAvatarChosen != null) {
				OnAvatarChosen(Model);
			}

			ShowAvatarBackground();

		});
	}

	public void CheckButtonAvatarBackground() {
		string key = "actualAvatar";
		string actualAvatar = SecurePlayerPrefs.GetString(key);

		if (string.Compare(actualAvatar, Model.imageString) == 0) {
			ShowAvatarBackground();
		}
	}

	public void ShowAvatarBackground() {
		Image background = this.transform.GetComponent<Image>();
		background.enabled = true;
	}

	/// <summary>
	/// Only the button whose imageString equals the given one turns off; a "Facebook" name and a
	/// Facebook button never hide.
	/// </summary>
	public void HideAvatarBackground(string imageString) {
		if (string.Compare(imageString, "Facebook") != 0 && !isFacebookButton && string.Compare(imageString, Model.imageString) == 0) {
			Image background = this.transform.GetComponent<Image>();
			background.enabled = false;
		}
	}
}
