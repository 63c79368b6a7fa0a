using UnityEngine;

/// <summary>
/// The player's premium pack, kept encrypted in the preferences. Only a purchase unlocks it.
/// </summary>
public class UserManager : MonoBehaviour {

	private const string PremiumKey = "premium";

	static UserManager instance = null;
	public static UserManager Instance { get { return instance; } }

	void Awake() {
		instance = this;
	}

	public bool IsPremium() {
		return string.Compare(SecurePlayerPrefs.GetString(PremiumKey), "true") == 0;
	}

	public void UnlockPremium() {
		SecurePlayerPrefs.SetString(PremiumKey, "true");
	}
}
