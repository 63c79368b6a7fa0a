/*
 * Shows a score line's word and score texts while the line sits within a vertical band and hides
 * them outside it. Start runs as a coroutine that checks the position every 0.02 seconds, using
 * the band set by Init.
 */
using UnityEngine;
using System.Collections;

public class ScoreLineController : MonoBehaviour {

	private float maxY;
	private float minY;

	public GUIText word;
	public GUIText score;
	public float fadeDuration;

	public void Init(float maxY, float minY) {
		this.maxY = maxY;
		this.minY = minY;
	}

	IEnumerator Start () {
		while (true) {
			Vector3 pos = transform.position;
			// Both tests include their bounds, so a line exactly at maxY or minY is faded out and
			// then straight back in, ending visible.
			if (pos.y >= maxY || pos.y <= minY) {
				FadeOut();
			}
			if (pos.y <= maxY && pos.y >= minY) {
				FadeIn();
			}

			yield return new WaitForSeconds(.02f);
		}
	}

	void FadeIn() {
		Color wordColor = word.material.color;
		wordColor.a = 1f;

		Color scoreColor = score.material.color;
		scoreColor.a = 1f;

		word.material.color = wordColor;
		score.material.color = scoreColor;
	}

	void FadeOut() {
		Color wordColor = word.material.color;
		wordColor.a = 0f;

		Color scoreColor = score.material.color;
		scoreColor.a = 0f;

		word.material.color = wordColor;
		score.material.color = scoreColor;
	}
}
