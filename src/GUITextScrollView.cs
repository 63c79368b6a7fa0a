/*
 * Scrolls a list of GameObjects vertically while a touch drags inside a rectangle given in
 * viewport fractions, with y measured from the top. InitWithGameObjects hands over the list and
 * fixes the scroll limits. Update tests the first touch against the rectangle and passes its
 * vertical delta to Scroll, which moves every element by the same step.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITextScrollView : MonoBehaviour {

	public Rect scrollArea;
	public GameObject scoreLine;
	public float lineSpacing;

	private float scrollAreaStart;
	private float scrollAreaEnd;
	private float scrollCursor;

	private List<GameObject> elements;

	private float firstElementLimit;
	private float lastElementLimit;

	public float ScrollAreaStart {
		get {
			return scrollAreaStart;
		}
	}

	public float ScrollAreaEnd {
		get {
			return scrollAreaEnd;
		}
	}

	public bool Initialized {
		get {
			return elements.Count > 0;
		}
	}

	void Start () {
		// scrollArea.y counts down from the top, so start and end are flipped into bottom-up
		// viewport coordinates; y 0.2 and height 0.5 give a start of 0.8 and an end of 0.3.
		scrollAreaStart = 1 - scrollArea.y;
		scrollAreaEnd = 1 - (scrollArea.height + scrollArea.y);

		elements = new List<GameObject>();
	}

	void Scroll(float deltaY) {
		if (Initialized) {
			Vector3 firstElementPos = elements[0].transform.position;
			Vector3 lastElementPos = elements[elements.Count - 1].transform.position;

			// Elements move down on a positive delta, which is allowed only while the first
			// element is above its initial height. A negative delta moves them up, only while the
			// last element is below scrollAreaEnd plus lineSpacing. The limits are checked before
			// the step, so a single step can pass them.
			bool canScroll = (firstElementPos.y > firstElementLimit || deltaY < 0) && (lastElementPos.y < lastElementLimit || deltaY > 0);
			
			if(canScroll) {
				for (int i = 0; i < elements.Count; i++) {
					elements[i].transform.position -= new Vector3(0, deltaY * Time.deltaTime * 0.3f, 0);
				}
			}
		}
	}

	void Update () {
		if (Initialized && Input.touchCount > 0) {
			Vector3 touchIn01 = Camera.main.ScreenToViewportPoint(Input.touches[0].position);
			if (touchIn01.x >= scrollArea.x && touchIn01.x <= scrollArea.x + scrollArea.width && touchIn01.y <= 1-scrollArea.y && touchIn01.y >= 1-(scrollArea.y + scrollArea.height)) {
				if (Input.touches[0].deltaPosition.y != 0) {
					Scroll(Input.touches[0].deltaPosition.y);
				}
			}
		}
	}

	public void InitWithGameObjects(List<GameObject> gos) {
		elements = gos;
		if (Initialized) {
			// The first element's starting height becomes the lowest point it can be scrolled back
			// down to.
			firstElementLimit = elements[0].transform.position.y;
			lastElementLimit = scrollAreaEnd + lineSpacing;
		}
	}
}
