using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Obtebex.DataStructs;

/// <summary>
/// The word to find: one place a letter, the first letter given. The pressed keys of the keyboard
/// fill its free places; a full word is judged by the tried word, and the letters it validates
/// stay given.
/// </summary>
public class InputWord : MonoBehaviour {

	public delegate void LetterRevealed(char letter);
	public static event LetterRevealed OnLetterRevealed;

	public delegate void LetterHighlighted(int index);
	public static event LetterHighlighted OnLetterHighlighted;

	public delegate void WordFound(Word word, int score, int tries);
	public static event WordFound OnWordFound;

	public KemoKeyboard keyboard;
	public KemoWord triedWord;
	public Text timeDisplay;
	public Text scoreDisplay;
	public Button hintButton;
	public float highlightDelay = 0.1f;

	private Word word;
	private string letters;
	private int tries;
	private int score;
	private bool hasTriedWord;
	private List<Slot> slots = new List<Slot>();

	public int HintsUsed { get; private set; }

	void Awake() {
		KemoKey.OnKeyPressed += HandleOnKeyPressed;
		KemoWord.OnLetterValidated += HandleOnLetterValidated;
		hintButton.onClick.AddListener(UseHint);
	}

	void OnDestroy() {
		KemoKey.OnKeyPressed -= HandleOnKeyPressed;
		KemoWord.OnLetterValidated -= HandleOnLetterValidated;
	}

	void Update() {
		timeDisplay.text = Mathf.FloorToInt(Mathf.Max(0f, GamesManager.Instance.TimeLeft)).ToString();
		scoreDisplay.text = score.ToString();
		hintButton.GetComponentInChildren<Text>().text = LoginController.Instance.CurrentPlayer.hints.ToString();
	}

	/// <summary>
	/// The keyboard holds the missing letters, filled with random keys and shuffled.
	/// </summary>
	public void SetWord(Word newWord) {
		word = newWord;
		letters = newWord.word.ToUpper();
		tries = 1;

		if (hasTriedWord) {
			triedWord.ExplodeAnimation();
			hasTriedWord = false;
		}
		foreach (Slot slot in slots) {
			Destroy(slot.gameObject);
		}
		slots.Clear();
		keyboard.RemoveAllKeys();

		for (int i = 0; i < letters.Length; i++) {
			GameObject slot = Instantiate(keyboard.slotPrefab);
			slot.transform.SetParent(transform, false);
			slots.Add(slot.GetComponent<Slot>());
		}
		GiveLetter(0);

		keyboard.AddKeysForWord(letters.Substring(1));
		keyboard.FillEmptySlotsWithRandomKeys();
		keyboard.ShuffleKeys();
		keyboard.Enabled = true;
	}

	/// <summary>
	/// A keyboard key goes to the first free place, a placed key back to its keyboard slot.
	/// </summary>
	void HandleOnKeyPressed(KemoKey key) {
		if (!keyboard.Enabled || key.IsGivenLetter) {
			return;
		}

		if (key.IsInKeyboard) {
			Slot slot = GetFirstFreeSlot();
			if (slot == null) {
				return;
			}
			slot.Key = key;
			key.InputWordSlot = slot;
			key.IsInKeyboard = false;

			if (GetFirstFreeSlot() == null) {
				CheckWord();
			}
		} else {
			ReturnKey(key);
		}
	}

	void CheckWord() {
		string guess = string.Empty;
		foreach (Slot slot in slots) {
			guess += slot.Key.Letter;
		}

		if (hasTriedWord) {
			triedWord.ExplodeAnimation();
		}
		triedWord.Word = guess;
		hasTriedWord = true;

		if (triedWord.CheckAgainst(letters)) {
			StartCoroutine(HighlightFoundWord());
		} else {
			tries++;
			foreach (Slot slot in slots) {
				if (slot.HasKey && !slot.Key.IsGivenLetter) {
					ReturnKey(slot.Key);
				}
			}
		}
	}

	/// <summary>
	/// The validated key leaves the keyboard for good.
	/// </summary>
	void HandleOnLetterValidated(int index) {
		KemoKey key = slots[index].Key;
		if (!key.IsGivenLetter) {
			key.IsGivenLetter = true;
			key.Enabled = false;
			key.KeyboardSlot.Key = null;
			key.KeyboardSlot = null;
		}
	}

	IEnumerator HighlightFoundWord() {
		keyboard.Enabled = false;
		for (int i = 0; i < slots.Count; i++) {
			slots[i].Key.HighlightAnimation();
			if (OnLetterHighlighted != null) {
				OnLetterHighlighted(i);
			}
			yield return new WaitForSeconds(highlightDelay);
		}

		int wordScore = KemoWord.GetScoreForWord(letters);
		score += wordScore;
		if (OnWordFound != null) {
			OnWordFound(word, wordScore, tries);
		}
	}

	/// <summary>
	/// Gives the first missing letter, while the player has hints. The placed keys go back first, so
	/// that the keyboard drops one of its own keys for that letter.
	/// </summary>
	public void UseHint() {
		Player player = LoginController.Instance.CurrentPlayer;
		int index = GetFirstMissingIndex();
		if (!keyboard.Enabled || player.hints <= 0 || index == -1) {
			return;
		}

		foreach (Slot slot in slots) {
			if (slot.HasKey && !slot.Key.IsGivenLetter) {
				ReturnKey(slot.Key);
			}
		}
		player.hints--;
		HintsUsed++;

		if (OnLetterRevealed != null) {
			OnLetterRevealed(letters[index]);
		}
		GiveLetter(index);

		if (GetFirstMissingIndex() == -1) {
			CheckWord();
		}
	}

	void GiveLetter(int index) {
		GameObject keyObject = Instantiate(keyboard.keyPrefab);
		KemoKey key = keyObject.GetComponent<KemoKey>();
		key.Letter = letters[index];
		key.IsGivenLetter = true;
		key.Enabled = false;
		slots[index].Key = key;
		key.InputWordSlot = slots[index];
	}

	void ReturnKey(KemoKey key) {
		key.InputWordSlot.Key = null;
		key.InputWordSlot = null;
		key.IsInKeyboard = true;
		key.KeyboardSlot.Key = key;
	}

	Slot GetFirstFreeSlot() {
		foreach (Slot slot in slots) {
			if (!slot.HasKey) {
				return slot;
			}
		}
		return null;
	}

	int GetFirstMissingIndex() {
		for (int i = 0; i < slots.Count; i++) {
			if (!slots[i].HasKey || !slots[i].Key.IsGivenLetter) {
				return i;
			}
		}
		return -1;
	}
}
