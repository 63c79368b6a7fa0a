using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the sound effects that EventManager.OnPlaySoundEffect names, from Resources/Sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundEffects : MonoBehaviour {

	private AudioSource source;

	void Awake() {
		source = GetComponent<AudioSource>();
	}

	void OnEnable() {
		EventManager.OnPlaySoundEffect += HandleOnPlaySoundEffect;
	}

	void OnDisable() {
		EventManager.OnPlaySoundEffect -= HandleOnPlaySoundEffect;
	}

	/// <summary>
	/// The clips prefix0, prefix1, ... in that order, up to the first one missing.
	/// </summary>
	public static AudioClip[] GetSoundSequence(string prefix) {
		List<AudioClip> sequence = new List<AudioClip>();
		AudioClip clip = Resources.Load("Sounds/" + prefix + sequence.Count) as AudioClip;
		while (clip != null) {
			sequence.Add(clip);
			clip = Resources.Load("Sounds/" + prefix + sequence.Count) as AudioClip;
		}
		return sequence.ToArray();
	}

	void HandleOnPlaySoundEffect(string soundName) {
		AudioClip clip = Resources.Load("Sounds/" + soundName) as AudioClip;
		if (clip == null) {
			Debug.LogWarning("Missing sound effect : " + soundName);
			return;
		}
		source.PlayOneShot(clip);
	}
}
