/*
 * Wraps the Facebook SDK for a Unity game as one persistent object. It initialises the SDK and
 * logs the player in with email and friend permissions. Through the game's API it then logs into
 * an existing account, starts account creation with a nickname popup, or links an email account to
 * Facebook when migratingAccount is set. Static flags hold login and account-creation progress for
 * other code to read and set. It also shares links and invites, downloads profile pictures from
 * GraphUrl into textures, and loads the friend list, reporting results through static events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Obtebex.Remote;
using Facebook.Unity;
using SimpleJSON;
using Obtebex.DataStructs;
using System;

public class FacebookManager : MonoBehaviour {

	/// <summary>
	/// Set to true by the SDK init callback; nothing in this class reads it before calling FB.
	/// </summary>
	public static bool ready = false;

	/// <summary>
	/// The signed-in player's own picture, replaced on each GetPictureCallback run and null until
	/// the first one finishes.
	/// </summary>
	Texture2D profilePicture = null;
	/// <summary>
	/// Friend pictures keyed by Facebook id, created in Awake and filled by
	/// GetProfilePictureCallback, which reuses an entry when the same id is downloaded again.
	/// </summary>
	Dictionary<string, Texture2D> facebookProfilePictures = null;
	public Dictionary<string, Texture2D> FacebookProfilePictures { get { return facebookProfilePictures; } }

	const string FACEBOOK_URL = "http://www.facebook.com/dialog/feed";
	// Pictures come from the setting FACEBOOK_GRAPH_URL, by default the game server's placeholder images.
	static string GraphUrl { get { return Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? RemoteRequest.ApiUrl + "/image/"; } }

	/// <summary>
	/// When true, a successful login links the Facebook token to the current email account instead
	/// of logging in; the GetProfilePicture popup sets it and either migration callback clears it.
	/// </summary>
	public static bool migratingAccount = false;
	static bool isCreatingAccount = false;
	static bool isLoggingIn = false;
	static bool isLoggedIn = false;

	static List<string> permissions = new List<string>();

	/// <summary>
	/// created is static so it outlives scene loads: any later FacebookManager destroys itself in
	/// Awake, and the first stays as Instance.
	/// </summary>
	static bool created = false;
	static FacebookManager instance = null;
	public static FacebookManager Instance { get { return instance; } }

	/// <summary>
	/// Replaced rather than appended: each successful load and each logout hands listeners a new
	/// list.
	/// </summary>
	List<FacebookFriend> facebookFriendsList;

	public delegate void FacebookProfilePictureLoaded(string facebookId, Texture2D profilePicture);
	public static event FacebookProfilePictureLoaded OnFacebookProfilePictureLoaded;

	public delegate void FacebookFriendsLoaded(List<FacebookFriend> facebookFriends);
	public static event FacebookFriendsLoaded OnFacebookFriendsLoaded;

	public delegate void FacebookFriendProfilePictureLoaded(string facebookId, Texture2D avatarTexture);
	public static event FacebookFriendProfilePictureLoaded OnFacebookFriendProfilePictureLoaded;

	#region SHARE TEXTS

	//FACEBOOK SHARE MESSAGES
	public string GetChallengeWonShareMsg(string loser) {
		return TextManager._GetTextWithParams("Je viens de gagner un challenge contre {0} sur le Obtebex !", "Partage facebook (challenge win)", new object[] { loser });
	}

	public string GetChallengeLostShareMsg(string winner) {
		return TextManager._GetTextWithParams("Je viens de perdre un challenge contre {0} sur le Obtebex !", "Partage facebook (challenge lost)", new object[] { winner });
	}

	public string GetAchievementShareMsg(string achievementName) {
		return TextManager._GetTextWithParams("Je viens de débloquer le trophée {0} sur le Obtebex !", "Partage facebook (achievement unlocked)", new object[] { achievementName });
	}

	public string GetLevelShareMsg(int levelReached) {
		return TextManager._GetTextWithParams("Je viens d’atteindre le niveau {0} sur le Obtebex !", "Partage facebook (level reached)", new object[] { levelReached });
	}

	public string GetInviteMsg() {
		return TextManager._GetText("Inscris-toi et viens me défier sur le Obtebex !", "Invitation Facebook");
	}

	#endregion

	/// <summary>
	/// The created guard means the static permissions list gets its two entries, the logout
	/// subscription and the SDK init only once per run.
	/// </summary>
	void Awake() {
		if (!created) {
			instance = this;
			permissions.Add("email");
			permissions.Add("user_friends");
			FB.Init(OnFacebookReady, OnHideUnity);
			DontDestroyOnLoad(this.gameObject);
			LoginController.OnUserLoggedOut += HandleOnUserLoggedOut;
			facebookProfilePictures = new Dictionary<string, Texture2D>();
			created = true;
		} else {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Listeners get an empty list before the SDK session ends, so friend views clear on logout.
	/// </summary>
	void HandleOnUserLoggedOut() {
		facebookFriendsList = new List<FacebookFriend>();
		if (OnFacebookFriendsLoaded != null) {
			OnFacebookFriendsLoaded(facebookFriendsList);
		}
		FB.LogOut();
	}

	void OnFacebookReady() {
		ready = true;
	}

	/// <summary>
	/// args is ignored; the Hashtable parameter only matches the callback shape used elsewhere.
	/// </summary>
	public void LoginDelegate(Hashtable args) {
		FBLogin();
	}

    public void FBLogin()
    {
        LoadingOverlay.ShowLoadingOverlay();
        FB.LogInWithReadPermissions(permissions, OnFacebookLogin);
    }

    /// <summary>
    /// The overlay is hidden first on every path, so the later Hide calls repeat it. With no
    /// Facebook session (cancelled or failed) nothing more happens; an error with a session shows a
    /// popup; otherwise migratingAccount chooses between the account check and migration.
    /// </summary>
    private void OnFacebookLogin(ILoginResult result)
    {
        LoadingOverlay.HideLoadingOverlay();

        if (FB.IsLoggedIn)
        {
            if (!String.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("result.Error :" + result.Error);

                Popup loginFailedPopup = Popup.GetNewPopup("FriendRequestFailure");
                loginFailedPopup.InitWith(TextManager._GetText("Problème de connexion avec Facebook", "Popup Facebook"), new Popup.PopupCallbacks(), null, null, false);
                loginFailedPopup.Open();

                LoadingOverlay.HideLoadingOverlay();
            }
            else if (FB.IsLoggedIn && !migratingAccount)
            {
                CreateAccountOrLogin();
            }
            else if (FB.IsLoggedIn && migratingAccount)
            {
                MigrateAccount();
            }
        }
        else
        {
            LoadingOverlay.HideLoadingOverlay();
        }
    }

	/// <summary>
	/// Sends only when there is a token, a game session, and an account type containing "email";
	/// otherwise no request goes out and migratingAccount keeps its value.
	/// </summary>
	void MigrateAccount() {
		if (!String.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString) && LoginController.IsLoggedIn && LoginController.Instance.CurrentPlayer.accountTypeId.Contains("email")) {
			Debug.LogError("MigrateAccount");
			WWWForm form = new WWWForm();
			form.AddField("token", AccessToken.CurrentAccessToken.TokenString);
			RemoteRequest request = RemoteRequest.GetNewRequest("MigrateToFacebookAccount");
			// PUT to the player's facebook route with the token in the form body, authorised with
			// the game session's auth rather than the Facebook one.
			request.SetRequest(new APIRequest {
				url = "/user/" + LoginController.Instance.CurrentPlayer.id + "/facebook",
				method = HTTPMethod.PUT,
				payload = form.data,
				successCallback = OnSuccesfulMigration,
				failureCallback = OnFailedMigration
			});
			request.SetAuthorization(LoginController.Auth);
			request.SendRequest();
		}
	}

	void OnSuccesfulMigration(APIResponse r, Hashtable args) {
        LoadingOverlay.HideLoadingOverlay();
		Debug.LogError("OnSuccesfulMigration");
		migratingAccount = false;
        AfterMigrationConfirmation();
	}

	/// <summary>
	/// Ends the game session and starts a new Facebook login; since migratingAccount is now false,
	/// that login goes through CreateAccountOrLogin.
	/// </summary>
	void AfterMigrationConfirmation() {
        LoginController.Instance.Logout();
        Instance.FBLogin();
	}

	void OnFailedMigration(APIResponse r, Hashtable args) {
        LoadingOverlay.HideLoadingOverlay();
        Debug.LogError("OnFailedMigration");
		migratingAccount = false;
	}

	/// <summary>
	/// Probes /user with Basic auth over "facebook:" plus the token, e.g. token "abc" gives "Basic
	/// " followed by the base64 of "facebook:abc". Success means an account exists and that auth is
	/// passed on to log in to MainMenuOnline; any failure is taken as no account and opens the
	/// nickname popup with the token under "account".
	/// </summary>
	void CreateAccountOrLogin() {

		RemoteRequest request = RemoteRequest.GetNewRequest("FacebookAccountCheck");
		string auth = "Basic " + Controller.Base64Encode("facebook:" + AccessToken.CurrentAccessToken.TokenString);

		request.SetRequest(new APIRequest {
			url = "/user",
			successCallback = LoginWithFB,
			successCallbackArgs = new Hashtable { { "auth", auth }, { "menuName", "MainMenuOnline" } },
			failureCallback = CreateAccount,
			failureCallbackArgs = new Hashtable { { "account", AccessToken.CurrentAccessToken.TokenString } }
		});

		request.SetAuthorization(auth);
		request.SendRequest();
	}

	/// <summary>
	/// isLoggingIn is raised before the success args (auth and menuName) go to LoginController.
	/// </summary>
	void LoginWithFB(APIResponse r, Hashtable args) {
		isLoggingIn = true;
		LoginController.Instance.Login(args);
	}

	/// <summary>
	/// Unsubscribing before subscribing keeps a single HandleOnPseudoChosen however often this
	/// runs. The popup's validation adds the typed nickname to args, which already hold the token
	/// as "account", and registers with that.
	/// </summary>
	void CreateAccount(APIResponse r, Hashtable args) {
		isCreatingAccount = true;
		EventManager.OnPseudoChosen -= HandleOnPseudoChosen;
		EventManager.OnPseudoChosen += HandleOnPseudoChosen;
		Popup pseudoChoicePopup = Popup.GetNewPopup("EnterPseudo");
		GameObject pseudoField = Instantiate(Resources.Load("UI/PseudoInputField")) as GameObject;
		InputField pseudoInputField = pseudoField.GetComponent<InputField>();
		pseudoChoicePopup.InitWith(TextManager._GetText("Choisis un pseudo :", "Popup de choix de pseudo"),
		new Popup.PopupCallbacks() {
			validationCallback = (Hashtable arguments) => {
				InputField pseudoFieldTmp = arguments["pseudoField"] as InputField;
				string pseudo = pseudoFieldTmp.text;
				Debug.Log("pseudo is " + pseudo);
				args["pseudo"] = pseudo;
				LoginController.Instance.Register(args);
			},
			validationArgs = new Hashtable { { "pseudoField", pseudoInputField } }
		},
		TextManager._GetText("Valider", "Bouton sur popup de choix de pseudo"), string.Empty, true);
		// Places the instantiated input field inside the popup with the given two size values.
		pseudoChoicePopup.AddContent(pseudoField, 200f, 700f);
		pseudoChoicePopup.Open();
	}

	/// <summary>
	/// Registers from the OnPseudoChosen event instead of the popup, reading the current token
	/// again rather than using the failure args.
	/// </summary>
	void HandleOnPseudoChosen (string pseudo) {
		Hashtable arguments = new Hashtable {
			{ "account" , AccessToken.CurrentAccessToken.TokenString },
			{ "pseudo" , pseudo }
		};
		LoginController.Instance.Register(arguments);
	}



	/// <summary>
	/// Each share pairs a localised message with a fixed server image and an empty description;
	/// ShareToFacebook links every share to the same app link with no result callback.
	/// </summary>
	public void ShareWin(string loser) {
		ShareToFacebook(GetChallengeWonShareMsg(loser),
			string.Empty,
			new System.Uri("http://www.quizapp.example/api/facebook/shareWin/image"));
	}

	public void ShareLose(string winner) {
		ShareToFacebook(GetChallengeLostShareMsg(winner),
			string.Empty,
			new System.Uri("http://www.quizapp.example/api/facebook/shareLose/image"));
	}

	public void ShareAchievement(string achievementName, string achievementId) {
		ShareToFacebook(GetAchievementShareMsg(achievementName),
			string.Empty,
			new System.Uri("http://www.quizapp.example/api/achievement/" + achievementId + "/image/hd"));
	}

	public void ShareLevel(int levelReached) {
		ShareToFacebook(GetLevelShareMsg(levelReached),
			string.Empty,
			new System.Uri("http://www.quizapp.example/api/facebook/shareLevel/image"));
	}

	/// <summary>
	/// Uses the mobile-only AppInvite with its own image and no callback.
	/// </summary>
	public void InviteFriend() {
		FB.Mobile.AppInvite(new System.Uri("https://fb.me/APP_LINK_ID"),
		new System.Uri("http://www.quizapp.example/api/facebook/invite/image"), null);
	}

	void ShareToFacebook(string title, string description, System.Uri picture) {
		FB.ShareLink(
			new System.Uri("https://fb.me/APP_LINK_ID"), title, description, picture, null);
	}
	
	
	/// <summary>
	/// These flags are public setters for other code; inside this class isCreatingAccount and
	/// isLoggingIn are only ever set to true, and isLoggedIn changes only through SetIsLoggedIn.
	/// </summary>
	public static bool IsCreatingFBAccount() { return isCreatingAccount; }
	public static bool IsNotCreatingFBAccount() { return !isCreatingAccount; }
	public static void SetIsCreatingFBAccount(bool creatingAccount) { isCreatingAccount = creatingAccount; }

	public static bool IsLoggingIn() { return isLoggingIn; }
	public static void SetIsLoggingIn(bool loggingIn) { isLoggingIn = loggingIn; }

	public static bool IsLoggedIn() { return isLoggedIn; }
	public static bool IsNotLoggedIn() { return !isLoggedIn; }
	public static void SetIsLoggedIn(bool loggedIn) { isLoggedIn = loggedIn; }


	/// <summary>
	/// Stops game time while SDK UI covers the game and sets it back to 1, not to any earlier
	/// scale.
	/// </summary>
	private void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	
	/// <summary>
	/// Signed in: downloads the player's own picture. Not signed in: a popup whose confirm starts a
	/// login with migratingAccount set, so success links Facebook to the current account. The popup
	/// is shown by activating its object rather than Open.
	/// </summary>
	public void GetProfilePicture() {
		Debug.Log ("GetProfilePicture");

		if (FB.IsLoggedIn) {
		
			StartCoroutine (GetPictureCallback (AccessToken.CurrentAccessToken.UserId));
		} else {
			Debug.Log("NOT WORKING");

			Popup popup = Popup.GetNewPopup("NotConnectedToFacebook");
			string content = TextManager._GetTextWithParams ("Vous n'êtes pas connecté avec Facebook,{0}Voulez-vous utiliser Facebook ?", "Popup Facebook", new System.Object[]{System.Environment.NewLine});
			popup.InitWith(content, new Popup.PopupCallbacks{
				validationCallback = (Hashtable args) => { 
					LoadingOverlay.ShowLoadingOverlay();
					FacebookManager.migratingAccount = true;
					FB.LogInWithReadPermissions(FacebookManager.permissions, OnFacebookLogin);
				}
			}, null, null, false);
			popup.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The texture is made before waiting, and LoadImageIntoTexture resizes it to the downloaded
	/// image, so 128x128 is only a starting size. The image is then written as JPEG to
	/// persistentDataPath/FacebookProfilePicture/&lt;id&gt;.jpg, replacing any earlier file, before
	/// the event fires.
	/// </summary>
	IEnumerator GetPictureCallback(string facebookId){
		Debug.LogError("facebookId : " + facebookId);
		WWW www = new WWW(GraphUrl + facebookId + "/picture?type=large");
		profilePicture = new Texture2D (128, 128, TextureFormat.ARGB32, false);
		yield return www;
		www.LoadImageIntoTexture (profilePicture);
		Directory.CreateDirectory(Application.persistentDataPath + Path.DirectorySeparatorChar + "FacebookProfilePicture");
		byte[] textureBuffer = profilePicture.EncodeToJPG ();
		string writeFilepath = Application.persistentDataPath + Path.DirectorySeparatorChar + "FacebookProfilePicture" + Path.DirectorySeparatorChar + facebookId +".jpg";
		File.WriteAllBytes (writeFilepath, textureBuffer); // Now write all bytes.

		if (OnFacebookProfilePictureLoaded != null) {
			OnFacebookProfilePictureLoaded(facebookId, profilePicture);
		}
	}

	/// <summary>
	/// Public coroutine for callers to start. For an id already cached, the existing texture is
	/// refilled, so objects holding it see the new pixels. It creates the directory but writes no
	/// file.
	/// </summary>
	public IEnumerator GetProfilePictureCallback(string facebookId) {
		WWW www = new WWW(GraphUrl + facebookId + "/picture?type=large");
		yield return www;
		if (!facebookProfilePictures.ContainsKey(facebookId)) {
			Directory.CreateDirectory(Application.persistentDataPath + Path.DirectorySeparatorChar + "FacebookProfilePicture");
			Texture2D friendProfilePicture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(friendProfilePicture);
			facebookProfilePictures.Add(facebookId, friendProfilePicture);
		} else {
			Texture2D friendProfilePicture = facebookProfilePictures[facebookId];
			www.LoadImageIntoTexture(friendProfilePicture);
		}
		// After either branch the cache holds an entry for this id, so the lookup cannot miss.
		if (OnFacebookFriendProfilePictureLoaded != null) {
			OnFacebookFriendProfilePictureLoaded(facebookId, facebookProfilePictures[facebookId]);
		}

	}

	/// <summary>
	/// Reuses the player-picture coroutine, so it also replaces profilePicture and saves the file
	/// for this id.
	/// </summary>
	public void GetProfilePictureOnDevice(string facebookId) {
		StartCoroutine (GetPictureCallback (facebookId));
	}

	public Texture2D GetProfilePictureTexture() {
		return profilePicture;
	}

	/// <summary>
	/// Same Basic auth as the account check; the success args are not read by
	/// GetFacebookFriendsSuccess.
	/// </summary>
	public void LoadFacebookFriends() {
		RemoteRequest request = RemoteRequest.GetNewRequest("GetFacebookFriends");
		string auth = "Basic " + Controller.Base64Encode("facebook:" + AccessToken.CurrentAccessToken.TokenString);
		
		request.SetRequest(new APIRequest {
			url = "/facebook",
			successCallback = GetFacebookFriendsSuccess,
			successCallbackArgs = new Hashtable { { "auth", auth }, { "menuName", "MainMenuOnline" } },
			failureCallback = GetFacebookFriendsFailure
			});
		
		request.SetAuthorization(auth);
		request.SendRequest();
	}

	/// <summary>
	/// The body is expected to have a "data" array of objects with "id" and "name". If parsing
	/// fails, listeners still receive an empty list. Ids are kept as text, so long ids keep every digit.
	/// </summary>
	void GetFacebookFriendsSuccess(APIResponse r, Hashtable args) {
		facebookFriendsList = new List<FacebookFriend>();
		JSONNode node = JSON.Parse(r.body);
		if (node != null) {
			JSONArray nodes = node["data"].AsArray;
			foreach (JSONNode n in nodes) {
				FacebookFriend friend = new FacebookFriend(){
					id = n["id"].Value,
					name = n["name"].Value
				};
				facebookFriendsList.Add(friend);
			}
		}
		if (OnFacebookFriendsLoaded != null) {
			OnFacebookFriendsLoaded(facebookFriendsList);
		}
	}

	/// <summary>
	/// Only logged: no event fires, so listeners keep whatever list they last received.
	/// </summary>
	void GetFacebookFriendsFailure(APIResponse r, Hashtable args) {
		Debug.Log("GetFacebookFriendsFailure");
	}


}
