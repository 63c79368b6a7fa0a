using UnityEngine;
using Obtebex.DataStructs;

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

	public void LaunchPaymentEvent() {
	}
}
