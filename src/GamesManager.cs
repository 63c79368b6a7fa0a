using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Obtebex.DataStructs;
using Obtebex.Remote;
using SimpleJSON;

/// <summary>
/// Starts the challenges the player picks, runs a game's words and clock, and sends the finished
/// game to the server. The game itself (GameLogic and GameCanvas, from UI/) lives outside the
/// menus, which stay hidden while it runs.
/// </summary>
public class GamesManager : MonoBehaviour {

	public delegate void GameStart();
	public static event GameStart ReadyToStartGame;

	static GamesManager instance = null;
	public static GamesManager Instance { get { return instance; } }

	static GameParams currentGameParams = null;
	public static GameParams CurrentGameParams { get { return currentGameParams; } }

	/// <summary>
	/// True when the player is to play and the round before was completed by the opponent: that
	/// round's recap comes first.
	/// </summary>
	public bool ShouldStartGameAfterRecap { get; private set; }

	/// <summary>
	/// The length of a game, in seconds.
	/// </summary>
	public float gameDuration = 60f;

	/// <summary>
	/// The three lists of ChallengesScreen.
	/// </summary>
	public ChallengeOptimizedList toPlayChallenges;
	public ChallengeOptimizedList waitingChallenges;
	public ChallengeOptimizedList finishedChallenges;

	private List<Word> words;
	private int nextWordIndex;
	private List<float> wordsTimes;
	private float timeLeft;
	private float wordTime;
	private bool isPlaying;
	private InputWord inputWord;

	public float TimeLeft { get { return timeLeft; } }

	void Awake() {
		instance = this;
		ToPlayChallenge.OnChallengeClicked += PlayChallenge;
		FriendSuggestion.OnChallengeButtonClicked += ChallengePlayer;
		StatsManager.OnChallengePlayerAction += ChallengePlayer;
		ObtebexFriend.OnButtonClicked += HandleOnFriendClicked;
		// Subscribed first, so the theme is set before the versus menu reads it.
		ToSelectTheme.OnThemeSelected += HandleOnThemeSelected;
		InputWord.OnWordFound += HandleOnWordFound;
	}

	void OnDestroy() {
		ToPlayChallenge.OnChallengeClicked -= PlayChallenge;
		FriendSuggestion.OnChallengeButtonClicked -= ChallengePlayer;
		StatsManager.OnChallengePlayerAction -= ChallengePlayer;
		ObtebexFriend.OnButtonClicked -= HandleOnFriendClicked;
		ToSelectTheme.OnThemeSelected -= HandleOnThemeSelected;
		InputWord.OnWordFound -= HandleOnWordFound;
	}

	public static void SetCurrentParams(GameParams gameParams) {
		currentGameParams = gameParams;
		if (instance != null) {
			instance.ShouldStartGameAfterRecap = gameParams != null && gameParams.challenge != null && IsRecapFirst(gameParams.challenge);
		}
	}

	static bool IsRecapFirst(Challenge challenge) {
		Round precedent = challenge.GetPrecedentRound();
		return IsPlayersSecondGame(challenge.GetLastRound()) && precedent != null && precedent.secondGame != null && precedent.secondGame.playerId != LoginController.Instance.CurrentPlayer.id;
	}

	/// <summary>
	/// The opponent opened the round and the player has not answered yet.
	/// </summary>
	static bool IsPlayersSecondGame(Round round) {
		return round != null && round.firstGame != null && round.secondGameId == -1 && round.firstGame.playerId != LoginController.Instance.CurrentPlayer.id;
	}

	/// <summary>
	/// Plays the challenge on the theme of its last round when the player answers it, else on a theme
	/// yet to choose. A finished challenge shows its last round.
	/// </summary>
	void PlayChallenge(Challenge challenge) {
		Round lastRound = challenge.GetLastRound();
		bool isFinished = challenge.challengeStatusId == "finished";
		GameParams gameParams = new GameParams {
			challenge = challenge,
			opponent = challenge.opponent,
			theme = (isFinished || IsPlayersSecondGame(lastRound)) ? lastRound.GetTheme() : null,
			scores = NewScores()
		};
		SetCurrentParams(gameParams);

		if (isFinished) {
			lastRound.FillScores();
			gameParams.scores = lastRound.scores;
		}
		EventManager.Instance.TriggerRequestMenu((isFinished || ShouldStartGameAfterRecap) ? "NewGameRecapController" : "VersusMenu");
	}

