// The start: builds the first scene, runs frames until loading is done, signs in through
// AutomaticTestLogin with the login and password of the command line, prints what the screen
// shows, and quits as the engine does (PlayerPrefs are written then).
using System;
using UnityEngine;

public static class Program {

	public static int Main(string[] args) {
		if (args.Length < 2) {
			Console.Error.WriteLine("usage: Example <login> <password>   (the server's address: API_URL)");
			return 2;
		}

		Scene.Build();
		StandIn.RunUntil(() => SynchronizationManager.Instance.IsAllManagersReady && SynchronizationManager.Instance.AllImagesUpdated, 30f);

		GameObject tester = Scene.Inactive("AutomaticTestLogin", null);
		AutomaticTestLogin login = tester.AddComponent<AutomaticTestLogin>();
		login.login = args[0];
		login.password = args[1];
		tester.SetActive(true);

		bool signedIn = StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null, 15f);
		StandIn.RunUntil(() => false, 0.5f);

		Console.WriteLine("Menu shown: " + Scene.CurrentMenu());
		if (signedIn) {
			var player = LoginController.Instance.CurrentPlayer;
			Console.WriteLine("Signed in: " + player.pseudo + " (id " + player.id + ", level " + (player.statistics == null ? 0 : player.statistics.level) + ")");
		} else {
			Console.WriteLine("Not signed in.");
		}
		StandIn.Quit();
		return signedIn ? 0 : 1;
	}
}
