using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obtebex.DataStructs;

/// <summary>
/// Runs the start-up: the themes and avatars are loaded, then every theme and avatar image is
/// downloaded while a stored sign-in is restored. The loading screen is asked to finish after
/// each step and opens the first menu once everything is done.
/// </summary>
public class SynchronizationManager : MonoBehaviour {

	public delegate void ImageLoadComplete(int loaded, int toLoad);
	public static event ImageLoadComplete OnImageLoadComplete;

	static SynchronizationManager instance = null;
	public static SynchronizationManager Instance { get { return instance; } }

	public bool IsAllManagersReady { get; private set; }
	public bool AllImagesUpdated { get; private set; }

	public OnLoadingComplete loadingScreen;

	bool themesReady = false;
	bool avatarsReady = false;

	int imagesLoaded = 0;
	int imagesToLoad = 0;

	// Downloaded images, by their url.
	Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();

	void Awake() {
		instance = this;
		ThemesManager.OnThemesManagerReady += HandleOnThemesManagerReady;
		AvatarsManager.OnAvatarsManagerReady += HandleOnAvatarsManagerReady;
		LoginController.OnAutomaticLogin += HandleOnAutomaticLogin;
		LoginController.OnUserLoggedIn += HandleOnUserLoggedIn;
	}

	void Start() {
		ThemesManager.Instance.LoadThemes();
		AvatarsManager.Instance.LoadAvatars();
	}

	void OnDestroy() {
		ThemesManager.OnThemesManagerReady -= HandleOnThemesManagerReady;
		AvatarsManager.OnAvatarsManagerReady -= HandleOnAvatarsManagerReady;
		LoginController.OnAutomaticLogin -= HandleOnAutomaticLogin;
		LoginController.OnUserLoggedIn -= HandleOnUserLoggedIn;
	}

	void HandleOnThemesManagerReady() {
		themesReady = true;
		CheckManagers();
	}

	void HandleOnAvatarsManagerReady() {
		avatarsReady = true;
		CheckManagers();
	}

	/// <summary>
	/// Once the words are known, a stored sign-in can be restored: the player's challenges need
	/// them.
	/// </summary>
	void CheckManagers() {
		if (!themesReady || !avatarsReady) {
			return;
		}

		UpdateImages();

		if (LoginController.IsLoggedIn) {
			LoginController.Instance.AutomaticLogin();
		} else {
			IsAllManagersReady = true;
			CheckIfLoadingDone();
		}
	}

	/// <summary>
	/// A stored sign-in that the server refuses is dropped, so the home screen opens. An accepted
	/// one sets the player just after this event: loading goes on when the player is logged in.
	/// </summary>
	void HandleOnAutomaticLogin(bool success) {
		if (!success) {
			LoginController.Instance.Logout();
			IsAllManagersReady = true;
			CheckIfLoadingDone();
		}
	}

	void HandleOnUserLoggedIn(Player player) {
		if (themesReady && avatarsReady && !IsAllManagersReady) {
			IsAllManagersReady = true;
			CheckIfLoadingDone();
		}
	}

	void UpdateImages() {
		List<string> urls = new List<string>();
		foreach (Theme theme in ThemesManager.AvailableThemes) {
			foreach (ThemeImage themeImage in theme.images) {
				urls.Add(themeImage.remoteUrl);
			}
		}
		foreach (AvatarImage avatar in AvatarsManager.Instance.Avatars) {
			urls.Add(avatar.imageUrl);
		}

		imagesToLoad = urls.Count;
		if (imagesToLoad == 0) {
			AllImagesUpdated = true;
		}

		foreach (string url in urls) {
			StartCoroutine(DownloadImage(url, HandleOnImageUpdated));
		}
	}

	IEnumerator DownloadImage(string url, System.Action<Sprite> whenLoaded) {
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log("Image " + url + " failed : " + www.error);
		}

		Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		www.LoadImageIntoTexture(texture);
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		images[url] = sprite;

		whenLoaded(sprite);
	}

	void HandleOnImageUpdated(Sprite sprite) {
		imagesLoaded++;
		if (OnImageLoadComplete != null) {
			OnImageLoadComplete(imagesLoaded, imagesToLoad);
		}

		if (imagesLoaded == imagesToLoad) {
			AllImagesUpdated = true;
			CheckIfLoadingDone();
		}
	}

	void CheckIfLoadingDone() {
		if (loadingScreen == null) {
			return;
		}

		loadingScreen.CheckIfLoadingDone();

		// The loading screen has opened the first menu.
		if (IsAllManagersReady && AllImagesUpdated) {
			Destroy(loadingScreen.gameObject);
		}
	}

	/// <summary>
	/// The downloaded image at that url. One not downloaded yet is fetched, and handed to
	/// whenLoaded when it arrives.
	/// </summary>
	public Sprite GetImage(string url, System.Action<Sprite> whenLoaded) {
		if (images.ContainsKey(url)) {
			return images[url];
		}

		StartCoroutine(DownloadImage(url, whenLoaded));

		return null;
	}
}