	/// <summary>
	/// Loads the player's challenges into the lists of ChallengesScreen: bound to the screen's entry
	/// and to its pull-to-refresh.
	/// </summary>
	public void LoadChallenges() {
		RemoteRequest request = RemoteRequest.GetNewRequest("GetChallenges");
		request.SetRequest(new APIRequest {
			url = "/challenge",
			successCallback = OnChallengesReceived,
			failureCallback = OnChallengesLoadingFailure
		});
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnChallengesReceived(APIResponse r, Hashtable args) {
		JSONNode data = JSON.Parse(r.body)["data"];
		toPlayChallenges.SetModels(ParseChallenges(data["toPlay"]));
		waitingChallenges.SetModels(ParseChallenges(data["waiting"]));
		finishedChallenges.SetModels(ParseChallenges(data["finished"]));
	}

	static List<Challenge> ParseChallenges(JSONNode data) {
		List<Challenge> challenges = new List<Challenge>();
		foreach (JSONNode node in data.AsArray) {
			challenges.Add(JSONParser.ParseJSONChallenge(node));
		}
		return challenges;
	}

	void OnChallengesLoadingFailure(APIResponse r, Hashtable args) {
		Debug.Log("Challenges loading failure : " + r.body);
	}

	void HandleOnFriendClicked(Friendship friendship) {
		ChallengePlayer(friendship.friend);
	}

	/// <summary>
	/// Creates a challenge against that player, then plays it.
	/// </summary>
	void ChallengePlayer(Player player) {
		WWWForm form = new WWWForm();
		form.AddField("opponentId", player.id);

		APIRequest challengeRequest = new APIRequest {
			url = "/challenge",
			method = HTTPMethod.POST,
			payload = form.data,
			successCallback = OnChallengeCreated,
			failureCallback = OnRequestFailed
		};

		RemoteRequest request = RemoteRequest.GetNewRequest("CreateChallenge");
		request.SetRequest(challengeRequest, false);
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnChallengeCreated(APIResponse r, Hashtable args) {
		PlayChallenge(JSONParser.ParseJSONChallenge(JSON.Parse(r.body)["data"]));
	}

	void HandleOnThemeSelected(Theme theme) {
		if (currentGameParams != null) {
			currentGameParams.theme = theme;
		}
	}

	/// <summary>
	/// Called at the end of the countdown: the round's words are drawn from its theme with the
	/// round's id, so both players of a round get the same words.
	/// </summary>
	public static void StartGame() {
		instance.LaunchGame();
	}

	/// <summary>
	/// Scores of a game not played yet: no word found.
	/// </summary>
	static RoundScores NewScores() {
		return new RoundScores {
			wordsFound = new List<Word>(),
			wordsScores = new List<int>(),
			wordsTries = new List<int>()
		};
	}

	void LaunchGame() {
		Round round = (currentGameParams.challenge != null) ? currentGameParams.challenge.GetLastRound() : null;
		int seed = (round != null) ? round.id : Random.Range(0, 100000);
		words = ThemesManager.GetWordsForTheme(currentGameParams.theme);
		System.Random random = new System.Random(seed);
		for (int i = words.Count - 1; i > 0; i--) {
			int j = random.Next(i + 1);
			Word word = words[i];
			words[i] = words[j];
			words[j] = word;
		}

		currentGameParams.scores = NewScores();
		wordsTimes = new List<float>();
		nextWordIndex = 0;
		timeLeft = gameDuration;

		UIController.Instance.gameObject.layer = LayerMask.NameToLayer("Default");
		GameObject gameLogic = Instantiate(Resources.Load("UI/GameLogic")) as GameObject;
		gameLogic.name = "GameLogic";
		GameObject gameCanvas = Instantiate(Resources.Load("UI/GameCanvas")) as GameObject;
		gameCanvas.name = "GameCanvas";
		inputWord = gameCanvas.GetComponentInChildren<InputWord>();

		if (ReadyToStartGame != null) {
			ReadyToStartGame();
		}

		isPlaying = true;
		NextWord();
	}

	void Update() {
		if (!isPlaying) {
			return;
		}
		// QuitButton destroys the game: it is over, unsent.
		if (inputWord == null) {
			isPlaying = false;
			return;
		}

		timeLeft -= Time.deltaTime;
		wordTime += Time.deltaTime;
		if (timeLeft <= 0f) {
			EndGame();
		}
	}

	void HandleOnWordFound(Word word, int score, int tries) {
		currentGameParams.scores.wordsFound.Add(word);
		currentGameParams.scores.wordsScores.Add(score);
		currentGameParams.scores.wordsTries.Add(tries);
		wordsTimes.Add(wordTime);
		NextWord();
	}

	void NextWord() {
		if (nextWordIndex >= words.Count) {
			EndGame();
			return;
		}
		wordTime = 0f;
		inputWord.SetWord(words[nextWordIndex]);
		nextWordIndex++;
	}

	/// <summary>
	/// Sends the game to POST /challenge/{id}/game; the reply's challenge replaces the current one
	/// and the recap opens.
	/// </summary>
	void EndGame() {
		isPlaying = false;
		int hintsUsed = inputWord.HintsUsed;
		Destroy(GameObject.Find("GameLogic"));
		Destroy(GameObject.Find("GameCanvas"));

		if (currentGameParams.challenge == null) {
			ShowRecap();
			return;
		}

		RoundScores scores = currentGameParams.scores;
		List<string> wordIds = new List<string>();
		List<string> times = new List<string>();
		for (int i = 0; i < scores.wordsFound.Count; i++) {
			wordIds.Add(scores.wordsFound[i].id.ToString());
			times.Add(wordsTimes[i].ToString(CultureInfo.InvariantCulture));
		}

		WWWForm form = new WWWForm();
		form.AddField("themeId", currentGameParams.theme.id);
		form.AddField("score", scores.GetTotalWordsScore());
		form.AddField("words", string.Join(",", wordIds.ToArray()));
		form.AddField("scores", string.Join(",", scores.wordsScores.ConvertAll(s => s.ToString()).ToArray()));
		form.AddField("tries", string.Join(",", scores.wordsTries.ConvertAll(t => t.ToString()).ToArray()));
		form.AddField("times", string.Join(",", times.ToArray()));
		form.AddField("gameTypeId", GameMode.challenge.ToString());
		form.AddField("hintsUsed", hintsUsed);

		APIRequest gameRequest = new APIRequest {
			url = string.Format("/challenge/{0}/game", currentGameParams.challenge.id),
			method = HTTPMethod.POST,
			payload = form.data,
			successCallback = OnGameSent,
			failureCallback = OnRequestFailed
		};

		RemoteRequest request = RemoteRequest.GetNewRequest("SendGame");
		request.SetRequest(gameRequest, false);
		request.SetAuthorization(LoginController.Auth);
		request.SendRequest();
	}

	void OnGameSent(APIResponse r, Hashtable args) {
		JSONNode data = JSON.Parse(r.body)["data"];
		Challenge challenge = JSONParser.ParseJSONChallenge(data["challenge"]);
		currentGameParams.challenge = challenge;
		// ShouldStartGameAfterRecap follows the new challenge.
		SetCurrentParams(currentGameParams);

		// The round just played is the last one holding a game of the player.
		int playerId = LoginController.Instance.CurrentPlayer.id;
		for (int i = challenge.rounds.Count - 1; i >= 0; i--) {
			Round round = challenge.rounds[i];
			if ((round.firstGame != null && round.firstGame.playerId == playerId) || (round.secondGame != null && round.secondGame.playerId == playerId)) {
				round.FillScores();
				currentGameParams.scores = round.scores;
				break;
			}
		}

		EventsManager.Instance.HandleEvents(data["events"]);
		ShowRecap();
	}

	void ShowRecap() {
		UIController.Instance.ShowUI();
		EventManager.Instance.TriggerRequestMenu("NewGameRecapController");
	}

	void OnRequestFailed(APIResponse r, Hashtable args) {
		UIController.Instance.ShowUI();
		Popup popup = Popup.GetNewPopup("GameError");
		popup.InitWith(ApiErrorCodes.GetMessageForResponse(r.body), new Popup.PopupCallbacks {
			cancelCallback = (args2) => {
				EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
			}
		}, null, null, false);
		popup.SetAsErrorPopup(true);
		popup.Open();
	}
}
