// The host's part: the game's first scene, which the engine would load from the scene file
// (not part of the scripts). It creates the scene's objects with the game's real components and
// sets what the scene's inspector would set. Each object is filled while inactive, so that its
// Awake sees its inspector values, as in Unity.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene {

	public static UIController UI;
	public static GameObject Menus;

	/// <summary>Builds the scene; the engine then runs its frames.</summary>
	public static void Build() {
		GameObject camera = Inactive("Main Camera", null);
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		camera.SetActive(true);

		Inactive("GAv3", null).AddComponent<GoogleAnalyticsV3>().gameObject.SetActive(true);

		GameObject managers = Inactive("Managers", null);
		managers.AddComponent<EventManager>();
		managers.AddComponent<EventsManager>();
		managers.AddComponent<AudioSource>();
		managers.AddComponent<SoundEffects>();
		managers.AddComponent<UserManager>();
		managers.AddComponent<LoginController>();
		managers.AddComponent<FacebookManager>();
		managers.AddComponent<ThemesManager>();
		managers.AddComponent<AvatarsManager>();
		managers.AddComponent<FriendsManager>();
		managers.AddComponent<GamesManager>();
		managers.AddComponent<LeaderboardManager>();
		managers.AddComponent<SynchronizationManager>();
		managers.SetActive(true);

		GameObject popupCanvas = Inactive("PopupCanvas", null);
		popupCanvas.AddComponent<PopupCanvas>();
		popupCanvas.SetActive(true);
		Inactive("LoadingOverlay", popupCanvas.transform).AddComponent<LoadingOverlay>().gameObject.SetActive(true);

		BuildUI();
	}

	static void BuildUI() {
		GameObject root = Inactive("UIController", null);
		root.layer = LayerMask.NameToLayer("UI");
		UI = root.AddComponent<UIController>();
		Menus = new GameObject("Menus");
		Menus.transform.SetParent(root.transform, false);
		UI.submenusNode = Menus;
		UI.topBar = new GameObject("TopBar");
		UI.topBar.transform.SetParent(root.transform, false);
		UI.menuBar = new GameObject("MenuBar");
		UI.menuBar.transform.SetParent(root.transform, false);
		GameObject backBar = new GameObject("BackButtonBar");
		backBar.transform.SetParent(UI.topBar.transform, false);
		UI.backButton = backBar.AddComponent<BackButton>();
		GameObject logo = new GameObject("Logo");
		logo.transform.SetParent(UI.topBar.transform, false);
		ObtebexLogo obtebexLogo = logo.AddComponent<ObtebexLogo>();
		obtebexLogo.usualLogo = Placeholder("UsualLogo");
		obtebexLogo.specialLogo = Placeholder("SpecialLogo");

		Menu("HomeScreen", menu => { menu.hasTopBar = false; menu.hasMenuBar = false; menu.noBackButton = true; });
		Menu("MainMenuOnline");
		Menu("ChallengesScreen", menu => menu.willResetNavigation = true);
		Menu("SelectAvatar");
		Menu("MyProfileMenu");
		AccountMenus();
		LoadingScreen();
		ProfileMenus();
		FriendsMenus();
		GameMenus();
		RecapMenus();
		LeaderboardMenus();

		root.SetActive(true);

		// Each button of the scene plays the click sound; the switches (the board tabs) got theirs.
		foreach (Button button in root.GetComponentsInChildren<Button>(true)) {
			if (button.GetComponent<ButtonPressSound>() == null) {
				button.gameObject.AddComponent<ButtonPressSound>();
			}
		}
	}

	// Each part of the game adds its menus and objects in its own file (Scene.<Part>.cs).
	static partial void AccountMenus();
	static partial void LoadingScreen();
	static partial void ProfileMenus();
	static partial void FriendsMenus();
	static partial void GameMenus();
	static partial void RecapMenus();
	static partial void LeaderboardMenus();

	/// <summary>
	/// A menu of UIController, named as the game requests it. `fill` adds its components and
	/// wires them, as the inspector would.
	/// </summary>
	public static MenuParams Menu(string name, Action<MenuParams> fill = null) {
		GameObject go = Inactive(name, Menus.transform);
		MenuParams menu = go.AddComponent<MenuParams>();
		menu.OnWillEnter = new UnityEvent();
		menu.OnWillExit = new UnityEvent();
		if (fill != null) {
			fill(menu);
		}
		go.SetActive(true);
		return menu;
	}

	/// <summary>A blank placeholder sprite of its own, for a picture the inspector would set.</summary>
	public static Sprite Placeholder(string name) {
		Texture2D texture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
		texture.name = name;
		return Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
	}

	/// <summary>A new inactive GameObject under parent, to be filled before it wakes.</summary>
	public static GameObject Inactive(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	/// <summary>The menu that the screen shows: the current one of UIController.</summary>
	public static string CurrentMenu() {
		GameObject shown = null;
		foreach (Transform menu in Menus.transform) {
			if (menu.gameObject.layer == LayerMask.NameToLayer("UI")) {
				shown = menu.gameObject;
			}
		}
		return shown == null ? null : shown.name;
	}
}
