// The host's part, profile: MyProfileMenu is the profile view that StatsManager fills (the
// player's presentation, the best scores list with its BestScoreLine rows, the StatBox of each
// statistic), the menu bar's profile button opens it for the signed-in player, and the top bar
// carries the experience display.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static readonly string[] statBoxes = { "WordsFound", "Trophies", "GamesPlayed", "BestScore", "WordsFoundOneGame",
		"AverageScore", "TimeInGame", "AverageTime", "Hints", "WordsSkipped" };

	static partial void ProfileMenus() {
		GameObject profile = Menus.transform.Find("MyProfileMenu").gameObject;
		Transform list = profile.transform.Find("ScrollRect/VerticalList");

		GameObject bestScores = Inactive("List", list.Find("BestScores"));
		bestScores.AddComponent<BestScoresFeed>().displayObjectPrefab = Resources.Load("UI/BestScoreLine") as GameObject;
		bestScores.SetActive(true);

		Transform grid = list.Find("Statistics/StatsGrid");
		foreach (string statistic in statBoxes) {
			Inactive(statistic, grid).AddComponent<StatBox>().gameObject.SetActive(true);
		}

		StatsManager stats = profile.AddComponent<StatsManager>();
		stats.profileView = profile;

		Button myAccount = list.Find("PlayerPresentation/UserRankingBox/MyAccountButton").GetComponent<Button>();
		myAccount.onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("PersonalInformations"));

		Button profileButton = new GameObject("ProfileButton").AddComponent<Button>();
		profileButton.transform.SetParent(UI.menuBar.transform, false);
		profileButton.onClick.AddListener(stats.SetProfileAndStatsInformations);
		profileButton.onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("MyProfileMenu"));

		GameObject experience = Inactive("ExperienceDisplay", UI.topBar.transform);
		Inactive("Slider", experience.transform).AddComponent<Slider>().gameObject.SetActive(true);
		experience.AddComponent<ExperienceDisplay>();
		experience.SetActive(true);
	}
}
