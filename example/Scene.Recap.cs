// The host's part, recaps and results: the round recap (menu NewGameRecapController), the result
// screen, a challenge's summary, and the challenge lists of ChallengesScreen. The row and line
// prefabs are the engine's (Resources.Load("UI/X")); their inspector values are set here.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	/// <summary>
	/// The row prefabs get their pictures and colours first, because the menus and lists below pass
	/// these same prefabs on; finishedRow serves again as the finished challenges' row.
	/// </summary>
	static partial void RecapMenus() {
		// RecapPrefab changes the loaded prefab asset itself, so every line instantiated from it
		// later carries these sprites and colours.
		WordScoreLine wordLine = RecapPrefab<WordScoreLine>("WordScoreLine");
		wordLine.foundScoreBackground = Placeholder("FoundScoreBackground");
		wordLine.notFoundScoreBackground = Placeholder("NotFoundScoreBackground");
		wordLine.evenColor = new Color32(255, 255, 255, 255);
		wordLine.oddColor = new Color32(240, 240, 240, 255);
		TotalScoresLine totalLine = RecapPrefab<TotalScoresLine>("TotalScoresLine");
		totalLine.wonBackground = Placeholder("WonScoreBackground");
		totalLine.lostBackground = Placeholder("LostScoreBackground");
		FinishedChallenge finishedRow = RecapPrefab<FinishedChallenge>("FinishedChallenge");
		finishedRow.wonIcon = Placeholder("WonIcon");
		finishedRow.lostIcon = Placeholder("LostIcon");

		// Each child is filled while inactive and then switched on, so its Awake sees the fields
		// set here.
		Menu("NewGameRecapController", menu => {
			NewGameRecapController recap = menu.gameObject.AddComponent<NewGameRecapController>();
			recap.themeBar = Inactive("ThemeBar", menu.transform).AddComponent<ThemeBarDisplay>();
			recap.themeBar.gameObject.SetActive(true);
			recap.challengeScoreLine = Inactive("ChallengeScoreLine", menu.transform).AddComponent<ChallengeScoreLine>();
			recap.challengeScoreLine.gameObject.SetActive(true);

			recap.scrollRect = Inactive("ScrollRect", menu.transform).AddComponent<ScrollRect>();
			GameObject content = Inactive("RoundScoresFeed", recap.scrollRect.transform);
			content.AddComponent<VerticalLayoutGroup>();
			RoundScoresFeed feed = content.AddComponent<RoundScoresFeed>();
			feed.scoreLinePrefab = wordLine.gameObject;
			feed.totalLinePrefab = totalLine.gameObject;
			feed.animationTimeOffset = 0.5f;
			// The VerticalLayoutGroup added above gives content a RectTransform, which is what
			// makes this cast succeed.
			recap.scrollRect.content = content.transform as RectTransform;
			content.SetActive(true);
			recap.scrollRect.gameObject.SetActive(true);

			// The feed builds its lines before the recap starts them.
			menu.OnWillEnter.AddListener(feed.OnGameRecapEnters);
			menu.OnWillEnter.AddListener(recap.OnEnter);
			// Exits run in the same order as entries: the feed first, then the recap.
			menu.OnWillExit.AddListener(feed.OnGameRecapExits);
			menu.OnWillExit.AddListener(recap.OnExit);
		});

		Menu("ResultScreen", menu => {
			ResultScreen result = menu.gameObject.AddComponent<ResultScreen>();
			result.background = menu.gameObject.AddComponent<Image>();
			result.resultIcon = RecapChild<Image>(menu.transform, "ResultIcon");
			result.topMessage = RecapChild<Text>(menu.transform, "TopMessage");
			result.bottomMessage = RecapChild<Text>(menu.transform, "BottomMessage");
			// Placeholder makes a new texture on each call, so these WonIcon and LostIcon sprites
			// are separate from the finished row's.
			result.wonBackground = Placeholder("WonBackground");
			result.wonIcon = Placeholder("WonIcon");
			result.lostBackground = Placeholder("LostBackground");
			result.lostIcon = Placeholder("LostIcon");
			// Continue leaves the result for the challenges screen, whose entry reloads the
			// challenge lists.
			RecapChild<Button>(menu.transform, "Continue").onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("ChallengesScreen"));
			menu.OnWillEnter.AddListener(result.OnEnter);
			menu.OnWillExit.AddListener(result.OnExit);
		});

		Menu("ChallengeSummary", menu => {
			menu.gameObject.AddComponent<ChallengeSummary>();
			GameObject rounds = Inactive("Rounds", menu.transform);
			rounds.AddComponent<VerticalLayoutGroup>();
			rounds.AddComponent<ChallengeScoreFeed>().displayObjectPrefab = RecapPrefab<ChallengeSummaryScoreLine>("ChallengeSummaryScoreLine").gameObject;
			rounds.SetActive(true);
		});

		// The three lists of the challenges screen, one a kind of row, in a Scroll Rect with its pull
		// to refresh. GamesManager loads them on the screen's entry and on a refresh.
		GamesManager games = GamesManager.Instance;
		// ChallengesScreen was made by BuildUI before RecapMenus runs, so Find returns it here.
		MenuParams challenges = Menus.transform.Find("ChallengesScreen").GetComponent<MenuParams>();
		GameObject scroll = Inactive("ScrollRect", challenges.transform);
		ScrollRect scrollRect = scroll.AddComponent<ScrollRect>();
		// The three lists are stored in GamesManager's fields, so its LoadChallenges fills them.
		games.toPlayChallenges = ChallengeList(scrollRect.content, "ToPlayChallenges", RecapPrefab<ToPlayChallenge>("ToPlayChallenge").gameObject);
		games.waitingChallenges = ChallengeList(scrollRect.content, "WaitingChallenges", RecapPrefab<WaitingChallenge>("WaitingChallenge").gameObject);
		games.finishedChallenges = ChallengeList(scrollRect.content, "FinishedChallenges", finishedRow.gameObject);
		// A released pull and each entry of the screen both call LoadChallenges.
		PullToRefresh(scrollRect, games.LoadChallenges);
		scroll.SetActive(true);
		challenges.OnWillEnter.AddListener(games.LoadChallenges);
	}

	/// <summary>
	/// The row prefab and preloadedViews of 5 are set while the list is inactive, before its Awake
	/// runs.
	/// </summary>
	static ChallengeOptimizedList ChallengeList(Transform content, string name, GameObject rowPrefab) {
		GameObject go = Inactive(name, content);
		ChallengeOptimizedList list = go.AddComponent<ChallengeOptimizedList>();
		list.viewPrefab = rowPrefab;
		list.preloadedViews = 5;
		go.SetActive(true);
		return list;
	}

	/// <summary>The engine's prefab "UI/name" and its game component.</summary>
	static T RecapPrefab<T>(string name) where T : Component {
		// If the resource is missing or is not a GameObject, `as` yields null and the GetComponent
		// call throws a NullReferenceException.
		return (Resources.Load("UI/" + name) as GameObject).GetComponent<T>();
	}

	/// <summary>
	/// Unlike RecapPrefab, nothing is loaded: each call creates a new child with a fresh component.
	/// Passing false to SetParent keeps the child's local values rather than its world position.
	/// </summary>
	static T RecapChild<T>(Transform parent, string name) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}
}
