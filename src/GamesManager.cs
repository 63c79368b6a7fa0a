using UnityEngine;
using Obtebex.DataStructs;

public class GamesManager : MonoBehaviour {

	public delegate void GameStart();
	public static event GameStart ReadyToStartGame;

	static GamesManager instance = null;
	public static GamesManager Instance { get { return instance; } }

	static GameParams currentGameParams = null;
	public static GameParams CurrentGameParams { get { return currentGameParams; } }

	public bool ShouldStartGameAfterRecap { get; private set; }

	void Awake() {
		instance = this;
	}

	public static void SetCurrentParams(GameParams gameParams) {
		currentGameParams = gameParams;
	}

	public static void StartGame() {
	}
}
