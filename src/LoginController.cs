/*
 * Keeps the player's session with a remote user API in one Unity object that survives scene loads.
 * It handles registering, logging in by email, by Facebook token or with a saved header, automatic
 * login, changing the password, email or profile, and asking for a password reset. Each action
 * builds an APIRequest with success and failure callbacks and sends it through RemoteRequest. The
 * success callbacks set the static auth header and currentPlayer, write them to PlayerPrefs and
 * SecurePlayerPrefs, and raise the static events; errors appear as popups. The password, email and
 * profile changes read currentPlayer and auth, so a login must complete first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Obtebex.DataStructs;
using Obtebex.Remote;
using Facebook.Unity;

using SimpleJSON;
using System;

public class LoginController : MonoBehaviour
{
    public delegate void PlayerLevelLoaded(int playerLevel, int playerLevelPercentage);
	public static event PlayerLevelLoaded OnPlayerLevelLoaded;

	/// <summary>
	/// Instance property over the static currentPlayer field, so every instance and the static
	/// members see the same player; each set logs a warning.
	/// </summary>
	public Player CurrentPlayer{
		get{
			return currentPlayer;
		}
		set{
			Debug.LogWarning("currentPlayer Updated");
			currentPlayer = value;
		}
	}

	/// <summary>
	/// Set by OnLoginSuccess from the /user response and cleared by Logout; level-up handling,
	/// SavePlayerInfos and the password, email and profile changes dereference it, so they need a
	/// completed login.
	/// </summary>
	private static Player currentPlayer = null;

    /// <summary>
    /// Full Authorization header value ("Basic " plus Base64 text). It is loaded from PlayerPrefs
    /// "auth" in Awake and replaced after a login or a credential change. IsLoggedIn looks only at
    /// this field, so a saved header counts as logged in before any request confirms it.
    /// </summary>
    private static string auth;
    public static bool IsLoggedIn
    {
        get
        {
            return !string.IsNullOrEmpty(auth);
        }
    }

    private bool isRegistering;

    public bool isLoggingInAutomatically;

    /// <summary>
    /// Reads through the singleton, so it needs Awake to have run first; before that instance is
    /// null and the getter throws.
    /// </summary>
    public static bool IsRegistering
    {
        get
        {
            return instance.isRegistering;
        }
    }

    public static string Auth
    {
        get
        {
            return auth;
        }
    }

    public delegate void AutomaticLoginEvent(bool success);

	public delegate void UserLoggedIn(Player userInfos);
	public static event UserLoggedIn OnUserLoggedIn;

    public delegate void LogoutEvent();

	public static event LogoutEvent OnUserLoggedOut;

	public static event AutomaticLoginEvent OnAutomaticLogin;

	public delegate void PasswordChanged(bool success);

    public static event PasswordChanged OnPasswordChanged;

    public delegate void EmailChanged(bool success);

    public static event EmailChanged OnEmailChanged;

    /************************/
    /**SINGLETON STUFF HERE**/
    /************************/

    private static LoginController instance;

    public static LoginController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads, and a later copy is
    /// destroyed. Destroy takes effect at the end of the frame, so the rest of Awake still runs for
    /// that copy: it reloads auth and subscribes to level-up events, and its OnDestroy removes that
    /// subscription.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        String authKey = "auth";

        // GetString returns an empty string for a missing key, so on a first launch IsLoggedIn is
        // false.
        auth = PlayerPrefs.GetString(authKey);

        isRegistering = false;

        Debug.Log("Stored auth : " + (string.IsNullOrEmpty(auth) ? "none" : "present"));

		EventsManager.OnLevelUpEventReceived += HandleOnLevelUpEventReceived;

    }

    void OnDestroy()
    {
        EventsManager.OnLevelUpEventReceived -= HandleOnLevelUpEventReceived;
    }

    /// <summary>
    /// Only updates the cached player; a level-up before any login would dereference a null
    /// currentPlayer.
    /// </summary>
    void HandleOnLevelUpEventReceived (LevelUpEvent levelUp)
    {
		currentPlayer.statistics.level = levelUp.level;
    }

    /// <summary>
    /// Reads pseudo, account and password from args and sends POST /user only when all three are
    /// non-empty; otherwise it returns without a request or popup. For a Facebook account the type
    /// becomes "facebook" and the literal password "facebook" is sent as is, while an email
    /// password goes through Controller.EncodePassword.
    /// </summary>
    public void Register(Hashtable args)
    {
        string pseudo = (string)args["pseudo"];
        string account = (string)args["account"];
        string password = (string)args["password"];
        string accountTypeId = "email";

        Debug.LogError("Creating FB Account ?");

        if (FacebookManager.IsCreatingFBAccount())
        {
            Debug.LogError("TRUE");
            accountTypeId = "facebook";
            password = "facebook";
        }

        // The platform field is always "android" on every device.
        string platform = "android";

        Debug.Log("pseudo : " + pseudo + " --- account : " + account + " --- accountTypeId : " + accountTypeId);

        if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(pseudo) && !string.IsNullOrEmpty(password))
        {
            // Set only when a request is sent. Only a registration failure, OnRegistrationOver or
            // Logout clears it.
            isRegistering = true;

            WWWForm form = new WWWForm();

            form.AddField("password", FacebookManager.IsCreatingFBAccount() ? password : Controller.EncodePassword(password));
            form.AddField("account", account);
            form.AddField("accountTypeId", accountTypeId);
            form.AddField("pseudo", pseudo);
            form.AddField("language", Languages.UserLocale);
            form.AddField("platform", platform);

            RemoteRequest request = RemoteRequest.GetNewRequest("Register");

            // The success args keep the raw password and the account type so OnRegistrationSuccess
            // can hand them to Login, which builds the header itself; the pseudo travels to the
            // failure path for the popups.
            request.SetRequest(new APIRequest{
                url = "/user",
                method = HTTPMethod.POST,
                payload = form.data,
                successCallback = OnRegistrationSuccess,
                successCallbackArgs = new Hashtable{{"login", account}, {"password", password}, {"accountTypeId", accountTypeId}},
                failureCallback = OnRegistrationFailure,
                failureCallbackArgs = new Hashtable{{"pseudo", pseudo}}
            });

            request.SendRequest();
        }
    }

	/// <summary>
	/// Turns a successful registration into a login with the same credentials. The "from" key makes
	/// Login open "SelectAvatar" instead of the default menu. The Facebook creation flag is cleared
	/// after Login has only sent its request, while the login result arrives later in
	/// OnLoginSuccess or OnLoginFailure.
	/// </summary>
	private void OnRegistrationSuccess(APIResponse r, Hashtable args){

        Debug.Log("Registration success");

        if (FacebookManager.IsCreatingFBAccount())
        {
            FacebookManager.SetIsLoggingIn(true);
        }

        args["from"] = "register";

		Login(args);


        FacebookManager.SetIsCreatingFBAccount(false);
	}

	/// <summary>
	/// Clears isRegistering so another attempt can be made, then picks a popup by error code. When
	/// the pseudo is taken, suggestions parsed from the body are shown as PseudoSuggestion items in
	/// one popup, and cancelling it opens the free-entry pseudo popup. Any other error shows the
	/// ApiErrorCodes message in an error popup.
	/// </summary>
	private void OnRegistrationFailure(APIResponse r, Hashtable args){
		Debug.Log("Registration error : " + r.body);

		string msg = ApiErrorCodes.GetMessageForResponse(r.body);
		string pseudo = (string)args["pseudo"];
        JSONNode json = JSON.Parse(r.body);
        JsonError error = JSONParser.ParseJsonError(json["error"]);

		isRegistering = false;

		if (error != null && error.code == ApiErrorCodes.PseudoAlreadyUsed){
			//We probably need to get suggestions for the Pseudo !
			//Then show them in a popup

			List<string> suggestions = JSONParser.ParseJSONPseudoSuggestions(r.body);

			Popup popup = Popup.GetNewPopup("PseudoSuggestions");

			popup.InitWith(
				TextManager._GetTextWithParams(
					"{0} est déjà utilisé !{1}Nous te proposons :",
				    "Popup de proposition de pseudo, {1} est un retour à la ligne",
					pseudo, System.Environment.NewLine
				),
				new Popup.PopupCallbacks()
				{
					cancelCallback = OnSuggestionsPopupCancelled
				}
			);

			foreach (string suggestion in suggestions){
				popup.AddContent(PseudoSuggestion.CreateWithPseudo(suggestion).gameObject);
			}

			popup.Open();

		}
		else{
			Popup popup = Popup.GetNewPopup("RegistrationFailure");

			popup.InitWith(
				msg,
				new Popup.PopupCallbacks()
				{
					cancelCallback = FailureMessageCallback,
					cancelArgs = new Hashtable()
						.AddToTable("error", JSONParser.ParseJsonError(json["error"]))
						.AddToTable("popup", popup)
						.AddToTable("pseudo", pseudo)
				}
			);

			popup.SetAsErrorPopup(true);

			popup.Open();
		}

	}

	public void OnRegistrationOver(){
		isRegistering = false;
	}

	//When the failure popup is closed, we check the kind of error we had, to suggest other pseudos
	private void FailureMessageCallback(Hashtable args){
		Debug.Log("Failure msg closed");

        if (FacebookManager.IsCreatingFBAccount())
        {
            FacebookManager.SetIsCreatingFBAccount(false);
        }

		Popup popup = (Popup)args["popup"];

		JsonError error = (JsonError)args["error"];
		string pseudo = (string)args["pseudo"];

		if (error != null && error.code == ApiErrorCodes.PseudoAlreadyUsed){
			//We probably need to get suggestions for the Pseudo !
			//Then show them in a popup
			ShowPseudoSuggestionsFor(pseudo);
		}
	}

	/// <summary>
	/// Sends GET /user/suggest/ with the pseudo appended to the path as typed; the request runs in
	/// the foreground and passes the pseudo on to OnSuggestionsLoaded.
	/// </summary>
	private void ShowPseudoSuggestionsFor(string pseudo){
		Debug.Log("Get suggestions");
		RemoteRequest remoteRequest = RemoteRequest.GetNewRequest("PseudoSuggestions");

		APIRequest request = new APIRequest(){
			url = "/user/suggest/" + pseudo,
            successCallback = OnSuggestionsLoaded,
            successCallbackArgs = new Hashtable().AddToTable("pseudo", pseudo)
		};

        request.isInBackground = false;

		remoteRequest.SetRequest(request);

		remoteRequest.SendRequest();
	}

	private void OnSuggestionsLoaded(APIResponse r, Hashtable args){

		Debug.Log("Suggestions loaded");
	}

	/// <summary>
	/// Builds an input field from the Resources prefab "UI/PseudoInputField" and hands it to the
	/// validation callback through validationArgs, so the typed text is read only when the player
	/// validates. The chosen pseudo leaves this class through EventManager.TriggerPseudoChosen.
	/// </summary>
	private void OnSuggestionsPopupCancelled(Hashtable args){
		//We show the pseudo editing popup :

		Popup popup = Popup.GetNewPopup("EnterPseudo");

		GameObject pseudoGO = Instantiate(Resources.Load("UI/PseudoInputField")) as GameObject;
		InputField pseudoField = pseudoGO.GetComponent<InputField>();

		popup.InitWith(
			TextManager._GetText("Choisis un pseudo :", "Popup permettant de choisir un pseudo"),
			new Popup.PopupCallbacks()
			{
				validationCallback = (arguments) =>
				{
					string pseudo = (arguments["pseudoField"] as InputField).text;

					EventManager.Instance.TriggerPseudoChosen(pseudo);
				},
				validationArgs = new Hashtable().AddToTable("pseudoField",  pseudoField)
			},
			TextManager._GetText("Valider", "Popup permettant de choisir un pseudo"),
			string.Empty,
			true
		);

		popup.AddContent(pseudoGO, 200f, 700f);

		popup.Open();
	}

    //Returns the authorization for a given login/password
    public string GetAuthFor(Hashtable args)
    {
		string login = (string)args["login"];
		string password = (string)args["password"];

        // Example: login "ana" with password p gives "Basic " + Base64("ana:" +
        // EncodePassword(p)); the header reads args["login"] directly. The email login,
        // CheckPassword and the credential-change callbacks all build headers this way, so this
        // form must match what the server expects and what is already saved in PlayerPrefs.
        string encodedPassword = Controller.EncodePassword(password);

        return "Basic " + Controller.Base64Encode(args["login"] + ":" + encodedPassword);
    }

    /// <summary>
    /// Forces the email branch of Login, so the header is built from the login and password in
    /// args.
    /// </summary>
    public void LoginWithEmail(Hashtable args)
    {
		args["accountTypeId"] = "email";
		Login(args);
    }

    /// <summary>
    /// Replays the header read from PlayerPrefs with GET /user. Success raises
    /// OnAutomaticLogin(true) and then runs the normal login handling; failure only raises
    /// OnAutomaticLogin(false) and leaves auth and PlayerPrefs unchanged. isLoggingInAutomatically
    /// is set only after the request is sent.
    /// </summary>
    public void AutomaticLogin()
    {

        RemoteRequest request = RemoteRequest.GetNewRequest("AutomaticLogin");

        request.SetRequest(new APIRequest{
                url = "/user",
                successCallback = OnAutomaticLoginSuccess,
                failureCallback = OnAutomaticLoginFailure
            }
        );

        request.SetAuthorization(LoginController.auth);

        request.SendRequest();

        isLoggingInAutomatically = true;

    }

    private void OnAutomaticLoginSuccess(APIResponse r, Hashtable args){
        if (OnAutomaticLogin != null){
            OnAutomaticLogin(true);
        }

        OnLoginSuccess(r, args);
    }

    private void OnAutomaticLoginFailure(APIResponse r, Hashtable args){
        if (OnAutomaticLogin != null){
            OnAutomaticLogin(false);
        }
    }


	/// <summary>
	/// Builds or reuses a login header and sends GET /user. The header is stored and the target
	/// menu opened only in OnLoginSuccess.
	/// </summary>
	public void Login(Hashtable args)
	{

		// A given "auth" entry is reused unchanged, as OnUserUpdated does. Otherwise an email
		// account uses GetAuthFor, and a Facebook account encodes "facebook:" followed by the
		// current access token. Any other account type leaves the header empty, and the request is
		// still sent with it.
		string authorization = string.Empty;
		string accountTypeId = (string)args["accountTypeId"];

		if (!args.ContainsKey("auth")){

			Debug.Log("logging in with " + args["login"]);


			switch(accountTypeId){
			case "email":
				authorization = GetAuthFor(args);
				break;
			case "facebook":
				// AccessToken.CurrentAccessToken must be set here, since its TokenString is read
				// without a check.
				authorization = "Basic " + Controller.Base64Encode(args["accountTypeId"] + ":" + AccessToken.CurrentAccessToken.TokenString);
                break;
			}

		}
		else{
			authorization = (string)args["auth"];
		}



		Debug.Log("authorization : " + (string.IsNullOrEmpty(authorization) ? "none" : "set"));

		RemoteRequest request = RemoteRequest.GetNewRequest("Login");

		// A Hashtable returns null for a missing key, so without "menuName" the cast gives null
		// and the default "MainMenuOnline" applies. Any non-empty "from" overrides both, so args
		// from OnRegistrationSuccess lead to "SelectAvatar".
		string menuName = (string)args["menuName"];

		if (string.IsNullOrEmpty(menuName)){
			menuName = "MainMenuOnline";
		}

		if (!string.IsNullOrEmpty( (string)args["from"] ) ){
			menuName = "SelectAvatar";
		}

		// The chosen header and menu ride along in the success args because auth is replaced only
		// after the server accepts that header.
		request.SetRequest(new APIRequest{
			url = "/user",
			successCallback = OnLoginSuccess,
			successCallbackArgs = new Hashtable{{"auth", authorization}, {"menuName", menuName}},
            failureCallback = OnLoginFailure,
            isInBackground = false
		});

		request.SetAuthorization(authorization);

		request.SendRequest();

	}
		

	/// <summary>
	/// Parses the player from "data" and caches it, then saves hints, auth, level and floored
	/// progression to PlayerPrefs and the profile to SecurePlayerPrefs. All of this happens before
	/// OnUserLoggedIn is raised, so listeners find the saved values. Example: progression 57.8 is
	/// saved as levelPercentage 57.
	/// </summary>
	private void OnLoginSuccess(APIResponse r, Hashtable args){

        JSONNode json = JSON.Parse(r.body);

        currentPlayer = JSONParser.ParseJSONPlayer(json["data"]);

        PlayerPrefs.SetInt("hints", currentPlayer.hints);

        // Automatic login sets no success args; when args is null the header from PlayerPrefs is
        // kept and no menu is requested at the end.
        if (args != null)
        {
            LoginController.auth = (string)args["auth"];
        }

		// A Facebook account marks the Facebook session as logged in and, if the SDK has no
		// session of its own, starts an SDK login.
		if (currentPlayer.accountTypeId == "facebook"){
			FacebookManager.SetIsLoggedIn(true);
			FacebookManager.SetIsLoggingIn(false);

			if ( !FB.IsLoggedIn ){
				Debug.Log("FBLogin");
				FacebookManager.Instance.FBLogin();
			}
		}

		PlayerPrefs.SetString("auth", LoginController.auth);

        PlayerPrefs.SetInt("level", currentPlayer.statistics.level);
        PlayerPrefs.SetInt("levelPercentage", Mathf.FloorToInt(currentPlayer.statistics.progression));


        SavePlayerInfos();

		if (OnUserLoggedIn != null){
			Debug.Log("OnUserLoggedIn");
			OnUserLoggedIn(currentPlayer);
		}

		EventManager.Instance.TriggerExperienceUpdated(currentPlayer);

		// A player of type "beta" gets premium unlocked on every login.
		if (currentPlayer != null && currentPlayer.userTypeId == "beta"){
			UserManager.Instance.UnlockPremium();
		}

		if (args != null) EventManager.Instance.TriggerRequestMenu((string)args["menuName"]);
	}

	/// <summary>
	/// Leaves auth and currentPlayer as they were; it clears the Facebook logging-in flag and shows
	/// the ApiErrorCodes message in an error popup.
	/// </summary>
	private void OnLoginFailure(APIResponse r, Hashtable args){
		if (FacebookManager.IsLoggingIn()){
			FacebookManager.SetIsLoggingIn(false);
		}

		string msg = ApiErrorCodes.GetMessageForResponse(r.body);

		Debug.Log(" r.body : " + r.body);

		Popup popup = Popup.GetNewPopup("LoginAttemptFailure");

		popup.InitWith(
			msg
		);

		popup.SetAsErrorPopup(true);

		popup.Open();

	}


    //called by other controllers to check for username's login state
    public bool LoggedIn()
    {

        return IsLoggedIn;

    }

    /// <summary>
    /// Inverse of LoggedIn; both test only that a header is held, not that the server accepted it.
    /// </summary>
    public bool NotLoggedIn()
    {

        return !IsLoggedIn;

    }

    /// <summary>
    /// Writes twelve values of currentPlayer under "player..." keys; it is called after a login and
    /// after an email change, and needs currentPlayer set.
    /// </summary>
    private void SavePlayerInfos()
    {
        SecurePlayerPrefs.SetInt("playerId", currentPlayer.id);
        SecurePlayerPrefs.SetString("playerTypeId", currentPlayer.userTypeId);
        SecurePlayerPrefs.SetString("playerPseudo", currentPlayer.pseudo);
        SecurePlayerPrefs.SetString("playerAccount", currentPlayer.account);
        SecurePlayerPrefs.SetString("playerAccountTypeId", currentPlayer.accountTypeId);
        SecurePlayerPrefs.SetInt("playerElo", currentPlayer.elo);
        SecurePlayerPrefs.SetInt("playerWins", currentPlayer.wins);
        SecurePlayerPrefs.SetInt("playerLosses", currentPlayer.losses);
        SecurePlayerPrefs.SetInt("playerDraws", currentPlayer.draws);
        SecurePlayerPrefs.SetInt("playerTotalGames", currentPlayer.totalGames);
        SecurePlayerPrefs.SetInt("playerRatio", currentPlayer.ratio);
        SecurePlayerPrefs.SetInt("playerHints", currentPlayer.hints);
    }

    public Player GetPlayer(){
        return new Player();
    }

    /// <summary>
    /// Clears the session locally and sends no request. Deleting the "auth" key means the next
    /// Awake finds no header, so IsLoggedIn stays false. OnUserLoggedOut is raised last, after all
    /// state is cleared.
    /// </summary>
    public void Logout()
    {
        auth = string.Empty;

        auth = null;

        FacebookManager.SetIsLoggedIn(false);

        PlayerPrefs.DeleteKey("auth");

        currentPlayer = null;

        isRegistering = false;

		if (OnUserLoggedOut != null){
			OnUserLoggedOut();
		}

    }

	//Check entered password
	private bool CheckPassword(string password)
    {

		bool check = false;

        // Checks locally, with no request. It builds the header this password would give, once
        // with the account and once with the pseudo as login, and returns true only when the
        // stored auth equals either one. A session whose auth was built any other way fails
        // whatever password is typed.
        string accountAuthorization = GetAuthFor(
            new Hashtable()
                .AddToTable("login", currentPlayer.account)
                .AddToTable("password", password)
        );

        string pseudoAuthorization = GetAuthFor(
            new Hashtable()
                .AddToTable("login", currentPlayer.pseudo)
                .AddToTable("password", password)
        );

        if (string.Compare(auth, accountAuthorization) == 0 || string.Compare(auth, pseudoAuthorization) == 0)
        {
            check = true;
        }

        return check;

    } // end CheckPassword

    /// <summary>
    /// Checks the old password locally, then compares the new password and its confirmation
    /// exactly, case included. Only when both pass does it send PUT /user/{id} with the encoded new
    /// password under the current header. Either failure shows a popup and sends nothing;
    /// OnPasswordChanged is raised only from the server callbacks.
    /// </summary>
    private void ChangePassword(Hashtable args)
    {

        string oldPassword = (string)args["ActualPasswordField"];
        string newPassword = (string)args["NewPasswordField"];
        string verifyNewPassword = (string)args["ConfirmPasswordField"];

        if (CheckPassword(oldPassword))
        {

            if (string.Compare(newPassword, verifyNewPassword) == 0)
            {

                WWWForm form = new WWWForm();
                form.AddField("password", Controller.EncodePassword(newPassword));

                APIRequest request = new APIRequest();

                request.url = "/user/" + currentPlayer.id;
                request.method = HTTPMethod.PUT;
                request.payload = form.data;
                request.successCallback = OnPasswordUpdated;
                // The args use the account, not the pseudo, as login, so after a change the header
                // is built from the account even if the session began with the pseudo.
                request.successCallbackArgs = new Hashtable()
                    .AddToTable("login", currentPlayer.account)
                    .AddToTable("password", newPassword)
                    .AddToTable("pseudo", currentPlayer.pseudo);
                request.failureCallback = OnPasswordUpdateFailure;

                RemoteRequest remoteRequest = RemoteRequest.GetNewRequest("UpdatePassword");

                request.isInBackground = false;

                remoteRequest.SetRequest(request);

                remoteRequest.SetAuthorization(LoginController.Auth);

                remoteRequest.SendRequest();

            }
            else // not same new password
            {
                Popup popup = Popup.GetNewPopup("PasswordsDoNotMatchPopup");

                popup.InitWith(
                    TextManager._GetTextWithParams("Le nouveau mot de passe et la confirmation{0}sont différents", "Popup erreur login, {0} est un retour à la ligne", System.Environment.NewLine)
                );

                popup.SetAsErrorPopup(true);

                popup.Open();
            }
        }// end if
        else
        {
            Popup popup = Popup.GetNewPopup("WrongPasswordPopup");

            popup.InitWith(
                TextManager._GetText("Mot de passe incorrect", "Popup erreur login")
            );

            popup.SetAsErrorPopup(true);

            popup.Open();
        }
    } // end ChangePassword

    private void OnPasswordUpdated(APIResponse r, Hashtable args){
        String login = (string)args["login"];
        string pseudo = (string) args["pseudo"];
        string newPassword = (string)args["password"];

        // Rebuilds the header from the account and new password and saves it, so the next launch's
        // automatic login sends the new credentials; currentPlayer is left unchanged.
        auth = GetAuthFor(args);

        PlayerPrefs.SetString("auth", auth);

        if (OnPasswordChanged != null){
            OnPasswordChanged(true);
        }

    }

    private void OnPasswordUpdateFailure(APIResponse r, Hashtable args){
        Debug.Log("passwordUpdate FAILURE !");

        Popup popup = Popup.GetNewPopup("PasswordUpdateFailure");
        popup.InitWith(ApiErrorCodes.GetMessageForResponse(r.body));
        popup.SetAsErrorPopup(true);
        popup.Open();

        if (OnPasswordChanged != null){
            OnPasswordChanged(false);
        }
    }

    /// <summary>
    /// Uses the same local password check as ChangePassword, then sends PUT /user/{id} with the new
    /// account. The request is authorized with the old header, since the server holds the old
    /// credentials until this change succeeds.
    /// </summary>
    private void ChangeEmail(Hashtable args)
    {
		string email = (string)args["NewEmailField"];
		string password = (string)args["PasswordField"];


		Debug.Log("Change email");

		// Checking submitted password value

		if (CheckPassword(password))
        {
			Debug.Log("Password OK");

			// Setting new user informations

			string url = "/user/" + currentPlayer.id;

			WWWForm form = new WWWForm();
			form.AddField("account", email);

			APIRequest request = new APIRequest();

			request.url = url;
            request.method = HTTPMethod.PUT;
            request.payload = form.data;
            request.successCallback = OnUpdateEmailSucceed;
            request.successCallbackArgs = new Hashtable()
                .AddToTable("login", email)
                .AddToTable("password", password)
                .AddToTable("pseudo", currentPlayer.pseudo);
			request.failureCallback = OnUpdateEmailFailure;

			RemoteRequest remoteRequest = RemoteRequest.GetNewRequest("UpdateEmail");

			request.isInBackground = false;

            remoteRequest.SetRequest(request);

            remoteRequest.SetAuthorization(LoginController.Auth);

            remoteRequest.SendRequest();

        }
        else{
			Popup popup = Popup.GetNewPopup("WrongPasswordPopup");

			popup.InitWith(
				TextManager._GetText("Mot de passe incorrect", "Popup erreur changement d'email")
			);

			popup.SetAsErrorPopup(true);

			popup.Open();

        }

    }

	/// <summary>
	/// Updates the cached account, a header built from the new email and the unchanged password,
	/// and the saved profile together, so a later CheckPassword can still match.
	/// </summary>
	private void OnUpdateEmailSucceed(APIResponse r, Hashtable args){
		Debug.Log("Email update succeed");

		string email = (string) args["login"];
		currentPlayer.account = email;

		auth = GetAuthFor(args);

		PlayerPrefs.SetString("auth", auth);

		SavePlayerInfos();

		if (OnEmailChanged != null){
			OnEmailChanged(true);
		}

	}
	private void OnUpdateEmailFailure(APIResponse r, Hashtable args){
		Debug.Log("Email update failed");

		Popup popup = Popup.GetNewPopup("EmailUpdateFailure");
		popup.InitWith(ApiErrorCodes.GetMessageForResponse(r.body));
		popup.SetAsErrorPopup(true);
		popup.Open();

		if (OnEmailChanged != null){
			OnEmailChanged(false);
		}
	}

	private void BeforeShowUserInfos(string menuName)
    {
	}

	/// <summary>
	/// The profile is updated in two steps. Email accounts first confirm the password with GET
	/// /user under the current-account header, and their next header is the one built for the new
	/// email. Other account types skip that check and keep the current auth, calling
	/// OnUserValidPassword directly with an empty APIResponse.
	/// </summary>
	private void ModifyUserInfos(Hashtable args) {

		string email = (string)args["email"];
		string pseudo = (string)args["pseudo"];
		string password = (string)args["password"];

		Hashtable argsModify = new Hashtable();

		string authorization = GetAuthFor(
			new Hashtable()
				.AddToTable("login", currentPlayer.account)
                .AddToTable("password", password)
		);

		string newAuthorization = GetAuthFor(
            new Hashtable()
				.AddToTable("login", email)
				.AddToTable("password", password)
		);



		argsModify.Add("email", email);
		argsModify.Add("pseudo", pseudo);
		argsModify.Add("authorization", authorization);

		if (currentPlayer.accountTypeId == "email")
		{
			argsModify.Add("newAuthorization", newAuthorization);
		}
		else
		{
			argsModify.Add("newAuthorization", auth);
		}

		// Checking submitted password value

		if (currentPlayer.accountTypeId == "email")
		{
			RemoteRequest request = RemoteRequest.GetNewRequest("VerifyPassword");

			request.SetRequest(new APIRequest{
					url = "/user",
					successCallback = OnUserValidPassword,
					successCallbackArgs = argsModify,
					failureCallback = OnUserInvalidPassword
				}
			);

			request.SetAuthorization(authorization);

			request.SendRequest();

		}
		else
		{
			OnUserValidPassword(new APIResponse(), argsModify);
		}
    } //end ModifyUserInfos


    /// <summary>
    /// Sends PUT /user/{id} with pseudo and email, adding "account" only for email accounts so
    /// other types keep their login. It is authorized with the stored Auth, and the args pass
    /// through so OnUserUpdated receives newAuthorization.
    /// </summary>
    private void OnUserValidPassword(APIResponse r, Hashtable args){
        string pseudo = (string)args["pseudo"];
        string email = (string)args["email"];

        WWWForm form = new WWWForm();

        form.AddField("pseudo", pseudo);
        form.AddField("email", email);

        if (currentPlayer.accountTypeId == "email")
        {
            form.AddField("account", email);
        }

        RemoteRequest request = RemoteRequest.GetNewRequest("UpdateUserInfos");

        request.SetRequest(new APIRequest
            {
                url = "/user/" + currentPlayer.id,
                method = HTTPMethod.PUT,
                payload = form.data,
                successCallback = OnUserUpdated,
                successCallbackArgs = args,
                failureCallback = OnUserUpdateFailure
            }
        );

        request.SetAuthorization(Auth);

        request.SendRequest();
        
    }

    private void OnUserInvalidPassword(APIResponse r, Hashtable args){
        //Password doesn't match user's password
        Popup popup = Popup.GetNewPopup("WrongPasswordPopup");
        popup.InitWith(TextManager._GetText("Mot de passe incorrect", "Popup erreur login"));
        popup.SetAsErrorPopup(true);
        popup.Open();
    }

    /// <summary>
    /// Logs in again with the new header. Login reuses it as is and, with no menuName or from,
    /// opens "MainMenuOnline".
    /// </summary>
    private void OnUserUpdated(APIResponse r, Hashtable args){
        string newAuthorization = (string)args["newAuthorization"];
		LoginController.Instance.Login(new Hashtable{{"auth", newAuthorization}});
    }

    private void OnUserUpdateFailure(APIResponse r, Hashtable args){
    } 

	/// <summary>
	/// Sets the migration flag before starting the Facebook login, so the flag is already set when
	/// that login runs.
	/// </summary>
	private void StartAccountMigration(Hashtable args)
	{
		FacebookManager.migratingAccount = true;

		FacebookManager.Instance.FBLogin();
	}
	
	
	/// <summary>
	/// Sends POST /password with the email as "login" and no authorization, so it needs no session;
	/// the outcome is shown only in a popup.
	/// </summary>
	private void AskForPasswordReset(Hashtable args)
	{

		string email = (string)args["EmailField"];

		WWWForm form = new WWWForm();
		form.AddField("login", email);


		RemoteRequest request = RemoteRequest.GetNewRequest("PasswordForgottenRequest");
		
		request.SetRequest(new APIRequest{
				url = "/password",
				method = HTTPMethod.POST,
				payload = form.data,
				successCallback = OnAskForPasswordResetSucceed,
				failureCallback = OnAskForPasswordResetFailure
			}
		);

		request.SendRequest();

	}

	private void OnAskForPasswordResetSucceed(APIResponse r, Hashtable args){
        Popup popup = Popup.GetNewPopup("PasswordForgottenSucceed");

        popup.InitWith(
            TextManager._GetText("Un E-mail vous permettant de réinitialiser votre mot de passe vous a été envoyé !", "Popup réinitialisation mot de passe")
        );

        popup.Open();
	}
	private void OnAskForPasswordResetFailure(APIResponse r, Hashtable args){
        Popup popup = Popup.GetNewPopup("PasswordForgottenFailure");

		string msg = ApiErrorCodes.GetMessageForResponse(r.body);

        popup.InitWith(
            msg
        );

        popup.SetAsErrorPopup(true);

        popup.Open();
	}
}
