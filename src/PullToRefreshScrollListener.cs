/*
 * Placed on a ScrollRect object to add pull-to-refresh. ValueChangedHandler, wired to
 * OnValueChanged, shows the refresh container while the content is dragged down with a touch or
 * mouse press, and fades the icon in. Past threshold plus pullLength it arms a refresh, and Update
 * invokes OnRefresh once the press is released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PullToRefreshScrollListener : MonoBehaviour
{
    public UnityEvent OnRefresh;
    public Transform pullToRefreshContainer;
    public Image iconFull;
    /// <summary>
    /// Both values are in content anchored-position units measured downward; the icon fades in over
    /// the pullLength span after threshold.
    /// </summary>
    public float threshold;
    public float pullLength;
    public Text refreshText;
    private RectTransform scrollRectContent;
    private string pullText;
    private string releaseText;


	private bool shouldRefresh;

	// Use this for initialization
	void Start ()
    {
        shouldRefresh = false;
        scrollRectContent = transform.GetComponent<ScrollRect>().content;

        pullText = TextManager._GetText("Tirez pour actualiser...", "Pull to refresh");
        releaseText = TextManager._GetText("Relâchez pour actualiser...", "Pull to refresh");
	}

	// Call this from the OnValueChanged of the Scroll Rect, as we need the Vector2 containing the scroll position
	public void ValueChangedHandler(Vector2 scrollPos)
	{
        RectTransform rectTransform = (RectTransform)(this.transform);
        float viewportVisibleAreaHeight = rectTransform.rect.height;

		bool pulled = (Input.touchCount > 0 || Input.GetMouseButton(0));
		pullToRefreshContainer.gameObject.SetActive(scrollRectContent.anchoredPosition.y < 0 && pulled);

		// Example with threshold 50 and pullLength 100: content y -120 gives alpha 0.7 and no
		// refresh, while y -160 caps the alpha at 1 and arms the refresh because 160 exceeds 150.
		shouldRefresh = ((-scrollRectContent.anchoredPosition.y > (threshold + pullLength)) && pulled);
		refreshText.text = shouldRefresh ? releaseText : pullText;

        float iconAlpha = Mathf.Min(Mathf.Max(((-scrollRectContent.anchoredPosition.y) - threshold), 0.0f), pullLength) / pullLength;
        iconFull.color = new Color(1.0f, 1.0f, 1.0f, iconAlpha);
	}

	/// <summary>
	/// shouldRefresh is cleared before invoking, so each armed pull triggers exactly one refresh on
	/// release.
	/// </summary>
	void Update()
	{
		if(shouldRefresh && Input.touchCount == 0 && !Input.GetMouseButton(0))
		{
			shouldRefresh = false;
            if (OnRefresh != null)
			{
                OnRefresh.Invoke();
			}
		}
	}
}
