/*
 * Keeps one PopupCanvas alive across scene loads and puts it on the UI layer. Instance finds one
 * lazily if accessed before any Awake.
 */
using UnityEngine;

public class PopupCanvas : MonoBehaviour
{
    private static PopupCanvas instance = null;
    public static PopupCanvas Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType<PopupCanvas>();
                DontDestroyOnLoad(instance.transform.gameObject);
            }

            return instance;
        }
    }

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.transform.gameObject);
        }

        gameObject.layer = LayerMask.NameToLayer("UI");
    }
}
