using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// class to create a infinte-like scroll list with unity components.
/// WARNING: each item in the scroll list need to have the same height
/// on top it need to be include in a VerticalLayoutGroup to have the fix the spacing issue
/// </summary>
/// <typeparam name="T">type of your model class</typeparam>
public class ScrollList<T> : MonoBehaviour {
	/// <summary>
	/// This is the view to bind your model. I recommend to create a prefab from the bottom of your class.
	/// on top of this you have to drop a VerticalLayoutGroup and set its overflow check to "if Needed"
	/// There is only one constraint you can't set the flexible height to 1 on the VerticalLayout
	/// </summary>
	public GameObject displayObject;
	/// <summary>
	/// This is the view to display when the scroll list is empty.
	/// </summary>
	public GameObject whenEmptyDisplayObject;

	protected GameObject emptyDisplay;
	protected float deltaY;
	protected List<T> models = new List<T>();
	private RectTransform contentRect;
	private RectTransform displayRect;
	protected ScrollRect scrollRect;
	private Dictionary<int, GenericDisplay<T>> visibleViews;
	private List<GenericDisplay<T>> availableViews;
	private GameObject viewsHolder;
	private float visibleHeight;
	private float contentHeight;
	private float elHeight;
	protected float currentY;
	private int maxVisibleAtOnce;
	private float startVisibleY;
	private float endVisibleY;
	private List<int> cachedToRemoveViews; 
	protected bool isActive;
	protected int verticalMarginBetweenElements;
	protected void Start() {
		currentY = 0;
		scrollRect = GetComponent<ScrollRect>();
		displayRect = transform as RectTransform;
		contentRect = transform.FindChild ("Content").transform as RectTransform;
		// Spare views are parked under this holder, kept across scene loads until the list is
		// destroyed.
		viewsHolder = new GameObject("ViewsHolder_" + transform.name);
		DontDestroyOnLoad(viewsHolder);

		visibleHeight = displayRect.rect.height;
		// Row pitch includes the vertical margin.
		elHeight = (displayObject.transform as RectTransform).rect.height + verticalMarginBetweenElements;
		// Rows that fit the viewport plus two partly visible ones. For example, a 500 height and a
		// 110 pitch give 4.5 + 2, which is 6.
		maxVisibleAtOnce = (int)((visibleHeight / elHeight) +2);
		availableViews = new List<GenericDisplay<T>>(maxVisibleAtOnce);
		visibleViews = new Dictionary<int, GenericDisplay<T>>(maxVisibleAtOnce);
		cachedToRemoveViews = new List<int>(maxVisibleAtOnce);
		PreloadViews();
	}

	private void OnEnbale() {
		models = new List<T>();
		UpdateScrollList();
	}

	protected void OnDestroy() {
		Destroy(viewsHolder);
	}

	private void PreloadViews() {
		// The pool holds five more views than can be visible at once.
		int len = maxVisibleAtOnce + 5;
		for (int i = 0; i < len; ++i) {
			GameObject go = GameObject.Instantiate(displayObject);
			GenericDisplay<T> view = go.GetComponent<GenericDisplay<T>>();
			go.transform.SetParent(viewsHolder.transform);
			availableViews.Add(view);
		}
	}

