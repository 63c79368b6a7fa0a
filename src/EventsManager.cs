using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;
using SimpleJSON;

/// <summary>
/// Raises the events that the server sends back with a reply (experience earned, level up) and
/// opens the fullscreen popups they lead to: the level-up popup and the premium pack's payment.
/// </summary>
public class EventsManager : MonoBehaviour {

	public delegate void LevelUpEventReceived(LevelUpEvent levelUp);
	public static event LevelUpEventReceived OnLevelUpEventReceived;

	public delegate void ExperienceEventReceived(ExperienceEarnedEvents experienceEarned);
	public static event ExperienceEventReceived OnExperienceEventReceived;

	static EventsManager instance = null;
	public static EventsManager Instance { get { return instance; } }

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// events is the "events" node of a server reply, e.g. of a finished game. Each event is raised
	/// in the order the server sent it; a level up also opens its popup.
	/// </summary>
	public void HandleEvents(JSONNode events) {
		foreach (Event e in JSONParser.ParseJSONEvents(events)) {
			if (e.experienceEarnedEvents != null && OnExperienceEventReceived != null) {
				OnExperienceEventReceived(e.experienceEarnedEvents);
			}

			if (e.levelUpEvent != null) {
				if (OnLevelUpEventReceived != null) {
					OnLevelUpEventReceived(e.levelUpEvent);
				}
				OpenLevelUpPopup(e.levelUpEvent);
			}
		}
	}

	void OpenLevelUpPopup(LevelUpEvent levelUp) {
		LevelUpPopup popup = FullscreenPopup.GetNewPopup("LevelUpPopup", "LevelUpPopup") as LevelUpPopup;
		popup.InitWith(levelUp.level, levelUp.avatarId);
		popup.Open();
	}

	public void LaunchPaymentEvent() {
		PremiumPopup popup = FullscreenPopup.GetNewPopup("PremiumPopup", "PremiumPopup") as PremiumPopup;
		popup.InitWithPayment();
		popup.Open();
	}
}
