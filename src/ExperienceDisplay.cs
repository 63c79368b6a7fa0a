/*
 * Shows the logged-in player's level and experience progress as a level label, a slider and a
 * percentage text, and hides all of them while nobody is logged in. Start caches the child
 * components by path under this transform and subscribes to the login and experience-earned
 * events. Both event handlers feed UpdateBarDisplay, and OnDestroy removes the subscriptions.
 * Update polls the login flag every frame and toggles the six components only when the flag
 * differs from isDisplayed.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;

public class ExperienceDisplay : MonoBehaviour {

	private Text levelDisplay;
	private Text experiencePercentage;
	private Slider experienceBar;

	private Image levelBackground;
	private Image sliderBackground;
	private Image sliderFill;

	/// <summary>
	/// Starts true so that the first Update after starting logged out hides everything. It
	/// remembers the last visibility applied, so the six enabled flags are written only when the
	/// login state changes.
	/// </summary>
	private bool isDisplayed = true;

	void Start () {
		levelDisplay = transform.FindChild("LevelBackground/Text").GetComponent<Text>();
		experienceBar = GetComponentInChildren<Slider>();
		experiencePercentage = transform.FindChild("Slider/Text").GetComponent<Text>();

		levelBackground = transform.FindChild("LevelBackground").GetComponent<Image>();
		sliderBackground = transform.FindChild("Slider/Background").GetComponent<Image>();
		sliderFill = transform.FindChild("Slider/Fill Area/Fill").GetComponent<Image>();

		EventsManager.OnExperienceEventReceived += HandleOnExperienceEventReceived;
		LoginController.OnUserLoggedIn += HandleOnUserLoggedIn;
	}

	void OnDestroy() {
		EventsManager.OnExperienceEventReceived -= HandleOnExperienceEventReceived;
		LoginController.OnUserLoggedIn -= HandleOnUserLoggedIn;
	}

	void HandleOnUserLoggedIn (Player userInfos) {
		UpdateBarDisplay(userInfos.statistics.level, userInfos.statistics.progression);
	}

	void HandleOnExperienceEventReceived (ExperienceEarnedEvents experienceEarned) {
		UpdateBarDisplay(experienceEarned.after.level, experienceEarned.after.progression);
	}

	/// <summary>
	/// progression is read as a 0 to 100 percentage. The slider gets it divided by 100 and the
	/// label gets its floor, so 73.9 gives a slider value of 0.739 and the text "73%".
	/// </summary>
	private void UpdateBarDisplay(int level, float progression) {
		levelDisplay.text = level.ToString();
		experienceBar.value = progression / 100;
		experiencePercentage.text = Mathf.FloorToInt(progression).ToString()+"%";
	}

	void Update () {
		if (LoginController.IsLoggedIn && !isDisplayed) {
			levelDisplay.enabled = true;
			experienceBar.enabled = true;
			experiencePercentage.enabled = true;
			levelBackground.enabled = true;
			sliderBackground.enabled = true;
			sliderFill.enabled = true;
			isDisplayed = true;
		}
		else if (!LoginController.IsLoggedIn && isDisplayed) {
			levelDisplay.enabled = false;
			experienceBar.enabled = false;
			experiencePercentage.enabled = false;
			levelBackground.enabled = false;
			sliderBackground.enabled = false;
			sliderFill.enabled = false;
			isDisplayed = false;
		}
	}
}
