/*
 * Sets the avatar screen's title bar to its localized string on start; the title Text is found by
 * its path under this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAvatar : MonoBehaviour {

	private Text titleBar;
	private Text validate;

	// Use this for initialization
	void Start () {
		titleBar = transform.Find ("KemoSmallTitleBar/Text").GetComponent<Text> ();

		SetStrings ();
	}
	
	private void SetStrings(){
		titleBar.text = TextManager._GetText ("Sélectionne ton avatar", "Ecran sélection avatar");
	}
}
