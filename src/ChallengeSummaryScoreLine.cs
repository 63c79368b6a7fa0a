using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;

/// <summary>
/// One round of a challenge summary: its theme and both scores, the signed-in player's first. A
/// click opens the recap of that round.
/// </summary>
public class ChallengeSummaryScoreLine : GenericDisplay<Round> {

	public delegate void LoadRecap(Round round);
	public static event LoadRecap OnLoadRecap;

	Text themeName;
	Image themeIcon;
	Text userScore;
	Text opponentScore;
	Button button;

	void Awake() {
		themeName = transform.FindChild("ThemeName").GetComponent<Text>();
		themeIcon = transform.FindChild("ThemeIcon").GetComponent<Image>();
		userScore = transform.FindChild("UserScore").GetComponent<Text>();
		opponentScore = transform.FindChild("OpponentScore").GetComponent<Text>();
		button = GetComponent<Button>();
	}

	public override void UpdateDisplay() {
		Theme theme = Model.GetTheme();
		themeName.text = theme.name;
		themeName.color = theme.color.HexToColor();
		themeIcon.sprite = ThemesManager.Instance.GetIconFor(theme, themeIcon);

		int playerId = LoginController.Instance.CurrentPlayer.id;
		if (Model.firstGame.playerId == playerId) {
			userScore.text = GetScoreText(Model.firstGame);
			opponentScore.text = GetScoreText(Model.secondGame);
		} else {
			userScore.text = GetScoreText(Model.secondGame);
			opponentScore.text = GetScoreText(Model.firstGame);
		}

		// Cleared first, so that a new model does not stack handlers.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(delegate {
			Model.FillScores();
			EventManager.Instance.TriggerRequestMenu("NewGameRecapController");
			if (OnLoadRecap != null) {
				OnLoadRecap(Model);
			}
		});
	}

	/// <summary>
	/// A game not played yet shows the waiting text.
	/// </summary>
	string GetScoreText(Game game) {
		if (game == null) {
			return TextManager._GetText("En attente de l'adversaire", "Résumé de challenge");
		}
		return TextManager._GetTextWithParams("{0} pts", "Résumé de challenge", game.score.ToString());
	}
}
