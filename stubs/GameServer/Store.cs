// Stand-in for the game's HTTP API server: the data it keeps in memory (seeded from data.json),
// the JSON shapes it replies with, and the rules of challenges, statistics and experience.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer {

	public class ThemeRec { public int id; public string name; public string color; public int weight; public List<string> words = new(); }

	public class AvatarRec { public int id; public string type; public string name; public string unlockCondition; public int unlockValue; }

	public class FacebookFriendRec { public long id; public string name; }

	public class StatsRec {
		public int won, lost, played, games, randomChallengesSent, friendChallengesSent, words, bestWords, trophies, hintsUsed, wordsPassed, time, xp, totalScore;
		public Dictionary<int, int> bestScores = new(); // themeId -> best score
	}

	public class PlayerRec {
		public int id, elo, clue;
		public string pseudo, account, password, accountTypeId, userTypeId, avatarType, avatarValue, language, platform, email;
		public StatsRec statistics = new();
		public List<FacebookFriendRec> facebookFriends = new();
	}

	/// <summary>userId sent the request to friendId; status is "waiting", "accepted" or "refused".</summary>
	public class FriendshipRec { public int id, userId, friendId; public string status; }

	public class GameRec {
		public int id, userId, themeId, score, emotionId;
		public string gameTypeId = "challenge";
		public List<int> words = new(), scores = new(), tries = new();
		public List<float> times = new();
	}

	public class RoundRec { public int id; public string modificationDate; public GameRec firstGame, secondGame; }

	/// <summary>userId created the challenge and plays the first game; status is "waiting" (the
	/// opponent has not played yet), "accepted" or "finished". eloChange is the creator's. reviewedBy:
	/// the players who have been listed the finished challenge to finish.</summary>
	public class ChallengeRec {
		public int id, userId, opponentId, eloChange;
		public string status, modificationDate;
		public HashSet<int> reviewedBy = new();
		public List<RoundRec> rounds = new();
	}

	public class Store {
		public const int WinningScore = 3;
		const string SeedDate = "2016-09-01 12:00:00";

		public List<ThemeRec> themes = new();
		public List<AvatarRec> avatars = new();
		public List<PlayerRec> players = new();
		public List<FriendshipRec> friendships = new();
		public List<ChallengeRec> challenges = new();

		public static Store Load(string path) {
			var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
			foreach (ChallengeRec c in store.challenges)
				foreach (RoundRec r in c.rounds) r.modificationDate ??= c.modificationDate;
			return store;
		}

		public static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); }

		// ---- look-ups

		/// <summary>Word ids are themeId * 100 + the word's place in its theme (from 1).</summary>
		public IEnumerable<(int id, int themeId, string text)> Words() {
			foreach (ThemeRec t in themes)
				for (int i = 0; i < t.words.Count; i++)
					yield return (t.id * 100 + i + 1, t.id, t.words[i]);
		}

		public ThemeRec Theme(int id) { return themes.FirstOrDefault(t => t.id == id); }
		public PlayerRec Player(int id) { return players.FirstOrDefault(p => p.id == id); }
		public PlayerRec ByAccount(string account) { return players.FirstOrDefault(p => string.Equals(p.account, account, StringComparison.OrdinalIgnoreCase)); }
		public PlayerRec ByPseudo(string pseudo) { return players.FirstOrDefault(p => string.Equals(p.pseudo, pseudo, StringComparison.OrdinalIgnoreCase)); }

		/// <summary>"facebook" with a Facebook account's token, or an account or pseudo with its encoded password.</summary>
		public PlayerRec SignIn(string login, string secret) {
			if (login == "facebook")
				return players.FirstOrDefault(p => p.accountTypeId == "facebook" && p.account == secret);
			return players.FirstOrDefault(p => p.accountTypeId != "facebook" && p.password == secret &&
				(string.Equals(p.account, login, StringComparison.OrdinalIgnoreCase) || string.Equals(p.pseudo, login, StringComparison.OrdinalIgnoreCase)));
		}

		/// <summary>The pseudo itself if free, then the pseudo followed by a number: three free ones.</summary>
		public List<string> FreePseudos(string pseudo) {
			string stem = (pseudo ?? "").Trim();
			if (stem == "") stem = "Joueur";
			var free = new List<string>();
			if (ByPseudo(stem) == null) free.Add(stem);
			for (int n = 1; free.Count < 3; n++)
				if (ByPseudo(stem + n) == null) free.Add(stem + n);
			return free;
		}

		public FriendshipRec Friendship(int a, int b) {
			return friendships.FirstOrDefault(f => (f.userId == a && f.friendId == b) || (f.userId == b && f.friendId == a));
		}

		public IEnumerable<PlayerRec> Friends(PlayerRec p) {
			return friendships.Where(f => f.status == "accepted" && (f.userId == p.id || f.friendId == p.id))
				.Select(f => Player(f.userId == p.id ? f.friendId : f.userId));
		}

		/// <summary>Highest elo first; equal elos by id.</summary>
		public List<PlayerRec> Ranked(IEnumerable<PlayerRec> pool) { return pool.OrderByDescending(p => p.elo).ThenBy(p => p.id).ToList(); }
		public int Rank(PlayerRec p) { return Ranked(players).IndexOf(p) + 1; }

		public int NextId<T>(IEnumerable<T> items, Func<T, int> id) { return items.Select(id).DefaultIfEmpty(0).Max() + 1; }
		IEnumerable<GameRec> AllGames() { return challenges.SelectMany(c => c.rounds).SelectMany(r => new[] { r.firstGame, r.secondGame }).Where(g => g != null); }
		public RoundRec NewRound() { return new RoundRec { id = NextId(challenges.SelectMany(c => c.rounds), r => r.id), modificationDate = Now() }; }

		// ---- challenge rules

		public static int Other(ChallengeRec c, int playerId) { return playerId == c.userId ? c.opponentId : c.userId; }

		/// <summary>Rounds won: both games played and the player's score the higher.</summary>
		public static int Points(ChallengeRec c, int playerId) {
			return c.rounds.Count(r => r.firstGame != null && r.secondGame != null && r.firstGame.score != r.secondGame.score &&
				(r.firstGame.score > r.secondGame.score ? r.firstGame.userId : r.secondGame.userId) == playerId);
		}

		public static int Winner(ChallengeRec c) {
			int a = Points(c, c.userId), b = Points(c, c.opponentId);
			return a > b ? c.userId : b > a ? c.opponentId : 0;
		}

		/// <summary>Whose game comes next (0 once finished): the creator opens round 1, the other
		/// player plays the second game, and who played a round's second game opens the next.</summary>
		public static int NextPlayer(ChallengeRec c) {
			if (c.status == "finished") return 0;
			RoundRec last = c.rounds.LastOrDefault();
			if (last == null) return c.userId;
			if (last.secondGame != null) return last.secondGame.userId;
			if (last.firstGame != null) return Other(c, last.firstGame.userId);
			return c.rounds.Count > 1 ? c.rounds[c.rounds.Count - 2].secondGame.userId : c.userId;
		}

		/// <summary>Records the game in the open round, updates the statistics and, when the round
		/// is complete, starts the next round or finishes the challenge. Returns the player's events.</summary>
		public JsonArray PostGame(ChallengeRec c, PlayerRec player, GameRec g, int hintsUsed, int wordsPassed) {
			g.id = NextId(AllGames(), x => x.id);
			RoundRec round = c.rounds.LastOrDefault();
			if (round == null || round.secondGame != null) {
				round = NewRound();
				c.rounds.Add(round);
			}
			if (round.firstGame == null) round.firstGame = g; else round.secondGame = g;
			round.modificationDate = c.modificationDate = Now();
			if (player.id == c.opponentId && c.status == "waiting") c.status = "accepted";

			StatsRec s = player.statistics;
			int xpBefore = s.xp;
			s.games++;
			s.words += g.words.Count;
			s.bestWords = Math.Max(s.bestWords, g.words.Count);
			s.time += (int)Math.Round(g.times.Sum());
			s.totalScore += g.score;
			s.hintsUsed += hintsUsed;
			player.clue = Math.Max(0, player.clue - hintsUsed);
			s.wordsPassed += wordsPassed;
			s.bestScores[g.themeId] = Math.Max(g.score, s.bestScores.TryGetValue(g.themeId, out int best) ? best : 0);
			s.xp += 10 + g.score / 20;

			if (round.secondGame != null) {
				if (Math.Max(Points(c, c.userId), Points(c, c.opponentId)) >= WinningScore) Finish(c);
				else c.rounds.Add(NewRound());
			}

			var events = new JsonArray {
				new JsonObject { ["type"] = "experienceEarnedEvent", ["data"] = new JsonObject { ["before"] = Xp(xpBefore), ["after"] = Xp(s.xp) } }
			};
			int levelBefore = Level(xpBefore), levelAfter = Level(s.xp);
			if (levelAfter > levelBefore) {
				var unlocked = new JsonArray();
				foreach (AvatarRec a in avatars.Where(a => a.unlockCondition.Contains("levelup") && a.unlockValue > levelBefore && a.unlockValue <= levelAfter))
					unlocked.Add(new JsonObject { ["id"] = a.id });
				events.Add(new JsonObject { ["type"] = "levelUpEvent", ["data"] = new JsonObject { ["level"] = levelAfter, ["avatars"] = unlocked } });
			}
			return events;
		}

		/// <summary>The winner gets 50 xp and takes elo from the loser (K = 32).</summary>
		void Finish(ChallengeRec c) {
			c.status = "finished";
			PlayerRec winner = Player(Winner(c)), loser = Player(Other(c, winner.id));
			double expected = 1.0 / (1.0 + Math.Pow(10, (loser.elo - winner.elo) / 400.0));
			int delta = Math.Max(1, (int)Math.Round(32 * (1 - expected)));
			winner.elo += delta;
			loser.elo -= delta;
			c.eloChange = winner.id == c.userId ? delta : -delta;
			winner.statistics.won++;
			winner.statistics.played++;
			winner.statistics.xp += 50;
			loser.statistics.lost++;
			loser.statistics.played++;
		}

		/// <summary>Level L starts at 50 * L * (L - 1) xp; progression is the percentage of the level done.</summary>
		public static int Level(int xp) {
			int level = 1;
			while (xp >= 50 * (level + 1) * level) level++;
			return level;
		}

		public static float Progression(int xp) {
			int level = Level(xp);
			return (xp - 50f * level * (level - 1)) / level;
		}

		static JsonObject Xp(int xp) { return new JsonObject { ["xp"] = xp, ["level"] = Level(xp), ["progression"] = Progression(xp) }; }

		// ---- JSON shapes

		/// <summary>The account is shown to its owner only. rank is the global one.</summary>
		public JsonObject PlayerJson(PlayerRec p, PlayerRec viewer, bool withStatistics) {
			var o = new JsonObject {
				["id"] = p.id, ["pseudo"] = p.pseudo, ["elo"] = p.elo, ["clue"] = p.clue,
				["account"] = p == viewer ? p.account : "", ["accountTypeId"] = p.accountTypeId, ["userTypeId"] = p.userTypeId,
				["avatarType"] = p.avatarType, ["avatarValue"] = p.avatarValue, ["rank"] = Rank(p),
				["language"] = new JsonObject { ["iso"] = p.language }
			};
			if (withStatistics) o["statistics"] = StatisticsJson(p);
			return o;
		}

		JsonObject StatisticsJson(PlayerRec p) {
			StatsRec s = p.statistics;
			var bestScores = new JsonArray();
			foreach (var kv in s.bestScores.OrderBy(kv => kv.Key))
				bestScores.Add(new JsonObject {
					["themeId"] = kv.Key, ["score"] = kv.Value,
					["rank"] = 1 + players.Count(o => o.statistics.bestScores.TryGetValue(kv.Key, out int v) && v > kv.Value)
				});
			return new JsonObject {
				["won"] = s.won, ["lost"] = s.lost, ["played"] = s.played, ["games"] = s.games,
				["randomChallengesSent"] = s.randomChallengesSent, ["friendChallengesSent"] = s.friendChallengesSent,
				["words"] = s.words, ["bestWords"] = s.bestWords, ["trophies"] = s.trophies,
				["bestScore"] = s.bestScores.Count > 0 ? s.bestScores.Values.Max() : 0,
				["hintsUsed"] = s.hintsUsed, ["wordsPassed"] = s.wordsPassed, ["time"] = s.time,
				["averageTimePerWord"] = s.words > 0 ? (float)s.time / s.words : 0f,
				["averageScore"] = s.games > 0 ? (float)s.totalScore / s.games : 0f,
				["elo"] = p.elo, ["xp"] = s.xp, ["level"] = Level(s.xp), ["progression"] = Progression(s.xp), ["rank"] = Rank(p),
				["bestScores"] = bestScores, ["bestOpponent"] = BestOpponentJson(p)
			};
		}

		/// <summary>The player met in the most challenges (then in the most finished ones), with the
		/// finished challenges won and lost against them; null without any challenge.</summary>
		JsonObject BestOpponentJson(PlayerRec p) {
			var best = challenges.Where(c => c.userId == p.id || c.opponentId == p.id).GroupBy(c => Other(c, p.id))
				.OrderByDescending(g => g.Count()).ThenByDescending(g => g.Count(c => c.status == "finished")).ThenBy(g => g.Key).FirstOrDefault();
			if (best == null) return null;
			PlayerRec o = Player(best.Key);
			return new JsonObject {
				["id"] = o.id, ["pseudo"] = o.pseudo, ["avatarType"] = o.avatarType, ["avatarValue"] = o.avatarValue,
				["accountTypeId"] = o.accountTypeId, ["userStatisticsId"] = o.id,
				["scores"] = new JsonObject {
					["win"] = best.Count(c => c.status == "finished" && Winner(c) == p.id),
					["lose"] = best.Count(c => c.status == "finished" && Winner(c) == o.id)
				}
			};
		}

		/// <summary>The challenge as the viewer sees it: her score, the other player as opponent.</summary>
		public JsonObject ChallengeJson(ChallengeRec c, PlayerRec viewer) {
			var rounds = new JsonArray();
			for (int i = 0; i < c.rounds.Count; i++) {
				RoundRec r = c.rounds[i];
				rounds.Add(new JsonObject {
					["id"] = r.id,
					["firstGameId"] = r.firstGame == null ? null : JsonValue.Create(r.firstGame.id),
					["secondGameId"] = r.secondGame == null ? null : JsonValue.Create(r.secondGame.id),
					["modificationDate"] = r.modificationDate,
					["sort"] = i + 1,
					["firstGame"] = GameJson(r.firstGame, viewer),
					["secondGame"] = GameJson(r.secondGame, viewer)
				});
			}
			int other = Other(c, viewer.id);
			return new JsonObject {
				["id"] = c.id, ["elo"] = viewer.id == c.userId ? c.eloChange : -c.eloChange,
				["challengeStatusId"] = c.status, ["modificationDate"] = c.modificationDate,
				["userScore"] = Points(c, viewer.id), ["opponentScore"] = Points(c, other),
				["opponent"] = PlayerJson(Player(other), viewer, false), ["rounds"] = rounds
			};
		}

		JsonObject GameJson(GameRec g, PlayerRec viewer) {
			if (g == null) return null;
			return new JsonObject {
				["id"] = g.id, ["userId"] = g.userId, ["themeId"] = g.themeId, ["user"] = PlayerJson(Player(g.userId), viewer, false),
				["gameTypeId"] = g.gameTypeId, ["score"] = g.score, ["emotionId"] = g.emotionId,
				["words"] = JsonSerializer.SerializeToNode(g.words), ["scores"] = JsonSerializer.SerializeToNode(g.scores),
				["tries"] = JsonSerializer.SerializeToNode(g.tries), ["times"] = JsonSerializer.SerializeToNode(g.times)
			};
		}

		/// <summary>The friend with her statistics: a friend's row opens her profile as it stands.</summary>
		public JsonObject FriendshipJson(FriendshipRec f, PlayerRec viewer) {
			return new JsonObject { ["id"] = f.id, ["friend"] = PlayerJson(Player(f.userId == viewer.id ? f.friendId : f.userId), viewer, true) };
		}

		/// <summary>Image urls point at GET /image/{name} of this server (baseUrl ends with '/').</summary>
		public JsonObject ThemeJson(ThemeRec t, string baseUrl) {
			var images = new JsonArray();
			foreach (string type in new[] { "background", "icon", "statistics" })
				images.Add(new JsonObject { ["type"] = type, ["url"] = baseUrl + "image/theme_" + t.id + "_" + type + ".png" });
			return new JsonObject { ["id"] = t.id, ["name"] = t.name, ["color"] = t.color, ["enabled"] = 1, ["weight"] = t.weight, ["images"] = images };
		}

		public JsonObject AvatarJson(AvatarRec a, string baseUrl) {
			return new JsonObject {
				["id"] = a.id, ["type"] = a.type, ["name"] = a.name, ["enabled"] = 1, ["unlockCondition"] = a.unlockCondition,
				["unlockValue"] = a.unlockValue, ["modificationDate"] = SeedDate, ["image"] = baseUrl + "image/avatar_" + a.id + ".png"
			};
		}
	}
}
