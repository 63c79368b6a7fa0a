using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game as a new process would: a fresh server stand-in on a free loopback port, the
/// engine and the game's statics reset, the first scene built and loaded. A relaunch
/// (keepPlayerPrefs) keeps the player's prefs and the running server.
/// </summary>
public static class TestGame {

	public static GameServer.Server Server;

	public static void Start(bool keepPlayerPrefs = false, bool load = true) {
		if (!keepPlayerPrefs) {
			StandIn.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(StandIn.PersistentDataPath);
		}
		StandIn.Reset();
		ResetStatics();
		Environment.SetEnvironmentVariable("FACEBOOK_TOKEN", null);
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);

		if (!keepPlayerPrefs) {
			if (Server != null) {
				Server.Stop();
			}
			string prefix = GameServer.Server.FreePrefix();
			Server = new GameServer.Server();
			Server.Start(prefix);
			Environment.SetEnvironmentVariable("API_URL", prefix);
		}

		Scene.Build();
		StandIn.Frame();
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

	/// <summary>The row of a challenge in a list of the challenges screen, entered first.</summary>
	public static T ChallengeRow<T>(string list, int id) where T : GenericDisplay<Obtebex.DataStructs.Challenge> {
		EventManager.Instance.TriggerRequestMenu("ChallengesScreen");
		Settle();
		Transform rows = Scene.Menus.transform.Find("ChallengesScreen/ScrollRect/Content/" + list);
		return System.Linq.Enumerable.Single(rows.GetComponentsInChildren<T>(), row => row.Model.id == id);
	}

	/// <summary>Clicks a suggested player's row of FriendsMenu: a challenge against them.</summary>
	public static void ChallengeSuggested(string pseudo) {
		Transform suggestions = Scene.Menus.transform.Find("FriendsMenu/Suggestions/List");
		System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<Transform>(suggestions), row => row.Find("FriendName").GetComponent<UnityEngine.UI.Text>().text == pseudo).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Settle();
	}

	/// <summary>Pulls a Scroll Rect's content below its top past the listener's threshold and
	/// pullLength with a finger, as the engine reports it, then releases it for a frame.</summary>
	public static void PullToRefresh(Transform scrollRect) {
		StandIn.TouchCount = 1;
		UnityEngine.UI.ScrollRect scroll = scrollRect.GetComponent<UnityEngine.UI.ScrollRect>();
		scroll.content.anchoredPosition = new Vector2(0f, -200f);
		scroll.onValueChanged.Invoke(new Vector2(0f, 1f));
		StandIn.TouchCount = 0;
		StandIn.Frame();
	}

	/// <summary>Whether a static event of type still holds a handler of target.</summary>
	public static bool Listens(Type type, string staticEvent, object target) {
		Delegate handlers = (Delegate)type.GetField(staticEvent, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
		return handlers != null && Array.Exists(handlers.GetInvocationList(), handler => ReferenceEquals(handler.Target, target));
	}

	/// <summary>The popup shown last, or null.</summary>
	public static Popup LastPopup() {
		Popup[] popups = PopupCanvas.Instance.GetComponentsInChildren<Popup>();
		return popups.Length == 0 ? null : popups[popups.Length - 1];
	}

	// A new process starts with every static as its initializer set it: the statics are taken
	// once, before any test runs, and put back at each start.
	static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = new List<KeyValuePair<FieldInfo, object>>();

	[ModuleInitializer]
	internal static void TakeInitialStatics() {
		foreach (Assembly assembly in new[] { typeof(LoginController).Assembly, typeof(Facebook.Unity.FB).Assembly }) {
			foreach (Type type in assembly.GetTypes()) {
				if (type.ContainsGenericParameters) {
					continue;
				}
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!field.IsLiteral) {
						initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
					}
				}
			}
		}
	}

	static void ResetStatics() {
		foreach (KeyValuePair<FieldInfo, object> initial in initialStatics) {
			if (!initial.Key.IsInitOnly) {
				initial.Key.SetValue(null, Copy(initial.Value));
			} else if (initial.Key.GetValue(null) is IList list && !(list is Array)) {
				list.Clear();
				foreach (object item in (IList)initial.Value) {
					list.Add(item);
				}
			}
		}
	}

	static object Copy(object value) {
		if (value is IList list && !(value is Array)) {
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list) {
				copy.Add(item);
			}
			return copy;
		}
		if (value is IDictionary dictionary) {
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in dictionary) {
				copy.Add(entry.Key, entry.Value);
			}
			return copy;
		}
		return value;
	}
}
