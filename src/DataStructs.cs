/*
 * Plain data objects for what the API returns: players and their statistics, challenges, rounds
 * and games, themes, avatars, friendships and server events, mostly public fields. The methods all
 * serve rounds. Challenge picks its last rounds, and Round finds its theme through ThemesManager.
 * FillScores sorts a round's two games into the signed-in player's side and the opponent's side of
 * RoundScores, whose totals add up the per-word scores.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obtebex.DataStructs {

	public class Player {
		public int id;
		public string pseudo;
		public string account;
		public string accountTypeId;
		public string userTypeId;
		/// <summary>
		/// avatarType and avatarValue are read together by AvatarsManager.GetAvatar: a type
		/// containing "facebook" makes the value a Facebook id, and otherwise it is an avatar id as
		/// text.
		/// </summary>
		public string avatarType;
		public string avatarValue;
		public string locale;
		public string friendStatusId;
		public int elo;
		public int hints;
		public int rank;
		public int wins;
		public int losses;
		public int draws;
		public int totalGames;
		public int ratio;
		public Statistics statistics;
	}

	public class Statistics {
		public int won;
		public int lost;
		public int played;
		public int games;
		public int randomChallengesSent;
		public int friendChallengesSent;
		public int words;
		public int bestWords;
		public int trophies;
		public int bestScore;
		public int hintsUsed;
		public int wordsPassed;
		public int time;
		public float averageTimePerWord;
		public float averageScore;
		public int elo;
		public int xp;
		public int level;
		public float progression;
		public int rank;
		public BestOpponent bestOpponent;
		public List<BestScore> bestScores;
	}

	public class BestScore {
		public int themeId;
		public int score;
		public int rank;
	}

	public class BestOpponent {
		public int id;
		public string pseudo;
		public string avatarType;
		public string avatarValue;
		public string accountTypeId;
		public int userStatisticsId;
		public Scores scores;
	}

	public class Scores {
		public int win;
		public int lose;
	}

	public class Challenge {
		public int id;
		public int elo;
		public string challengeStatusId;
		public string status;
		public string modificationDate;
		public int userScore;
		public int opponentScore;
		public Player opponent;
		/// <summary>
		/// Must be non-null for the getters below; an empty list makes both return null.
		/// </summary>
		public List<Round> rounds;

		public Round GetLastRound() {
			// With three rounds this is rounds[2], and GetPrecedentRound gives rounds[1].
			return (rounds.Count > 0) ? rounds[rounds.Count - 1] : null;
		}

		/// <summary>
		/// The round before the last one, or null when there is at most one round.
		/// </summary>
		public Round GetPrecedentRound() {
			return (rounds.Count > 1) ? rounds[rounds.Count - 2] : null;
		}
	}

	public class Round {
		public int id;
		public int firstGameId;
		public int secondGameId;
		/// <summary>
		/// A null game is one not played yet: GetTheme, FillScores and the summary rows check for
		/// it.
		/// </summary>
		public Game firstGame;
		public Game secondGame;
		public string modificationDate;
		public int sort;
		public RoundScores scores;

		/// <summary>
		/// The theme of the round's first game; null while nobody has played the round.
		/// </summary>
		public Theme GetTheme() {
			// themeId is an int here, while ThemesManager.GetThemeById takes it as text.
			return (firstGame != null) ? ThemesManager.GetThemeById(firstGame.themeId.ToString()) : null;
		}

		/// <summary>
		/// Fills scores as the signed-in player sees the round: her game's lists go to words*, the
		/// other game's lists to opponentWords*. A game not played yet leaves its side empty.
		/// </summary>
		public void FillScores() {
			// Needs a signed-in player, since sides are decided by comparing each game's playerId
			// with this id.
			int playerId = LoginController.Instance.CurrentPlayer.id;
			Game userGame = null;
			Game opponentGame = null;

			// A null game is skipped; a game with the player's id is hers and any other is the
			// opponent's. Player 5 with firstGame.playerId 9 and secondGame.playerId 5 gets
			// userGame = secondGame.
			foreach (Game game in new Game[] { firstGame, secondGame }) {
				if (game != null) {
					if (game.playerId == playerId) {
						userGame = game;
					} else {
						opponentGame = game;
					}
				}
			}

			// Kept when present, so fields this method does not set, such as the combo lists, keep
			// their earlier values.
			if (scores == null) {
				scores = new RoundScores();
			}

			// The game's own list objects are assigned rather than copies, so changes made through
			// scores reach the Game too; a missing side gets fresh empty lists instead of null.
			scores.wordsFound = (userGame != null) ? userGame.wordsFound : new List<Word>();
			scores.wordsScores = (userGame != null) ? userGame.wordsScores : new List<int>();
			scores.wordsTries = (userGame != null) ? userGame.wordsTries : new List<int>();

			scores.opponentWordsFound = (opponentGame != null) ? opponentGame.wordsFound : new List<Word>();
			scores.opponentWordsScores = (opponentGame != null) ? opponentGame.wordsScores : new List<int>();
			scores.opponentWordsTries = (opponentGame != null) ? opponentGame.wordsTries : new List<int>();
		}
	}

	public class RoundScores {
		public List<Word> wordsFound;
		public List<int> wordsScores;
		public List<int> wordsTries;
		public List<int> wordsCombos;
		public List<Word> opponentWordsFound;
		public List<int> opponentWordsScores;
		public List<int> opponentWordsTries;
		public List<int> opponentWordsCombos;

		/// <summary>
		/// Totals come from the per-word scores, not from Game.score.
		/// </summary>
		public int GetTotalWordsScore() {
			return Sum(wordsScores);
		}

		public int GetTotalOpponentScore() {
			return Sum(opponentWordsScores);
		}

		/// <summary>
		/// A null list counts as 0; [10, 0, 25] gives 35.
		/// </summary>
		static int Sum(List<int> values) {
			int total = 0;
			if (values != null) {
				foreach (int value in values) {
					total += value;
				}
			}
			return total;
		}
	}

	public class Game {
		public int id;
		public int playerId;
		public int themeId;
		public Player player;
		public GameMode gameMode;
		public int score;
		public int emotionId;
		public List<Word> wordsFound;
		public List<int> wordsScores;
		public List<int> wordsTries;
		public List<float> wordsTimes;
	}

	/// <summary>
	/// Names are the server's gameTypeId values.
	/// </summary>
	public enum GameMode {
		challenge
	}

	public class Word {
		public int id;
		public int themeId;
		public string word;
		public string themeName;
		public bool deleted;
	}

	public class Theme {
		public int id;
		public string name;
		public string color;
		public bool enabled;
		public int weight;
		public List<ThemeImage> images = new List<ThemeImage>();
	}

	public class ThemeImage {
		public ThemeImageType type;
		public string remoteUrl;
	}

	public enum ThemeImageType {
		Background,
		Icon,
		Statistics
	}

	public class AvatarImage {
		public int id;
		/// <summary>
		/// Checked by GetAvatar: a value containing "normal" shows a still image, and any other
		/// value starts the image's Animator.
		/// </summary>
		public string type;
		public string name;
		public int enabled;
		public string unlockCondition;
		public int unlockValue;
		public string modificationDate;
		public string imageUrl;
	}

	public class PlayerAvatar {
		public int id;
		public string avatarType;
		public string imageString;
		public Sprite image;
	}

	public class Achievement {
		public int id;
		public string title;
		public string description;
		public bool finished;
		public string imageUrl;
	}

	public class AchievementImage {
		public int id;
		public string image;
	}

	public class JsonError {
		/// <summary>
		/// ApiErrorCodes picks the player's message from this; when no error parses, it uses -1,
		/// which gives the general message.
		/// </summary>
		public int code;
		public string infos;
	}

	/// <summary>
	/// EventsManager acts on each non-null part separately, so one event carrying both experience
	/// and a level up raises both.
	/// </summary>
	public class Event {
		public string type;
		public ExperienceEarnedEvents experienceEarnedEvents;
		public AchievementUnlockedEvent achievementUnlockedEvent;
		public LevelUpEvent levelUpEvent;
	}

	public class ExperienceEarnedEvents {
		public ExperienceEarnedEvent before;
		public ExperienceEarnedEvent after;
	}

	public class ExperienceEarnedEvent {
		public int xp;
		public int level;
		public float progression;
	}

	public class LevelUpEvent {
		public int level;
		public int avatarId;
	}

	public class AchievementUnlockedEvent {
		public int id;
		public string title;
		public string description;
	}

	public class Friendship {
		/// <summary>
		/// id is the friendship's own id, used in PUT /friend/{id}; friend is the other player.
		/// </summary>
		public int id;
		public Player friend;
	}

	public class FacebookFriend {
		public string id;
		public string name;
	}

	public class GameParams {
		public Challenge challenge;
		public Player opponent;
		public Theme theme;
		public RoundScores scores;
	}
}
