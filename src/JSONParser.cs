/*
 * Converts SimpleJSON nodes from server responses into the game's data structs, with one static
 * method per type. The parsers nest: a challenge parses its opponent and rounds, a round parses
 * its games, and a game parses its player and resolves its words through ThemesManager. A player
 * in turn parses its statistics, including the best opponent and best scores. Several methods
 * first test for an object, an array or the literal text "null" before descending. Word and game
 * parsing depend on ThemesManager lookups, so theme data is needed before those calls.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;
using Obtebex.DataStructs;

public static class JSONParser {

	public static JsonError ParseJsonError(JSONNode data) {
		// Returns null unless data is a JSON object, so callers get either a filled error or null.
		JsonError error = null;
		
		if (data.AsObject != null) {
			error = new JsonError {
				code = data["code"].AsInt,
				infos = data["infos"].Value
			};
		}
		
		return error;
	}

	public static List<string> ParseJSONPseudoSuggestions(string response) {
		List<string> suggestions = new List<string>();
		
		if (response != null) {
			JSONNode data = JSON.Parse(response);
			// Suggestions are read from error.infos.usernames. A null response yields an empty
			// list rather than null.
			foreach (JSONNode jsonString in data["error"]["infos"]["usernames"].AsArray) {
				suggestions.Add(jsonString.Value);
			}
		}
		
		return suggestions;
	}

	public static ThemeImage ParseJSONThemeImage(JSONNode data) {
		// The type text is matched to a ThemeImageType name ignoring case; an unknown name makes
		// Enum.Parse throw.
		return new ThemeImage {
			type = (ThemeImageType) System.Enum.Parse(typeof(ThemeImageType), data["type"].Value, true),
			remoteUrl = data["url"]
		};
	}

	public static AvatarImage ParseJSONAvatarImage(JSONNode data) {
		return new AvatarImage {
			id = data["id"].AsInt,
			type = data["type"].Value,
			name = data["name"].Value,
			enabled = data["enabled"].AsInt,
			unlockCondition = data["unlockCondition"].Value,
			unlockValue = data["unlockValue"].AsInt,
			modificationDate = data["modificationDate"].Value,
			imageUrl = data["image"].Value
		};
	}

	public static Achievement ParseJSONAchievement(JSONNode data) {
		// Both "finished" and "longFinished" states count as finished; any other state leaves
		// finished false.
		Achievement achievement = new Achievement {
			id = data["id"].AsInt,
			title = data["title"].Value,
			description = data["description"].Value,
			finished = (data["state"].Value == "finished" || data["state"].Value == "longFinished")
		};

		// imageUrl is assigned only when an image entry exists, otherwise it keeps its default.
		if (data["image"] != null) {
			achievement.imageUrl = data["image"].Value;
		}
		
		return achievement;
	}

	public static AchievementImage ParseJSONAchievementImage(JSONNode data) {
		return new AchievementImage {
			id = data["id"].AsInt,
			image = data["image"].Value
		};
	}

	public static Challenge ParseJSONChallenge(JSONNode data) {

		Challenge challenge = new Challenge {
			id = data["id"].AsInt,
			elo = data["elo"].AsInt,
			challengeStatusId = data["challengeStatusId"].Value,
			status = data["challengeStatusId"].Value,
			modificationDate = data["modificationDate"].Value,
			userScore = data["userScore"].AsInt,
			opponentScore = data["opponentScore"].AsInt,
			rounds = new List<Round>()
		};

		// The opponent is parsed only when present and not the literal text "null"; otherwise it
		// stays unset.
		if (data["opponent"] != null && string.Compare(data["opponent"], "null") != 0) {
			challenge.opponent = ParseJSONPlayer(data["opponent"]);
		}

		JSONArray jsonRounds = data["rounds"].AsArray;
		challenge.rounds = new List<Round>();
		// Rounds are parsed and appended in their array order.
		for (int i = 0; i < jsonRounds.Count; i++) {
			challenge.rounds.Add(ParseJSONRound(jsonRounds[i]));
		}

		return challenge;
	}

	public static Round ParseJSONRound(JSONNode data) {

		// A game id sent as the literal text "null" becomes -1, and that value decides below
		// whether the nested game is parsed.
		Round round = new Round {
			id = data["id"].AsInt,
			firstGameId = data["firstGameId"].Value == "null" ? -1 : data["firstGameId"].AsInt,
			secondGameId = data["secondGameId"].Value == "null" ? -1 : data["secondGameId"].AsInt,
			modificationDate = data["modificationDate"].Value,
			sort = data["sort"].AsInt
		};

		if (round.firstGameId != -1) {
			round.firstGame = ParseJSONGame(data["firstGame"]);
		}
		if (round.secondGameId != -1) {
			round.secondGame = ParseJSONGame(data["secondGame"]);
		}

		// The score lists start empty here; this parser does not fill them.
		round.scores = new RoundScores {
			wordsFound = new List<Word>(),
			wordsScores = new List<int>(),
			opponentWordsFound = new List<Word>(),
			opponentWordsScores = new List<int>(),
			opponentWordsCombos = new List<int>(),
		};

		return round;
	}

	public static Game ParseJSONGame(JSONNode data) {
		// gameTypeId must be a GameMode member name or a numeric string. This Enum.Parse call is
		// case-sensitive and throws on anything else.
		Game game = new Game { 
			id = data["id"].AsInt,
			playerId = data["userId"].AsInt,
			themeId = data["themeId"].AsInt,
			player = ParseJSONPlayer(data["user"]),
			gameMode = (GameMode) System.Enum.Parse(typeof(GameMode), data["gameTypeId"].Value),
			score = data["score"].AsInt,
			emotionId = data["emotionId"].AsInt,
		};

		game.wordsFound = new List<Word>();
		// Each word id is resolved to a Word through ThemesManager. Words, scores, tries and times
		// are read into separate lists, each in its own array order.
		foreach (JSONNode jstring in data["words"].AsArray) {
			game.wordsFound.Add(ThemesManager.GetWordById(jstring.Value));
		}
		
		game.wordsScores = new List<int>();
		foreach (JSONNode jstring in data["scores"].AsArray) {
			game.wordsScores.Add(jstring.AsInt);
		}
		
		game.wordsTries = new List<int>();
		foreach (JSONNode jstring in data["tries"].AsArray) {
			game.wordsTries.Add(jstring.AsInt);
		}
		
		game.wordsTimes = new List<float>();
		foreach (JSONNode jstring in data["times"].AsArray) {
			game.wordsTimes.Add(jstring.AsFloat);
		}

		return game;
	}

	/// <summary>
	/// Declared as an extension method, so it can also be called as node.ParseJSONPlayer(). The
	/// locale comes from the nested language.iso field.
	/// </summary>
	public static Player ParseJSONPlayer(this JSONNode data) {
		Player player = new Player {
			id = data["id"].AsInt,
			pseudo = data["pseudo"].Value,
			elo = data["elo"].AsInt,
			hints = data["clue"].AsInt,
			account = data["account"].Value,
			accountTypeId = data["accountTypeId"].Value,
			userTypeId = data["userTypeId"].Value,
			avatarType = data["avatarType"].Value,
			avatarValue = data["avatarValue"].Value,
			rank = data["rank"].AsInt,
			locale = data["language"]["iso"].Value
		};

		// statistics stays unset when the node has no statistics entry.
		if (data["statistics"] != null) {
			player.statistics = ParseJSONStatistics(data["statistics"]);
		}

		return player;
	}

	public static Statistics ParseJSONStatistics(JSONNode data) {
		Statistics stats = new Statistics {
			won = data["won"].AsInt,
			lost = data["lost"].AsInt,
			played = data["played"].AsInt,
			games = data["games"].AsInt,
			randomChallengesSent = data["randomChallengesSent"].AsInt,
			friendChallengesSent = data["friendChallengesSent"].AsInt,
			words = data["words"].AsInt,
			bestWords = data["bestWords"].AsInt,
			trophies = data["trophies"].AsInt,
			bestScore = data["bestScore"].AsInt,
			hintsUsed = data["hintsUsed"].AsInt,
			wordsPassed = data["wordsPassed"].AsInt,
			time = data["time"].AsInt,
			averageTimePerWord = data["averageTimePerWord"].AsFloat,
			averageScore = data["averageScore"].AsFloat,
			elo = data["elo"].AsInt,
			xp = data["xp"].AsInt,
			level = data["level"].AsInt,
			progression = data["progression"].AsFloat,
			rank = data["rank"].AsInt,
			bestScores = new List<BestScore>()
		};

		// bestOpponent is parsed only when it is a JSON object; otherwise it keeps its default.
		if (data["bestOpponent"].AsObject != null) {
			stats.bestOpponent = ParseJSONBestOpponent(data["bestOpponent"]);
		}

		JSONArray JSONBestScores = data["bestScores"].AsArray;
		stats.bestScores = new List<BestScore>();
		for (int i = 0; i < JSONBestScores.Count; i++) {
			stats.bestScores.Add(ParseJSONBestScore(JSONBestScores[i]));
		}
		
		return stats;
	}

	public static Word ParseJSONWord(JSONNode data) {
		Word word = new Word {
			id = data["id"].AsInt,
			themeId = data["themeId"].AsInt,
			word = data["text"].Value,
			deleted = ParseBool(data["deleted"].Value),
		};

		// themeName is looked up by themeId, so ThemesManager must return a theme for that id for
		// .name to be read.
		word.themeName = ThemesManager.GetThemeById(word.themeId.ToString()).name;

		return word;
	}

	/// <summary>
	/// Only a non-empty string that parses to the integer 1 gives true. "0" and the empty string
	/// give false, and non-numeric text makes int.Parse throw.
	/// </summary>
	private static bool ParseBool(string jValue) {
		if (!string.IsNullOrEmpty(jValue) && int.Parse(jValue) == 1) {
			return true;
		}

		return false;
	}

	public static Theme ParseJSONTheme(JSONNode data) {
		Theme theme = new Theme {
			id = data["id"].AsInt,
			name = data["name"].Value,
			color = data["color"].Value,
			enabled = ParseBool(data["enabled"].Value),
			weight = data["weight"].AsInt,
		};
	
		// Images are appended to theme.images only when the images entry is an array.
		if (data["images"].AsArray != null) {
			foreach (JSONNode jsonThemeImage in data["images"].AsArray) {
				ThemeImage themeImage = ParseJSONThemeImage(jsonThemeImage);
				theme.images.Add(themeImage);
			}
		}

		return theme;
	}

	public static BestScore ParseJSONBestScore(JSONNode data) {
		return new BestScore {
			themeId = data["themeId"].AsInt,
			score = data["score"].AsInt,
			rank = data["rank"].AsInt
		};
	}

	public static BestOpponent ParseJSONBestOpponent(JSONNode data) {
		BestOpponent bo = new BestOpponent {
			id = data["id"].AsInt,
			pseudo = data["pseudo"].Value,
			avatarType = data["avatarType"].Value,
			avatarValue = data["avatarValue"].Value,
			accountTypeId = data["accountTypeId"].Value,
			userStatisticsId = data["userStatisticsId"].AsInt
		};
		
		// scores stays null when the entry is not a JSON object.
		bo.scores = (data["scores"].AsObject != null) ? ParseJSONScores(data["scores"]) : null;

		return bo;
	}

	public static Scores ParseJSONScores(JSONNode data) {
		return new Scores {
			win = data["win"].AsInt,
			lose = data["lose"].AsInt
		};
	}

	public static List<Event> ParseJSONEvents(JSONNode data) {
		List<Event> events = new List<Event>();

		// data is expected to be the events array itself; each event is parsed in order.
		JSONArray jsonEvents = data.AsArray;
		for (int i = 0; i < jsonEvents.Count; i++) {
			events.Add(ParseJSONEvent(jsonEvents[i]));
		}

		return events;
	}

	public static Event ParseJSONEvent(JSONNode data) {
		Event e = new Event {
			type = data["type"].Value,
		};

		// Types are matched with Contains rather than equality, and each test is independent. A
		// type string that contains several names therefore fills several fields from the same
		// data node.
		if (e.type.Contains("experienceEarnedEvent")) {
			e.experienceEarnedEvents = ParseJSONExperienceEarnedEvents(data["data"]);
		}

		if (e.type.Contains("achievementUnlockedEvent")) {
			e.achievementUnlockedEvent = ParseJSONAchievementUnlockedEvent(data["data"]);
		}

		if (e.type.Contains("levelUpEvent")) {
			e.levelUpEvent = ParseJSONLevelUpEvent(data["data"]);
		}

		return e;
	}

	public static AchievementUnlockedEvent ParseJSONAchievementUnlockedEvent(JSONNode data) {
		return new AchievementUnlockedEvent {
			id = data["id"].AsInt,
			title = data["title"].Value,
			description = data["description"].Value
		};
	}

	/// <summary>
	/// avatarId takes the id of the first entry in avatars, or -1 when that array is empty.
	/// </summary>
	public static LevelUpEvent ParseJSONLevelUpEvent(JSONNode data) {
		return new LevelUpEvent {
			level = data["level"].AsInt,
			avatarId = (data["avatars"].Count > 0) ? data["avatars"][0]["id"].AsInt : -1,
		};
	}

	/// <summary>
	/// Holds the state before and after the gain. ExperienceDisplay reads after.level and
	/// after.progression from it.
	/// </summary>
	public static ExperienceEarnedEvents ParseJSONExperienceEarnedEvents(JSONNode data) {
		return new ExperienceEarnedEvents {
			before = ParseJSONExperienceEarnedEvent(data["before"]),
			after = ParseJSONExperienceEarnedEvent(data["after"])
		};
	}

	public static ExperienceEarnedEvent ParseJSONExperienceEarnedEvent(JSONNode data) {
		return new ExperienceEarnedEvent {
			xp = data["xp"].AsInt,
			level = data["level"].AsInt,
			progression = data["progression"].AsFloat
		};
	}
}
