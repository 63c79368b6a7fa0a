/*
 * Wraps a full-screen popup prefab that GetNewPopup loads from Resources under UI/ and parents to
 * the popup canvas. It handles two button layouts: Continue plus Share, or a single QuitButton
 * used as the continue button. Callers pass callbacks and their argument tables through InitWith,
 * which also hides the popup until Open, while SetCloseCallback attaches a handler to QuitButton
 * instead. Every call to setCallbacks leaves the continue button destroying the popup, so a popup
 * is shown once and then discarded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Obtebex.DataStructs;

public class FullscreenPopup : MonoBehaviour
{
    public delegate void OnButtonClicked(Hashtable args);
    private Button continueButton;
    private Button shareButton;
    private bool isPaymentPopup = false;

    public struct FullscreenPopupCallbacks
    {
        public OnButtonClicked continueCallback;
        public OnButtonClicked shareCallback;
        public OnButtonClicked closeCallback;
        public Hashtable continueArgs;
        public Hashtable shareArgs;
    }

    public void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        // Whether a Continue child exists decides the layout; setCallbacks runs this again, so it
        // does not rely on Awake having run.
        if (transform.FindChild("Continue") != null)
        {
            continueButton = transform.FindChild("Continue").GetComponent<Button>();
            shareButton = transform.FindChild("Share").GetComponent<Button>();
        }
        else
        {
            Debug.LogError("THIS CASE BITCH");
            continueButton = transform.FindChild("QuitButton").GetComponent<Button>();
        }
    }

	public void InitWith(FullscreenPopupCallbacks callbacks = default(FullscreenPopupCallbacks))
    {
        setCallbacks(callbacks);
        gameObject.SetActive(false);
    }

    public void setCallbacks(FullscreenPopupCallbacks callbacks )
    {
        InitView();        

        // A default struct, which InitWith passes when called with no argument, adds no custom
        // listener; existing continue listeners are cleared only when a continueCallback is given.
        if (!callbacks.Equals(default(FullscreenPopupCallbacks)))
        {
            if (callbacks.continueCallback != null)
            {
                continueButton.onClick.RemoveAllListeners();
                continueButton.onClick.AddListener(delegate
                {
                    callbacks.continueCallback(callbacks.continueArgs);
                });
            }

            if (callbacks.shareCallback != null)
            {
                shareButton.onClick.RemoveAllListeners();
                shareButton.onClick.AddListener(delegate {
                    callbacks.shareCallback(callbacks.shareArgs);
                });
            }
        }

        // This is added after the custom listener, so the continue callback runs before the popup
        // is destroyed.
        continueButton.onClick.AddListener(delegate {
            Close();
        });
    }

    public void SetCloseCallback(OnButtonClicked closeCallback)
    {
        continueButton = transform.FindChild("QuitButton").GetComponent<Button>();
        continueButton.onClick.AddListener(delegate
        {
            closeCallback(null);
        });
    }

    public void InitWithPayment()
    {
        isPaymentPopup = true;
        gameObject.SetActive(false);
    }

	public static FullscreenPopup GetNewPopup(string prefabName, string name = "NewPopup")
	{
		GameObject popupToInstantiate = Resources.Load ("UI/" + prefabName) as GameObject;
		GameObject popupInstantiated = GameObject.Instantiate (popupToInstantiate);

		// False keeps the prefab's local layout instead of preserving its world position under the
		// canvas.
		popupInstantiated.transform.SetParent (PopupCanvas.Instance.transform, false);
		popupInstantiated.name = name;

		return popupInstantiated.GetComponent<FullscreenPopup>();
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }
    public void Close()
    {
        Destroy(this.gameObject);
    }
}
