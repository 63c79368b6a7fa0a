/*
 * Whenever enabled, shows the current game's theme on the linked ToSelectTheme; with no game
 * params or theme, the previous display is left unchanged.
 */
using UnityEngine;

using Obtebex;
using Obtebex.DataStructs;

public class SelectedTheme : MonoBehaviour {
	public ToSelectTheme selectedTheme;

	private void OnEnable () {
		DisplayCurrentTheme ();
	}

	public void DisplayCurrentTheme () {
		if(GamesManager.CurrentGameParams != null && GamesManager.CurrentGameParams.theme != null) {
			selectedTheme.Theme = GamesManager.CurrentGameParams.theme;
		}
	}
}
