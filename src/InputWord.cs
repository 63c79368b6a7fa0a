using UnityEngine;

public class InputWord : MonoBehaviour {

	public delegate void LetterRevealed(char letter);
	public static event LetterRevealed OnLetterRevealed;

	public delegate void LetterHighlighted(int index);
	public static event LetterHighlighted OnLetterHighlighted;
}
