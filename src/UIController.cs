using UnityEngine;

/// <summary>
/// The root menu controller: opens the menus that EventManager requests, and keeps the back bar,
/// the top bar and the menu bar as the current menu wants them.
/// </summary>
public class UIController : SubmenusController {

	public BackButton backButton;
	public GameObject topBar;
	public GameObject menuBar;

	static UIController instance = null;
	public static UIController Instance { get { return instance; } }

	new void Awake() {
		instance = this;
		base.Awake();
		EventManager.OnRequestMenu += NavigateTo;
	}

	void OnDestroy() {
		EventManager.OnRequestMenu -= NavigateTo;
	}

	public void ShowBackButton() {
		CheckIfCanGoBack();
	}

	public void HideBackButton() {
		backButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// The back button where CanGoBack holds, the home button elsewhere, no bar on a menu with
	/// noBackButton.
	/// </summary>
	public void CheckIfCanGoBack() {
		if (currentSubmenu == null) {
			return;
		}

		MenuParams menuParams = currentSubmenu as MenuParams;
		if (menuParams != null) {
			topBar.SetActive(menuParams.hasTopBar);
			menuBar.SetActive(menuParams.hasMenuBar);
		}

		backButton.gameObject.SetActive(!currentSubmenu.noBackButton);
		if (!currentSubmenu.noBackButton) {
			if (CanGoBack) {
				backButton.SetBackButton();
			} else {
				backButton.SetHomeButton();
			}
		}
	}

	/// <summary>
	/// Shows the menus again after a game.
	/// </summary>
	public void ShowUI() {
		gameObject.layer = LayerMask.NameToLayer("UI");
		CheckIfCanGoBack();
	}
}
