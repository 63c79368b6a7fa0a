/*
 * Shows a player's profile and statistics screen, either for the signed-in user or for another
 * player. A single kept-alive instance finds its UI elements in Awake and Start. It then reacts to
 * friend-profile visits, avatar touches or a direct call to SetProfileAndStatsInformations by
 * loading a Player, from the server or from a Friendship, into the shared actualPlayer. A
 * successful load fills name, level, rank, best scores, the won/lost circle and best opponent,
 * after choosing the user or friend ranking box, because later lookups search inside it. Other
 * code listens through static events for loaded stats and for challenge or add-friend button
 * clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Obtebex.Remote;
using SimpleJSON;
using UnityEngine.SocialPlatforms;
using System;

using data = Obtebex.DataStructs;

public class StatsManager : MonoBehaviour {

	/// <summary>
	/// Raised by SetStatistics each time a non-null player's statistics are copied into the
	/// statistics field, before the circle and best opponent are drawn.
	/// </summary>
	public delegate void LoadPlayerInfos ();
	public static event LoadPlayerInfos OnLoadPlayerInfos;

	/// <summary>
	/// Raised with the loaded player's statistics after the server returns either the current user
	/// or another player by id.
	/// </summary>
	public delegate void PlayerUpdated (data.Statistics statistics);
	public static event PlayerUpdated OnPlayerUpdated;

	/// <summary>
	/// Raised by the challenge button with the player currently shown.
	/// </summary>
	public delegate void ChallengePlayerAction(data.Player player);
	public static event ChallengePlayerAction OnChallengePlayerAction;

	public delegate void AskFriendAction(data.Player player);
	public static event AskFriendAction OnAskFriendAction;

	/// <summary>
	/// Set by the first instance to wake; later instances destroy their own GameObject.
	/// </summary>
	static StatsManager instance = null;
	public static StatsManager Instance { get { return instance; } }

	/// <summary>
	/// Copy of actualPlayer.statistics made by SetStatistics; UpdateWonLostRatioCircle reads it, so
	/// it reflects the last player drawn.
	/// </summary>
	data.Statistics statistics;
	public data.Statistics Statistics {
		get { return statistics; }
		set { SetStatistics (); }
	}


	/// <summary>
	/// Root of the profile screen; every Find path in GetElements, Start and SetStrings is relative
	/// to it, so renaming a child in that hierarchy breaks those lookups.
	/// </summary>
	public GameObject profileView;

	Image playerAvatar;
	Image facebookImageFrame;
	Text playerLevel;
	Text playerName;
	Text playerRanking;
	Button challengeButton;
	Button addFriendButton;


	GameObject userRankingBox;
	GameObject friendRankingBox;
	GameObject rankingBox;
	GameObject bestScores;
	GameObject ratioWonLost;
	GameObject bestOpponent;
	Image gameWonImage;
	Image downThumbImage;
	Image upThumbImage;
	Text wonGamesText;
	Text lostGamesText;
	GameObject gamesWon;
	GameObject gamesLost;

	Text bestOpponentName;
	Text userScoreVSBestOpponent;
	Text bestOpponentScore;
	/// <summary>
	/// Static, so the player on display is shared by all instances rather than held per instance.
	/// </summary>
	static data.Player actualPlayer;
	public data.Player ActualPlayer {
		get { return actualPlayer; }
	}

	/// <summary>
	/// Keeps the first instance across scene loads. GetElements runs here so the ratio and
	/// best-opponent objects it finds exist before Start searches inside them.
	/// </summary>
	void Awake(){
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
		GetElements();
	}

	/// <summary>
	/// Caches the fixed parts of the profile view; the player name and ranking texts are not cached
	/// here because they live under whichever ranking box is active.
	/// </summary>
	void GetElements(){
		playerAvatar = profileView.transform.Find ("ScrollRect/VerticalList/PlayerPresentation/ImageMask/Avatar").GetComponent<Image>();
		facebookImageFrame = profileView.transform.Find ("ScrollRect/VerticalList/PlayerPresentation/FacebookImageFrame").GetComponent<Image>();
		playerLevel = profileView.transform.Find ("ScrollRect/VerticalList/PlayerPresentation/LevelBackground/Text").GetComponent<Text>();	
		
		userRankingBox = profileView.transform.Find ("ScrollRect/VerticalList/PlayerPresentation/UserRankingBox").gameObject;
		friendRankingBox = profileView.transform.Find ("ScrollRect/VerticalList/PlayerPresentation/FriendRankingBox").gameObject;

		challengeButton = friendRankingBox.transform.Find("ChallengeButton").GetComponent<Button>();
		addFriendButton = friendRankingBox.transform.Find("AddFriendButton").GetComponent<Button>();

		bestScores = profileView.transform.Find ("ScrollRect/VerticalList/BestScores").gameObject;
		ratioWonLost = profileView.transform.Find ("ScrollRect/VerticalList/Statistics/Ratio").gameObject;
		bestOpponent = profileView.transform.Find ("ScrollRect/VerticalList/Statistics/StatsGrid/BestOpponent").gameObject;
	}

	// Use this for initialization
	void Start () {
        // Each subscription here is removed in OnDestroy, so a destroyed instance stops receiving
        // these static events.
        ObtebexFriend.OnVisitFriendProfile += HandleOnVisitFriendProfile;
        FacebookManager.OnFacebookFriendProfilePictureLoaded += HandleOnFacebookFriendProfilePictureLoaded;
        AvatarsManager.OnAvatarTouched += HandleOnAvatarTouched;

        gameWonImage = ratioWonLost.transform.FindChild("WonImage").GetComponent<Image>();
        downThumbImage = ratioWonLost.transform.FindChild("DownThumbImage").GetComponent<Image>();
        upThumbImage = ratioWonLost.transform.FindChild("UpThumbImage").GetComponent<Image>();
        wonGamesText = ratioWonLost.transform.Find("GamesWon/WonScoreBackground/Text").GetComponent<Text>();
        lostGamesText = ratioWonLost.transform.Find("GamesLost/LostScoreBackground/Text").GetComponent<Text>();
        gamesWon = ratioWonLost.transform.FindChild("GamesWon").gameObject;
        gamesLost = ratioWonLost.transform.FindChild("GamesLost").gameObject;

        bestOpponentName = bestOpponent.transform.FindChild("OpponentName").GetComponent<Text>();
        userScoreVSBestOpponent = bestOpponent.transform.Find("UserScoreBackground/UserText").GetComponent<Text>();
        bestOpponentScore = bestOpponent.transform.Find("OpponentScoreBackground/OpponentText").GetComponent<Text>();


		// Clearing runtime listeners first keeps the handlers added here from piling up if Start
		// runs again on buttons that were already wired.
		challengeButton.onClick.RemoveAllListeners ();
		challengeButton.onClick.AddListener (() =>  {ChallengePlayer();});
		addFriendButton.onClick.RemoveAllListeners ();
		addFriendButton.onClick.AddListener (() =>  {AddFriend();});

		SetStrings();
	}

	/// <summary>
	/// Fills the static labels with localized text; each _GetText call passes a source string and a
	/// context note for TextManager.
	/// </summary>
	void SetStrings(){
		Text rankingTextUserPanel = profileView.transform.Find("ScrollRect/VerticalList/PlayerPresentation/UserRankingBox/Ranking/Panel/Text").GetComponent<Text>();
		Text rankingTextFriendPanel = profileView.transform.Find("ScrollRect/VerticalList/PlayerPresentation/FriendRankingBox/Ranking/Panel/Text").GetComponent<Text>();
		
		Text myAccountButtonText = profileView.transform.Find("ScrollRect/VerticalList/PlayerPresentation/UserRankingBox/MyAccountButton/Text").GetComponent<Text>();
		Text challengeButtonText = profileView.transform.Find("ScrollRect/VerticalList/PlayerPresentation/FriendRankingBox/ChallengeButton/Text").GetComponent<Text>();
		Text addFriendButtonText = profileView.transform.Find("ScrollRect/VerticalList/PlayerPresentation/FriendRankingBox/AddFriendButton/Text").GetComponent<Text>();

		Text bestScoresTitle = profileView.transform.Find("ScrollRect/VerticalList/BestScores/ObtebexMainTitleBar/TitleContent/Text").GetComponent<Text>();
		Text statisticsTitle = profileView.transform.Find("ScrollRect/VerticalList/Statistics/ObtebexMainTitleBar/TitleContent/Text").GetComponent<Text>();
		
		Text wonGamesPanel = profileView.transform.Find("ScrollRect/VerticalList/Statistics/Ratio/GamesWon/WonText").GetComponent<Text>();
		Text lostGamesPanel = profileView.transform.Find("ScrollRect/VerticalList/Statistics/Ratio/GamesLost/LostText").GetComponent<Text>();
		
		Text wordsFoundStat = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/WordsFound/StatName").GetComponent<Text>();
		Text trophiesStat = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/Trophies/StatName").GetComponent<Text>();
		Text bestOpponentStat = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/BestOpponent/StatName").GetComponent<Text>();
		Text gamesPlayedStat = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/GamesPlayed/StatName").GetComponent<Text>();
		Text bestScoreStat = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/BestScore/StatName").GetComponent<Text>();
		Text wordsinOneGame = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/WordsFoundOneGame/StatName").GetComponent<Text>();
		Text averageScore = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/AverageScore/StatName").GetComponent<Text>();
		Text timeInGame = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/TimeInGame/StatName").GetComponent<Text>();
		Text averageTime = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/AverageTime/StatName").GetComponent<Text>();
		Text hintsUsed = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/Hints/StatName").GetComponent<Text>();
		Text wordsSkipped = profileView.transform.Find("ScrollRect/VerticalList/Statistics/StatsGrid/WordsSkipped/StatName").GetComponent<Text>();

		rankingTextUserPanel.text = TextManager._GetText("Classement : #", "Vue statistiques");
		rankingTextFriendPanel.text = TextManager._GetText("Classement : #", "Vue statistiques");
		
		myAccountButtonText.text = TextManager._GetText("Mon compte", "Vue statistiques");
		challengeButtonText.text = TextManager._GetText("Défier", "Vue statistiques");
		addFriendButtonText.text = TextManager._GetText("Ajouter en ami", "Vue statistiques");
		
		bestScoresTitle.text = TextManager._GetText("Mes meilleurs scores", "Vue statistiques");
		statisticsTitle.text = TextManager._GetText("Mes statistiques", "Vue statistiques");
		
		wonGamesPanel.text = TextManager._GetText("Parties gagnées", "Vue statistiques");
		lostGamesPanel.text = TextManager._GetText("Parties perdues", "Vue statistiques");
		
		wordsFoundStat.text = TextManager._GetText("Mots trouvés", "Vue statistiques");
		trophiesStat.text = TextManager._GetText("Trophées", "Vue statistiques");
		// The context note says this label follows the opponent's name, which SetBestOpponent
		// writes into a separate text.
		bestOpponentStat.text = TextManager._GetText("est votre plus grand adversaire", "Vue statistiques (nom de l'adversaire avant), retourne l'adversaire qui a joué le plus de challenges contre l'utilisateur");
		gamesPlayedStat.text = TextManager._GetText("Parties jouées", "Vue statistiques");
		bestScoreStat.text = TextManager._GetText("Meilleur score", "Vue statistiques");
		wordsinOneGame.text = TextManager._GetText("Mots trouvés en 1 partie", "Vue statistiques");
		averageScore.text = TextManager._GetText("Score moyen", "Vue statistiques");
		timeInGame.text = TextManager._GetText("Temps sur le jeu", "Vue statistiques (temps passé dans les challenges, in game)");
		averageTime.text = TextManager._GetText("Temps moyen par mot", "Vue statistiques");
		hintsUsed.text = TextManager._GetText("Indices utilisés", "Vue statistiques");
		wordsSkipped.text = TextManager._GetText("Mots passés", "Vue statistiques");
	}

	/// <summary>
	/// Requests the touched player's full profile from /user/{id} with the signed-in user's
	/// authorization; the reply goes to OnUserByIdLoaded or OnUserByIdFailed.
	/// </summary>
	void HandleOnAvatarTouched(data.Player player){
		RemoteRequest remoteRequest = RemoteRequest.GetNewRequest ("GetUserById");
		APIRequest apiRequest = new APIRequest ()
		{
			url = "/user/"+player.id,
			successCallback = OnUserByIdLoaded,
			successCallbackArgs = new Hashtable (),
			failureCallback = OnUserByIdFailed
		
		};
		apiRequest.isInBackground = false;
		remoteRequest.SetRequest (apiRequest);
		remoteRequest.SetAuthorization (LoginController.Auth);
		remoteRequest.SendRequest ();
	}

	/// <summary>
	/// Replaces actualPlayer with the player parsed from the "data" node, redraws the screen for
	/// it, then notifies OnPlayerUpdated listeners.
	/// </summary>
	void OnUserByIdLoaded(APIResponse r, Hashtable args){

		JSONNode jsonNode = JSON.Parse(r.body);
		data.Player player = jsonNode["data"].ParseJSONPlayer();

		actualPlayer = player;
		SetProfileAndStatsInformationsForAnotherPlayer();
		if(OnPlayerUpdated != null){
			OnPlayerUpdated(actualPlayer.statistics);
		}
	}

	/// <summary>
	/// Shows an error popup; the message takes Environment.NewLine as its {0} parameter to break
	/// the line.
	/// </summary>
	void OnUserByIdFailed(APIResponse r, Hashtable args){
		Popup popup = Popup.GetNewPopup ("FriendRequestFailure");
		popup.InitWith(TextManager._GetTextWithParams("Erreur lors du chargement {0}des informations du joueur", "Popup de chargement des statistiques, {0} est un retour à la ligne", Environment.NewLine));
		popup.SetAsErrorPopup (true);
		popup.Open ();
	}

	void OnDestroy(){
		ObtebexFriend.OnVisitFriendProfile -= HandleOnVisitFriendProfile;
        
		FacebookManager.OnFacebookFriendProfilePictureLoaded -= HandleOnFacebookFriendProfilePictureLoaded;
		AvatarsManager.OnAvatarTouched -= HandleOnAvatarTouched;
	}

	void HandleOnFacebookFriendProfilePictureLoaded (string id, Texture2D avatarTexture) {

	}

	/// <summary>
	/// A friendship already carries the friend player, so this path makes no server request.
	/// </summary>
	void HandleOnVisitFriendProfile (data.Friendship fs) {
		actualPlayer = fs.friend;
		SetProfileAndStatsInformationsForAnotherPlayer();
	}

	/// <summary>
	/// When the player shown is the signed-in user, the own-profile path refetches from /user
	/// instead of drawing the given data. Otherwise the friend ranking box becomes rankingBox
	/// before SetPlayerInformations, which searches under rankingBox for the name and ranking
	/// texts. Both paths ask EventManager to open MyProfileMenu.
	/// </summary>
	void SetProfileAndStatsInformationsForAnotherPlayer(){
		if(actualPlayer.id == LoginController.Instance.CurrentPlayer.id){
			SetProfileAndStatsInformations();
			EventManager.Instance.TriggerRequestMenu ("MyProfileMenu");
		}
		else{
			userRankingBox.SetActive(false);
			friendRankingBox.SetActive(true);
			rankingBox = friendRankingBox;
			rankingBox.SetActive(true);

			SetPlayerInformations();
			SetBestScores ();
			SetStatistics ();
			UpdateAvatarFriend(actualPlayer);
			EventManager.Instance.TriggerRequestMenu ("MyProfileMenu");
		}
	}

	/// <summary>
	/// Public entry point for the own profile; the result arrives later in OnUserLoaded or
	/// OnUserLoadingFailure.
	/// </summary>
	public void SetProfileAndStatsInformations(){
		UpdatePlayerStatistics ();
	}
	/// <summary>
	/// Leaves actualPlayer unchanged when no user is signed in.
	/// </summary>
	void SetPlayer(){
		if(LoginController.Instance.CurrentPlayer != null)
			actualPlayer = LoginController.Instance.CurrentPlayer;
	}

	/// <summary>
	/// Requests /user with the signed-in user's authorization.
	/// </summary>
	void UpdatePlayerStatistics(){
		RemoteRequest remoteRequest = RemoteRequest.GetNewRequest ("GetUser");
		APIRequest apiRequest = new APIRequest ()
		{
			url = "/user",
			successCallback = OnUserLoaded,
			successCallbackArgs = new Hashtable (),
			failureCallback = OnUserLoadingFailure
		};
		apiRequest.isInBackground = false;
		remoteRequest.SetRequest (apiRequest);
		remoteRequest.SetAuthorization (LoginController.Auth);
		remoteRequest.SendRequest ();
	}

	/// <summary>
	/// Stores the parsed player both as actualPlayer and as LoginController's CurrentPlayer, then
	/// switches to the user ranking box. The fill steps only run when CurrentPlayer is non-null,
	/// but OnPlayerUpdated is raised either way.
	/// </summary>
	void OnUserLoaded(APIResponse r, Hashtable args){
		JSONNode jsonNode = JSON.Parse (r.body);
		data.Player player = jsonNode["data"].ParseJSONPlayer ();
		actualPlayer = player;
		LoginController.Instance.CurrentPlayer = player;
		userRankingBox.SetActive(true);
		friendRankingBox.SetActive(false);
		rankingBox = userRankingBox;
		bestScores.SetActive(true);

		if(LoginController.Instance.CurrentPlayer != null){
			// SetPlayer copies CurrentPlayer back into actualPlayer, which at this point is the
			// player just parsed.
			SetPlayer();
			SetPlayerInformations();
			SetBestScores ();
			SetStatistics ();
			UpdateAvatar ();
		}
		
		if(OnPlayerUpdated != null){
			OnPlayerUpdated(actualPlayer.statistics);
		}
	}

	void OnUserLoadingFailure(APIResponse r, Hashtable args){
		Debug.LogError ("OnUserLoadingFailure");
	}

	/// <summary>
	/// Must run before UpdateWonLostRatioCircle, which reads the statistics field assigned here;
	/// with no player nothing is redrawn.
	/// </summary>
	void SetStatistics(){
		if(actualPlayer != null){
			statistics = actualPlayer.statistics;

			if (OnLoadPlayerInfos != null) {
				OnLoadPlayerInfos ();
			}
			UpdateWonLostRatioCircle();
			SetBestOpponent();
		}
	}

	/// <summary>
	/// Hides the best-scores section when the list is null or empty; with no player the section
	/// keeps its previous state.
	/// </summary>
	void SetBestScores(){
		if(actualPlayer != null){
			if(actualPlayer.statistics.bestScores != null && actualPlayer.statistics.bestScores.Count > 0){
				bestScores.SetActive(true);
			}
			else{
				bestScores.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Looks up the name and ranking texts on every call because rankingBox switches between the
	/// user and friend boxes. The add-friend button is hidden when FriendsManager already counts
	/// the player as a friend.
	/// </summary>
	void SetPlayerInformations(){
		playerName = rankingBox.transform.Find("TopBar/PlayerRanked/PlayerName").GetComponent<Text>();
		playerRanking = rankingBox.transform.Find("Ranking/Panel/RankingText").GetComponent<Text>();
		
		if(actualPlayer != null){
			playerName.text = actualPlayer.pseudo;
			playerLevel.text = actualPlayer.statistics.level.ToString();
			playerRanking.text = actualPlayer.statistics.rank.ToString();
		}
		
		if(FriendsManager.Instance.IsFriend(actualPlayer)){
			addFriendButton.gameObject.SetActive(false);
		}
		else{
			addFriendButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Draws the signed-in user's avatar; the Facebook frame is enabled only when avatarType
	/// compares equal to "facebook".
	/// </summary>
	void UpdateAvatar(){
		playerAvatar.sprite = AvatarsManager.Instance.GetAvatar(LoginController.Instance.CurrentPlayer.avatarType, LoginController.Instance.CurrentPlayer.avatarValue, playerAvatar,"wait");
		if(string.Compare(actualPlayer.avatarType, "facebook") == 0){
			facebookImageFrame.enabled = true;
		}else{
			facebookImageFrame.enabled = false;
		}		
	}

	/// <summary>
	/// Same steps as UpdateAvatar, but with the given friend's avatar type and value.
	/// </summary>
	void UpdateAvatarFriend(data.Player friend){
		playerAvatar.sprite = AvatarsManager.Instance.GetAvatar(friend.avatarType, friend.avatarValue, playerAvatar,"wait");
		if(string.Compare(friend.avatarType, "facebook") == 0){
			facebookImageFrame.enabled = true;
		}else{
			facebookImageFrame.enabled = false;
		}		
	}

	/// <summary>
	/// wonRatio is the share of games won. For example, 3 won and 1 lost gives 3 / 4 = 0.75. With no
	/// losses and some wins, wonRatio stays 1. With no games at all, wonRatio is 0.5.
	/// </summary>
	void UpdateWonLostRatioCircle(){
		// Both counters are shown first so that one hidden on an earlier draw reappears.
		gamesWon.SetActive(true);
		gamesLost.SetActive(true);

		// Worked numbers: won 0 and lost 3 gives 0, which hides the won counter, rotates to 44
		// degrees and shows the down thumb. Won 5 and lost 0 keeps 1, which hides the lost
		// counter, rotates to 290 and shows the up thumb. Won 0 and lost 0 gives 0.5, so both
		// counters stay, the rotation stays 315 and the up thumb shows.
		float wonRatio = 1f;
		if(statistics.lost > 0){
			wonRatio = (float)statistics.won / ((float)statistics.won + (float)statistics.lost);
		}
		else if (statistics.lost == 0 && Statistics.won == 0){
			wonRatio = 0.5f;
		}
		// fillAmount takes the ratio directly, so the filled part of the circle is the share of
		// games won.
		gameWonImage.fillAmount = wonRatio;
		gameWonImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 315f);

		// The default rotation covers 0.25 <= wonRatio <= 0.93. Lower and higher ratios each use their
		// own rotation.
		if (wonRatio < 0.25) {
			gameWonImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 44f);
		} else if(wonRatio > 0.93){
			gameWonImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 290f);
		}

		wonGamesText.text = statistics.won.ToString();
		lostGamesText.text = statistics.lost.ToString();

		// Exact float comparisons hold here because 0 only comes from no wins with some losses,
		// and 1 only from the untouched default when there are no losses.
		if(wonRatio == 0f){
			gamesWon.SetActive (false);
		}else if(wonRatio == 1f){
			gamesLost.SetActive (false);
		}

		if(wonRatio >= 0.5f){
			upThumbImage.enabled = true;
			downThumbImage.enabled = false;
		}else{
			upThumbImage.enabled = false;
			downThumbImage.enabled = true;
		}
	}

	/// <summary>
	/// With no best opponent recorded, shows "..." and zero for both scores; otherwise the user's
	/// count comes from scores.win and the opponent's from scores.lose.
	/// </summary>
	void SetBestOpponent(){
		if(actualPlayer.statistics.bestOpponent != null){
			bestOpponentName.text = actualPlayer.statistics.bestOpponent.pseudo;
			userScoreVSBestOpponent.text = actualPlayer.statistics.bestOpponent.scores.win.ToString();
			bestOpponentScore.text = actualPlayer.statistics.bestOpponent.scores.lose.ToString();
		}else{
			bestOpponentName.text = "...";
			userScoreVSBestOpponent.text = "0";
			bestOpponentScore.text = "0";
		}
	}


	/// <summary>
	/// Raises OnChallengePlayerAction with the shown player; does nothing when no listener is
	/// attached.
	/// </summary>
	void ChallengePlayer(){
		if(OnChallengePlayerAction != null){
			OnChallengePlayerAction(actualPlayer);
		}
    }
    /// <summary>
    /// Raises OnAskFriendAction with the shown player; does nothing when no listener is attached.
    /// </summary>
    void AddFriend(){
		if(OnAskFriendAction != null){
			OnAskFriendAction(actualPlayer);
		}
    }
}
