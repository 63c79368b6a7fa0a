using UnityEngine;
using UnityEngine.UI;
using Obtebex;
using Obtebex.Remote;

/// <summary>
/// Fullscreen popup announcing a new player level. Awake caches child Text, Image and Button
/// references by fixed paths, so the prefab hierarchy must match them. InitWith then fills in the
/// level, the optional unlocked avatar and the share action, and localizes the labels. Open plays
/// the level-up sound after the base open.
/// </summary>
public class LevelUpPopup : FullscreenPopup {
	private Text levelText;
	private GameObject unlockablesContainer;
	private Image unlockedAvatar;
	private Text unlockText;

	private Text topText;
	private Text subtitle;
	private Text submit;
	private Text share;

	private Button shareButton;

	void Awake() {
		// Unity calls only this Awake, so without this call the base setup would not run.
		base.Awake();
		
		levelText = transform.FindChild("Icon/LevelText").GetComponent<Text>();
		unlockablesContainer = transform.FindChild("Unlockables").gameObject;
		unlockedAvatar = transform.FindChild("Unlockables/Image").GetComponent<Image>();
		unlockText = transform.FindChild("Unlockables/Text/UnlockableText").GetComponent<Text>();

		topText = transform.FindChild("TopText").GetComponent<Text>();
		subtitle = transform.FindChild("Subtitle").GetComponent<Text>();
		submit = transform.FindChild("Continue/Text").GetComponent<Text>();
		share = transform.FindChild("Share/Text").GetComponent<Text>();

		shareButton = transform.FindChild("Share").GetComponent<Button>();
	}

	/// <summary>
	/// Each label is looked up by its French source text, with the popup as context.
	/// </summary>
	private void SetStrings() {
		topText.text = TextManager._GetText("Bravo !", "Popup montée de niveau");
		subtitle.text = TextManager._GetText("Tu as monté un niveau !", "Popup montée de niveau");
		submit.text = TextManager._GetText("Continuer", "Popup montée de niveau");
		share.text = TextManager._GetText("Partager", "Popup montée de niveau");
		unlockText.text = TextManager._GetText("Tu débloques un avatar !", "Popup montée de niveau");
	}

	/// <summary>
	/// An avatarId of -1 means nothing was unlocked: the unlockables block is hidden instead of
	/// loading a sprite.
	/// </summary>
	public void InitWith(int level, int avatarId = -1, FullscreenPopupCallbacks callbacks = new FullscreenPopupCallbacks()) {
		base.InitWith(callbacks);

		levelText.text = level.ToString();

		if (avatarId != -1) {
			// Avatars come from the "normal" set, keyed by the id as a string.
			unlockedAvatar.sprite = AvatarsManager.Instance.GetAvatar("normal", avatarId.ToString(), unlockedAvatar);
		} else {
			unlockablesContainer.SetActive(false);
		}

		// The listener captures this call's level, so sharing posts that level.
		shareButton.onClick.AddListener(() => FacebookManager.Instance.ShareLevel(level));

		SetStrings();
	}

	public void Open() {
		base.Open();
		EventManager.Instance.TriggerPlaySoundEffect("montee_niveau");
	}
}
