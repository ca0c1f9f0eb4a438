/*
 * Keeps a static registry of Unit components in a growable array and answers game queries over it.
 * The queries cover lookups by mission group, party, position, name or upgrade, counts and range
 * searches, plus bulk changes such as party switches, scroll grants and view ranges. Register
 * fills the first empty slot or grows the array by eight, and Awake resets it. The loops skip
 * empty or destroyed slots through Unity's object truth test. Most list results are gathered in a
 * scratch buffer sized to the registry, then trimmed, with null returned instead of an empty
 * array. EndTurn steps scrolls and starts each unit's turn, while Update pushes the body-display
 * option to every unit.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitManager : MonoBehaviour
{
	[NonSerialized]
	public static Unit[] units;

	/// <summary>
	/// Last applied value of the unit-body option. Starting at true means the first Update pushes a
	/// change only if the option reads false.
	/// </summary>
	private bool lastBodies = true;

	public virtual void Awake()
	{
		// Drops every earlier registration; Register recreates the array lazily, so units that
		// registered before this Awake are no longer listed.
		units = null;
	}

	public static bool SetImmuneToMagicOfGroupId(int missionId, bool immuneToMagic)
	{
		bool result = false;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId && unit.immuneToMagic != immuneToMagic)
			{
				result = true;
				unit.immuneToMagic = immuneToMagic;
			}
		}
		return result;
	}

	public static bool SetAIsettingToGroupId(int missionId, eAIType type)
	{
		bool result = false;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId && unit.AIsetting != type)
			{
				result = true;
				unit.SetAIsetting(type);
			}
		}
		return result;
	}

	public static void Register(Unit unit)
	{
		if (units == null)
		{
			units = new Unit[8];
		}
		for (int slot = 0; slot < units.Length; slot++)
		{
			if (units[slot] == null)
			{
				units[slot] = unit;
				return;
			}
		}
		Unit[] oldUnits = units;
		units = new Unit[oldUnits.Length + 8];
		int i;
		for (i = 0; i < oldUnits.Length; i++)
		{
			units[i] = oldUnits[i];
		}
		units[i] = unit;
	}

	public static Unit[] GetAllUnits()
	{
		return units;
	}

	public static Unit GetUnitAt(Vector3 pos)
	{
		if (units == null)
		{
			return null;
		}
		// Sets z so that x + y + z = 0 before comparing with unit positions; for example, (2, -1,
		// 5) becomes (2, -1, -1). A unit matches when its squared offset is below 1 and it is an
		// obstacle.
		pos.z = -pos.x - pos.y;
		foreach (Unit unit in units)
		{
			if (unit && !(Vector3.SqrMagnitude(unit.pos - pos) >= 1f) && unit.IsObstacle())
			{
				return unit;
			}
		}
		return null;
	}

	public static Unit GetUnitByMultiUID(int uid)
	{
		if (units == null)
		{
			return null;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.GetMultiUID() == uid)
			{
				return unit;
			}
		}
		return null;
	}

	public static void UpdateVisibility()
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive())
			{
				if (Party.IsPlayerParty(unit) || unit.party == eParty.friend || unit.party == eParty.rage)
				{
					unit.SetVisible(true);
				}
				if (unit.party == eParty.enemy)
				{
					unit.SetVisible(false);
					foreach (Unit observer in units)
					{
						if (observer && observer.IsAlive() && (Party.IsPlayerParty(observer) || observer.party == eParty.friend) && Map.Distance(unit.pos, observer.pos) < 8)
						{
							unit.SetVisible(true);
							break;
						}
					}
				}
			}
		}
	}

	public static void AddScrollToGroupId(eScroll scrollId, int duration, int missionId)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId)
			{
				unit.AddScroll((int)scrollId, duration);
			}
		}
	}

	/// <summary>
	/// Unlike the group variant, this passes param1 through to AddScroll.
	/// </summary>
	public static void AddScrollToParty(eScroll scrollId, int duration, eParty party, int param1)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party)
			{
				unit.AddScroll((int)scrollId, duration, param1);
			}
		}
	}

	public static void GroupSetViewRange(int missionId, int viewRange)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId)
			{
				unit.SetViewRange(viewRange);
			}
		}
	}

	public static void GroupExtendViewRange(eParty party, int missionId)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party && unit.missionID == missionId)
			{
				// Extending means a fixed view range of 99, the same value that ExtendViewRange
				// and ExtendViewRangeExceptID use.
				unit.SetViewRange(99);
			}
		}
	}

	public static void ExtendViewRange(eParty party)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party)
			{
				unit.SetViewRange(99);
			}
		}
	}

	public static void ExtendViewRangeExceptID(eParty party, int ignoreID)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party && unit.missionID != ignoreID)
			{
				unit.SetViewRange(99);
			}
		}
	}

	public static bool IsGroupIdEliminated(int missionId)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId && unit.party == eParty.enemy)
			{
				return false;
			}
		}
		return true;
	}

	public static Unit GetUnitByID(int id)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == id)
			{
				return unit;
			}
		}
		return null;
	}

	public static Unit GetUnitByUpgrade(eUpgrade upgrade)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.upgrade == upgrade)
			{
				return unit;
			}
		}
		return null;
	}

	public static void ProvokeCreatureGroup(int missionId)
	{
		// Only ids of -2 and lower name provokable creature groups; -1 and above return at once
		// without touching the camera.
		if (missionId >= -1)
		{
			return;
		}
		foreach (Unit unit in units)
		{
			// Only unprovoked creatures switch to aggressive; other parties in the same group are
			// left alone.
			if (unit && unit.IsAlive() && unit.party == eParty.creatureUnprovoked && unit.missionID == missionId)
			{
				unit.SetParty(eParty.creatureAggressive);
			}
		}
		// The boundaries are recomputed once after the loop, covering all the party changes.
		CameraMove.UpdateBoundaries();
	}

	public static void HealParty(eParty party)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party)
			{
				// Heals each unit by its own GetMaxHeal amount, passing false as the second
				// argument.
				unit.Heal(unit.GetMaxHeal(), false);
			}
		}
	}

	public static void ChangePartyOfGroup(int missionId, eParty pTo)
	{
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId)
			{
				unit.SetParty(pTo);
			}
		}
		CameraMove.UpdateBoundaries();
	}

	public static void ChangeParty(eParty pFrom, eParty pTo)
	{
		foreach (Unit unit in units)
		{
			// Unlike ChangePartyOfGroup, this skips simple units.
			if (unit && unit.IsAlive() && !unit.simple && unit.party == pFrom)
			{
				unit.SetParty(pTo);
			}
		}
		CameraMove.UpdateBoundaries();
	}

	public static bool IsEnemyArmedUnitAround(Unit movingUnit, Vector3 pos, eParty party)
	{
		if (!MUI_data.Get(eCheck.zoneOfControl))
		{
			return false;
		}
		if (MultiplayerGame.instance)
		{
			return false;
		}
		if (movingUnit.uIdentifier == eUnitIdentifier.WyvernBoss)
		{
			return false;
		}
		pos.z = -pos.x - pos.y;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && unit.ControlFieldsAround() && Party.AreEnemies((int)party, (int)unit.party) && unit.party != eParty.creatureUnprovoked && party != eParty.creatureAggressive)
			{
				if (unit.party == eParty.delayed)
				{
					continue;
				}
				// Map distances are integers here, so only 0 and 1 block; a distance of 2 does
				// not.
				if (Map.Distance(pos, unit.pos) < 2)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static Unit[] GetUnitsInRange(Vector3 pos, int rangeMin, int range, eParty party, bool visibleOnly, bool enemy, Unit attacker)
	{
		pos.z = -pos.x - pos.y;
		// Scratch buffer sized to the registry so it can hold every match; it is trimmed into
		// result at the end.
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && ((enemy && Party.AreEnemies((int)party, (int)unit.party)) || (!enemy && unit.party == party)))
			{
				int distance = Map.Distance(pos, unit.pos);
				if (distance >= rangeMin && distance <= range)
				{
					if (visibleOnly && !Map.IsVisible(pos, unit.pos, true))
					{
						continue;
					}
					if (attacker != null && !attacker.CanAttackTargetFilter(unit))
					{
						continue;
					}
					// Units standing on a force-field cell cannot be picked.
					if (Map.Get(unit.pos) == eMapObject.forceField)
					{
						continue;
					}
					found[count] = unit;
					count++;
				}
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static bool IsAnyUnitInRange(Vector3 pos, int rangeMin, int range, eParty party, bool visibleOnly, bool enemy)
	{
		pos.z = -pos.x - pos.y;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && ((enemy && Party.AreEnemies((int)party, (int)unit.party)) || (!enemy && unit.party == party)))
			{
				int distance = Map.Distance(pos, unit.pos);
				if (distance >= rangeMin && distance <= range && (!visibleOnly || Map.IsVisible(pos, unit.pos)))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool IsAnyFriendlyUnitAtObjectRange(GameObject go, int range)
	{
		Vector3 position = go.transform.position;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && (Party.IsLocalPlayerParty(unit) || Party.IsFriendOfLocalPlayerParty(unit.party)) && !((unit.transform.position - position).magnitude >= 5 * (range + 1)))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsAnyUnitAtObjectRange(GameObject go, int range, eParty party)
	{
		Vector3 position = go.transform.position;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && unit.party == party && !((unit.transform.position - position).magnitude >= 5 * (range + 1)))
			{
				return true;
			}
		}
		return false;
	}

	public static Unit[] GetUnitsForHealing(Vector3 pos, int range, Unit healer)
	{
		pos.z = -pos.x - pos.y;
		Unit[] found = new Unit[units.Length];
		int count;
		if (healer.HasStance())
		{
			found = new Unit[1];
			found[0] = healer;
			return found;
		}
		count = 0;
		foreach (Unit unit in units)
		{
			// A candidate either shares the healer's party, or is a non-enemy allowed by the
			// mission's ally-healing rule and not flagged preventHealingWhenNeutral. It also needs
			// missing health, unless the healer's attack scroll is positive or neutral or is the
			// dispel scroll.
			if (unit && unit.IsObstacle() && unit.gameObject.activeSelf && (healer.party == unit.party || (MissionRules.CanHealAllies() && !Party.AreEnemies((int)healer.party, (int)unit.party) && !unit.preventHealingWhenNeutral)) && (unit.GetMaxHeal() > 0 || (healer.GetAttackScrollParam() != null && healer.GetAttackScrollParam().IsPositiveOrNeutral() || healer.attackScroll == eScroll.arandur_dispel)))
			{
				int distance = Map.Distance(pos, unit.pos);
				// The spirit teleport scroll ignores range; every other case needs a distance
				// within range.
				if ((distance <= range || healer.attackScroll == eScroll.spiritTeleport) && (healer == null || healer.CanAttackTargetFilter(unit)))
				{
					found[count] = unit;
					count++;
				}
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static Vector3[] GetUnitsPos(eParty party, bool enemy, Vector3 pos, int range, bool hero, bool woundedOnly, bool armed, eScroll scrollID)
	{
		Vector3[] positions = new Vector3[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			// Enemy targeting also skips magic-immune units; simple units and non-obstacles are
			// never returned.
			if (!unit || !unit.IsObstacle() || unit.simple || (!(enemy && Party.AreEnemies((int)party, (int)unit.party)) && (enemy || unit.party != party)) || (unit.hero && !hero) || (unit.immuneToMagic && enemy) || (woundedOnly && unit.GetMaxHeal() <= 0) || (armed && unit.attack <= 0) || unit.HasScroll(scrollID))
			{
				continue;
			}
			if (unit.untargetableByScrolls && scrollID != eScroll.none && enemy)
			{
				continue;
			}
			// Multiplayer-only exclusions: friendly scroll-made stone or lava golems (matched by
			// prefab path), frozen or rooted enemies, units holding a scroll of the same group,
			// and heroes outside Royale games for fire rain, freeze, petrify and storm.
			if (MultiplayerGame.instance)
			{
				if (unit.GetCreatedBy() == eUnitCreateType.scroll && !enemy && (ScrollsParam.Get(eScroll.golem_stone).Prefab().GetComponent<Unit>().prefabPath == unit.prefabPath || ScrollsParam.Get(eScroll.golem_lava).Prefab().GetComponent<Unit>().prefabPath == unit.prefabPath))
				{
					continue;
				}
				if (unit.IsFrozenOrRooted() && enemy)
				{
					continue;
				}
				if (unit.HasScrollFromGroup(scrollID))
				{
					continue;
				}
				if (unit.hero && MultiplayerGame.instance.GetGameConfig().gameType != eMultiGameType.Royale && (scrollID == eScroll.fireRain || scrollID == eScroll.freeze || scrollID == eScroll.petrify || scrollID == eScroll.storm))
				{
					continue;
				}
			}
			if (Map.Distance(unit.pos, pos) <= range)
			{
				positions[count] = unit.pos;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Vector3[] result = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = positions[i];
		}
		return result;
	}

	public static Unit FindNearestUnitForCivil(Vector3 pos, eParty party)
	{
		Unit result = null;
		int bestDistance = -1;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && Party.AreEnemies((int)party, (int)unit.party))
			{
				int distance = Map.Distance(pos, unit.GetPos());
				if (bestDistance == -1 || bestDistance > distance)
				{
					result = unit;
					bestDistance = distance;
				}
			}
		}
		return result;
	}

	public static Unit FindNearestUnit(Vector3 pos, eUnitType type, eParty party, bool enemy, bool flying)
	{
		// Labels are filled for pos first; the loop then reads them to keep the unit on the cell
		// with the lowest positive label.
		Map.FillLabelsNoUnits(pos, type, flying);
		Unit result = null;
		// Starting bound: a unit whose label is 32000 or more, or 0 or less, is never chosen.
		int bestDistance = 32000;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsObstacle() && Map.GetLabel(unit.pos) < bestDistance && Map.GetLabel(unit.pos) > 0 && ((enemy && Party.AreEnemies((int)party, (int)unit.party)) || (!enemy && unit.party == party)))
			{
				result = unit;
				bestDistance = Map.GetLabel(unit.pos);
			}
		}
		return result;
	}

	public static Unit[] GetUnitsByMissionId(int missionId)
	{
		if (units == null)
		{
			return null;
		}
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.missionID == missionId)
			{
				found[count] = unit;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static Unit[] GetUnitsByUnitName(string unitName)
	{
		if (units == null)
		{
			return null;
		}
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.uName == unitName)
			{
				found[count] = unit;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static Unit[] GetUnits(eParty party)
	{
		return GetUnits(party, true, true);
	}

	public static Unit[] GetUnits(eParty party, bool inclSimple, bool inclInanimate)
	{
		if (units == null)
		{
			return null;
		}
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (!unit || unit.party != party || (!inclSimple && unit.simple) || (!inclInanimate && unit.inanimate) || !unit.IsAlive())
			{
				continue;
			}
			found[count] = unit;
			count++;
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static Unit[] GetUnits(eParty[] parties)
	{
		return GetUnits(parties, true, true);
	}

	public static Unit[] GetUnits(eParty[] parties, bool inclSimple, bool inclInanimate)
	{
		if (units == null)
		{
			return null;
		}
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && Party.IsInParty(unit, parties) && (inclSimple || !unit.simple) && (inclInanimate || !unit.inanimate) && unit.IsAlive())
			{
				found[count] = unit;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static Unit GetFirstAliveUnit(eParty party)
	{
		if (units == null)
		{
			return null;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.party == party && unit.IsAlive())
			{
				return unit;
			}
		}
		return null;
	}

	public static Unit GetFirstAliveUnit(eParty[] parties)
	{
		if (units == null)
		{
			return null;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && Party.IsInParty(unit, parties))
			{
				return unit;
			}
		}
		return null;
	}

	public static int CountUnits(eParty party)
	{
		return CountUnits(party, false, false);
	}

	public static int CountUnits(eParty party, bool inclSimple, bool inclInanimate)
	{
		if (units == null)
		{
			return 0;
		}
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.party == party && (inclSimple || !unit.simple) && (inclInanimate || !unit.inanimate) && unit.IsAlive())
			{
				count++;
			}
		}
		return count;
	}

	public static int CountUnits(eParty[] parties)
	{
		return CountUnits(parties, false, false);
	}

	public static int CountUnits(eParty[] parties, bool inclSimple, bool inclInanimate)
	{
		if (units == null)
		{
			return 0;
		}
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && (inclSimple || !unit.simple) && (inclInanimate || !unit.inanimate) && Party.IsInParty(unit, parties))
			{
				count++;
			}
		}
		return count;
	}

	public static int CountAllUnits()
	{
		if (units == null)
		{
			return 0;
		}
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && !unit.simple)
			{
				count++;
			}
		}
		return count;
	}

	public static int CountUnits(string unitName, eParty party)
	{
		if (units == null)
		{
			return 0;
		}
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party && unit.uName == unitName)
			{
				count++;
			}
		}
		return count;
	}

	public static int CountUnits(GameObject prefab1, GameObject prefab2, eParty party)
	{
		if (units == null)
		{
			return 0;
		}
		int count = 0;
		Unit prefabUnit1 = prefab1.GetComponent<Unit>();
		// prefab2 is optional; when it is null, only prefab1 matches. Units match by prefabPath,
		// not by object identity.
		Unit prefabUnit2 = ((prefab2 == null) ? null : ((Unit)prefab2.GetComponent(typeof(Unit))));
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive() && unit.party == party && (unit.prefabPath == prefabUnit1.prefabPath || (prefab2 && unit.prefabPath == prefabUnit2.prefabPath)))
			{
				count++;
			}
		}
		return count;
	}

	public static Unit[] GetActiveUnits(eParty party)
	{
		Unit[] found = new Unit[units.Length];
		int count = 0;
		foreach (Unit unit in units)
		{
			if (unit && unit.party == party && unit.IsObstacle() && unit.CanDoSomething())
			{
				found[count] = unit;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Unit[] result = new Unit[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = found[i];
		}
		return result;
	}

	public static void EndTurn(bool newTurn)
	{
		// Scroll effects are stepped before NewTurn runs on each alive unit. StepScrollsTurn
		// handles a null registry itself.
		StepScrollsTurn();
		if (units == null)
		{
			return;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive())
			{
				unit.NewTurn(newTurn);
			}
		}
	}

	public static void StepScrollsTurn()
	{
		if (units == null)
		{
			return;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.IsAlive())
			{
				unit.StepScrollsTurn();
			}
		}
	}

	public virtual void Update()
	{
		// Polls the option every frame and pushes it only on change. Dead units are updated too,
		// because IsAlive is not checked.
		if (lastBodies != MUI_data.Get(eCheck.unitBody))
		{
			lastBodies = MUI_data.Get(eCheck.unitBody);
			if (units != null)
			{
				foreach (Unit unit in units)
				{
					if (unit)
					{
						unit.ShowBodies(lastBodies);
					}
				}
			}
		}
	}

	public static void RemoveUnitsOfRemovedMultiplayerParty(eParty party)
	{
		// This local shadows the static registry. The loop walks the fresh array from GetUnits, so
		// Remove calls do not disturb the iteration, and simple units stay.
		Unit[] units = GetUnits(party);
		if (units != null)
		{
			foreach (Unit unit in units)
			{
				if (!unit.simple)
				{
					unit.Remove();
				}
			}
		}
	}

	public static Unit GetFirstUnitWithUpgrade(eUpgrade upgrade, eParty party)
	{
		if (units == null)
		{
			return null;
		}
		foreach (Unit unit in units)
		{
			if (unit && unit.party == party && unit.IsAlive() && unit.upgrade == upgrade)
			{
				return unit;
			}
		}
		return null;
	}

	public static Vector3[] LatePosFilter(Func<Vector3, bool> condition, Vector3[] unitArray)
	{
		if (unitArray == null || unitArray.Length == 0)
		{
			return null;
		}
		if (condition == null)
		{
			return unitArray;
		}
		Vector3[] kept = new Vector3[units.Length];
		int count = 0;
		foreach (Vector3 position in unitArray)
		{
			// Keeps only the positions for which the condition returns true.
			if (condition(position))
			{
				kept[count] = position;
				count++;
			}
		}
		if (count < 1)
		{
			return null;
		}
		Vector3[] result = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			result[i] = kept[i];
		}
		return result;
	}
}
