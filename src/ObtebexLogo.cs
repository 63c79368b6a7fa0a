using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles the Obtebex logo display on main screens. 
/// Special logo appears when current locale is 'us' or 'fi'.
/// </summary>
public class ObtebexLogo : MonoBehaviour {

	/// <summary>The usual Obtebex logo, what else?</summary>
	public Sprite usualLogo;
	/// <summary>The sweet precious logo for the United-States</summary>
	public Sprite specialLogo;

	/// <summary>Logo image.</summary>
	private Image logo;
	private Button button;


	private void Awake() {
		logo = GetComponent<Image>();
		button = GetComponent<Button>();
		Languages.OnLocaleChanged += HandleOnLocaleChanged;
		BackButton.OnActiveStateChange += HandleOnActiveStateChange;
		// Applies the current locale once at startup so the logo is correct before any locale
		// change is raised.
		HandleOnLocaleChanged(Languages.UserLocale);
	}

	/// <summary>
	/// Clicks navigate only while the back button reports active; inactive clears the handlers.
	/// </summary>
	private void HandleOnActiveStateChange(bool active) {
		if (button != null) {
			if (active) {
				// Clearing first leaves exactly one click handler after repeated activations.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => {
					// Navigation needs the UI controller on the "UI" layer and a non-empty auth
					// token.
					if (UIController.Instance != null && UIController.Instance.gameObject.layer == LayerMask.NameToLayer("UI") && 
					    !string.IsNullOrEmpty(LoginController.Auth)) {

						UIController.Instance.NavigateTo("ChallengesScreen");
					}
				});
			}
			else {
				button.onClick.RemoveAllListeners();
			}
		}
	}

	/// <summary>
	/// Handles the on locale changed event. Display the appropriate logo. 
	/// </summary>
	/// <param name="locale">The current locale, us/uk/fi/bl/pl, whatever.</param>
	private void HandleOnLocaleChanged(string locale) {
		// Exact lowercase match; any other locale, null included, gets the usual logo.
		if (locale == "us" || locale == "fi") {
			logo.sprite = specialLogo;
		} else {
			logo.sprite = usualLogo;
		}
	}

	private void OnDestroy() {
		Languages.OnLocaleChanged -= HandleOnLocaleChanged;
		BackButton.OnActiveStateChange -= HandleOnActiveStateChange;
	}
}
