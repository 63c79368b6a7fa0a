/*
 * Tests core helpers without going through the menus: text lookup per language, messages for API
 * error replies, encrypted player prefs and sound sequences. Each test gets a fresh temporary
 * folder as StandIn.PersistentDataPath and a StandIn.Reset before and after, so state held in
 * statics does not carry into the next test. Dispose resets first, then deletes the folder with
 * its contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class CoreTests : IDisposable {

	/// <summary>
	/// xUnit builds a new instance for each test, and the "N" GUID format, 32 hex digits without
	/// dashes, gives each one its own folder.
	/// </summary>
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

	public CoreTests() {
		Directory.CreateDirectory(dataPath);
		StandIn.PersistentDataPath = dataPath;
		StandIn.Reset();
	}

	public void Dispose() {
		StandIn.Reset();
		Directory.Delete(dataPath, true);
	}

	[Fact]
	public void TextsAreInEnglishFromTheCatalogAndInFrenchWithout() {
		TextManager.LoadLanguage("us_US");
		// The English text depends on both the French source and its context: the same source in
		// another context comes back unchanged.
		Assert.Equal("Play", TextManager._GetText("Jouer", "Bouton de défi"));
		Assert.Equal("I just reached level 5 on Obtebex!",
			TextManager._GetTextWithParams("Je viens d’atteindre le niveau {0} sur le Obtebex !", "Partage facebook (level reached)", 5));
		Assert.Equal("Jouer", TextManager._GetText("Jouer", "Un autre contexte"));

		TextManager.LoadLanguage("fr_FR");
		// Under fr_FR the French source is itself the shown text.
		Assert.Equal("Jouer", TextManager._GetText("Jouer", "Bouton de défi"));
	}

	[Fact]
	public void ApiErrorsGiveTheMessageOfTheirCode() {
		TextManager.LoadLanguage("us_US");
		Assert.Equal("This nickname is already taken",
			ApiErrorCodes.GetMessageForResponse("{\"error\": {\"code\": 701, \"infos\": {\"usernames\": []}}}"));
		// A body that is not JSON falls back to the generic message.
		Assert.Equal("An error occurred, please try again", ApiErrorCodes.GetMessageForResponse("<html>Bad gateway</html>"));
	}

	[Fact]
	public void SecurePrefsReadBackWhatTheyStoredEncrypted() {
		SecurePlayerPrefs.SetString("pseudo", "Alice");
		StandIn.Reset();

		Assert.Equal("Alice", SecurePlayerPrefs.GetString("pseudo"));
		// The prefs key is the uppercase hex MD5 of the key's UTF-8 bytes; the value under it must
		// be neither the plain value nor the key.
		string storedKey = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("pseudo")));
		string stored = PlayerPrefs.GetString(storedKey);
		Assert.NotEmpty(stored);
		Assert.NotEqual("Alice", stored);
		Assert.NotEqual("pseudo", stored);
	}

	[Fact]
	public void SoundSequenceIsInOrder() {
		AudioClip[] sequence = SoundEffects.GetSoundSequence("decompte_");
		Assert.Equal(new[] { "decompte_0", "decompte_1", "decompte_2", "decompte_3" }, sequence.Select(clip => clip.name));
	}
}
