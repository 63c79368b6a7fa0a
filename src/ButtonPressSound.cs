/*
 * Adds a click sound to the button: "menu_switch" when isToggle is set, otherwise
 * "menu_appui_bouton".
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex;

[RequireComponent(typeof(Button))]
public class ButtonPressSound : MonoBehaviour {

	private Button b;

	public bool isToggle = false;

	void Start () {

		b = GetComponent<Button> ();

		b.onClick.AddListener (() => {
            
			// isToggle is read on each click, so changing it later takes effect at once.
			if (isToggle){
				EventManager.Instance.TriggerPlaySoundEffect("menu_switch");
			}else {
				EventManager.Instance.TriggerPlaySoundEffect("menu_appui_bouton");
      		}

		});

	}

}
