// Stand-in for the game's server-side cloud code (none came with the game): each function the client calls, doing the least that lets its match flow run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse
{
	internal static class ParseServer
	{
		static readonly int[] RoundScores = { 4, 5, 6, 8, 11, 18 }; // as Const.ROUND_SCORES in the game

		static string S(IDictionary<string, object> d, string key) => d.TryGetValue(key, out object v) ? v?.ToString() : null;
		static long L(IDictionary<string, object> d, string key) => d.TryGetValue(key, out object v) ? Convert.ToInt64(v) : 0;
		static double F(IDictionary<string, object> d, string key) => d.TryGetValue(key, out object v) ? Convert.ToDouble(v) : 0;

		internal static object Call(string name, IDictionary<string, object> p)
		{
			var db = Db.Load();
			string cls = null;
			object result = "OK";
			switch (name)
			{
				case "CreateRandomMatch": cls = "UserData"; result = CreateRandomMatch(db, S(p, "userId"), S(p, "userName")); break;
				case "GetCurrentRound": cls = "Result"; result = GetCurrentRound(db, p); break;
				case "SetMatchHasSeen":
					cls = "UserData";
					var m = db.First("UserData", "userDataId", S(p, "matchId")) ?? throw ParseObject.NotFound();
					m["hasSeenResult"] = true;
					result = m;
					break;
				case "LDBCreateUser":
					var row = db.Add("Leaderboard");
					row["userId"] = S(p, "userId"); row["username"] = S(p, "username"); row["score"] = L(p, "score");
					break;
				case "updateScore":
					var mine = db.First("Leaderboard", "userId", S(p, "userId")) ?? throw ParseObject.NotFound();
					mine["username"] = S(p, "username"); mine["score"] = L(p, "score");
					break;
				// Replace the old (guest) id, and the name beside it, by the Facebook ones.
				case "modifyData": Rename(db, "UserData", p, "playerID", "playerName", "enemyID", "enemyName", "playTurn", null, "winner", null); break;
				case "modifyResult": Rename(db, "Result", p, "player", null, "opponent", null, "winner", null); break;
				case "modifyHistory": Rename(db, "History", p, "playerId", null, "opponentId", "opponentName", "winner", null); break;
				case "modifyLeaderBoard": Rename(db, "Leaderboard", p, "userId", "username"); break;
				default: throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: " + name);
			}
			db.Save();
			return cls == null ? result : ParseObject.FromRecord(cls, (Dictionary<string, object>)result);
		}

		static void Rename(Db db, string cls, IDictionary<string, object> p, params string[] idAndNameKeys)
		{
			string old = S(p, "userId");
			foreach (var r in db.Records(cls))
				for (int i = 0; i < idAndNameKeys.Length; i += 2)
					if (S(r, idAndNameKeys[i]) == old)
					{
						r[idAndNameKeys[i]] = S(p, "newUserId");
						if (idAndNameKeys[i + 1] != null) r[idAndNameKeys[i + 1]] = S(p, "newUsername");
					}
		}

		// Joins the oldest open match someone else made, or makes a new one.
		static Dictionary<string, object> CreateRandomMatch(Db db, string userId, string userName)
		{
			var m = db.Records("UserData").FirstOrDefault(r => S(r, "status") == "OPEN" && S(r, "enemyID") == "null" && S(r, "playerID") != userId);
			if (m != null)
			{
				m["enemyID"] = userId; m["enemyName"] = userName; m["playTurn"] = userId; m["updatedAt"] = db.Now();
				return m;
			}
			m = db.Add("UserData");
			m["userDataId"] = m["objectId"];
			m["playerID"] = userId; m["playerName"] = userName; m["enemyID"] = "null"; m["enemyName"] = "null";
			m["status"] = "NEW"; m["playTurn"] = userId; m["currentRound"] = "1";
			m["playerScore"] = 0L; m["enemyScore"] = 0L; m["playerWinNum"] = 0L; m["enemyWinNum"] = 0L;
			m["RoundsResult"] = new List<object>(); m["winner"] = "null"; m["hasSeenResult"] = false;
			return m;
		}

		// The round's Result, made empty (no packName yet) when missing.
		static Dictionary<string, object> GetCurrentRound(Db db, IDictionary<string, object> p)
		{
			string match = S(p, "matchId"), turn = S(p, "currentRound");
			var r = db.Records("Result").FirstOrDefault(x => S(x, "FK_userDataId") == match && S(x, "Turn") == turn);
			if (r != null) return r;
			r = db.Add("Result");
			r["FK_userDataId"] = match; r["Turn"] = turn; r["player"] = S(p, "playerId"); r["opponent"] = S(p, "opponentId");
			r["playerData"] = new List<object>(); r["opponentData"] = new List<object>();
			r["timeCompPlayer"] = 0.0; r["timeCompOpponent"] = 0.0; r["status"] = "NEW"; r["winner"] = "null";
			r["hasBanHint"] = false; r["hasAdd1Hint"] = false; r["dataTimePause"] = "";
			return r;
		}

		// Runs in the save of any object, before the file is written.
		internal static void AfterSave(Db db, string cls, Dictionary<string, object> r)
		{
			if (cls != "Result") return;
			var m = db.First("UserData", "userDataId", S(r, "FK_userDataId"));
			if (m == null || !int.TryParse(S(r, "Turn"), out int turn)) return;
			var rounds = (List<object>)m["RoundsResult"];
			if (rounds.Count >= turn) return; // already decided
			bool p = ((System.Collections.IList)r["playerData"]).Count > 0, o = ((System.Collections.IList)r["opponentData"]).Count > 0;
			string pid = S(m, "playerID"), eid = S(m, "enemyID");
			if (p != o)
			{
				// One side has played: the turn goes to the other, who is told by a push.
				string other = p ? eid : pid;
				m["playTurn"] = other;
				// The push is only written to the output here, whereas Parse would deliver a
				// notification to the user's devices.
				if (other != "null") UnityEngine.Engine.Out.WriteLine("parse: push to " + other + ": {\"notify\":\"true\"}");
				return;
			}
			if (!p) return;
			double tp = F(r, "timeCompPlayer"), to = F(r, "timeCompOpponent");
			string winner = tp < to ? pid : to < tp ? eid : "null";
			// This change to the saved Result is kept because it happens before the file is
			// written, whereas changes made in a Parse afterSave trigger are not stored unless the
			// object is saved again.
			r["winner"] = winner;
			rounds.Add(winner == pid ? 1L : winner == eid ? -1L : 0L);
			int points = RoundScores[Math.Min(turn, RoundScores.Length) - 1];
			if (winner != "null")
			{
				string side = winner == pid ? "player" : "enemy";
				m[side + "Score"] = L(m, side + "Score") + points;
				m[side + "WinNum"] = L(m, side + "WinNum") + 1;
				var board = db.First("Leaderboard", "userId", winner);
				if (board != null) board["score"] = L(board, "score") + points;
			}
			// The one who completed the round (this device's user) picks the next one.
			string saver = ParseUser.CurrentUser != null && ParseUser.CurrentUser.TryGetValue("userId", out string me) ? me : S(m, "playTurn");
			if (turn < 6)
			{
				m["currentRound"] = (turn + 1).ToString();
				m["playTurn"] = saver;
			}
			else
			{
				long ps = L(m, "playerScore"), es = L(m, "enemyScore");
				m["status"] = "COMPLETE";
				m["winner"] = ps > es ? pid : es > ps ? eid : "null";
				m["playTurn"] = saver == pid ? eid : pid; // the one who has not seen the result yet
				m["hasSeenResult"] = false;
				History(db, m, pid, eid, S(m, "enemyName"), "player", "enemy");
				History(db, m, eid, pid, S(m, "playerName"), "enemy", "player");
			}
			m["updatedAt"] = db.Now();
		}

		static void History(Db db, Dictionary<string, object> m, string self, string opponent, string opponentName, string mySide, string otherSide)
		{
			var h = db.Add("History");
			h["playerId"] = self; h["opponentId"] = opponent; h["opponentName"] = opponentName; h["winner"] = m["winner"];
			h["numWon"] = L(m, mySide + "WinNum"); h["numLost"] = L(m, otherSide + "WinNum");
			h["round"] = m["currentRound"]; h["status"] = "COMPLETE";
		}
	}
}
