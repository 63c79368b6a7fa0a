// The host's part, leaderboards: LeaderboardMenu holds the tabs of the global and the friends
// board and, under its LeaderboardSwitcher, the two boards: the global one a LeaderboardScrollList,
// the friends one a LeaderboardEntriesFeed, each in a Scroll Rect with a pull to refresh and the
// LeaderboardEntry row prefab. Entering the menu loads the global board. The menu bar's leaderboard
// button opens it.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static partial void LeaderboardMenus() {
		LeaderboardManager manager = GameObject.Find("Managers").GetComponent<LeaderboardManager>();
		GameObject row = Resources.Load("UI/LeaderboardEntry") as GameObject;

		Menu("LeaderboardMenu", menu => {
			Button globalTab = menu.transform.Find("Tabs/GlobalTab").GetComponent<Button>();
			globalTab.onClick.AddListener(() => manager.LoadLeaderboard("all"));
			globalTab.gameObject.AddComponent<ButtonPressSound>().isToggle = true;
			Button friendsTab = menu.transform.Find("Tabs/FriendsTab").GetComponent<Button>();
			friendsTab.onClick.AddListener(() => manager.LoadLeaderboard("friends"));
			friendsTab.gameObject.AddComponent<ButtonPressSound>().isToggle = true;

			GameObject boards = Inactive("Boards", menu.transform);
			boards.AddComponent<Animator>();
			boards.AddComponent<LeaderboardSwitcher>();

			GameObject global = LeaderboardBoard("GlobalBoard", boards.transform, manager);
			LeaderboardScrollList scrollList = global.AddComponent<LeaderboardScrollList>();
			scrollList.scope = "all";
			scrollList.displayObject = row;
			global.GetComponent<ScrollRect>().onValueChanged.AddListener(scrollList.UpdateScrollPos);
			global.SetActive(true);

			GameObject friends = LeaderboardBoard("FriendsBoard", boards.transform, manager);
			GameObject friendsContent = friends.transform.Find("Content").gameObject;
			LeaderboardEntriesFeed feed = friendsContent.AddComponent<LeaderboardEntriesFeed>();
			feed.scope = "friends";
			feed.displayObjectPrefab = row;
			friends.SetActive(true);

			boards.SetActive(true);

			menu.OnWillEnter.AddListener(() => scrollList.SetIsActive(true));
			menu.OnWillEnter.AddListener(() => manager.LoadLeaderboard("all"));
		});

		Button leaderboardButton = new GameObject("LeaderboardButton").AddComponent<Button>();
		leaderboardButton.transform.SetParent(UI.menuBar.transform, false);
		leaderboardButton.onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("LeaderboardMenu"));
	}

	/// <summary>A board: a Scroll Rect of 500 high with its Content and its pull to refresh.</summary>
	static GameObject LeaderboardBoard(string name, Transform parent, LeaderboardManager manager) {
		GameObject board = Inactive(name, parent);
		((RectTransform)board.transform).sizeDelta = new Vector2(720f, 500f);
		ScrollRect scrollRect = board.AddComponent<ScrollRect>();
		board.transform.Find("Content").GetComponent<VerticalLayoutGroup>();

		PullToRefresh(scrollRect, manager.LoadEntriesBefore);
		scrollRect.onValueChanged.AddListener(manager.OnScrollValueChanged);
		return board;
	}

	/// <summary>The pull to refresh of a Scroll Rect, with its hint, calling refresh on release.</summary>
	static void PullToRefresh(ScrollRect scrollRect, UnityEngine.Events.UnityAction refresh) {
		PullToRefreshScrollListener pull = scrollRect.gameObject.AddComponent<PullToRefreshScrollListener>();
		pull.OnRefresh = new UnityEngine.Events.UnityEvent();
		pull.OnRefresh.AddListener(refresh);
		pull.pullToRefreshContainer = scrollRect.transform.Find("PullToRefresh");
		pull.iconFull = scrollRect.transform.Find("PullToRefresh/IconFull").GetComponent<Image>();
		pull.refreshText = scrollRect.transform.Find("PullToRefresh/Text").GetComponent<Text>();
		pull.threshold = 50f;
		pull.pullLength = 100f;
		scrollRect.onValueChanged.AddListener(pull.ValueChangedHandler);
	}
}
