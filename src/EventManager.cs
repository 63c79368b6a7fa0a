/*
 * Each Trigger method raises its static event only when someone has subscribed, so a trigger with
 * no listener does nothing. Listeners run before the Trigger call returns.
 */
using UnityEngine;
using Obtebex.DataStructs;

/// <summary>
/// Relays the game's events: callers trigger them through the instance, listeners subscribe to
/// the static events.
/// </summary>
public class EventManager : MonoBehaviour {

	public delegate void PlaySoundEffect(string soundName);
	public static event PlaySoundEffect OnPlaySoundEffect;

	public delegate void PseudoChosen(string pseudo);
	public static event PseudoChosen OnPseudoChosen;

	public delegate void RequestMenu(string menuName);
	public static event RequestMenu OnRequestMenu;

	public delegate void ExperienceUpdated(Player player);
	public static event ExperienceUpdated OnExperienceUpdated;

	public delegate void LoadingOverlayAction();
	public static event LoadingOverlayAction OnLoadingOverlayRequested;
	public static event LoadingOverlayAction OnLoadingOverlayDismissed;

	/// <summary>
	/// Set in Awake; callers such as ChallengeSummary go through Instance, so this component must
	/// have awoken before they trigger anything.
	/// </summary>
	static EventManager instance = null;
	public static EventManager Instance { get { return instance; } }

	void Awake() {
		instance = this;
	}

	public void TriggerPlaySoundEffect(string soundName) {
		if (OnPlaySoundEffect != null) {
			OnPlaySoundEffect(soundName);
		}
	}

	public void TriggerPseudoChosen(string pseudo) {
		if (OnPseudoChosen != null) {
			OnPseudoChosen(pseudo);
		}
	}

	/// <summary>
	/// menuName names the menu to show, as in "ChallengeSummary" or "NewGameRecapController".
	/// </summary>
	public void TriggerRequestMenu(string menuName) {
		if (OnRequestMenu != null) {
			OnRequestMenu(menuName);
		}
	}

	public void TriggerExperienceUpdated(Player player) {
		if (OnExperienceUpdated != null) {
			OnExperienceUpdated(player);
		}
	}
}
