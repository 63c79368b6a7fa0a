/*
 * A generic modal popup built from the Resources prefab "UI/Popup" and parented under the scene's
 * PopupCanvas. Callers use GetNewPopup, then InitWith, which sets the text and labels, wires the
 * callbacks and leaves the popup inactive. Next come optional AddContent or SetAsErrorPopup calls,
 * then Open. Close destroys the whole object, so each popup is used once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Popup : MonoBehaviour
{
    public delegate void OnButtonClicked(Hashtable args);

    /// <summary>
    /// The default value, with all fields null, means no callbacks; InitWith then leaves the
    /// validation button hidden and wires only Close.
    /// </summary>
    public struct PopupCallbacks
    {
        public OnButtonClicked validationCallback;
        public OnButtonClicked cancelCallback;
        public Hashtable validationArgs;
        public Hashtable cancelArgs;
    }

    private Text textDisplay;
    private Button validationButton;
    private Button cancelButton;
    private Button closeButton;
    private Text validButtonText;
    private Text cancelButtonText;

    /// <summary>
    /// Only read by Open, which plays the error sound when it is set.
    /// </summary>
    private bool isErrorPopup;

    private string text = string.Empty;
    private RectTransform additionalContentContainer;

    public string Text
    {
        get
        { 
            return text;
        }
        set
        {
            text = value;
            UpdateText();
        }
    }


    /// <summary>
    /// The validation button is hidden until InitWith receives a validation callback. closeButton
    /// is the Button on the popup's own root object.
    /// </summary>
    void Awake()
    {
        textDisplay = transform.FindChild("Box/Text").GetComponent<Text>();
        validationButton = transform.FindChild("Box/Buttons/ValidationButton").GetComponent<Button>();
        validButtonText = transform.FindChild("Box/Buttons/ValidationButton/Text").GetComponent<Text>();
        validationButton.gameObject.SetActive(false);

        cancelButton = transform.FindChild("Box/Buttons/CancelButton").GetComponent<Button>();
        cancelButtonText = transform.FindChild("Box/Buttons/CancelButton/Text").GetComponent<Text>();
        closeButton = GetComponent<Button>();

		// The `as` cast yields null if the container is not a RectTransform.
		additionalContentContainer = transform.FindChild("Box/ContentContainer").GetComponent<Transform>() as RectTransform;
    }

    /// <summary>
    /// Resources.Load returns null when the prefab path is missing, and FindObjectOfType returns
    /// null when no PopupCanvas is loaded; either case makes the following lines throw.
    /// </summary>
    public static Popup GetNewPopup(string name = "NewPopup")
    {        
        GameObject prefab = Resources.Load("UI/Popup") as GameObject;
        GameObject popupObject = Instantiate(prefab);
        popupObject.transform.SetParent(FindObjectOfType<PopupCanvas>().transform, false);
        popupObject.name = name;
        return popupObject.GetComponent<Popup>();
    }

    public void InitWith(string popupText, PopupCallbacks callbacks = default(PopupCallbacks), string validButtonText = null, string cancelButtonText = null, bool isNotCancellable = false)
    {
        Text = popupText;

        if (validButtonText == null)
        {
            validButtonText = TextManager._GetText("OK", "Texte par défaut sur le popup");
        }

        if (cancelButtonText == null)
        {
            cancelButtonText = TextManager._GetText("Fermer", "Texte par défaut sur le popup");
        }

        // Struct equality compares field by field, so callbacks whose four fields are all null
        // count as no callbacks.
        if (!callbacks.Equals(default(PopupCallbacks)))
        {
            if (callbacks.validationCallback != null)
            {
                validationButton.gameObject.SetActive(true);

                validationButton.onClick.RemoveAllListeners();
                // Listeners run in the order added: the caller's callback runs first, then the
                // popup closes.
                validationButton.onClick.AddListener(() =>callbacks.validationCallback(callbacks.validationArgs));
                validationButton.onClick.AddListener(() => this.Close());
            }

            if (callbacks.cancelCallback != null)
            {
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(() => callbacks.cancelCallback(callbacks.cancelArgs));

                // The root close button gets the same cancel callback, so both ways of dismissing
                // behave alike.
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(() => callbacks.cancelCallback(callbacks.cancelArgs));
            }
        }

        this.validButtonText.text = validButtonText;
        this.cancelButtonText.text = cancelButtonText;

        // When cancellable, Close is appended after any cancel callback on both buttons. When not
        // cancellable, the root button's listeners are cleared, including the cancel callback just
        // added, and the cancel button is hidden.
        if (!isNotCancellable)
        {
            cancelButton.onClick.AddListener(() => this.Close());
            closeButton.onClick.AddListener(() => this.Close());
        }
        else
        {
            closeButton.onClick.RemoveAllListeners();
            cancelButton.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(false);
    }

    public void SetAsErrorPopup(bool isErrorPopup)
    {
        this.isErrorPopup = isErrorPopup;
    }

    public void AddContent(GameObject go, float height = 0f, float width = 0f)
    {
		RectTransform rTransform = go.transform as RectTransform;
        LayoutElement layoutEl = go.GetComponent<LayoutElement>();
        if (layoutEl == null)
        {
            layoutEl = rTransform.gameObject.AddComponent<LayoutElement>();
        }
        layoutEl.ignoreLayout = false;
        // A size of 0 or less falls back to the object's current rect. Example: height 0 on a
        // 120-unit-tall rect gives a preferredHeight of 120.
        layoutEl.preferredHeight = (height > 0f) ? height : rTransform.rect.height;
        layoutEl.preferredWidth = (width > 0f) ? width : rTransform.rect.width;
        // Passing false keeps the local layout values instead of preserving the world position.
        rTransform.SetParent(additionalContentContainer, false);        
    }

    /// <summary>
    /// Adds the prefab content into the popup, but properly instantiates it first. The prefab can be instantiate multiple times.
    /// </summary>
    /// <param name="go">The GameObject prefab to instantiate.</param>
    /// <param name="height">The desired height.</param>
    /// <param name="width">The desired width.</param>
    public void AddPrefabContent(GameObject go, float height = 0f, float width = 0f)
    {
        GameObject instance = GameObject.Instantiate(go);
        this.AddContent(instance, height, width);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);

        if (isErrorPopup)
		{
			EventManager.Instance.TriggerPlaySoundEffect("menu_bt_erreur");
		}
    }

    private void UpdateText()
    {
        textDisplay.text = text;
    }

    /// <summary>
    /// Destroys the whole popup GameObject; any references kept by callers are invalid afterwards.
    /// </summary>
    public void Close()
    {
        Destroy(this.gameObject);
    }
}
