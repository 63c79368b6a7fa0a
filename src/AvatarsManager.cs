using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Obtebex.DataStructs;

public class AvatarsManager : MonoBehaviour {

	public delegate void UpdateAvatarsButtons(int avatarId);
	public static event UpdateAvatarsButtons OnUpdateAvatarsButtons;

	public delegate void AvatarImageLoaded(string avatarValue, Sprite img);
	public static event AvatarImageLoaded OnAvatarImageLoaded;

	public delegate void AvatarTouched(Player player);
	public static event AvatarTouched OnAvatarTouched;

	static AvatarsManager instance = null;
	public static AvatarsManager Instance { get { return instance; } }

	List<AvatarImage> avatars = new List<AvatarImage>();
	public List<AvatarImage> Avatars { get { return avatars; } }

	void Awake() {
		instance = this;
	}

	public AvatarImage GetById(int id) {
		return null;
	}

	/// <summary>
	/// state is the round result shown by the avatar: "wait", "win" or "loose".
	/// </summary>
	public Sprite GetAvatar(string avatarType, string avatarValue, Image image, string state = "wait") {
		return null;
	}

	public Sprite GetAvatar(string avatarType, string avatarValue, Image image, Player player) {
		return null;
	}

	public Sprite GetPlayerAvatar(Image image, bool animated) {
		return null;
	}

	public Sprite GetPlaceholderAvatar() {
		return null;
	}

	public void DisableAnimatedAvatar(Image image) {
	}
}
