/*
 * Drives the menu bar and popups through their buttons and checks where navigation lands: back and
 * home buttons against the menu history, the sound names asked for on clicks, the quit prompt that
 * tears down a running game, and a popup's validation and cancel callbacks. Each test starts with
 * load: false, since none needs loading to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests {

	/// <summary>
	/// The home and back buttons are children of the UI's backButton object, looked up by name.
	/// </summary>
	static Button BarButton(string name) {
		return Scene.UI.backButton.transform.Find(name).GetComponent<Button>();
	}

	[Fact]
	public void GoingToAMenuAndBackWithTheBackOrHomeButton() {
		TestGame.Start(load: false);
		EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
		Assert.True(BarButton("HomeButton").gameObject.activeInHierarchy);
		// On the challenges screen only the home button shows; the back button appears one menu
		// deeper.
		Assert.False(BarButton("BackButton").gameObject.activeInHierarchy);

		EventManager.Instance.TriggerRequestMenu("MyProfileMenu");
		Assert.Equal("MyProfileMenu", Scene.CurrentMenu());
		Assert.True(BarButton("BackButton").gameObject.activeInHierarchy);
		BarButton("BackButton").onClick.Invoke();
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());

		EventManager.Instance.TriggerRequestMenu("HomeScreen");
		Assert.False(Scene.UI.backButton.gameObject.activeInHierarchy);
		Assert.False(Scene.UI.topBar.activeInHierarchy);
		Assert.Equal(new[] { "ChallengesScreen", "MyProfileMenu", "ChallengesScreen", "HomeScreen" },
			GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>().loggedScreens);
	}

	[Fact]
	public void SceneButtonsAskForTheClickSoundAndTheBoardTabsForTheSwitchSound() {
		TestGame.Start(load: false);
		List<string> sounds = new List<string>();
		EventManager.OnPlaySoundEffect += sounds.Add;
		Scene.UI.menuBar.transform.Find("LeaderboardButton").GetComponent<Button>().onClick.Invoke();
		Scene.Menus.transform.Find("LeaderboardMenu/Tabs/FriendsTab").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "menu_appui_bouton", "menu_switch" }, sounds);
	}

	[Fact]
	public void QuitPromptLeavesTheGameForTheChallenges() {
		TestGame.Start(load: false);
		// The UI is moved off its layer first, so the later check that quitting puts it back on
		// the UI layer means something.
		Scene.UI.gameObject.layer = LayerMask.NameToLayer("Default");
		new GameObject("GameLogic").AddComponent<QuitButton>().OpenQuitPrompt();
		Popup prompt = TestGame.LastPopup();
		Assert.Equal("QuitPrompt", prompt.name);

		prompt.transform.Find("Box/Buttons/ValidationButton").GetComponent<Button>().onClick.Invoke();
		StandIn.Frame();
		Assert.Null(GameObject.Find("GameLogic"));
		Assert.Null(TestGame.LastPopup());
		Assert.Equal(LayerMask.NameToLayer("UI"), Scene.UI.gameObject.layer);
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
	}

	[Fact]
	public void PopupCallsItsValidationAndCancelCallbacks() {
		TestGame.Start(load: false);
		Hashtable validated = null, cancelled = null;
		Popup popup = Popup.GetNewPopup("Question");
		popup.InitWith("?", new Popup.PopupCallbacks {
			validationCallback = args => validated = args, validationArgs = new Hashtable { { "answer", "yes" } },
			cancelCallback = args => cancelled = args, cancelArgs = new Hashtable()
		});
		Assert.False(popup.gameObject.activeInHierarchy);
		popup.Open();
		// A click on the popup's own Button, its background, counts as a cancel and passes the
		// cancel arguments.
		popup.GetComponent<Button>().onClick.Invoke();
		Assert.NotNull(cancelled);
		Assert.Null(validated);
		// The popup is gone only after a frame.
		StandIn.Frame();
		Assert.Null(TestGame.LastPopup());

		popup = Popup.GetNewPopup("Question");
		// With the last argument true the cancel button is hidden and a background click calls
		// nothing; only validation answers.
		popup.InitWith("?", new Popup.PopupCallbacks { validationCallback = args => validated = args, validationArgs = new Hashtable { { "answer", "yes" } } }, null, null, true);
		popup.Open();
		Assert.False(popup.transform.Find("Box/Buttons/CancelButton").gameObject.activeInHierarchy);
		popup.GetComponent<Button>().onClick.Invoke();
		Assert.Null(validated);
		popup.transform.Find("Box/Buttons/ValidationButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("yes", validated["answer"]);
	}
}
