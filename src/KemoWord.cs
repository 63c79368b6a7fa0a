/*
 * Holds a guessed word as a row of letter tiles, grades it against the target word by setting each
 * tile's state, and scores words from the keyboard's letter values. Word is rebuilt from the tiles
 * on every read and replaces them on every write.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class KemoWord : MonoBehaviour
{
	public GameObject letterPrefab;

	private List<KemoLetter> letters;

	public static event LetterValidatedEvent OnLetterValidated;

	public string Word
	{
		get
		{
			string w = string.Empty;
			foreach (KemoLetter kl in letters)
			{
				w += kl.Letter;
			}
			return w;
		}
		set
		{
			letters = new List<KemoLetter>();
			RemoveAllLetters();
			foreach (char letter in value)
			{
				AddLetter(letter);
			}
		}
	}

	public void ExplodeAnimation()
	{
		foreach (KemoLetter letter in letters)
		{
			letter.FallAnimation();
		}
	}

	/// <summary>
	/// Grades in two passes. First, exact positions become Correct and raise OnLetterValidated with
	/// their index. Then each remaining letter becomes Misplaced only while fewer tiles of that
	/// letter are already Correct or Misplaced than the target holds. Example: target ROSE, guess
	/// SOSO. Positions 1 and 2 are Correct; the S at 0 finds one S already counted against the
	/// single S in ROSE, so it is Absent, as is the final O.
	/// </summary>
	public bool CheckAgainst(string wordToGuess)
	{
		if (Word.Length != wordToGuess.Length)
		{
			return false;
		}

		if (Word == wordToGuess)
		{
			foreach (KemoLetter letter in letters)
			{
				letter.State = KemoState.Correct;
			}
			return true;
		}

		for (int i = 0; i < letters.Count; i++)
		{
			if (Word[i] == wordToGuess[i])
			{
				letters[i].State = KemoState.Correct;
				OnLetterValidated(i);
			}
		}

		string correctLetters = string.Empty;
		letters.ForEach(delegate (KemoLetter letter) {
			correctLetters += letter.Letter;
		});

		for (int i = 0; i < letters.Count; i++)
		{
			if (Word[i] != wordToGuess[i])
			{
				bool isMisplaced = false;

				if (wordToGuess.Contains(Word[i].ToString()))
				{
					isMisplaced = CountMisplacedOrCorrectOccurrencesOf(Word[i]) < CountOccurrencesOf(Word[i], wordToGuess);
				}

				if (isMisplaced)
				{
					letters[i].State = KemoState.Misplaced;
				}
				else
				{
					letters[i].State = KemoState.Absent;
				}
			}
		}

		return false;
	}

	public bool CheckAllLettersMisplaced()
	{
		bool allMisplaced = true;
		// Looks only at indices 1 to Count-2; with two or fewer tiles the loop never runs and the
		// result is true.
		for (int i = 1; i < letters.Count - 1; i++)
		{
			var letter = letters[i];
			allMisplaced = allMisplaced && letter.State == KemoState.Misplaced;
		}
		return allMisplaced;
	}

	public int GetScoreValue()
	{
		return GetScoreForWord(Word);
	}

	/// <summary>
	/// Sums the letter values, then adds 4 for each letter seen exactly twice and 6 for each seen
	/// three or more times. Example in English: ABBA gives 1+3+3+1 = 8, plus 4 for A and 4 for B,
	/// 16.
	/// </summary>
	public static int GetScoreForWord(string word)
	{
		int score = 0;
		Dictionary<string, int> occurences = new Dictionary<string, int>();
		for(int i = 0; i < word.Length; i++)
		{
			int letterScore = KemoKeyboard.GetLetterScore(word[i]);
			score += letterScore;
			if(!occurences.ContainsKey(word[i].ToString().ToUpper()))
			{
				occurences.Add(word[i].ToString().ToUpper(), CountOccurrencesOf(word[i], word));
			}
		}

		foreach (KeyValuePair<string, int> kvp in occurences)
		{
			if(kvp.Value == 2)
			{
				score += 4;
			}
			else if(kvp.Value > 2)
			{
				score += 6;
			}
		}

		return score;
	}

	private int CountMisplacedOrCorrectOccurrencesOf(char letter)
	{
		int count = 0;
		for (int i = 0; i < letters.Count; i++)
		{
			if (letters[i].Letter == letter)
			{
				KemoState state = letters[i].State;
				if (state == KemoState.Misplaced || state == KemoState.Correct)
				{
					count++;
				}
			}
		}
		return count;
	}

	private static int CountOccurrencesOf(char letter, string word)
	{
		int count = 0;
		foreach (char c in word)
		{
			if (c == letter)
			{
				count++;
			}
		}
		return count;
	}

	void AddLetter(char letter)
	{
		GameObject letterObject = Instantiate(letterPrefab);
		KemoLetter kemoLetter = letterObject.GetComponent<KemoLetter>();
		kemoLetter.Letter = letter;
		letters.Add(kemoLetter);
		letterObject.transform.SetParent(transform, false);
	}

	void RemoveAllLetters()
	{
		foreach (KemoLetter letter in letters)
		{
			Destroy(letter.gameObject);
		}
		letters = new List<KemoLetter>();
	}

	public delegate void LetterValidatedEvent(int index);
}
