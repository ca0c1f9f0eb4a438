using UnityEngine;
using System;

/// <summary>
/// The mission being played: its turn, the party whose turn it is, the step its scripts count
/// (MissionLogic's conditions and actions) and its own stock of scrolls, which goes below zero as
/// the player's scrolls are used and is merged into the player's stock at victory. The state lives
/// on a Mission object of the mission's scene (made on first use when the scene has none), so a
/// newly loaded mission starts at turn 0 with an empty stock.
/// </summary>
[System.Serializable]
public class Mission : MonoBehaviour
{
	[System.NonSerialized] int turnNum = 0;
	[System.NonSerialized] eParty turnParty = eParty.player;
	[System.NonSerialized] int stepNum = 0;
	[System.NonSerialized] Scrolls scrolls = new Scrolls();

	[System.NonSerialized] static Mission current;

	static Mission Current
	{
		get
		{
			if (!current)
			{
				GameObject go = new GameObject("Mission");
				current = (Mission)go.AddComponent(typeof(Mission));
			}
			return current;
		}
	}

	public virtual void Awake()
	{
		if (!current)
			current = this;
	}

	/// <summary>
	/// 0 until the first turn starts, then 1, 2 …
	/// </summary>
	public static int turn
	{
		get { return Current.turnNum; }
		set { Current.turnNum = value; }
	}

	public static eParty turnOfParty
	{
		get { return Current.turnParty; }
		set { Current.turnParty = value; }
	}

	public static int step
	{
		get { return Current.stepNum; }
		set { Current.stepNum = value; }
	}

	/// <summary>
	/// A new round: the turn number goes up, the player's party (in multiplayer the party of the
	/// player whose turn it is) moves, and the mission's scripts take a step (MissionLogic).
	/// </summary>
	public static void StartTurn()
	{
		turn = turn + 1;
		turnOfParty = MultiplayerGame.instance ? MultiplayerMission.GetCurrentTurnPlayerParty() : Party.GetLocalPlayerParty();
		MissionLogic.StepAll();
	}

	public static void SetTurnOfAIParty(eParty party)
	{
		turnOfParty = party;
	}

	/// <summary>
	/// The mission's scripts stop: every MissionLogic node of the scene is deactivated.
	/// </summary>
	public static void StopLogic()
	{
		foreach (MissionLogic node in (MissionLogic[])FindObjectsOfType(typeof(MissionLogic)))
			node.gameObject.SendMessage("DeactiveNode", SendMessageOptions.DontRequireReceiver);
	}

	public static void AddScroll(eScroll id, int amount)
	{
		Current.scrolls.AddScroll(id, amount);
	}

	public static Scrolls GetScrolls()
	{
		return Current.scrolls;
	}

	/// <summary>
	/// Null when the mission's stock is empty.
	/// </summary>
	public static ScrollData[] GetScrollsArray(bool includeNotAvailable)
	{
		return Current.scrolls.GetScrollsArray(includeNotAvailable);
	}
}
