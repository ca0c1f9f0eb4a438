using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The multiplayer match of the scene (instance is null in single player): its seats, its rules,
/// and its traffic through the game's server (MultiplayerWWW.serverUrl). Each command of the local
/// seat is posted to the match as one text message ("move 12 1,0,-1;2,0,-2", see Send*); each frame
/// the messages of the other seats are fetched in order and replayed on the local battle through
/// the OnRemote* handlers, one at a time while the battle is not busy with the previous one. The
/// match starts when every seat has said "hello".
/// </summary>
[System.Serializable]
public class MultiplayerGame : MonoBehaviour
{
	public static MultiplayerGame instance;

	public string matchId = "match";
	public int localPlayerNum;				// networkNum of the local seat
	public List<MultiplayerPlayer> players = new List<MultiplayerPlayer>();	// a seat that left is null
	public MultiplayerMatchRules rules = new MultiplayerMatchRules();
	public float rttSendInterval = 5f;		// seconds between the local seat's ping reports

	MultiplayerPlayer[] playersOnStart;
	readonly HashSet<int> joinedSeats = new HashSet<int>();
	readonly Dictionary<int, int> seatRTT = new Dictionary<int, int>();
	readonly Queue<KeyValuePair<int, string>> inbox = new Queue<KeyValuePair<int, string>>();
	int nextMessage;
	int ownRTT;
	float lastRTTSendTime;
	bool started, ended, detectorsOn;
	int result;								// 1 victory, 0 draw, -1 defeat (once ended)
	Task<string> poll;
	readonly System.Diagnostics.Stopwatch pollWatch = new System.Diagnostics.Stopwatch();
	Task sending = Task.CompletedTask;
	readonly CancellationTokenSource cancel = new CancellationTokenSource();

	public virtual void Awake()
	{
		instance = this;
		MultiplayerMission.Reset();
	}

	public virtual void Start()
	{
		playersOnStart = players.ToArray();
		joinedSeats.Add(localPlayerNum);
		Send("hello");
		lastRTTSendTime = Time.time;
	}

	public virtual void OnDestroy()
	{
		if (instance != this)
			return;
		// Leaving before the end is a disconnect: the others go on without this seat.
		if (!ended)
		{
			Send("leave");
			if (started)
				Player.UpdateFairnessRatingOnEndMultiplayerGame(true);
		}
		if (detectorsOn)
			AntiCheat.OnEndMultiplayer();
		cancel.Cancel();
		instance = null;
	}

	public virtual void Update()
	{
		Receive();
		Dispatch();
		if (!started && !ended && AllSeatsJoined())
			StartGame();
		if (Time.time - lastRTTSendTime >= rttSendInterval)
		{
			lastRTTSendTime = Time.time;
			Send("rtt " + ownRTT);
		}
		MultiplayerMission.CheckTurnTime();
	}

	public virtual void OnApplicationPause(bool paused)
	{
		// The others' host ends a turn that its player left by pausing the game.
		if (paused && MultiplayerMission.IsCurrentTurnOfLocalPlayer())
			Send("pause");
	}

	// ================================================
	//   Players
	// ================================================

	public static string GetNameWithClan(MultiplayerPlayer p)
	{
		return string.IsNullOrEmpty(p.clanName) ? p.playerName : MultiplayerConfig.ClanTag(p.clanName) + " " + p.playerName;
	}

	public bool IsGameStarted() { return started; }
	public MultiplayerMatchRules GetGameConfig() { return rules; }
	public IList<MultiplayerPlayer> GetPlayers() { return players; }
	public MultiplayerPlayer[] GetAllPlayersOnStart() { return playersOnStart; }
	public int LocalPlayerNum() { return localPlayerNum; }

	public MultiplayerPlayer GetLocalPlayer() { return FindPlayerByNum(localPlayerNum); }

	public MultiplayerPlayer FindPlayerByParty(eParty party)
	{
		foreach (MultiplayerPlayer p in players)
			if (p != null && p.party == party)
				return p;
		return null;
	}

	MultiplayerPlayer FindPlayerByNum(int networkNum)
	{
		foreach (MultiplayerPlayer p in players)
			if (p != null && p.networkNum == networkNum)
				return p;
		return null;
	}

	/// <summary>The seat's last round trip to the server in ms, as it reported it; 0 when unknown.</summary>
	public int GetPlayerRTT(int networkNum)
	{
		if (networkNum == localPlayerNum)
			return ownRTT;
		int rtt;
		return seatRTT.TryGetValue(networkNum, out rtt) ? rtt : 0;
	}

