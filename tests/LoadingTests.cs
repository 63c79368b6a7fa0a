using System.Collections.Generic;
using System.Linq;
using Obtebex.DataStructs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadingTests {

	/// <summary>
	/// Loading counts as finished only once both flags hold; managers ready without images updated
	/// is not enough.
	/// </summary>
	static bool Loaded() {
		return SynchronizationManager.Instance.IsAllManagersReady && SynchronizationManager.Instance.AllImagesUpdated;
	}

	[Fact]
	public void WithoutStoredSignInLoadingCountsTheImagesThenOpensHomeScreen() {
		// load: false skips Start's own wait, so the test watches the loading screen count up
		// itself.
		TestGame.Start(load: false);
		TextManager.LoadLanguage("us_US");
		Text progress = GameObject.Find("LoadingScreen").transform.Find("Image/Text/Text").GetComponent<Text>();

		Assert.True(StandIn.RunUntil(Loaded));
		// One more frame lets the loading screen hand over to the first menu before it is checked.
		StandIn.Frame();

		// Each theme brings three images and each avatar one, so with, say, 4 themes and 8 avatars
		// the label ends in " 20/20".
		int images = TestGame.Server.Store.themes.Count * 3 + TestGame.Server.Store.avatars.Count;
		Assert.EndsWith(" " + images + "/" + images, progress.text);
		Assert.Equal("HomeScreen", Scene.CurrentMenu());
		Assert.Null(GameObject.Find("LoadingScreen"));
		Assert.Null(LoginController.Instance.CurrentPlayer);
	}

	[Fact]
	public void StoredSignInIsRestoredThenChallengesScreenOpens() {
		TestGame.Start();
		TestGame.SignIn();

		// The relaunch keeps the prefs written by the first sign-in and the running server, so the
		// stored credentials are sent again.
		TestGame.Start(keepPlayerPrefs: true);
		StandIn.Frame();

		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
		Assert.Equal("Camille", LoginController.Instance.CurrentPlayer.pseudo);
	}

	[Fact]
	public void StoredSignInThatTheServerRefusesOpensHomeScreen() {
		TestGame.Start();
		// A stored header with a wrong password makes the restore fail against the server.
		PlayerPrefs.SetString("auth", "Basic " + Controller.Base64Encode("camille@example.com:wrong"));
		PlayerPrefs.Save();

		TestGame.Start(keepPlayerPrefs: true);
		StandIn.Frame();

		Assert.Equal("HomeScreen", Scene.CurrentMenu());
		Assert.False(LoginController.IsLoggedIn);
	}

	[Fact]
	public void TheLoadingOverlayOfASceneLoadedAgainIsDestroyedAndTheFirstOneStays() {
		TestGame.Start(load: false);
		LoadingOverlay first = LoadingOverlay.Instance;
		LoadingOverlay again = Object.Instantiate(first.gameObject).GetComponent<LoadingOverlay>();
		StandIn.Frame();

		// A destroyed Unity object compares equal to null through its overloaded ==, while
		// Assert.Null checks the reference, which stays set.
		Assert.True(again == null);
		Assert.False(TestGame.Listens(typeof(Obtebex.Remote.RemoteRequest), "OnRequestStarted", again));
		Assert.False(TestGame.Listens(typeof(EventManager), "OnLoadingOverlayRequested", again));
		Assert.Same(first, LoadingOverlay.Instance);
		Assert.True(TestGame.Listens(typeof(Obtebex.Remote.RemoteRequest), "OnRequestStarted", first));
	}

	[Fact]
	public void SeededThemeDrawGivesTheSameDifferentThemes() {
		TestGame.Start();
		List<int> first = ThemesManager.Instance.GetRandomThemes(3, 31).Select(t => t.id).ToList();

		Assert.Equal(first, ThemesManager.Instance.GetRandomThemes(3, 31).Select(t => t.id));
		Assert.Equal(3, first.Distinct().Count());
		Assert.Equal(6, ThemesManager.Instance.GetRandomThemes(10, 7).Select(t => t.id).Distinct().Count());
		// At least one seed of 0 to 19 must give another draw, so the seed really steers the
		// choice.
		Assert.Contains(Enumerable.Range(0, 20), seed => !ThemesManager.Instance.GetRandomThemes(3, seed).Select(t => t.id).SequenceEqual(first));
	}

	[Fact]
	public void ThemeWithoutWeightIsNeverDrawn() {
		TestGame.Start();
		foreach (Theme theme in ThemesManager.AvailableThemes) {
			// Only the theme with id 4 keeps a positive weight, so any seed must draw it.
			theme.weight = theme.id == 4 ? 5 : 0;
		}

		Assert.Equal(4, ThemesManager.Instance.GetRandomThemes(1, 12345)[0].id);
	}

	[Fact]
	public void AvatarListShowsLocksAndSavesTheChoice() {
		TestGame.Start();
		TextManager.LoadLanguage("us_US");
		TestGame.SignIn();
		EventManager.Instance.TriggerRequestMenu("PersonalInformations");
		Scene.Menus.transform.Find("PersonalInformations/ChangeAvatarButton").GetComponent<Button>().onClick.Invoke();
		StandIn.Frame();

		Assert.Equal("SelectAvatar", Scene.CurrentMenu());
		List<AvatarButton> rows = Scene.Menus.transform.Find("SelectAvatar/ScrollRect/AvatarsFeed").GetComponentsInChildren<AvatarButton>().ToList();
		Assert.Equal(8, rows.Count);
		// Camille is level 5, not premium: starters 1-3 and the level-3 avatar are open.
		Assert.Equal(new[] { 5, 6, 7, 8 }, rows.Where(r => r.transform.Find("AvatarLocked").GetComponent<Image>().enabled).Select(r => r.Model.id));

		rows[1].transform.Find("AvatarButton").GetComponent<Button>().onClick.Invoke();
		TestGame.Settle();

		Assert.Equal("2", TestGame.Server.Store.Player(1).avatarValue);
		Assert.Equal("2", LoginController.Instance.CurrentPlayer.avatarValue);
		Assert.Equal(rows[1].Model.imageString, SecurePlayerPrefs.GetString("actualAvatar"));
		// Afterwards only the chosen avatar's row has its highlight Image enabled.
		Assert.Equal(new[] { 2 }, rows.Where(r => r.GetComponent<Image>().enabled).Select(r => r.Model.id));

		rows[4].transform.Find("AvatarLocked").GetComponent<Button>().onClick.Invoke();
		StandIn.Frame();
		Assert.Contains("6", TestGame.LastPopup().Text);
		// Tapping a locked avatar opens a popup and leaves the stored avatar unchanged.
		Assert.Equal("2", TestGame.Server.Store.Player(1).avatarValue);
	}
}
