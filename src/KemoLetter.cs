/*
 * Shows one letter tile whose background sprite follows its state. It can also throw the tile off
 * with 2D physics, fade it out and then destroy it. Setting Letter or State redraws the text and
 * sprite at once. FallAnimation runs the exit: it adds physics components and applies a random
 * spin and an upward push. One coroutine then waits for the vertical speed to settle, and a second
 * fades the image and text to transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KemoLetter : MonoBehaviour
{
	public Sprite absentStateBackground;
	public Sprite misplacedStateBackground;
	public Sprite correctStateBackground;
	public Sprite keyboardKeyStateBackground;

	protected Rigidbody2D body;
	protected BoxCollider2D collider;
	protected LayoutElement layoutElement;
	protected Dictionary<KemoState, Sprite> stateSprites;
	protected char letter;
	protected KemoState state;
	protected bool isGivenLetter;
	protected Image background;
	protected Text letterDisplay;

	public float torque = 5000;
	public float upwardForce = 50;
	public float fadeOutVelocity = 0.1F;
	public float fadeOutStrength = 0.1f;
	public float fadeOutRate = 0.1f;

	public char Letter { 
		get {
			return letter;
		}
		set {
			// Stored upper-case, so every comparison against Letter elsewhere sees only capitals.
			letter = value.ToString().ToUpper()[0];
			UpdateLetterDisplay();
		} 
	}

	public KemoState State { 
		get {
			return state;
		} 
		set {
			state = value;
			UpdateLetterDisplay();
		}
	}

	/// <summary>
	/// True if this letter is a given one.
	/// </summary>
	public bool IsGivenLetter
	{
		get
		{
			return isGivenLetter;
		}
		set
		{
			isGivenLetter = value;
			if (value)
			{
				State = KemoState.Correct;
			}
		}
	}

	void Start()
	{
		layoutElement = GetComponent<LayoutElement>();
		UpdateLetterDisplay();
	}

	/// <summary>
	/// The sprite map is built on first use. None and Absent share a sprite. Only Absent switches
	/// the image to Sliced, and no other state switches it back.
	/// </summary>
	protected void UpdateLetterDisplay()
	{
		if (letterDisplay == null)
		{
			// Needed because the update can happen before Awake or Start is called for the script
			letterDisplay = GetComponentInChildren<Text>();
		}
		letterDisplay.text = letter.ToString();

		if(background == null)
		{
			// Needed because the update can happen before Awake or Start is called for the script
			background = GetComponent<Image>();
		}

		if (stateSprites == null)
		{
			stateSprites = new Dictionary<KemoState, Sprite>()
			{
				{ KemoState.None, absentStateBackground },
				{ KemoState.Absent, absentStateBackground },
				{ KemoState.Misplaced, misplacedStateBackground },
				{ KemoState.Correct, correctStateBackground },
				{ KemoState.KeyboardKey, keyboardKeyStateBackground }
			};
		}
		background.sprite = stateSprites[state];

		if(state == KemoState.Absent)
		{
			background.type = Image.Type.Sliced;
		}
	}

	protected void EnableForPhysics()
	{
		body = gameObject.AddComponent<Rigidbody2D>();
		body.mass = 2;
		body.angularDrag = 0.5f;

		collider = gameObject.AddComponent<BoxCollider2D>();
		collider.offset = new Vector2(.5f, .5f);
		collider.size = new Vector2(170, 170);
		collider.isTrigger = false;
		collider.sharedMaterial = new PhysicsMaterial2D();
		collider.sharedMaterial.bounciness = 0.95f;
		collider.sharedMaterial.friction = 0.3f;

		// Relies on Start having set layoutElement; ignoring layout stops the layout group from
		// pulling the tile back while it falls.
		layoutElement.ignoreLayout = true;

		collider.enabled = true;

		body.gravityScale = 10;
	}

	IEnumerator CheckVelocityForDestruction()
	{
		// Polls every 0.25 s until the absolute vertical speed is at most fadeOutVelocity.
		while (Mathf.Abs(body.velocity.y) > fadeOutVelocity)
		{
			yield return new WaitForSeconds(0.250f);
		}
		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut()
	{
		// Each step lowers both alphas by fadeOutStrength every fadeOutRate seconds. With the 0.1
		// defaults, a fully opaque tile takes about ten steps, roughly one second, before it is
		// destroyed.
		while (background.color.a > 0)
		{
			background.color = new Color(background.color.r, background.color.g, background.color.b, background.color.a - fadeOutStrength);
			letterDisplay.color = new Color(letterDisplay.color.r, letterDisplay.color.g, letterDisplay.color.b, letterDisplay.color.a - fadeOutStrength);
			yield return new WaitForSeconds(fadeOutRate);
		}
		DestroyAfterAnimation();
	}

	protected void AddRandomForce()
	{
		var rand = UnityEngine.Random.Range(0.0f, 1.0f);
		// A coin flip picks the spin direction; the upward impulse is the same every time.
		float randomTorque = rand > 0.5f ? -torque : torque;
		body.AddTorque(randomTorque, ForceMode2D.Impulse);

		body.AddForce(new Vector2(0, upwardForce), ForceMode2D.Impulse);
	}

	public void FallAnimation()
	{
		EnableForPhysics();
		AddRandomForce();
		StartCoroutine(CheckVelocityForDestruction());
	}

	void DestroyAfterAnimation()
	{
		Destroy(gameObject);
	}
}
