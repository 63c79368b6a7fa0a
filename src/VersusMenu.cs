/*
 * Drives the versus menu: on entry it shows either the theme picker or, when the game already has
 * a theme, the game info panel. Before showing game info for a challenge with a theme, it POSTs
 * the theme to the server's start-game endpoint and waits for success; a failure shows an error
 * popup leading back to the challenges screen. The theme-selected and countdown-end handlers stay
 * subscribed from menu entry until the next Reset.
 */
using UnityEngine;
using System.Collections;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;

public class VersusMenu : MonoBehaviour {

	private Transform themeSelect;
	private Transform gameInfos;

	private UnityEngine.UI.Text chooseThemeText;

	void Start () {
		themeSelect = transform.FindChild ("ThemeSelect");
		gameInfos = transform.FindChild ("GameInfos");
		
		chooseThemeText = transform.FindChild ("ThemeSelect/ChooseTheme/Text").GetComponent<UnityEngine.UI.Text>();
		chooseThemeText.text = TextManager._GetText("Choisis le thème de la partie", "Menu de choix de thème");
		Reset();
	}

	public void OnMenuEnters () {
		// Reset first removes both handlers, so repeated entries never subscribe them twice.
		Reset ();

		// Null game params also take the game info branch.
		if(GamesManager.CurrentGameParams != null && GamesManager.CurrentGameParams.theme == null) {
			ShowThemeSelect ();
		} else {
			//OnThemeSelected not raised for known theme
			ShowGameInfos();
		}
		ToSelectTheme.OnThemeSelected += HandleOnThemeSelected;
		Countdown.OnCountdownTerminated += Reset;
	}

	public void OnMenuExits () {
		Debug.Log ("VersusMenuExits");
	}

	void HandleOnThemeSelected (Theme theme) {
		ShowGameInfos ();
	}

	void ShowThemeSelect () {
		themeSelect.gameObject.SetActive (true);
	}

	void NotifyServerOfStartingGame (int challengeId, int themeId) {
		Debug.LogFormat("NotifyServer challengeId : {0} themeId : {1}", challengeId, themeId);

		WWWForm form = new WWWForm ();
		// The theme id travels as a form field, the challenge id in the URL path.
		form.AddField ("themeId", themeId);

		APIRequest startGameRequest = new APIRequest {
			url = string.Format ("/challenge/{0}/startGame", challengeId.ToString ()),
			method = HTTPMethod.POST,
			payload = form.data, 
			successCallback = OnGameOkForStart,
			failureCallback = OnGameCanNotBeStarted
		};

		RemoteRequest request = RemoteRequest.GetNewRequest ("NotifyServerGameStarting"); 
		request.SetRequest (startGameRequest, false);
		request.SetAuthorization (LoginController.Auth);
		request.SendRequest ();
	}


	void OnGameOkForStart (APIResponse r, System.Collections.Hashtable args) {
		Debug.Log ("Game ok for start");
		// The info panel appears only once the server accepts the start.
		gameInfos.gameObject.SetActive (true);
	}

	void OnGameCanNotBeStarted (APIResponse r, System.Collections.Hashtable args) {
		Debug.Log("body : " + r.body);
		var message = ApiErrorCodes.GetMessageForResponse (r.body);
		Debug.LogErrorFormat("Unable to start game : {0}", message);
		JSONNode response = JSON.Parse (r.body);
		Challenge gameChallenge = JSONParser.ParseJSONChallenge(response ["data"]);
		
		Popup popup = Popup.GetNewPopup("UnableToStartGame");
		popup.InitWith(message, new Popup.PopupCallbacks {
			cancelCallback = (args2) => {
				// Closing the popup sends the player back to the challenges screen.
				EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
			}
		}, null, null, false);
		popup.SetAsErrorPopup (true);
		popup.Open ();
	}

	void ShowGameInfos () {
		if(UIController.Instance != null) {
			UIController.Instance.HideBackButton ();
		}
		if(GamesManager.CurrentGameParams != null && GamesManager.CurrentGameParams.challenge != null && GamesManager.CurrentGameParams.theme != null) {
			NotifyServerOfStartingGame (GamesManager.CurrentGameParams.challenge.id, GamesManager.CurrentGameParams.theme.id);
		} else {
			// Without a challenge and theme no server call is made and the panel shows at once.
			gameInfos.gameObject.SetActive (true);
		}
	}

	public void Reset () {
		// Reset is itself the countdown handler; removing it while that event runs does not stop
		// the current call, as the invocation list is fixed when the event is raised.
		Countdown.OnCountdownTerminated -= Reset;
		ToSelectTheme.OnThemeSelected -= HandleOnThemeSelected;
		if (UIController.Instance != null) {
			UIController.Instance.ShowBackButton ();
		}
		// Both panels start hidden and the back button visible, the state OnMenuEnters builds on.
		themeSelect.gameObject.SetActive (false);
		gameInfos.gameObject.SetActive (false);
	}
}
