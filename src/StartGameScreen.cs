/*
 * On start, fills the online game menu's title and its three option labels with localized strings,
 * all under the same translation context.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGameScreen : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SetStrings ();
	}

	// Update is called once per frame
	void Update () {
	}

	private void SetStrings(){
		// Each Text is found by its hierarchy path; renaming or moving one of these children makes
		// Find return null and the GetComponent call throw.
		Text onlineGameTitle = transform.Find ("OnlineMenu/KemoSmallTitleBar/Text").GetComponent<Text>();

		Text friendsOnline = transform.Find ("OnlineMenu/OnlineOptions/FacebookFriends/Text").GetComponent<Text> (); 
		Text kemoFriends = transform.Find ("OnlineMenu/OnlineOptions/KemoFriends/Text").GetComponent<Text> ();
		Text randomOpponent = transform.Find("OnlineMenu/OnlineOptions/RandomOpponent/Text").GetComponent<Text>();

		onlineGameTitle.text = TextManager._GetText ("Jeu en ligne", "Page Commencer une partie");
		friendsOnline.text = TextManager._GetText ("Amis Facebook", "Page Commencer une partie");
		kemoFriends.text = TextManager._GetText ("Amis Kemo", "Page Commencer une partie");
		randomOpponent.text = TextManager._GetText ("Adversaire Aléatoire", "Page Commencer une partie");
	}
}
