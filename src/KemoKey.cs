/*
 * A keyboard key: a letter tile wired to its own Button, whose click plays a sound and raises the
 * static OnKeyPressed with this key. The Animator stays off from Awake until HighlightAnimation or
 * PlayAppearAnimation turns it on and fires its trigger.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class KemoKey : KemoLetter
{
	private Animator anim;
	private Slot keyboardSlot;
	private Slot inputWordSlot;
	public bool IsInKeyboard;
	private Button key;
	private bool enabled = true;

	public static event KeyPressed OnKeyPressed;

	public Slot KeyboardSlot 
	{ 
		get 
		{
			return keyboardSlot;
		}
		set
		{
			keyboardSlot = value;
		}
	}
	
	public Slot InputWordSlot 
	{ 
		get 
		{
			return inputWordSlot;
		}
		set
		{
			inputWordSlot = value;
		}
	}

	/// <summary>
	/// Keeps the flag and the button's interactable state in step, so a disabled key cannot be
	/// clicked.
	/// </summary>
	public bool Enabled { 
		get {
			return enabled;
		}
		set {
			enabled = value;
			key.interactable = value;
		}
	}

	void Awake()
	{
		anim = GetComponent<Animator>();
		anim.enabled = false;
		key = GetComponent<Button>();
		key.onClick.RemoveAllListeners();
		key.onClick.AddListener(DoKeyAction);
	}

	void DoKeyAction()
	{
		if (OnKeyPressed != null)
		{
			EventManager.Instance.TriggerPlaySoundEffect("appui_lettre");
			OnKeyPressed(this);
		}
	}

	public void HighlightAnimation()
	{
		anim.enabled = true;
		State = KemoState.Correct;
		anim.SetTrigger("Highlight");
	}

	void OnHighlightAnimationEnd()
	{

	}

	public void PlayAppearAnimation()
	{
		anim.enabled = true;
		anim.SetTrigger("Appear");
	}

	public void RemoveListeners()
	{
		key.onClick.RemoveAllListeners();
	}

	public delegate void KeyPressed(KemoKey key);
}
