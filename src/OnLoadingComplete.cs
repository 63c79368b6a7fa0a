/*
 * Loading-screen step for when synchronization finishes: once all managers are ready and images
 * are updated, it requests the challenges screen for a logged-in player who is not registering, or
 * the home screen otherwise. Before that point a call does nothing, so it must be called again.
 * Start sets the localized loading texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnLoadingComplete : MonoBehaviour {

	public void CheckIfLoadingDone() {
		Debug.Log("Check loading");

		if (SynchronizationManager.Instance.IsAllManagersReady && SynchronizationManager.Instance.AllImagesUpdated) {
			Debug.Log("ThemesManager is ready");

			if (LoginController.IsLoggedIn && !LoginController.IsRegistering) {
				Debug.Log("Request main menu");
				EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
			} else {
				Debug.Log("Request home screen");
				EventManager.Instance.TriggerRequestMenu("HomeScreen");
			}
		}
	}

	// Use this for initialization
	void Start() {
		SetStrings();
	}

	private void SetStrings() {
		Text text = transform.Find("Image/Text").GetComponent<Text>();
		Text subtext = transform.Find("Image/Text/Text").GetComponent<Text>();

		text.text = TextManager._GetText("Chargement en cours...", "Ecran de chargement");
		subtext.text = TextManager._GetText("Mise à jour : ", "Ecran de chargement, synchronisation");
	}
}
