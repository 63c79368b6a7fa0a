/*
 * Singleton overlay that shows a loading screen while remote requests run or when other code asks
 * for it. Awake keeps the first instance across scene loads, wires Show and Hide to
 * RemoteRequest's start and completion events and to EventManager's overlay events, then hides the
 * overlay child. The static helpers route through the singleton.
 */
using UnityEngine;
using Obtebex.Remote;

public class LoadingOverlay : MonoBehaviour {

	private RectTransform overlay;

	private PopupCanvas canvas;

	private float showTimeout;
	private float showDelay = 0.01f;

	private static LoadingOverlay instance = null;
	public static LoadingOverlay Instance {
		get {
			return instance;
		}
	}

	private void Awake() {
		// The first instance becomes the singleton and survives scene loads; later instances are
		// destroyed.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}

		showTimeout = showDelay;

		RemoteRequest.OnRequestStarted += Show;
		RemoteRequest.OnRequestCompleted += Hide;
		EventManager.OnLoadingOverlayRequested += Show;
		EventManager.OnLoadingOverlayDismissed += Hide;

		// A missing Overlay child makes FindChild return null, and the GetComponent call then
		// throws before the null check is reached.
		overlay = transform.FindChild("Overlay").GetComponent<Transform>() as RectTransform; 
		if (overlay == null) {
			Debug.LogError("Can't find loading overlay");
		}

		canvas = FindObjectOfType<PopupCanvas>();
		if (canvas == null) {
			Debug.LogError("Can't find canvas for loading overlay");
		}

		overlay.gameObject.SetActive(false);
		
		DontDestroyOnLoad(gameObject);
	}

	private void Start() {
		overlay.transform.Find("Image/Text").GetComponent<UnityEngine.UI.Text>().text = TextManager._GetText("Chargement en cours...", "Ecran de chargement");
	}

	private void Show() {
		// The host object is activated as well, in case it was turned off.
		transform.gameObject.SetActive(true);

		overlay.gameObject.SetActive(true);
	}

	private void Hide() {
		overlay.gameObject.SetActive(false);
		showTimeout = showDelay;
	}

	/// <summary>
	/// Throws if called before any instance has run Awake, since Instance is still null.
	/// </summary>
	public static void ShowLoadingOverlay() {
		Instance.Show();
	}

	public static void HideLoadingOverlay() {
		Instance.Hide();
	}

	void OnDestroy() {
		RemoteRequest.OnRequestStarted -= Show;
		RemoteRequest.OnRequestCompleted -= Hide;
		EventManager.OnLoadingOverlayRequested -= Show;
		EventManager.OnLoadingOverlayDismissed -= Hide;
	}
}
