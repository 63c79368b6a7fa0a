using UnityEngine;

/// <summary>
/// The seed of the theme draw in games without a challenge; it stays the same until a theme is
/// chosen.
/// </summary>
public static class SeedProvider {

	private static int currentSeed = Random.Range(0, 100000);
	public static int CurrentSeed { get { return currentSeed; } }

	public static void GenerateNewSeed() {
		currentSeed = Random.Range(0, 100000);
	}
}