	public eRace GetPlayerRace(eParty party)
	{
		MultiplayerPlayer p = FindPlayerByParty(party);
		return p != null ? p.gameplayInfo.GetRace() : (eRace)Player.currentRace;
	}

	/// <summary>Seats are enemies unless on one team (in Royale always); a party that is no seat is everyone's enemy.</summary>
	public bool ArePartiesEnemies(eParty a, eParty b)
	{
		if (a == b)
			return false;
		MultiplayerPlayer pa = FindPlayerByParty(a);
		MultiplayerPlayer pb = FindPlayerByParty(b);
		if (pa == null || pb == null || rules.gameType == eMultiGameType.Royale)
			return true;
		return pa.team != pb.team;
	}

	public int GetPlayerUpgrade(eParty party, eUpgrade upgrade)
	{
		MultiplayerPlayer p = FindPlayerByParty(party);
		return p != null ? p.gameplayInfo.GetUpgrade(upgrade) : 0;
	}

	/// <summary>The host is the seat with the lowest network number still in the match.</summary>
	public bool IsHost() { return HostNum() == localPlayerNum; }

	int HostNum()
	{
		int host = int.MaxValue;
		foreach (MultiplayerPlayer p in players)
			if (p != null && p.networkNum < host)
				host = p.networkNum;
		return host;
	}

	// ================================================
	//   Start and end
	// ================================================

	bool AllSeatsJoined()
	{
		foreach (MultiplayerPlayer p in players)
			if (p != null && !joinedSeats.Contains(p.networkNum))
				return false;
		return true;
	}

	void StartGame()
	{
		started = true;
		MultiplayerMission.AssignMissingUnitUIDs();
		Player.StepMultiplayerFairnessRating();
		Player.UpdateFairnessRatingOnStartMultiplayerGame();
		if (AntiCheat.IsCheckMultiplayerCheating())
		{
			AntiCheat.OnStartMultiplayer();
			detectorsOn = true;
		}
	}

	/// <summary>The match is over for the local seat (1 victory, 0 draw, -1 defeat).</summary>
	public void OnLocalResult(int res)
	{
		if (ended)
			return;
		ended = true;
		result = res;
		Player.UpdateFairnessRatingOnEndMultiplayerGame(false);
		Player.EndMultiMission();
		if (detectorsOn)
		{
			AntiCheat.OnEndMultiplayer();
			detectorsOn = false;
		}
		GameObject finish = UI_Multiplayer.GetFinishWindow();
		if (finish)
			finish.SetActive(true);
	}

	public int GetLocalResult() { return result; }
	public bool IsLocalPlayerVictoryDefeatOrDraw() { return ended; }
	public bool IsExitGameWithoutWarning() { return !started || ended; }

	/// <summary>No penalty before the start, after the end, or when no other seat is left.</summary>
	public bool IsExitGameWithoutPenalty()
	{
		if (IsExitGameWithoutWarning())
			return true;
		foreach (MultiplayerPlayer p in players)
			if (p != null && p.networkNum != localPlayerNum)
				return false;
		return true;
	}

	/// <summary>Leaving costs fairness rating only while a started match counts for it.</summary>
	public bool IsExitGameWithoutFairnessPenalty()
	{
		return !Player.IsUsingMultiplayerFairnessRating() || !Player.netFairnessRatingStartedGame;
	}

