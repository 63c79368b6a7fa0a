/*
 * Enables its Animator when any ToSelectTheme reports a selection; the static subscription lasts
 * from Start until destruction, so it fires even while the object is inactive.
 */
using UnityEngine;

public class ThemeSelectAnimation : MonoBehaviour {

	Animator anim;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		ToSelectTheme.OnThemeSelected += HandleOnThemeSelected;
	}

	void OnDestroy () {
		ToSelectTheme.OnThemeSelected -= HandleOnThemeSelected;
	}

	void HandleOnThemeSelected (Obtebex.DataStructs.Theme theme) {
		anim.enabled = true;
	}
	
}
