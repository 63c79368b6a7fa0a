/*
 * Fills a result panel with a won or lost look, based on the scores of the current challenge.
 * Awake caches the child widgets by path and hides the animations. OnEnter then sets the localized
 * button labels, applies the result and shows the animations. OnExit hides the animations again
 * and removes the share listener that the last result added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class ResultScreen : MonoBehaviour {

	private Image playerAvatar;
	private Image facebookImageFrame;
	public Image background;
	public Image resultIcon;
	public Text topMessage;
	public Text bottomMessage;
	public Sprite lostBackground;
	public Sprite lostIcon;
	public Sprite wonBackground;
	public Sprite wonIcon;
	public Text continueButtonText;
	public Text shareButtonText;
	public Button shareButton;

	private GameObject animations;

	/// <summary>
	/// The child paths must exist under this object. The public label and share-button fields are
	/// overwritten here, so any values set in the Inspector are replaced.
	/// </summary>
	private void Awake() {
		animations = transform.FindChild ("Animations").gameObject;
		animations.SetActive (false);
		continueButtonText = transform.Find ("Continue/Text").GetComponent<Text> ();
		shareButtonText = transform.Find ("Share/Text").GetComponent<Text> ();
		shareButton = transform.Find ("Share").GetComponent<Button> ();

		playerAvatar = transform.Find ("Avatar/ImageMask/Avatar").GetComponent<Image> ();
		facebookImageFrame = transform.Find ("Avatar/FacebookImageFrame").GetComponent<Image> ();

	}

	public void OnEnter() {
		continueButtonText.text = TextManager._GetText ("Continuer", "Popup nouveau trophée");
		shareButtonText.text = TextManager._GetText ("Partager", "Popup nouveau trophée");
		// The comparison is strictly greater, so a tie is shown as a loss; for example, 40 to 40
		// gives the lost sprites and sound.
		SetResult (GamesManager.CurrentGameParams.challenge.userScore > GamesManager.CurrentGameParams.challenge.opponentScore);
		animations.SetActive (true);
		// The frame shows only when the avatar type is exactly "facebook"; any other value,
		// including a different case, hides it.
		if (string.Compare (LoginController.Instance.CurrentPlayer.avatarType, "facebook") == 0) {
			facebookImageFrame.enabled = true;
		} else {
			facebookImageFrame.enabled = false;
		}
	}

	/// <summary>
	/// Removing every share listener keeps each OnEnter/OnExit pair at one click handler; without
	/// this step, won and lost shares would pile up.
	/// </summary>
	public void OnExit() {
		animations.SetActive (false);
		shareButton.onClick.RemoveAllListeners ();
	}

	private void SetResult (bool won) {
		if (won) {
			playerAvatar.sprite = AvatarsManager.Instance.GetAvatar (LoginController.Instance.CurrentPlayer.avatarType, LoginController.Instance.CurrentPlayer.avatarValue, playerAvatar, "win");
			EventManager.Instance.TriggerPlaySoundEffect ("musique_victoire");
			background.sprite = wonBackground;
			resultIcon.sprite = wonIcon;
			topMessage.text = TextManager._GetText ("Bravo", "Ecran de résultats");
			bottomMessage.text = TextManager._GetText ("Tu as gagné !", "Ecran de résultats");
			// The lambda reads the opponent's pseudo when the button is clicked, not when the
			// listener is added.
			shareButton.onClick.AddListener (() => FacebookManager.Instance.ShareWin (GamesManager.CurrentGameParams.opponent.pseudo));
		} else {
			playerAvatar.sprite = AvatarsManager.Instance.GetAvatar (LoginController.Instance.CurrentPlayer.avatarType, LoginController.Instance.CurrentPlayer.avatarValue, playerAvatar, "loose");
			EventManager.Instance.TriggerPlaySoundEffect ("musique_defaite");
			background.sprite = lostBackground;
			resultIcon.sprite = lostIcon;
			topMessage.text = TextManager._GetText ("Dommage", "Ecran de résultats");
			bottomMessage.text = TextManager._GetText ("Tu as perdu !", "Ecran de résultats");
			shareButton.onClick.AddListener (() => FacebookManager.Instance.ShareLose (GamesManager.CurrentGameParams.opponent.pseudo));
		}
	}
}
