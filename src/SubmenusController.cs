/*
 * Shows one submenu at a time from the TogglableUI children of submenusNode, keyed by GameObject
 * name, and keeps a list of visited submenus used as a back stack. Awake collects the submenus,
 * and GoToSubmenu hides the current one and shows the target. GoBack first hands the step to the
 * current submenu's nested controller when that one has history, and otherwise pops this list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubmenusController : MonoBehaviour {

	public GameObject submenusNode;
	protected TogglableUI currentSubmenu;

	protected Dictionary<string, TogglableUI> submenus = new Dictionary<string, TogglableUI>();	
	protected List<TogglableUI> visitedSubmenus = new List<TogglableUI>();

	public GoogleAnalyticsV3 googleAnalytics;

	public int VisitedSubmenusCount{
		get{return visitedSubmenus.Count;}
	}

	/// <summary>
	/// More than one entry means there is an earlier submenu to pop back to.
	/// </summary>
	public bool HasVisitedSubmenus {
		get { return visitedSubmenus.Count > 1; }
	}

	/// <summary>
	/// ChallengesScreen blocks going back. Otherwise back is allowed with one entry when this
	/// object has a UIController, with more than one entry, when the single entry differs from the
	/// current submenu, or when a nested controller can go back.
	/// </summary>
	public bool CanGoBack {
		get {
			if (currentSubmenu != null && currentSubmenu.name.Equals("ChallengesScreen")) {
				return false;
			}
			return (visitedSubmenus.Count == 1 && gameObject.GetComponent<UIController>() != null)
				|| HasVisitedSubmenus
				|| (visitedSubmenus.Count == 1 && currentSubmenu.name != visitedSubmenus[0].name)
				|| (currentSubmenu != null && currentSubmenu.HasSubmenus && currentSubmenu.Submenus.HasVisitedSubmenus);
		}
	}

	// Use this for initialization
	protected void Start () {
		googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
	}

	protected void Awake(){
		GetSubmenus ();
	}

	/// <summary>
	/// Each TogglableUI child gets its own Canvas and GraphicRaycaster; with two children of the
	/// same name, the first one is kept.
	/// </summary>
	void GetSubmenus(){
		if (submenusNode != null) {
			foreach(Transform child in submenusNode.transform){
				RectTransform rt = child as RectTransform;
				if(rt != null){
					TogglableUI toggleUI = rt.GetComponent<TogglableUI>();
					if(toggleUI != null){
						toggleUI.gameObject.AddComponent<Canvas>();
						toggleUI.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
						if(!submenus.ContainsKey(toggleUI.gameObject.name)){
							submenus.Add(toggleUI.gameObject.name, toggleUI);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Example: with visited [A, B], going to C pushes C, while going to B adds nothing because B
	/// is on top. goingBack or isExcludedFromNavigation also skip the push. An unknown name logs an
	/// error after the current submenu was already hidden.
	/// </summary>
	protected virtual void GoToSubmenu(string name, bool goingBack = false){

		googleAnalytics.LogScreen(name);
		if(currentSubmenu != null){
			currentSubmenu.Hide();
		}

		if (submenus.ContainsKey (name)) {
			submenus[name].Show();

            currentSubmenu = submenus[name];

			if(!goingBack && !submenus[name].isExcludedFromNavigation){
				if (visitedSubmenus.Count > 0) {
					if (visitedSubmenus[visitedSubmenus.Count - 1].name != name) {
						visitedSubmenus.Add (submenus[name]);
					}
				}else{
					visitedSubmenus.Add (submenus[name]);
				}
			}
		} else {
			Debug.LogError ("No such submenu " + name, this);
		}

		if(submenus.ContainsKey (name) && submenus[name].willResetNavigation){
			ResetNavigation();
		}
        
		if(UIController.Instance != null)
			UIController.Instance.CheckIfCanGoBack();
	}

	/// <summary>
	/// Example: with visited [A, B, C], C is dropped and B is shown with goingBack set, so B is not
	/// pushed again.
	/// </summary>
	public virtual void GoBack(){
        if (currentSubmenu.HasSubmenus && currentSubmenu.Submenus.HasVisitedSubmenus) {
			currentSubmenu.Submenus.GoBack();
		} else if (CanGoBack) {
			if(visitedSubmenus.Count > 1){
				visitedSubmenus.RemoveAt (visitedSubmenus.Count-1);
				GoToSubmenu (visitedSubmenus[visitedSubmenus.Count-1].name, true);
			}else if (visitedSubmenus.Count > 0) {
				GoToSubmenu (visitedSubmenus[0].name, true);
			}
		}
	}

	public void NavigateTo(string name){
		gameObject.SetActive (true);
		Debug.Log("Call go to submenu " + name + " from "+ gameObject.name);
		GoToSubmenu (name);
	}

	public void ClearNavigation(){
		foreach(var vs in visitedSubmenus){
			vs.Hide();
		}
		visitedSubmenus.Clear ();
	}

	/// <summary>
	/// Leaves the current submenu as the only entry, so back has no earlier step.
	/// </summary>
	protected void ResetNavigation(){
		visitedSubmenus.Clear();
        if (currentSubmenu != null) {
			visitedSubmenus.Add (currentSubmenu);
		}
	}
}
