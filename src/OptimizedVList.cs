using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pooled vertical list that places one view per model at fixed row heights inside this
/// RectTransform. Start measures the row height from the prefab and pre-instantiates inactive
/// views. SetModels returns every view in use to the pool and resizes the content, and
/// UpdateDisplay then takes a pooled view for each model, creating more when needed. Views must
/// carry a GenericDisplay of T.
/// </summary>
public class OptimizedVList<T> : MonoBehaviour {
	public GameObject viewPrefab;
	public int preloadedViews;

	private RectTransform contentArea;

	private List<T> models;
	private List<GameObject> inUseViews;
	private List<GameObject> availableViews;

	private RectTransform elRect;

	private float elHeight;
	private float contentHeight;

	void Start() {
		contentArea = GetComponent<RectTransform>();
		// Every row uses the prefab's height, so rows cannot differ in height.
		elHeight = (viewPrefab.transform as RectTransform).rect.height;
		inUseViews = new List<GameObject>(preloadedViews);
		availableViews = new List<GameObject>(preloadedViews);
		PreloadViews(preloadedViews);
	}
	
	private void PreloadViews(int nbViews) {
		for (int i = 0; i < nbViews; ++i) {
			PreloadView();
		}
	}
	
	private void PreloadView() {
		if (viewPrefab != null) {
			GameObject go = Instantiate(viewPrefab);
			go.transform.SetParent(contentArea, false);
			go.SetActive(false);
			availableViews.Add(go);
		} else {
			Debug.LogErrorFormat("No view prefab for list {0}", gameObject.name);
		}
	}

	/// <summary>
	/// Rows stack down from the top edge; with a height of 80, index 3 starts 240 below the top.
	/// </summary>
	private float GetModelY(int index) {
		return index * elHeight;
	}
	public void SetModels(List<T> models) {
		this.models = models;
		// A reload takes back the views in use; those it needs are shown again.
		foreach (GameObject view in inUseViews) {
			view.SetActive(false);
		}
		availableViews.InsertRange(0, inUseViews);
		inUseViews.Clear();

		// For example, 25 models of height 80 give 2000 units of content.
		contentHeight = elHeight * models.Count;
		contentArea.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);

		UpdateDisplay ();
	}

	private void UpdateDisplay() {
		for (int i = 0; i < models.Count; ++i) {
			// Grows the pool when it is empty; with no prefab nothing is added and the model is
			// skipped.
			if (availableViews.Count == 0) {
				PreloadView();
			}
			if (availableViews.Count > 0) {
				GameObject el = availableViews[0];
				RectTransform elRect = el.transform as RectTransform;
				// The as cast yields null when the view's display is for another type, and setting
				// Model then throws.
				GenericDisplay<T> display = el.GetComponent<BaseGenericDisplay>() as GenericDisplay<T>;

				float y = GetModelY(i);
				el.SetActive(true);
				display.Model = models[i];

				// Zero right and left insets at full width stretch the row horizontally; the top
				// inset moves it to its slot.
				elRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 0f, contentArea.rect.width);
				elRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, contentArea.rect.width);
				elRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, elHeight);

				inUseViews.Add(el);
				availableViews.Remove(el);
			}
		}
	}
}
