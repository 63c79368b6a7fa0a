using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game as a new process would: a fresh server stand-in on a free loopback port, the
/// engine and the game's statics reset, the first scene built and loaded.
/// </summary>
public static class TestGame {

	public static GameServer.Server Server;

	public static void Start(bool keepPlayerPrefs = false, bool load = true) {
		if (Server != null) {
			Server.Stop();
		}
		if (!keepPlayerPrefs) {
			StandIn.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(StandIn.PersistentDataPath);
		}
		StandIn.Reset();
		ResetStatics(typeof(LoginController).Assembly);
		ResetStatics(typeof(Facebook.Unity.FB).Assembly);
		Environment.SetEnvironmentVariable("FACEBOOK_TOKEN", null);
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);

		string prefix = GameServer.Server.FreePrefix();
		Server = new GameServer.Server();
		Server.Start(prefix);
		Environment.SetEnvironmentVariable("API_URL", prefix);

		Scene.Build();
		if (load) {
			Assert.True(StandIn.RunUntil(() => SynchronizationManager.Instance.IsAllManagersReady && SynchronizationManager.Instance.AllImagesUpdated));
		}
	}

	/// <summary>Signs in through the e-mail form's method, as FormHandler sends it.</summary>
	public static void SignIn(string login = "camille@example.com", string password = "soleil42") {
		LoginController.Instance.LoginWithEmail(new Hashtable { { "login", login }, { "password", password } });
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null));
		Settle();
	}

	/// <summary>Runs frames until the requests in flight are answered.</summary>
	public static void Settle(float seconds = 0.3f) {
		StandIn.RunUntil(() => UnityEngine.Object.FindObjectOfType<Obtebex.Remote.RemoteRequest>() == null, 10f);
		StandIn.RunUntil(() => false, seconds);
	}

	/// <summary>The popup shown last, or null.</summary>
	public static Popup LastPopup() {
		Popup[] popups = PopupCanvas.Instance.GetComponentsInChildren<Popup>();
		return popups.Length == 0 ? null : popups[popups.Length - 1];
	}

	// A new process starts with every static as its initializer sets it.
	static void ResetStatics(Assembly assembly) {
		foreach (Type type in assembly.GetTypes()) {
			if (type.ContainsGenericParameters) {
				continue;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (field.IsLiteral) {
					continue;
				}
				if (field.IsInitOnly) {
					object value = field.GetValue(null);
					if (value is IList list) list.Clear();
					else if (value is IDictionary dictionary) dictionary.Clear();
					continue;
				}
				field.SetValue(null, null);
			}
			if (type.TypeInitializer != null) {
				type.TypeInitializer.Invoke(null, null);
			}
		}
	}
}