	public void ShowEmptyState() {
		Debug.Log ("Show empty state");
		emptyDisplay = Instantiate (whenEmptyDisplayObject);

		emptyDisplay.gameObject.transform.SetParent(contentRect.transform, false);
		RectTransform tr = emptyDisplay .gameObject.transform as RectTransform;
		tr.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, elHeight);
		tr.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, contentRect.rect.width);
		tr.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 0, contentRect.rect.width);
		tr.localScale = new Vector3 (1f, 1f, 1f);
		emptyDisplay.GetComponent<Text>().text = TextManager._GetText ("Aucun défi", "Liste complète des challenges");

	}

	public void HideEmptyState() {
		Destroy (emptyDisplay);
	}

	/// <summary>
	/// Adds the models at the beginning
	/// </summary>
	/// <param name="data">list of models to add</param>
	public void AddModelsBefore(List<T> data) {
		// The old models are copied first because the list is cleared before the new ones are
		// prepended.
		List<T> oldModels = new List<T>(models);
		models.Clear();
		models.Capacity = data.Count + oldModels.Count;
		models.AddRange(data);
		models.AddRange(oldModels);
		UpdateScrollList();
		// Passes the old count so the view stays on the rows that were shown before.
		RepositionAfterUpdate(models.Count-data.Count, true);
	}

	/// <summary>
	/// Sets the models.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetModels(List<T> data) {
		models = new List<T>(data);
		UpdateScrollList();
	}

	/// <summary>
	/// Adds the models.
	/// </summary>
	/// <param name="data">the list of models</param>
	public void AddModels(List<T> data) {
		if (models == null) {
			models = new List<T>();
		}
		
		models.AddRange(data);
		UpdateScrollList();
		RepositionAfterUpdate(models.Count-data.Count);
	}

	/// <summary>
	/// Updates the scroll list.
	/// </summary>
	protected void UpdateScrollList() {
		// An empty model list gives a content height of 0, and deltaY then divides by it.
		contentHeight = elHeight * models.Count;
		contentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
		// One row as a fraction of the content height. UpdateScrollPos redraws only after the
		// scroll has moved at least this much.
		deltaY = elHeight / contentHeight;
		UpdateDisplay();
	}

	/// <summary>
	/// Repositions after update.
	/// </summary>
	/// <param name="prevObjCount">Previous object count.</param>
	/// <param name="newObjectsBefore">If set to <c>true</c> new objects before.</param>
	protected void RepositionAfterUpdate(int prevObjCount, bool newObjectsBefore = false) {
		// Runs only when the list grew. For example, 10 old rows in 20 give 0.5, and appended rows
		// use 1 - 0.5.
		if (models.Count > prevObjCount) {
			float prevPos = ((float)prevObjCount / (float)models.Count);
			scrollRect.verticalNormalizedPosition = newObjectsBefore ? prevPos : (1f - prevPos);
		}
	}

	/// <summary>
	/// Gets the element Y position.
	/// </summary>
	/// <returns>The positions.</returns>
	/// <param name="index">Index.</param>
	private float GetObjectY(int index) {
		return index * elHeight;
	}

	/// <summary>
	/// Gets the element index at a Y position.
	/// </summary>
	/// <returns>The index.</returns>
	/// <param name="y">Y position.</param>
	private int GetObjectIndex(float y) {
		// Inverse of GetObjectY, using the same pitch.
		return (int)(y / elHeight);
	}

	public void SetScrollRectActive(bool enabled) {
		scrollRect.enabled = enabled;
	}

	public void SetIsActive(bool active){
		isActive = active;

	}
	/// <summary>
	/// Updates the scroll position.
	/// </summary>
	/// <param name="scrollPos">Scroll position.</param>
	public void UpdateScrollPos(Vector2 scrollPos) {
		if (Mathf.Abs(currentY-scrollPos.y) >= deltaY) {
			currentY = scrollPos.y;
			UpdateDisplay();
		}
	}


	/// <summary>
	/// Updates the display.
	/// </summary>
	protected void UpdateDisplay() {
		// Does nothing until SetIsActive(true), so models set earlier appear only on the next
		// update.
		if (isActive) {
			// The normalized position is 1 at the top. Visible content spans from start to end
			// measured from the top. For example, content 1000, viewport 400 and currentY 0.5 give
			// 300 to 700.
			startVisibleY = contentHeight - (visibleHeight + (currentY * (contentHeight - visibleHeight)));
			endVisibleY = contentHeight - ((contentHeight - visibleHeight) * currentY);
			
			cachedToRemoveViews.Clear ();
			
			foreach(KeyValuePair<int, GenericDisplay<T>> pair in visibleViews) {
				float y = GetObjectY (pair.Key);
				if (y < startVisibleY || y > endVisibleY) {
					GenericDisplay<T> view = pair.Value;
					availableViews.Add (view);
					view.transform.SetParent (viewsHolder.transform);
					cachedToRemoveViews.Add (pair.Key);
				} else {
					int index = GetObjectIndex (y);
					if (models.Count > 0 && index >= 0 && index < models.Count) {
						pair.Value.Model = models [index];
					}
				}
			}
			
			// Keys are removed after the loop because a Dictionary cannot change while it is being
			// enumerated.
			for (int i=0; i < cachedToRemoveViews.Count; ++i) {
				visibleViews.Remove (cachedToRemoveViews [i]);
			}


			if (models != null) {
				for (int i = 0; i < models.Count; ++i) {
					float posY = GetObjectY (i);
					
					// The window is widened by one row above so a row sliding in from the top is
					// already placed.
					if (posY >= startVisibleY - elHeight && posY <= endVisibleY && !visibleViews.ContainsKey (i)) {
						availableViews [0].Model = models [i];
						GenericDisplay<T> view = availableViews [0];
						availableViews.RemoveAt (0);
						view.gameObject.transform.SetParent (contentRect.transform, false);
						RectTransform tr = view.gameObject.transform as RectTransform;
						tr.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Top, posY, elHeight);
						tr.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Left, 0, contentRect.rect.width);
						tr.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Right, 0, contentRect.rect.width);
						tr.localScale = new Vector3 (1f, 1f, 1f);

						visibleViews.Add (i, view);
					}
				}
			}
		}
	}
}
