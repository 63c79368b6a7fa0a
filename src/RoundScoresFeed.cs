/*
 * Builds the word-by-word score recap of a round as lines in a VerticalList, followed by a total
 * line. Setting Scores recomputes combo streaks and instantiates one WordScoreLine per word. When
 * the recap was opened through HandleOnLoadRecap, the lines are added right away with no
 * animation. Otherwise they wait for the display event, which adds them with staggered start
 * times. OnGameRecapEnters and OnGameRecapExits must come in pairs, because they add and remove
 * the event handlers and the exit step resets the progressive flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;

[RequireComponent(typeof(VerticalList))]
public class RoundScoresFeed : MonoBehaviour {

	public GameObject scoreLinePrefab;
	public GameObject totalLinePrefab;
	private List<GameObject> scoreLines = new List<GameObject> ();
	private Obtebex.DataStructs.RoundScores scores;
	/// <summary>
	/// True means lines are only built on set and are added later by
	/// HandleOnDisplayRoundScoresFeed. False makes the Scores setter add them at once.
	/// </summary>
	private bool isFillingListProgressively = true;
	private VerticalList list;
	private bool isFillingInProgress;
	public float animationTimeOffset;

	public Obtebex.DataStructs.RoundScores Scores {
		get {
			return scores;
		}
		set {
			scores = value;
			CreateDisplayObjects();
		}
	}

	void Awake() {
		list = GetComponent<VerticalList> ();
	}

	/// <summary>
	/// Handles OnLoadRecap event used to notify the view to handle a new recap
	/// </summary>
	/// <param name="round">The current Round the user is handling the recap of</param>
	void HandleOnLoadRecap (Round round)
	{
		// The flag is cleared before Scores is assigned, so the setter's CreateDisplayObjects
		// takes the FillListDirectly path.
		isFillingListProgressively = false;
		Scores = round.scores;
	}

	/// <summary>
	/// Event binded to when the game recap page opens
	/// </summary>
	public void OnGameRecapEnters() {
		list.Empty ();
		ChallengeSummaryScoreLine.OnLoadRecap += HandleOnLoadRecap;
		NewGameRecapController.OnDisplayRoundScoresFeed += HandleOnDisplayRoundScoresFeed;
		// When a recap has already been loaded through the event, the flag is false here and the
		// scores are not replaced.
		if (isFillingListProgressively) {
			if (GamesManager.CurrentGameParams != null) {
				if (GamesManager.Instance.ShouldStartGameAfterRecap) {
					// FillScores runs before the scores are read, so the previous round's scores
					// are ready when the setter builds the lines.
					GamesManager.CurrentGameParams.challenge.GetPrecedentRound ().FillScores ();
					Scores = GamesManager.CurrentGameParams.challenge.GetPrecedentRound ().scores;
				} else {
					Scores = GamesManager.CurrentGameParams.scores;
				}
			} else {
				// With no game parameters, six sample words are used; their combos are recomputed
				// from the tries in the setter.
				Scores = new Obtebex.DataStructs.RoundScores {
					wordsFound = new List<Word> { 
						new Word {word = "TEST WORD 1"},
						new Word {word = "TEST WORD 2"},
						new Word {word = "TEST WORD 3"},
						new Word {word = "TEST WORD 4"},
						new Word {word = "TEST WORD 5"},
						new Word {word = "TEST WORD 6"}},
					wordsScores = new List<int> { 20, 20, 20, 20, 20, 20},
					wordsTries = new List<int> { 1, 1, 1, 2, 1, 1},
					wordsCombos = new List<int> { 1, 2, 1, 2, 3, 1}
				};
			}
		}
	}

	public void HandleOnDisplayRoundScoresFeed () {
		FillListProgressively ();
	}

	/// <summary>
	/// Event binded to when the view is swiped out (next page is displayed)
	/// </summary>
	public void OnGameRecapExits() {
		DestroyScoreLines ();
		isFillingListProgressively = true;
		NewGameRecapController.OnDisplayRoundScoresFeed -= HandleOnDisplayRoundScoresFeed;
		ChallengeSummaryScoreLine.OnLoadRecap -= HandleOnLoadRecap;
	}

	/// <summary>
	/// Destroy all the instantiated objects
	/// </summary>
	void DestroyScoreLines() {
		for (int i = 0; i < scoreLines.Count; i++) {
			Destroy (scoreLines [i]);
		}

		scoreLines.Clear ();
	}

	/// <summary>
	/// Each entry is the streak length: it grows by one when the previous word took exactly one try
	/// and resets to 1 otherwise. For example, tries {1,1,2,1} give combos {1,2,3,1}. A null or
	/// empty list returns null.
	/// </summary>
	List<int> FillCombos(List<int> tries) {
		List<int> combos = new List<int> ();

		if (tries != null && tries.Count > 0) {
			for (int i = 0; i < tries.Count; i++) {
				if (combos.Count == 0) {
					combos.Add (1);
				} else {
					if (tries [i - 1] == 1) {
						combos.Add (combos [i - 1] + 1);
					} else {
						combos.Add (1);
					}
					
				}
			}
		} else {
			combos = null;
		}

		return combos;
	}

	/// <summary>
	/// Fills in the UI for the round recap
	/// </summary>
	void CreateDisplayObjects() {
		scoreLines = new List<GameObject> ();
		
		// A round counts as local (single player) when it has no opponent word list; the opponent
		// columns are then skipped.
		bool isLocal = (this.scores.opponentWordsFound == null);
		// Any combos already stored in the scores are replaced by values derived from the tries.
		this.scores.wordsCombos = FillCombos(this.scores.wordsTries);

		if (!isLocal) {
			this.scores.opponentWordsCombos = FillCombos (this.scores.opponentWordsTries);
		}

		
		// The line count follows the longer score list, so missing entries on the shorter side
		// show as 0.
		int longerListLength = (isLocal || (this.scores.wordsScores.Count >= this.scores.opponentWordsScores.Count)) ? this.scores.wordsScores.Count : this.scores.opponentWordsScores.Count;
		for (int i = 0; i < longerListLength; i++) {
			GameObject line = Instantiate (this.scoreLinePrefab);
			WordScoreLine lineScript = line.GetComponent<WordScoreLine> ();
			lineScript.UserScore = (this.scores.wordsScores.Count > i) ? this.scores.wordsScores [i] : 0;
			if (!isLocal) {
				lineScript.OpponentScore = (this.scores.opponentWordsScores.Count > i) ? this.scores.opponentWordsScores [i] : 0;
			}
			// The word text comes from whichever found-word list is longer, or from the user's
			// list when local.
			lineScript.Word = (isLocal || this.scores.wordsFound.Count >= this.scores.opponentWordsFound.Count) ? this.scores.wordsFound [i].word : this.scores.opponentWordsFound [i].word;
			lineScript.IsEven = (i % 2 == 0) ? true : false;
			lineScript.UserCombos = (this.scores.wordsCombos != null && this.scores.wordsCombos.Count > i) ? this.scores.wordsCombos [i] : 0;

			if (this.scores.opponentWordsCombos != null) {
				lineScript.OpponentCombos = (this.scores.opponentWordsCombos.Count > i) ? this.scores.opponentWordsCombos [i] : 0;
			} else {
				lineScript.OpponentCombos = 0;
			}

			if (this.scores.wordsTries.Count > i) {
				lineScript.UserTries = this.scores.wordsTries [i];
			}
			if (this.scores.opponentWordsTries != null && this.scores.opponentWordsTries.Count > i) {
				lineScript.OpponentTries = this.scores.opponentWordsTries [i];
			}
			scoreLines.Add (line);
		}

		if (!isFillingListProgressively) {
			FillListDirectly ();
		}
	}

	/// <summary>
	/// Adds the total scores as last lineto the feed
	/// </summary>
	void AddTotalScores(bool instant) {
		EventManager.Instance.TriggerPlaySoundEffect ("apparition_score_total");
		GameObject line = Instantiate (this.totalLinePrefab);
		TotalScoresLine totalScoreLine = line.GetComponent<TotalScoresLine> ();
		totalScoreLine.UserScore = this.scores.GetTotalWordsScore ();
		if (this.scores.opponentWordsScores != null) {
			totalScoreLine.OpponentScore = this.scores.GetTotalOpponentScore ();
			// When the totals are equal, neither background is set.
			if (this.scores.GetTotalOpponentScore() > this.scores.GetTotalWordsScore()) {
				totalScoreLine.SetOpponentWonBackground (true);
				totalScoreLine.SetUserWonBackground (false);
			}
			else if (this.scores.GetTotalWordsScore() > this.scores.GetTotalOpponentScore()) {
				totalScoreLine.SetUserWonBackground (true);
				totalScoreLine.SetOpponentWonBackground (false);
			}
		} else {
			totalScoreLine.SetUserWonBackground (true);
		}
		list.AddElement (line);

		if (instant) {
			totalScoreLine.startTime = 0;
			totalScoreLine.AnimateInstant ();
		} else {
			// The total line starts one 0.85 s step after the last word line. For example, with 6
			// lines and an offset of 0, the last word starts at 4.25 and the total at 5.1.
			totalScoreLine.startTime = animationTimeOffset + (this.scoreLines.Count) * 0.85f;
			totalScoreLine.animationStarted = true;
		}
	}

	void FillListProgressively () {
		this.isFillingInProgress = true;
		int i = 0;
		foreach(GameObject go in this.scoreLines) {
			WordScoreLine scoreLine = go.GetComponent<WordScoreLine> ();
			scoreLine.startTime = animationTimeOffset + (0.85f * i);
			scoreLine.animationStarted = true;
			i++;
			list.AddElement (go);
		}

		AddTotalScores(false);
		this.isFillingInProgress = false;
	}

	void FillListDirectly () {
		// With no word lines, nothing is added, not even the total line.
		if (scoreLines.Count > 0) {
			list.Empty ();
			foreach (GameObject go in this.scoreLines) {
				WordScoreLine scoreLine = go.GetComponent<WordScoreLine> ();
				scoreLine.animateInstant ();
				list.AddElement (go);
			}

			AddTotalScores (true);
		}
	}
}
