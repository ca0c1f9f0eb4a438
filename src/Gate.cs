using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gate: a Unit (its unit) that opens for its own side. During the turn of a party that is
/// not its enemy the gate is open (Unit.HideGate: no obstacle, units pass through it); during the
/// turn of an enemy party it is closed (Unit.ShowGate) and can be attacked. FightManager starts
/// it with the first turn's party; after that it follows Mission.turnOfParty.
/// </summary>
[System.Serializable]
public class Gate : MonoBehaviour
{
	[System.NonSerialized]
	public static List<Gate> gates;             // null until the first gate wakes

	public Unit unit;                           // this object's Unit when unset

	[System.NonSerialized]
	static bool started;
	bool applied;
	eParty appliedParty;

	public virtual void Awake()
	{
		if (!unit)
			unit = (Unit)GetComponent(typeof(Unit));
		if (gates == null)
			gates = new List<Gate>();
		// The first gate of a new scene waits for that scene's first turn.
		if (gates.Count == 0)
			started = false;
		gates.Add(this);
	}

	public virtual void OnDestroy()
	{
		if (gates != null)
			gates.Remove(this);
	}

	public virtual void Update()
	{
		if (started && (!applied || appliedParty != Mission.turnOfParty))
			Apply(Mission.turnOfParty);
	}

	public static void StartTurn(eParty party)
	{
		started = true;
		if (gates == null)
			return;
		foreach (Gate gate in gates)
			if (gate)
				gate.Apply(party);
	}

	public static int GetMaxGateCount()
	{
		return gates == null ? 0 : gates.Count;
	}

	void Apply(eParty party)
	{
		applied = true;
		appliedParty = party;
		if (!unit || !unit.IsAlive())
			return;
		if (Party.AreEnemies((int)party, (int)unit.party))
			unit.ShowGate();
		else
			unit.HideGate();
	}
}
