/*
 * Runs the pre-game countdown: once PlayersLine reports the end of its versus animation, it shows
 * the seconds counting down with a sound per tick, then the localized go text, raises
 * OnCountdownTerminated and calls GamesManager.StartGame. The animation handler is subscribed only
 * while the object is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {

	private int secondsLeft;
	private Text secondsDisplay;
	public int secondsToCountdown = 3;
	public float waitBeforeStart = 0.5f;

	private string afterText = "GO!";

	public delegate void CountdownTerminatedEvent();
	public static event CountdownTerminatedEvent OnCountdownTerminated;

	void OnEnable() {
		PlayersLine.OnVersusPlayerAnimationEnd += HandleOnVersusPlayerAnimationEnd;
		UIController.Instance.HideBackButton ();
		// The Text is looked up once and kept hidden until the countdown starts.
		if(secondsDisplay == null) {
			secondsDisplay = GetComponentInChildren<Text>();
			secondsDisplay.gameObject.SetActive(false);
		}

		afterText = TextManager._GetText ("GO!", "Texte affiché à la fin du compte à rebours de début de partie");
		// Turns literal backslash-n sequences in the translated text into real line breaks.
		afterText = afterText.Replace ("\\n", "\n");
	}

	void OnDisable () {
		PlayersLine.OnVersusPlayerAnimationEnd -= HandleOnVersusPlayerAnimationEnd;
	}

	void HandleOnVersusPlayerAnimationEnd () {
		StartCountdown ();
	}

	private void StartCountdown () {
		secondsDisplay.gameObject.SetActive (true);
		secondsLeft = secondsToCountdown;
		UpdateDisplay ();
		StartCoroutine (CountDown ());
	}

	IEnumerator CountDown () {
		AudioClip[] soundSequence = SoundEffects.GetSoundSequence("decompte_");
		
		while (secondsLeft > 0) {
			// Clips are indexed by seconds left and index 0 is used after the loop, so with the
			// default 3 the sounds play as 3, 2, 1, 0 and the sequence needs at least
			// secondsToCountdown + 1 clips.
			EventManager.Instance.TriggerPlaySoundEffect(soundSequence[secondsLeft].name);
			yield return new WaitForSeconds (1);
			secondsLeft--;
			UpdateDisplay ();
		}
		// The "0" set by the last UpdateDisplay is replaced here in the same frame, so it is never
		// seen.
		secondsDisplay.text = afterText;
		EventManager.Instance.TriggerPlaySoundEffect(soundSequence[0].name);
		yield return new WaitForSeconds (waitBeforeStart);
		Debug.Log ("Start !");
		
		if(OnCountdownTerminated != null) {
			OnCountdownTerminated ();
		}
		
		secondsDisplay.gameObject.SetActive (false);
		GamesManager.StartGame ();
	}

	private void UpdateDisplay () {
		secondsDisplay.text = secondsLeft.ToString ();
	}
}
