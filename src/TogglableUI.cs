/*
 * Shows and hides a menu panel. Show moves it to the UI layer, puts it last among its siblings so
 * it draws on top, fires OnWillEnter and turns on its raycaster. Hide clears any submenu
 * navigation, fires OnWillExit, moves it to the Default layer and turns the raycaster off. The
 * WithAnim methods only drive the Animator's isHidden flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TogglableUI : MonoBehaviour
{
    private SubmenusController submenusController;
    public SubmenusController Submenus {
        get {
            return submenusController;
        }
    }
    public bool HasSubmenus {
        get { return submenusController != null; }
    }

    public bool isExcludedFromNavigation = false;
    public bool willResetNavigation = false;
    public bool noBackButton = false;

    public UnityEvent OnWillEnter;
    public UnityEvent OnWillExit;

    private Animator anim;
    private GraphicRaycaster raycaster;

	void Start ()
    {
        submenusController = GetComponent<SubmenusController> ();
        raycaster = GetComponent<GraphicRaycaster>();
        // Starts with clicks blocked; only Show turns raycasting back on.
        if (raycaster != null) raycaster.enabled = false;
	}

    public void Show ()
    {
        gameObject.layer = LayerMask.NameToLayer("UI");
        gameObject.transform.SetAsLastSibling();
        if (OnWillEnter != null) OnWillEnter.Invoke();
        
        if (UIController.Instance != null) UIController.Instance.CheckIfCanGoBack();

        if (raycaster != null) raycaster.enabled = true;
    }
    public void ShowWithAnim() {
        // The Animator is fetched on first use and kept.
        if (anim == null) anim = GetComponent<Animator>();
        anim.enabled = true;
        anim.SetBool("isHidden", false);
    }

    public void Hide ()
    {
        if (HasSubmenus) Submenus.ClearNavigation();
        if (OnWillExit != null) OnWillExit.Invoke();
        gameObject.layer = LayerMask.NameToLayer("Default");
        if (raycaster != null) raycaster.enabled = false;
    }
    public void HideWithAnim() {
        if (anim == null) anim = GetComponent<Animator>();
        anim.enabled = true;
        anim.SetBool("isHidden", true);
    }

    void OnMenuEnterAnimationEnd() {
    }

    void OnMenuExitAnimationEnd() {
        // Deactivates the whole panel once its exit animation has ended.
        this.gameObject.SetActive(false);
    }
}
