/*
 * Builds keysNb slots under this object and fills them with letter keys, either from a word or
 * drawn at random from the current language's alphabet. Two static tables, matched by index, give
 * each language its alphabet and the points for each letter. The static scoring methods read them
 * through currentLanguage, which Awake sets. When InputWord reports a revealed letter, the first
 * key holding it is destroyed and its slot is freed for later fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KemoKeyboard : MonoBehaviour
{
	/// <summary>
	/// Per-language letter sets: each string is the pool for random keys, and position i in it
	/// names the letter scored by charValues at the same i.
	/// </summary>
	public static Dictionary<SystemLanguage, string> availableChars = new Dictionary<SystemLanguage, string>()
	{
		{ SystemLanguage.Romanian, "AIERTNUCOSLDPMFVBGHJXZ" },
		{ SystemLanguage.Portuguese, "AEIOUMRSTCDLPBÇNFGHVJQXZ" },
		{ SystemLanguage.Polish, "AIEONZRSWYCDKLMPTBGHJŁUĄĘFÓŚŻĆŃŹ" },
		{ SystemLanguage.Italian, "AEIOCRSTLMNUBDFPVGHZQ" },
		{ SystemLanguage.Hungarian, "AEKTÁLNRIMOSBDGÓÉHVFJÖPUÜZCÍŐÚŰ" },
		{ SystemLanguage.Finnish, "AINSTEKLOÄUMHJPRVYDÖBFGC" },
		{ SystemLanguage.Spanish, "AEILNORSTUDGBCMPFHVYQJÑXZ" },
		{ SystemLanguage.German, "ENSIRTUADHGLOMBWZCFKPÄJÜVÖXQY" },
		{ SystemLanguage.French, "abcdefghijklmnopqrstuvwxyz" },
		{ SystemLanguage.English, "abcdefghijklmnopqrstuvwxyz" },
		{ SystemLanguage.Russian, "АВЕИНОРСТДКЛМПУБГËЬЯЙЫЖЗХЦЧШЭЮФЩЪ" },
	};
	/// <summary>
	/// Must hold exactly one value per character of the matching availableChars string; Awake logs
	/// an error when the lengths differ.
	/// </summary>
	public static Dictionary<SystemLanguage, int[]> charValues = new Dictionary<SystemLanguage, int[]>() {
		{ SystemLanguage.Romanian, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 4, 8, 8, 9, 9, 10, 10, 10, 10 }},
		{ SystemLanguage.Portuguese, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 4, 4, 4, 4, 5, 6, 8, 8}},
		{ SystemLanguage.Polish, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 3, 5, 5, 5, 5, 5, 5, 6, 7, 9}},
		{ SystemLanguage.Italian, new int[] {1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 5, 5, 5, 5, 5, 8, 8, 8, 10}},
		{ SystemLanguage.Hungarian, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 5, 5, 7, 7, 7}},
		{ SystemLanguage.Finnish, new int[] {1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 4, 4, 4, 4, 4, 4, 7, 7, 8, 8, 8, 10}},
		{ SystemLanguage.Spanish, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 8, 8, 8, 10}},
		{ SystemLanguage.German, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 6, 6, 6, 6, 8, 8, 10, 10}},
		{ SystemLanguage.French, new int[] {1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 10, 1, 2, 1, 1, 3, 8, 1, 1, 1, 1, 4, 10, 10, 10, 10}},
		{ SystemLanguage.English, new int[] {1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10}},
		{ SystemLanguage.Russian, new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 4, 4, 5, 5, 5, 5, 5, 8, 8, 8, 10, 10, 10}},
	};
	public static SystemLanguage currentLanguage; // variable used to determine score.
	public GameObject keyPrefab;
	public GameObject slotPrefab;
	public int keysNb = 14;

	private bool enabled = true;

	private InputWord inputWord;
	private List<Slot> slots;

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
			SetKeysEnabled(value);
		}
	}

	void Awake()
	{
		InputWord.OnLetterRevealed += HandleOnLetterRevealed;

		// Languages.UserLanguage must be a key of both tables, since the dictionary indexers here
		// and in the scoring methods throw otherwise.
		currentLanguage = Languages.UserLanguage;
		
		inputWord = FindObjectOfType<InputWord>();
		CreateSlots();

		bool letterCharCountMatch = (availableChars[currentLanguage].Length == charValues[currentLanguage].Length);
		Debug.Log("Assert availableChars and charValues same length : " + letterCharCountMatch);
		if(!letterCharCountMatch)
		{
			Debug.LogError("[KemoKeyboard]: Available chars and values for chars are not the same length!");
		}
	}

	void OnDestroy()
	{
		InputWord.OnLetterRevealed -= HandleOnLetterRevealed;
	}

	void HandleOnLetterRevealed(char c)
	{
		KemoKey key = GetFirstKeyForLetter(c);
		RemoveKey(key);
	}

	/// <summary>
	/// Finds the letter's position in the current alphabet and returns the value at that position,
	/// or 0 if the letter is not there. Example for English: 'q' sits at index 16, and English
	/// charValues[16] is 10.
	/// </summary>
	public static int GetLetterScore(char letter)
	{
		int index = GetLetterIndex(letter, availableChars[currentLanguage]);
		if(index != -1)
		{
			return charValues[currentLanguage][index];
		}
		else
		{
			return 0;
		}
	}

	public static int GetLetterIndex(char letter, string alphabet)
	{
		for (int i = 0; i < alphabet.Length; i++)
		{
			if (alphabet[i].ToString().ToUpper()[0] == letter.ToString().ToUpper()[0])
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Touches only the keys present now; keys added afterwards are not changed by this.
	/// </summary>
	private void SetKeysEnabled(bool enabled)
	{
		for(int i = 0; i < slots.Count; i ++)
		{
			if(slots[i].HasKey)
			{
				slots[i].Key.Enabled = enabled;
			}
		}
	}

	private void CreateSlots()
	{
		if (slots == null)
		{
			slots = new List<Slot>(keysNb);
		}
		else
		{
			slots.Clear();
		}

		for (int i = 0; i < keysNb; i++)
		{
			GameObject slot = Instantiate(slotPrefab);
			slot.transform.SetParent(transform, false);
			slots.Add(slot.GetComponent<Slot>());

		}
	}

	/// <summary>
	/// Compares exactly, so the caller must pass the upper-case form that the Letter setter stores.
	/// Returns null when no key matches, and HandleOnLetterRevealed then removes nothing.
	/// </summary>
	public KemoKey GetFirstKeyForLetter(char letter)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].HasKey)
			{
				if (slots[i].Key.Letter == letter)
				{
					return slots[i].Key;
				}
			}
		}

		return null;
	}

	public void FillEmptySlotsWithRandomKeys()
	{
		// Each AddKeyForLetter call fills the current first empty slot, so the loop ends once
		// every slot holds a key. Letters are drawn uniformly, not weighted by score.
		for (Slot slot = GetFirstEmptySlot(); slot != null; slot = GetFirstEmptySlot())
		{
			int rand = UnityEngine.Random.Range(0, availableChars[currentLanguage].Length);
			char letter = availableChars[currentLanguage][rand];
			AddKeyForLetter(letter);
		}
	}

	/// <summary>
	/// Changes only the slots' sibling order, which is their on-screen order. The slots list keeps
	/// its order, so GetFirstEmptySlot and ListKeys are unaffected. A slot may be picked more than
	/// once.
	/// </summary>
	public void ShuffleKeys()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			var rand = UnityEngine.Random.Range(0, slots.Count);
			slots[rand].gameObject.transform.SetAsFirstSibling();
		}
	}

	/// <summary>
	/// With no empty slot the letter is dropped without notice. Assigning slot.Key reparents the
	/// new key under the slot.
	/// </summary>
	public void AddKeyForLetter(char letter)
	{
		Slot slot = GetFirstEmptySlot();
		if (slot != null)
		{
			GameObject keyObject = Instantiate(keyPrefab);
			KemoKey key = keyObject.GetComponent<KemoKey>();
			key.State = KemoState.KeyboardKey;
			key.KeyboardSlot = slot;
			key.IsInKeyboard = true;
			slot.Key = key;
			key.Letter = letter;
		}
		 
	}

	/// <summary>
	/// Letters beyond the number of free slots are dropped.
	/// </summary>
	public void AddKeysForWord(string word)
	{
		for (int i = 0; i < word.Length; i++)
		{
			AddKeyForLetter(word[i]);
		}
	}

	public void RemoveAllKeys()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].HasKey)
			{
				Destroy(slots[i].Key.gameObject);
				slots[i].Key = null;
			}
		}
	}

	private void RemoveKey(KemoKey key)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].HasKey)
			{
				if (slots[i].Key == key)
				{
					Destroy(slots[i].Key.gameObject);
					slots[i].Key = null;
				}
			}
		}
	}

	/// <summary>
	/// Letters follow the slots list order, not the shuffled display order.
	/// </summary>
	public string ListKeys()
	{
		string list = string.Empty;

		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].HasKey)
			{
				list += slots[i].Key.Letter;
			}
		}

		return list;
	}

	Slot GetFirstEmptySlot()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (!slots[i].HasKey)
			{
				return slots[i];
			}
		}
		return null;
	}
}
