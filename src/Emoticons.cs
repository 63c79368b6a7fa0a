using UnityEngine;

/// <summary>
/// The emoticon a player chose after a round. Its Animator shows the emotion held in the
/// EmotionId parameter.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Emoticons : MonoBehaviour {

	private Animator animator;

	void Awake() {
		animator = GetComponent<Animator>();
	}

	public void SetEmoticonStateById(int id) {
		animator.SetInteger("EmotionId", id);
	}
}
