/*
 * On click, it loads the AppMenu scene and then requests ChallengesScreen if the player is logged
 * in, or HomeScreen otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour {

    private Button button;

	void Awake(){

        button = GetComponent<Button>();

        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(() => {

            Application.LoadLevel("AppMenu");

            if (LoginController.IsLoggedIn)
            {
                EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
            }
            else
            {
                EventManager.Instance.TriggerRequestMenu("HomeScreen");
            }

        });

	}
}
