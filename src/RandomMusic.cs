/*
 * Plays a random clip from musics each time GamesManager raises ReadyToStartGame. On destroy it
 * stops playback and unsubscribes.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomMusic : MonoBehaviour
{
    
    public AudioClip[] musics;

    AudioSource source;

    void Awake()
	{
        source = GetComponent<AudioSource>();
        GamesManager.ReadyToStartGame += HandleOnGameStarted;
    }

    public void HandleOnGameStarted()
	{
        ChoseRandomMusic();
        StartMusic();
    }

	private void OnDestroy()
	{
        StopMusic();
        GamesManager.ReadyToStartGame -= HandleOnGameStarted;
    }

	void ChoseRandomMusic()
	{
        // Integer Random.Range excludes the upper bound, so any index in the array can be chosen.
        source.clip = musics[UnityEngine.Random.Range(0, musics.Length)];
    }

    void StartMusic()
	{
        source.Play();
	}

    void StopMusic()
	{
        source.Stop();
    }
}
