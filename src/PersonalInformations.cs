using UnityEngine;
using UnityEngine.UI;

using Obtebex.DataStructs;

/// <summary>
/// Panel for the player's personal information. LoadInformations copies the current pseudo and
/// account into the fields next to a fixed masked password. Password and email change results from
/// LoginController are handled while the panel exists: on success a popup confirms the change and
/// goes back when dismissed. An email change also refreshes the shown address and clears the change
/// form.
/// </summary>
public class PersonalInformations : MonoBehaviour {

	public InputField pseudoField;
	public InputField passwordField;
	public InputField emailField;

	public InputField newEmailField;
	public InputField newEmailPasswordField;

	private RectTransform personalInfosBackground;

	// Use this for initialization
	void Start () {
		LoginController.OnPasswordChanged += PasswordChanged;
		LoginController.OnEmailChanged += EmailChanged;

		personalInfosBackground = this.transform.GetComponent<RectTransform>();
	}

	void OnDestroy () {
		LoginController.OnPasswordChanged -= PasswordChanged;
		LoginController.OnEmailChanged -= EmailChanged;
	}
	
	public void LoadInformations() {
		Player player = LoginController.Instance.CurrentPlayer;
		pseudoField.text = player.pseudo;
		emailField.text = player.account;
		// The real password is never shown; seven asterisks fill the field.
		passwordField.text = "*******";

		Debug.Log("Personal Infos : " + player.ToString());
		Debug.Log("player.accountTypeId : " + player.accountTypeId);

		// Matches "facebook" exactly and case-sensitively, then resizes the panel to two field
		// heights plus 80 at its current width: a 40-high pseudo field gives 160.
		if (string.Compare(player.accountTypeId, "facebook") == 0) {	
			// Bidouille
			personalInfosBackground.sizeDelta = new Vector2(personalInfosBackground.rect.width, pseudoField.GetComponent<RectTransform>().rect.height * 2 + 80);
		}	
	}

	/// <summary>
	/// Only a success shows the popup; LoginController reports a failure itself.
	/// </summary>
	void PasswordChanged(bool success) {
		if (!success) {
			return;
		}
		Popup popup = Popup.GetNewPopup("ChangedPasswordPopup");
		string message = TextManager._GetText("Votre mot de passe a bien été modifié", "Popup nouveau mot de passe");
		// Dismissing the popup leaves this screen via GoBack.
		popup.InitWith(message, new Popup.PopupCallbacks() {
			cancelCallback = (args) => {
				UIController.Instance.GoBack();
			}
		});
		
		popup.gameObject.SetActive(true);
	}

	void EmailChanged(bool success) {
		if (!success) {
			return;
		}
		// The address is read back from the player, so the field shows what LoginController stored
		// rather than what was typed.
		Player player = LoginController.Instance.CurrentPlayer;
		emailField.text = player.account;
		Debug.Log("player.account : " + player.account);

		Popup popup = Popup.GetNewPopup("ChangedEmailPopup");
		string message = TextManager._GetText("Votre E-mail a bien été modifié", "Popup nouvelle adresse E-Mail");
		popup.InitWith(message, new Popup.PopupCallbacks() {
			cancelCallback = (args) => {
				UIController.Instance.GoBack();
			}
		});
		
		popup.gameObject.SetActive(true);

		// Reset email form
		newEmailField.text = string.Empty;
		newEmailPasswordField.text = string.Empty;
	}
}
