/*
 * A list button that shows one suggested pseudo. Tapping it raises the pseudo through EventManager
 * and closes the active object named "PseudoSuggestions" if it has a Popup. CreateWithPseudo sets
 * the pseudo right after instantiating, before Start runs, so UpdateDisplay fetches its components
 * lazily.
 */
using UnityEngine;
using UnityEngine.UI;

public class PseudoSuggestion : MonoBehaviour 
{
    public float height;
    public float width;

    private Text pseudoDisplay;
    private LayoutElement layoutEl;
    private Button chosenButton;

    private string pseudo;
    public string Pseudo
    {
        get
        {
            return pseudo;
        }
        set
        {
            pseudo = value;
            UpdateDisplay();
        }
    }

    /// <summary>
    /// Applies the configured height as the LayoutElement's preferred height.
    /// </summary>
    void Start()
    {
        pseudoDisplay = GetComponentInChildren<Text>();
        layoutEl = GetComponent<LayoutElement>();

        layoutEl.preferredHeight = height;
    }

    public static PseudoSuggestion CreateWithPseudo(string pseudo)
    {
        GameObject prefab = Resources.Load("UI/PseudoSuggestion") as GameObject;
        GameObject sugg = Instantiate(prefab);
        PseudoSuggestion suggComponent = sugg.GetComponent<PseudoSuggestion>();
        suggComponent.Pseudo = pseudo;
        return suggComponent;
    }

    /// <summary>
    /// May run before Start, so components are fetched here if still null. Listeners are cleared so
    /// that setting Pseudo again does not stack handlers.
    /// </summary>
    private void UpdateDisplay()
    {
        if (pseudoDisplay == null)
        {
            pseudoDisplay = GetComponentInChildren<Text>();
        }
        pseudoDisplay.text = pseudo;

        if (chosenButton == null)
        {
            chosenButton = GetComponent<Button>();
        }
        chosenButton.onClick.RemoveAllListeners();
        chosenButton.onClick.AddListener(() =>
        {
            EventManager.Instance.TriggerPseudoChosen(pseudo);

            // GameObject.Find only finds active objects with exactly this name; if none is found,
            // the event still fires and nothing is closed.
            GameObject pseudoPopup = GameObject.Find("PseudoSuggestions");
            if (pseudoPopup != null)
            {
                Popup popupComponent = pseudoPopup.GetComponent<Popup>();
                if (popupComponent != null)
                {
                    popupComponent.Close();
                }
            }
        });
    }
}
