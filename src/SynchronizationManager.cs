using UnityEngine;

public class SynchronizationManager : MonoBehaviour {

	public delegate void ImageLoadComplete(int loaded, int toLoad);
	public static event ImageLoadComplete OnImageLoadComplete;

	static SynchronizationManager instance = null;
	public static SynchronizationManager Instance { get { return instance; } }

	public bool IsAllManagersReady { get; private set; }
	public bool AllImagesUpdated { get; private set; }

	void Awake() {
		instance = this;
	}
}
