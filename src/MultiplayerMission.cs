using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multiplayer side of a mission: whose turn it is (the seats in the order of the match, a new
/// round when it comes back to the first), the units' match-wide ids, the scroll limit, the hidden
/// start, the turn time and the end of the match. State of the current match; MultiplayerGame
/// resets it.
/// </summary>
public static class MultiplayerMission
{
	static eParty[] turnOrder;
	static int turnIdx;
	static bool endOfOtherSeatTurn;
	static int usedScrollsCount;
	static int[] ctfCapturedTurns;
	static int sceneUIDCount;
	static int seatUIDCount;
	static float turnStartTime;
	static bool turnTimeOutSent;
	static readonly List<Unit> hiddenByStart = new List<Unit>();

	/// <summary>Seat-made units get ids from (networkNum + 1) * SeatUIDBlock on; scene units count from 1.</summary>
	public const int SeatUIDBlock = 100000;

	public static void Reset()
	{
		turnOrder = null;
		turnIdx = 0;
		endOfOtherSeatTurn = false;
		usedScrollsCount = 0;
		ctfCapturedTurns = null;
		sceneUIDCount = 0;
		seatUIDCount = 0;
		turnStartTime = 0f;
		turnTimeOutSent = false;
		hiddenByStart.Clear();
	}

	static MultiplayerGame Game { get { return MultiplayerGame.instance; } }

	// The seats' parties in the order of the match; a seat that left keeps its place and is skipped.
	static eParty[] Order()
	{
		if (turnOrder == null && Game)
		{
			List<eParty> order = new List<eParty>();
			IList<MultiplayerPlayer> players = (IList<MultiplayerPlayer>)Game.GetAllPlayersOnStart() ?? Game.GetPlayers();
			foreach (MultiplayerPlayer p in players)
				if (p != null)
					order.Add(p.party);
			if (Game.GetAllPlayersOnStart() == null)
				return order.ToArray();
			turnOrder = order.ToArray();
		}
		return turnOrder ?? new eParty[0];
	}

	static bool InMatch(eParty party)
	{
		return Game && Game.FindPlayerByParty(party) != null;
	}

	// ================================================
	//   Turns
	// ================================================

	public static eParty GetCurrentTurnPlayerParty()
	{
		eParty[] order = Order();
		return order.Length > 0 ? order[Mathf.Min(turnIdx, order.Length - 1)] : eParty.netPlayer1;
	}

	public static bool IsCurrentTurnOfLocalPlayer()
	{
		if (!Game || !Game.IsGameStarted() || Game.IsLocalPlayerVictoryDefeatOrDraw())
			return false;
		MultiplayerPlayer local = Game.GetLocalPlayer();
		return local != null && local.party == GetCurrentTurnPlayerParty();
	}

	/// <summary>A turn starts on this seat, after its own end of turn or at the start of the match.</summary>
	public static void OnStartTurn()
	{
		Mission.turnOfParty = GetCurrentTurnPlayerParty();
		turnStartTime = Time.time;
		turnTimeOutSent = false;
		AssignMissingUnitUIDs();
		UpdateAllUnitsHidden();
	}

	/// <summary>Another seat ended its turn (FightManager.OnRemoteEndTurn): the turn it handed on starts here too.</summary>
	public static void OnRemoteStartTurn(int[] ctfTurns)
	{
		ctfCapturedTurns = ctfTurns;
		OnStartTurn();
	}

	/// <summary>The turn passes to the given seat; the round number is Mission's (StartNewTurn raises it).</summary>
	public static void SetTurnOfPlayer(eParty party, int turn)
	{
		int idx = Array.IndexOf(Order(), party);
		if (idx >= 0)
			turnIdx = idx;
		Mission.turnOfParty = party;
	}

	/// <summary>
	/// Ends the current turn on this seat: less than 0 when it may not (the match is not running, or
	/// the turn is another seat's that this host does not end for it), 1 when the turn passes to
	/// the next seat in a new round, 0 when the round goes on.
	/// </summary>
	public static int EndTurn()
	{
		if (!Game || !Game.IsGameStarted() || Game.IsLocalPlayerVictoryDefeatOrDraw())
			return -1;
		if (!IsCurrentTurnOfLocalPlayer() && !endOfOtherSeatTurn)
			return -1;
		endOfOtherSeatTurn = false;
		eParty[] order = Order();
		if (order.Length == 0)
			return -1;
		int i = turnIdx;
		bool newRound = false;
		do
		{
			i++;
			if (i >= order.Length)
			{
				i = 0;
				newRound = true;
			}
		} while (i != turnIdx && !InMatch(order[i]));
		turnIdx = i;
		return newRound ? 1 : 0;
	}

	/// <summary>The next EndTurn ends the turn of another seat (one that left or paused), for the host.</summary>
	public static void AllowEndOfOtherSeatTurn()
	{
		endOfOtherSeatTurn = true;
	}

	/// <summary>Turns each seat has held the flag in capture-the-flag matches; passed on as received (no such mode here).</summary>
	public static int[] GetCTFCapturedTurns()
	{
		if (ctfCapturedTurns == null)
			ctfCapturedTurns = new int[Order().Length];
		return ctfCapturedTurns;
	}

	/// <summary>With a turn time limit, the local turn ends by itself when its time is up.</summary>
	public static void CheckTurnTime()
	{
		if (!Game || Game.GetGameConfig().turnTimeLimit <= 0f || turnTimeOutSent || !IsCurrentTurnOfLocalPlayer())
			return;
		if (Time.time - turnStartTime >= Game.GetGameConfig().turnTimeLimit)
		{
			turnTimeOutSent = true;
			FightManager.EndTimeOutTurn();
		}
	}

	// ================================================
	//   Commands of other seats (after FightManager/ScrollManager replayed them)
	// ================================================

	public static void OnRemoteCommandMove(Unit u, Vector3[] path) { UpdateUnitHidden(u); }
	public static void OnRemoteCommandUndoMove(Unit u, Vector3 pos) { UpdateUnitHidden(u); }
	public static void OnRemoteCommandAttack(Unit attacker, Unit defender) { UpdateUnitHidden(attacker); }
	public static void OnRemoteCommandHeal(Unit healer, Unit target) { UpdateUnitHidden(healer); }
	public static void OnRemoteCastScroll(Unit caster, Vector3 pos) { UpdateUnitHidden(caster); }

	// ================================================
	//   Units
	// ================================================

	/// <summary>A unit this seat makes in the match (a summon) gets an id of the seat's own block.</summary>
	public static void InitUnitUID(Unit u)
	{
		if (u && Game)
			u.InitMultiUID((Game.LocalPlayerNum() + 1) * SeatUIDBlock + (++seatUIDCount));
	}

	/// <summary>
	/// Units of the scene without an id get one, in an order every seat sees alike (position, then
	/// name), so that an id names the same unit on every seat.
	/// </summary>
	public static void AssignMissingUnitUIDs()
	{
		Unit[] all = UnitManager.GetAllUnits();
		if (all == null)
			return;
		List<Unit> missing = new List<Unit>();
		foreach (Unit u in all)
			if (u && u.GetMultiUID() < 0)
				missing.Add(u);
		missing.Sort((a, b) =>
		{
			Vector3 pa = a.transform.position, pb = b.transform.position;
			int c = Mathf.RoundToInt(pa.x * 100f).CompareTo(Mathf.RoundToInt(pb.x * 100f));
			if (c == 0) c = Mathf.RoundToInt(pa.z * 100f).CompareTo(Mathf.RoundToInt(pb.z * 100f));
			return c != 0 ? c : string.CompareOrdinal(a.name, b.name);
		});
		foreach (Unit u in missing)
			u.InitMultiUID(++sceneUIDCount);
	}

	/// <summary>During the hidden start the enemy seats' units are hidden; after it they show again.</summary>
	public static void UpdateUnitHidden(Unit u)
	{
		if (!u || !Game)
			return;
		MultiplayerPlayer local = Game.GetLocalPlayer();
		bool hide = IsHiddenStartTurn() && local != null && Party.IsNetPlayer(u.party) && Game.ArePartiesEnemies(local.party, u.party);
		if (hide && !u.IsHidden())
		{
			u.SetHidden(true);
			hiddenByStart.Add(u);
		}
		else if (!hide && hiddenByStart.Remove(u))
			u.SetHidden(false);
	}

	static void UpdateAllUnitsHidden()
	{
		Unit[] all = UnitManager.GetAllUnits();
		if (all != null)
			foreach (Unit u in all)
				UpdateUnitHidden(u);
		hiddenByStart.RemoveAll(u => !u);
	}

	public static void OnUnitMoved(Unit u) { UpdateUnitHidden(u); }
	public static void OnUnitKilled(Unit u) { CheckGameEnd(); }

	public static void OnUnitChangedParty(Unit u)
	{
		UpdateUnitHidden(u);
		CheckGameEnd();
	}

	/// <summary>
	/// A seat is out when it has no unit left. The local seat wins when every enemy seat is out,
	/// loses when it is out while an enemy is not, and draws when all are out.
	/// </summary>
	public static void CheckGameEnd()
	{
		if (!Game || !Game.IsGameStarted() || Game.IsLocalPlayerVictoryDefeatOrDraw())
			return;
		MultiplayerPlayer local = Game.GetLocalPlayer();
		if (local == null)
			return;
		bool localOut = UnitManager.CountUnits(local.party) == 0;
		bool enemyLeft = false;
		foreach (MultiplayerPlayer p in Game.GetPlayers())
			if (p != null && p != local && Game.ArePartiesEnemies(local.party, p.party) && UnitManager.CountUnits(p.party) > 0)
				enemyLeft = true;
		if (localOut)
			Game.OnLocalResult(enemyLeft ? -1 : 0);
		else if (!enemyLeft)
			Game.OnLocalResult(1);
	}

	// ================================================
	//   Scrolls
	// ================================================

	public static void IncreseUsedScrollsCount() { usedScrollsCount++; }
	public static bool IsUsingScrollsCountLimit() { return Game && Game.GetGameConfig().scrollsCountLimit > 0; }
	public static int GetScrollsCountLimit() { return Game ? Game.GetGameConfig().scrollsCountLimit : 0; }
	public static bool IsReachedScrollsCountLimit() { return IsUsingScrollsCountLimit() && usedScrollsCount >= GetScrollsCountLimit(); }

	/// <summary>The first round of a Royale match is played hidden: no scrolls, enemy seats unseen.</summary>
	public static bool IsHiddenStartTurn()
	{
		return Game && Game.GetGameConfig().gameType == eMultiGameType.Royale && Mission.turn <= 1;
	}
}
