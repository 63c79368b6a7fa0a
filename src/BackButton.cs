/*
 * Holds a back button and a home button under this object and shows one at a time. It raises
 * OnActiveStateChange with true or false each time the object is enabled or disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex;

public class BackButton : MonoBehaviour {

    public delegate void BackButtonEvent(bool active);
    public static event BackButtonEvent OnActiveStateChange;

    private Button backButton;
    private Button homeButton;

	void Awake(){
        backButton = transform.FindChild("BackButton").GetComponent<Button>();
        homeButton = transform.FindChild("HomeButton").GetComponent<Button>();

        // The object starts hidden; something else must activate it before either button appears.
        gameObject.SetActive(false);
	}

    void OnDisable()
    {
        // A static event with no subscribers is null, so it is checked before raising.
        if(OnActiveStateChange != null)
            OnActiveStateChange(false);
    }

    void OnEnable()
    {
        if (OnActiveStateChange != null)
            OnActiveStateChange(true);
    }

    public void SetHomeButton()
    {

        backButton.gameObject.SetActive(false);
        homeButton.gameObject.SetActive(true);

        // Clearing first keeps one listener per button; otherwise each call would add another
        // navigation to a single click.
        homeButton.onClick.RemoveAllListeners();

		homeButton.onClick.AddListener(() =>{

            // With no UIController instance, the click does nothing.
            if(UIController.Instance != null){

                UIController.Instance.NavigateTo("ChallengesScreen");

            }

        });

    }

	public void SetBackButton()
    {
        homeButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(true);

        backButton.onClick.RemoveAllListeners();

		backButton.onClick.AddListener(() =>{

            if (UIController.Instance != null)
            {
                UIController.Instance.GoBack();
            }

        });

    }

}
