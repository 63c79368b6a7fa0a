/*
 * Asks for confirmation in a popup whose validation callback is Quit; BackToAppMenu skips the
 * prompt.
 */
using System.Collections;
using UnityEngine;

public class QuitButton : MonoBehaviour
{
	public void OpenQuitPrompt()
	{
		Popup popup = Popup.GetNewPopup("QuitPrompt");
		popup.InitWith(TextManager._GetTextWithParams("Es-tu certain de vouloir{0}quitter la partie ?", "Popup quitter la partie, {0} est un retour à la ligne", new object[] { System.Environment.NewLine }), 
			new Popup.PopupCallbacks() { validationCallback = Quit }, 
			TextManager._GetText("Oui", "Popup quitter la partie"), TextManager._GetText("Annuler", "Popup quitter la partie"), false);
		popup.Open();
	}

	/// <summary>
	/// Clears the current game parameters, destroys the GameLogic and GameCanvas objects by name,
	/// brings the main UI back and requests the ChallengesScreen menu.
	/// </summary>
	void Quit(Hashtable args)
	{
		GamesManager.SetCurrentParams(null);

		Destroy(GameObject.Find("GameLogic"));
		Destroy(GameObject.Find("GameCanvas"));

		UIController.Instance.ShowUI();

		EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
	}

	public void BackToAppMenu()
	{
		Quit(null);
	}
}