	public void OnSpeedHackDetected()
	{
		Debug.Log("MultiplayerGame: speed hack detected, leaving the match");
		UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Exit);
	}

	public void OnObscuredHackDetected()
	{
		Debug.Log("MultiplayerGame: memory cheating detected, leaving the match");
		UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Exit);
	}

	// ================================================
	//   Sending (one message a command)
	// ================================================

	public void SendEndTurn(eParty party, bool newTurn, int[] ctfCapturedTurns)
	{
		Send("end " + (int)party + " " + B(newTurn) + " " + Ints(ctfCapturedTurns));
	}

	public void SendCommandMove(Unit u, Vector3[] pathCube) { Send("move " + U(u) + " " + Path(pathCube)); }
	public void SendFinishMove(Unit u, Vector3 posCube, float yaw) { Send("fmove " + U(u) + " " + V(posCube) + " " + F(yaw)); }

	public void SendCommandUndoMove(Unit u, Vector3 posCube, float dir, int moveRange)
	{
		Send("undo " + U(u) + " " + V(posCube) + " " + F(dir) + " " + moveRange);
	}

	public void SendCommandAttack(Unit attacker, Unit defender) { Send("attack " + U(attacker) + " " + U(defender)); }
	public void SendFinishAttack(Unit u) { Send("fattack " + U(u)); }
	public void SendCommandHeal(Unit healer, Unit target) { Send("heal " + U(healer) + " " + U(target)); }
	public void SendFinishHeal(Unit u) { Send("fheal " + U(u)); }

	public void SendCastScroll(Unit caster, int casterCastCount, eParty party, int scrollId, Unit target, Vector3 cubePos, int rseed, int summonedUID)
	{
		Send("cast " + U(caster) + " " + casterCastCount + " " + (int)party + " " + scrollId + " " + U(target) + " " + V(cubePos) + " " + rseed + " " + summonedUID);
	}

	public void SendHealHP(Unit u, float hp, bool resolveDeath) { Send("hp " + U(u) + " " + F(hp) + " " + B(resolveDeath)); }

	public void SendJoin(Unit target, Unit joined, int count, int maxCount, float hp, float maxHP)
	{
		Send("join " + U(target) + " " + U(joined) + " " + count + " " + maxCount + " " + F(hp) + " " + F(maxHP));
	}

	public void SendHitHP(Unit target, Unit attacker, Unit shooter, float dmg, float hp)
	{
		Send("hit " + U(target) + " " + U(attacker) + " " + U(shooter) + " " + F(dmg) + " " + F(hp));
	}

	public void SendAddScroll(Unit u, int id, int turns, int param1, eParty party)
	{
		Send("addscroll " + U(u) + " " + id + " " + turns + " " + param1 + " " + (int)party);
	}

	/// <summary>Posts one message of the local seat to the match; messages reach the server in the order sent.</summary>
	void Send(string message)
	{
		string path = "/match/" + Uri.EscapeDataString(matchId) + "/" + localPlayerNum;
		sending = sending.ContinueWith(t => MultiplayerWWW.Request(HttpMethod.Post, path, message, CancellationToken.None)).Unwrap();
	}

	static string U(Unit u) { return u ? u.GetMultiUID().ToString(CultureInfo.InvariantCulture) : "0"; }
	static string B(bool b) { return b ? "1" : "0"; }
	static string F(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }
	static string V(Vector3 v) { return F(v.x) + "," + F(v.y) + "," + F(v.z); }

	static string Path(Vector3[] path)
	{
		if (path == null || path.Length == 0)
			return "-";
		string[] s = new string[path.Length];
		for (int i = 0; i < path.Length; i++)
			s[i] = V(path[i]);
		return string.Join(";", s);
	}

	static string Ints(int[] a)
	{
		if (a == null || a.Length == 0)
			return "-";
		string[] s = new string[a.Length];
		for (int i = 0; i < a.Length; i++)
			s[i] = a[i].ToString(CultureInfo.InvariantCulture);
		return string.Join(",", s);
	}

	// ================================================
	//   Receiving
	// ================================================

	/// <summary>Follows the poll of the other seats' messages; a new one starts when the last has answered.</summary>
	void Receive()
	{
		if (poll == null)
		{
			pollWatch.Restart();
			poll = MultiplayerWWW.Request(HttpMethod.Get, "/match/" + Uri.EscapeDataString(matchId) + "?seat=" + localPlayerNum + "&from=" + nextMessage, null, cancel.Token);
		}
		if (!poll.IsCompleted)
		{
			try { poll.Wait(MultiplayerWWW.frameWaitMs); } catch (Exception) { }
			if (!poll.IsCompleted)
				return;
		}
		Task<string> done = poll;
		poll = null;
		if (done.Status != TaskStatus.RanToCompletion)
			return;
		ownRTT = Mathf.Max(1, (int)pollWatch.ElapsedMilliseconds);
		string[] lines = done.Result.Split('\n');
		for (int i = 1; i < lines.Length; i++)
		{
			int tab = lines[i].IndexOf('\t');
			if (tab > 0)
				inbox.Enqueue(new KeyValuePair<int, string>(int.Parse(lines[i].Substring(0, tab), CultureInfo.InvariantCulture), lines[i].Substring(tab + 1)));
		}
		if (lines[0].StartsWith("next "))
			nextMessage = int.Parse(lines[0].Substring(5), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Replays the received messages in order; a battle command waits until there is a battle and
	/// it is not busy with the one before.
	/// </summary>
	void Dispatch()
	{
		while (inbox.Count > 0)
		{
			KeyValuePair<int, string> m = inbox.Peek();
			string kind = m.Value.Split(' ')[0];
			bool seatMessage = kind == "hello" || kind == "rtt" || kind == "leave" || kind == "pause";
			if (!seatMessage && (!FightManager.instance || FightManager.Busy()))
				return;
			inbox.Dequeue();
			Apply(m.Key, m.Value.Split(' '));
		}
	}

	void Apply(int seat, string[] a)
	{
		FightManager fm = FightManager.instance;
		Unit u;
		switch (a[0])
		{
			case "hello": joinedSeats.Add(seat); break;
			case "rtt": seatRTT[seat] = I(a[1]); break;
			case "leave": OnSeatLeft(seat); break;
			case "pause":
				MultiplayerPlayer current = FindPlayerByParty(MultiplayerMission.GetCurrentTurnPlayerParty());
				if (current != null && current.networkNum == seat && IsHost())
				{
					MultiplayerMission.AllowEndOfOtherSeatTurn();
					FightManager.EndPausedPlayerTurn();
				}
				break;
			case "end": fm.OnRemoteEndTurn((eParty)I(a[1]), a[2] == "1", IntArray(a[3])); break;
			case "move": fm.OnRemoteCommandMove(ToUnit(a[1]), ToPath(a[2])); break;
			case "fmove": fm.OnRemoteFinishMove(ToUnit(a[1]), ToV(a[2]), ToF(a[3])); break;
			case "undo": fm.OnRemoteCommandUndoMove(ToUnit(a[1]), ToV(a[2]), ToF(a[3]), I(a[4])); break;
			case "attack": fm.OnRemoteCommandAttack(ToUnit(a[1]), ToUnit(a[2])); break;
			case "fattack": fm.OnRemoteFinishAttack(ToUnit(a[1])); break;
			case "heal": fm.OnRemoteCommandHeal(ToUnit(a[1]), ToUnit(a[2])); break;
			case "fheal": fm.OnRemoteFinishHeal(ToUnit(a[1])); break;
			case "cast":
				ScrollManager sm = ScrollManager.GetInstance();
				if (sm)
					sm.OnRemoteCastScroll(ToUnit(a[1]), I(a[2]), (eParty)I(a[3]), I(a[4]), ToUnit(a[5]), ToV(a[6]), I(a[7]), I(a[8]));
				break;
			case "hp":
				u = ToUnit(a[1]);
				if (u) u.OnRemoteHealHP(ToF(a[2]), a[3] == "1");
				break;
			case "join":
				u = ToUnit(a[1]);
				Unit joined = ToUnit(a[2]);
				if (u && joined) u.OnRemoteJoin(joined, I(a[3]), I(a[4]), ToF(a[5]), ToF(a[6]));
				break;
			case "hit":
				u = ToUnit(a[1]);
				if (u) u.OnRemoteHitHP(ToUnit(a[2]), ToUnit(a[3]), ToF(a[4]), ToF(a[5]));
				break;
			case "addscroll":
				u = ToUnit(a[1]);
				if (u) u.OnRemoteAddScroll(I(a[2]), I(a[3]), I(a[4]), (eParty)I(a[5]));
				break;
			default: Debug.LogError("MultiplayerGame: unknown message " + a[0]); break;
		}
	}

	/// <summary>A seat left: its units go, the host role may pass on, and its turn is ended by the host.</summary>
	void OnSeatLeft(int seat)
	{
		int idx = players.IndexOf(FindPlayerByNum(seat));
		if (idx < 0)
			return;
		int hostBefore = HostNum();
		eParty party = players[idx].party;
		bool wasTurn = MultiplayerMission.GetCurrentTurnPlayerParty() == party;
		players[idx] = null;
		UnitManager.RemoveUnitsOfRemovedMultiplayerParty(party);
		if (hostBefore == seat && IsHost())
			Player.OnMultiplayerHostMigrated();
		if (wasTurn && IsHost() && started && !ended)
		{
			MultiplayerMission.AllowEndOfOtherSeatTurn();
			FightManager.EndDisconnectedPlayerTurn();
		}
		MultiplayerMission.CheckGameEnd();
	}

	static int I(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
	static float ToF(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static Unit ToUnit(string s) { int uid = I(s); return uid == 0 ? null : UnitManager.GetUnitByMultiUID(uid); }

	static Vector3 ToV(string s)
	{
		string[] c = s.Split(',');
		return new Vector3(ToF(c[0]), ToF(c[1]), ToF(c[2]));
	}

	static Vector3[] ToPath(string s)
	{
		if (s == "-")
			return null;
		string[] p = s.Split(';');
		Vector3[] path = new Vector3[p.Length];
		for (int i = 0; i < p.Length; i++)
			path[i] = ToV(p[i]);
		return path;
	}

	static int[] IntArray(string s)
	{
		if (s == "-")
			return new int[0];
		string[] p = s.Split(',');
		int[] a = new int[p.Length];
		for (int i = 0; i < p.Length; i++)
			a[i] = I(p[i]);
		return a;
	}
}
