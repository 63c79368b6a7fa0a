// The host's part, start-up: the loading screen (its texts, the image count) that
// SynchronizationManager finishes, the avatars' placeholder picture, and the SelectAvatar menu's
// content: the list of avatars, one AvatarButton a row, filled when the menu opens.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static partial void LoadingScreen() {
		GameObject loading = Inactive("LoadingScreen", null);
		loading.AddComponent<Canvas>();
		loading.transform.Find("Image/Text").gameObject.AddComponent<Text>();
		GameObject progress = loading.transform.Find("Image/Text/Text").gameObject;
		progress.AddComponent<Text>();
		progress.AddComponent<ImagesUpdateProgress>();
		OnLoadingComplete loadingComplete = loading.AddComponent<OnLoadingComplete>();
		loading.SetActive(true);

		Object.FindObjectOfType<SynchronizationManager>().loadingScreen = loadingComplete;

		Texture2D placeholder = new Texture2D(128, 128, TextureFormat.ARGB32, false);
		placeholder.name = "AvatarPlaceholder";
		Object.FindObjectOfType<AvatarsManager>().placeholderAvatar = Sprite.Create(placeholder, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));

		MenuParams selectAvatar = Menus.transform.Find("SelectAvatar").GetComponent<MenuParams>();
		selectAvatar.gameObject.AddComponent<SelectAvatar>();

		GameObject avatarButton = Resources.Load("UI/AvatarButton") as GameObject;
		avatarButton.GetComponent<Image>().enabled = false;

		GameObject feed = Inactive("AvatarsFeed", selectAvatar.transform.Find("ScrollRect"));
		AvatarsFeed avatarsFeed = feed.AddComponent<AvatarsFeed>();
		avatarsFeed.displayObjectPrefab = avatarButton;
		feed.SetActive(true);
		// After a registration the menu offers the starter avatars, else every avatar.
		selectAvatar.OnWillEnter.AddListener(() => {
			if (LoginController.IsRegistering) {
				avatarsFeed.LoadImagesRegistration();
			} else {
				avatarsFeed.LoadImages();
			}
		});
		selectAvatar.OnWillExit.AddListener(LoginController.Instance.OnRegistrationOver);
	}
}
