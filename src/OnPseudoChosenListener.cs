/*
 * Copies each pseudo announced by EventManager's OnPseudoChosen event into the InputField on this
 * object, from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex;

public class OnPseudoChosenListener : MonoBehaviour {

	private InputField inputfield;

	// Use this for initialization
	void Start () {
		EventManager.OnPseudoChosen += HandleOnPseudoChosen;
		inputfield = GetComponent<InputField>();
	}

	private void HandleOnPseudoChosen (string pseudo)
	{
		Debug.Log("Pseudo entered : " + pseudo);
		inputfield.text = pseudo;
	}

	void OnDestroy() {
		EventManager.OnPseudoChosen -= HandleOnPseudoChosen;
	}
}
