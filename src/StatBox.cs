/*
 * Shows one player statistic in a child Text, chosen by the name of this GameObject. It loads on
 * Start and again each time StatsManager raises OnLoadPlayerInfos, and removes that handler on
 * destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBox : MonoBehaviour {
	private Text textToEdit;
	private string statBoxName;

	// Use this for initialization
	void Start () {
		statBoxName = this.transform.name;
		StatsManager.OnLoadPlayerInfos += HandleOnLoadPlayerInfos;
		GetData ();
	}

	void Awake () {
	
	}

	void OnDestroy () {
		StatsManager.OnLoadPlayerInfos -= HandleOnLoadPlayerInfos;
	}

	void HandleOnLoadPlayerInfos () {
		GetData ();
	}

	// Update is called once per frame
	void Update () {
		
	}

	void GetData () {
		// The Text is looked up again on each refresh. When Statistics is still null, the text
		// keeps its current value until the next load event.
		textToEdit = this.transform.Find("ScoreBackground/Text").GetComponent<Text>();
		if(StatsManager.Instance.Statistics != null){
			if (string.Compare(statBoxName, "WordsFound") == 0) { //WORD TROUVES
				textToEdit.text = StatsManager.Instance.Statistics.words.ToString();
			}else if (string.Compare(statBoxName, "Trophies") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.trophies.ToString();
			}else if (string.Compare(statBoxName, "GamesPlayed") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.games.ToString();
			}else if (string.Compare(statBoxName, "BestScore") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.bestScore.ToString();
			}else if (string.Compare(statBoxName, "WordsFoundOneGame") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.bestWords.ToString();
			}else if (string.Compare(statBoxName, "AverageScore") == 0) {
				textToEdit.text = Mathf.Round(StatsManager.Instance.Statistics.averageScore).ToString();
			}else if (string.Compare(statBoxName, "TimeInGame") == 0) {
				// Integer division drops the seconds, so 150 s shows as 2 min.
				int minutes = (StatsManager.Instance.Statistics.time)/60;
				textToEdit.text = TextManager._GetTextWithParams("{0} min", "Temps en jeu (abrèviation de minutes)", minutes);
			}else if (string.Compare(statBoxName, "AverageTime") == 0) {
				// The average is rounded to whole seconds before formatting, so 3.6 shows as 4 s.
				textToEdit.text = TextManager._GetTextWithParams("{0} s", "Temps moyen par mot (abrèviation de secondes)", Mathf.Round(StatsManager.Instance.Statistics.averageTimePerWord).ToString());
			}else if (string.Compare(statBoxName, "Hints") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.hintsUsed.ToString();
			}else if (string.Compare(statBoxName, "WordsSkipped") == 0) {
				textToEdit.text = StatsManager.Instance.Statistics.wordsPassed.ToString();
			}else {
				// An object name not listed above only logs a message, and its text stays
				// unchanged.
				Debug.Log("No data for the StatBox : " + statBoxName);
			}
		}
	}
}
