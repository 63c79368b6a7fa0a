/*
 * Plays clip i of the lettre_trouve_ sequence when InputWord highlights letter i. Indices past the
 * end of the sequence play nothing.
 */
using UnityEngine;

public class PitchIncreaser : MonoBehaviour
{
    AudioClip[] soundSequence;

    void Start()
    {
        soundSequence = SoundEffects.GetSoundSequence("lettre_trouve_");

        InputWord.OnLetterHighlighted += HandleOnLetterHighlighted;
    }

    void HandleOnLetterHighlighted(int index)
	{
		if(index < soundSequence.Length)
		{
			EventManager.Instance.TriggerPlaySoundEffect(soundSequence[index].name);
		}
	}

	void OnDestroy()
	{
		InputWord.OnLetterHighlighted -= HandleOnLetterHighlighted;
	}
}
