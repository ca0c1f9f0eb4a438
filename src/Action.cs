/*
 * Turns one configured mission-logic entry into a game effect. An Action pairs an eAction selector
 * with four loosely typed parameters (id, str, go, clip). Execute switches on the selector and
 * routes those parameters into static services such as UnitManager, Mission, Dialogue, CameraMove
 * and Map, or sends Unity messages to go. Many cases read extra parameters from a LogicComplexData
 * component on go (integers, parties, scrolls, objects, strings, AItypes). CheckData runs a
 * parallel switch over a subset of actions and only logs errors when the parameters those cases
 * read are absent or malformed; it changes no state.
 */
using UnityEngine;

[System.Serializable]
public class Action {
	[System.Serializable]
	public enum eAction
	{
		activateNode, 
		showDialog, 
		setStep, 
		defeat,
		victory,
		showDialogVO,
		showDialogAndVictory,
		setUnitNeutral,
		moveUnitTo,
		removeUnit,
		deactivateNode,
		healUnit,
		/// <summary>
		/// none has no case in Execute, so it does nothing, as does any value without a case.
		/// </summary>
		none,
		changeFriendToPlayer,
		changeNeutralToPlayer,
		changeNeutralToFriend,
		changeNeutralToEnemy,
		extendEnemyViewRange,
		look_at_unitId_or_object,
		showMessage,
		spawnUnitAroundUnitID,
		extendEnemyViewRangeExceptUnitID,
		setUnitPlayerTeam,
		changeUnitIDHealthByValue,
		addViewRangeToUnitID,
		setUnitEnemy,
		AddScrollForDurationToUnitID,
		misAA_script,
		misAA_summon,
		applyLaneAItoGroupId,
		setViewRangeOfGroup,
		applyRunnerAItoGroupId,
		activateTeleport,

		changePartyOfIds,
		quick_change_AI_of_Ids,
		WyvernCircleBossScript,
		quick_setImmuneToMagicOfIds,

		healAllUnitsFromParties,
		AddScrollForDurationToParty,

		deactivateAllNodes,
		showDialogIfUnitIdNotInParty,
		changeStepByValue,
		removeScrollsFromUnitId,

		makeUnitIdKillable,
		giveUnitIdMortarPassive,
		deactivateObject,
		activateObject,
		setMultiattackOfUnitId,
		moveUnitTowardsPointForFree,
		IceCircleBossScript,
		ForceKillUnitId,

		UnitIdCastStorm,
		ChangeMissilePrefab,
		DisableRegenerationComponentOfUnitId,
		KillAllGates,

		PlayCutscene,
		RemoveScrollFromParty,
		ThunderPoint,
		UpdateSaveVivricStatus,
		summonUnitsAroundPos,
		triggerNode,
		ShowStepBasedDialog,
		removeMoveRangeOfUnitId,

		TempleOfFlames,
		
		PlayAudio,

		gs_final,

		AddScrollToUnitId,
		forceStanceOnUnitId,
		
		ExtendViewRangeOfParty,

		makeUnitIdUnkillable,
		disableMagicImmunity,
		killUnitId,
		
		changePartyToAnotherParty,
		changeUnitInfo,

		blockableSpawnerManager,

		dwarfFinalReviveDialog,
		humanEndingVictory,
		notifyDwarfMission,

		destroyObject,
	}
	public eAction action;
	/// <summary>
	/// Meaning depends on action: a unit ID for GetUnitByID, a group ID for the group operations,
	/// an absolute step for setStep, a delta for changeStepByValue and ShowStepBasedDialog, a
	/// cutscene id, or the value saved by UpdateSaveVivricStatus.
	/// </summary>
	public int id;
	/// <summary>
	/// Used as a dialog or message key, as text parsed into an integer (health, view range, group
	/// range, multiattack flag, sound effect), or as the pair 'scrollId,scrollDuration'.
	/// </summary>
	public string str;
	/// <summary>
	/// Used as a target that receives Unity messages or is toggled, a prefab to instantiate, a
	/// destination whose position is read, or a holder of a LogicComplexData component with extra
	/// parameters.
	/// </summary>
	public GameObject go;
	public AudioClip clip;
	/// <summary>
	/// Runs the effect for action once. A unit looked up by ID that no longer exists usually makes
	/// the case break early with no effect. Cases that read LogicComplexData without a go check
	/// require go, the component and the indexed array entries to be present; CheckData reports
	/// this for some of those actions.
	/// </summary>
	public virtual void Execute() 
	{ 
		{
			switch (action)
			{
				case eAction.showDialogVO:
				{
					Dialogue.Show(str,clip);
					break;
				}
				case eAction.showDialog:
				{
					Dialogue.Show(str);
					break;
				}
				case eAction.showDialogAndVictory:
				{
					Dialogue.ShowVictory(str);
					break;
				}
				case eAction.activateNode:
				{
					// A missing go skips the node. SendMessage calls ActiveNode on every component
					// of go that defines it.
					if (go)
					{
						go.SendMessage("ActiveNode");
					}
					break;
				}
				case eAction.deactivateNode:
				{
					if (go)
					{
						go.SendMessage("DeactiveNode");
					}
					break;
				}
				case eAction.setStep:
				{
					// Sets the step absolutely, e.g. id 4 makes the step 4 whatever it was,
					// whereas changeStepByValue with id 4 turns step 2 into 6.
					Mission.step = id;
					break;
				}
				case eAction.defeat:
				{
					UI_Victory.Defeat();
					break;
				}
				case eAction.victory:
				{
					// Mission logic is stopped before the victory screen opens; defeat calls
					// UI_Victory.Defeat without stopping logic.
					Mission.StopLogic();
					UI_Victory.Victory();
					break;
				}
				case eAction.setUnitNeutral:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						unit.SetParty(eParty.neutral);
					}
					break;
				}
				case eAction.moveUnitTo:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						// The destination is go's world position. go is not null-checked here;
						// CheckData logs when it is missing.
						unit.MoveTo(go.transform.position);
					}
					break;
				}
				case eAction.removeUnit:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						// Destroys the GameObject directly rather than calling Die as killUnitId
						// does.
						GameObject.Destroy(unit.gameObject);
					}
					break;
				}
				case eAction.healUnit:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						// The amount is GetMaxHeal, so the heal is the unit's full maximum rather
						// than a configured value.
						unit.Heal(unit.GetMaxHeal(),false);
					}
					break;
				}
				case eAction.changeFriendToPlayer:
				{
					// Moves every unit of one party to another in bulk. Only the changes into
					// player or friend, along with setUnitPlayerTeam, setUnitEnemy and
					// changePartyOfIds, refresh CameraMove boundaries afterwards.
					UnitManager.ChangeParty(eParty.friend,eParty.player);
					break;
				}
				case eAction.changeNeutralToPlayer:
				{
					UnitManager.ChangeParty(eParty.neutral,eParty.player);
					CameraMove.UpdateBoundaries();
					break;
				}
				case eAction.changeNeutralToFriend:
				{
					UnitManager.ChangeParty(eParty.neutral,eParty.friend);
					CameraMove.UpdateBoundaries();
					break;
				}
				case eAction.changeNeutralToEnemy:
				{
					UnitManager.ChangeParty(eParty.neutral,eParty.enemy);
					break;
				}
				case eAction.extendEnemyViewRange:
				{
					UnitManager.ExtendViewRange(eParty.enemy);
					break;
				}
				case eAction.look_at_unitId_or_object:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						// The unit takes priority: go is used only when no unit has ID id, and if
						// neither exists the camera does not move.
						CameraMove.LookAt(unit.transform.position);
					}
					else if (go != null)
					{
						CameraMove.LookAt(go.transform.position);
					}
					break;
				}
				case eAction.showMessage:
				{
					Message.Show(str);
					break;
				}
				case eAction.spawnUnitAroundUnitID:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// Searches empty hexes around the unit with radius argument 3. Only the first
					// result is used, so exactly one copy of go spawns, or none when no hex is
					// found.
					Vector3[] hexes = Map.HexesEmpty(unit.GetPos(),3,true);
					if (hexes == null || hexes.Length < 1)
					{
						break;
					}
					GameObject spawned = Object.Instantiate(go,Map.Cube2World(hexes[0]),Quaternion.identity);
					// The spawn takes the party of the unit it appears beside. It is delivered by
					// message, so any component on the spawn with a SetParty method receives it.
					spawned.SendMessage("SetParty",unit.party);
					break;
				}
				case eAction.extendEnemyViewRangeExceptUnitID:
				{
					UnitManager.ExtendViewRangeExceptID(eParty.enemy,id);
					break;
				}
				case eAction.setUnitPlayerTeam:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						unit.SetParty(eParty.player);
					}
					// Boundaries are refreshed even when no unit with that ID was found.
					CameraMove.UpdateBoundaries();
					break;
				}
				case eAction.changeUnitIDHealthByValue:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					int value = 0;
					// Both the unit and an integer str are required, e.g. str "-5" passes -5 to
					// Heal, while "abc" does nothing. CheckData flags a non-integer str.
					if (unit && int.TryParse(str, out value))
					{
						unit.Heal(value,false);
					}
					break;
				}
				case eAction.addViewRangeToUnitID:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					int value = 0;
					if (unit && int.TryParse(str, out value))
					{
						// Adds to the current view range, e.g. range 4 with str "2" becomes 6.
						unit.SetViewRange(unit.GetViewRange() + value);
					}
					break;
				}
				case eAction.setUnitEnemy:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						unit.SetParty(eParty.enemy);
					}
					CameraMove.UpdateBoundaries();
					break;
				}
				case eAction.AddScrollForDurationToUnitID:
				{
					// str must be 'scrollId,duration'; e.g. "17,3" applies scroll 17 with duration
					// 3 to group id, so id is a group here, not a unit. Parts after the second are
					// ignored. Fewer than two parts or a non-number only logs a message.
					string[] parts = str.Split(new char[] { ',' });
					int scrollId = 0;
					int duration = 0;
					if (parts.Length >= 2 && int.TryParse(parts[0], out scrollId) && int.TryParse(parts[1], out duration))
					{
						UnitManager.AddScrollToGroupId((eScroll)scrollId,duration,id);
					}
					else
					{
						Debug.Log("Invalid 2nd param value. Must be \'scrollId,scrollDuration\', eg. \'17,3\'.");
					}
					break;
				}
				case eAction.misAA_script:
				{
					// The unit with ID -1 acts as a gate: if it does not exist or already has lane
					// AI, nothing changes.
					Unit unit = UnitManager.GetUnitByID(-1);
					if (!unit || unit.AIsetting == eAIType.lane)
					{
						break;
					}
					// Puts every player, friend and enemy unit on lane AI; neutral units are left
					// as they are.
					foreach (Unit u in UnitManager.GetUnits(eParty.player))
					{
						u.AIsetting = eAIType.lane;
					}
					foreach (Unit u in UnitManager.GetUnits(eParty.friend))
					{
						u.AIsetting = eAIType.lane;
					}
					foreach (Unit u in UnitManager.GetUnits(eParty.enemy))
					{
						u.AIsetting = eAIType.lane;
					}
					break;
				}
				case eAction.misAA_summon:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// Spawnable hexes within radius 1 of the unit. prefabs[i] goes to hexes[i], so
					// the count is the smaller of the two, e.g. 3 prefabs and 5 hexes spawn 3.
					Vector3[] hexes = Map.HexesSpawnable(unit.GetPos(),1);
					if (hexes == null || hexes.Length < 1)
					{
						break;
					}
					// go must carry LogicComplexData whose objects are the prefabs to summon;
					// neither go nor the component is null-checked.
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					GameObject[] prefabs = data.objects;
					for (int i = 0; i < hexes.Length && i < prefabs.Length; i++)
					{
						GameObject spawned = Object.Instantiate(prefabs[i],Map.Cube2World(hexes[i]),Quaternion.identity);
						spawned.SendMessage("SetParty",unit.party);
						// Each summon gets view range 8 and lane AI. Only summons of a
						// friend-party unit also receive SetUsePlayerUpgrade true.
						spawned.SendMessage("SetViewRange",8);
						spawned.SendMessage("SetAIsetting",eAIType.lane);
						if (unit.party == eParty.friend)
						{
							spawned.SendMessage("SetUsePlayerUpgrade",true);
						}
					}
					break;
				}
				case eAction.applyLaneAItoGroupId:
				{
					UnitManager.SetAIsettingToGroupId(id,eAIType.lane);
					break;
				}
				case eAction.setViewRangeOfGroup:
				{
					int range = 0;
					// The group's view range becomes the integer in str; a non-integer str does
					// nothing.
					if (int.TryParse(str, out range))
					{
						UnitManager.GroupSetViewRange(id,range);
					}
					break;
				}
				case eAction.applyRunnerAItoGroupId:
				{
					UnitManager.SetAIsettingToGroupId(id,eAIType.runner);
					break;
				}
				case eAction.activateTeleport:
				{
					if (!go)
					{
						break;
					}
					((Teleport)go.GetComponent(typeof(Teleport))).enabled = true;
					foreach (Transform child in go.transform)
					{
						child.gameObject.SetActive(true);
					}
					break;
				}
				case eAction.changePartyOfIds:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					int[] groupIds = data.integers;
					// Every group listed in integers moves to the first listed party; any further
					// parties are ignored.
					eParty party = data.parties[0];
					foreach (int groupId in groupIds)
					{
						UnitManager.ChangePartyOfGroup(groupId,party);
					}
					CameraMove.UpdateBoundaries();
					break;
				}
				case eAction.quick_change_AI_of_Ids:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					int[] groupIds = data.integers;
					eAIType aiType = data.AItypes[0];
					foreach (int groupId in groupIds)
					{
						// The loop ends at the first group for which SetAIsettingToGroupId returns
						// false, so the groups after it keep their AI; e.g. integers {4,7,9} with
						// group 7 failing leaves group 9 unchanged.
						bool applied = UnitManager.SetAIsettingToGroupId(groupId,aiType);
						if (!applied)
						{
							break;
						}
					}
					break;
				}
				case eAction.WyvernCircleBossScript:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// The step holds the expected number of enemy units whose name matches the Trl
					// text for tUpgrade_212. When fewer of them are alive (missing > 0), or the
					// step is 0, up to two copies of go spawn beside the unit with ID id;
					// otherwise that unit gets shield_100 with value 1.
					int step = Mission.step;
					int aliveCount = UnitManager.CountUnits(Trl.Get("tUpgrade_212"),eParty.enemy);
					int missing = step - aliveCount;
					int spawnedCount = 0;
					if (missing > 0 || step == 0)
					{
						Vector3[] hexes = Map.HexesSpawnable(unit.GetPos(),1);
						if (hexes != null && hexes.Length >= 1)
						{
							// At most two spawn, fewer when fewer hexes are spawnable.
							spawnedCount = Mathf.Min(2,hexes.Length);
							for (int i = 0; i < spawnedCount; i++)
							{
								GameObject spawned = Object.Instantiate(go,Map.Cube2World(hexes[i]),Quaternion.identity);
								spawned.SendMessage("SetParty",unit.party);
							}
						}
					}
					else
					{
						unit.AddScroll((int)eScroll.shield_100,1);
					}
					// Resyncs the step to the count alive plus the count just spawned. For
					// example, step 3 with 1 alive gives missing 2; two free hexes spawn 2 and the
					// step stays 3. With only one free hex, one spawns and the step becomes 2.
					// Step 2 with 2 alive adds the shield and keeps step 2.
					Mission.step = aliveCount + spawnedCount;
					break;
				}
				case eAction.quick_setImmuneToMagicOfIds:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					int[] groupIds = data.integers;
					foreach (int groupId in groupIds)
					{
						// As with the AI change, the loop ends at the first group that reports
						// false.
						bool applied = UnitManager.SetImmuneToMagicOfGroupId(groupId,true);
						if (!applied)
						{
							break;
						}
					}
					break;
				}
				case eAction.healAllUnitsFromParties:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// Here the component and its party list are checked, so a missing or empty
					// list does nothing.
					if (!data || data.parties == null || data.parties.Length == 0)
					{
						break;
					}
					foreach (eParty party in data.parties)
					{
						UnitManager.HealParty(party);
					}
					break;
				}
				case eAction.AddScrollForDurationToParty:
				{
					// integers[0] is the scroll id and must exist. [1] is the duration and [2] an
					// extra value, each 0 when absent. E.g. {5,3} gives scroll 5 with duration 3
					// and extra 0 to each listed party. go and the component are not null-checked;
					// CheckData logs when they or the arrays are empty.
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					int duration = 0;
					if (data.integers.Length >= 2)
					{
						duration = data.integers[1];
					}
					int extra = 0;
					if (data.integers.Length >= 3)
					{
						extra = data.integers[2];
					}
					foreach (eParty party in data.parties)
					{
						UnitManager.AddScrollToParty((eScroll)data.integers[0],duration,party,extra);
					}
					break;
				}
				case eAction.deactivateAllNodes:
				{
					// Only stops mission logic; unlike victory it opens no screen.
					Mission.StopLogic();
					break;
				}
				case eAction.showDialogIfUnitIdNotInParty:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// The unit comes from integers[0], not id, and if it no longer exists no
					// dialog appears. The dialog is shown only when the unit's party matches none
					// of the listed parties, so an empty list always shows it.
					Unit unit = UnitManager.GetUnitByID(data.integers[0]);
					if (!unit)
					{
						break;
					}
					bool notInParty = true;
					foreach (eParty party in data.parties)
					{
						if (unit.party == party)
						{
							notInParty = false;
						}
					}
					if (notInParty)
					{
						Dialogue.Show(str);
					}
					break;
				}
				case eAction.changeStepByValue:
				{
					// id may be negative, e.g. step 5 with id -2 gives 3.
					Mission.step += id;
					break;
				}
				case eAction.removeScrollsFromUnitId:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// Each scroll in the scrolls list is removed from the unit named by
					// integers[0], not by id.
					Unit unit = UnitManager.GetUnitByID(data.integers[0]);
					if (!unit)
					{
						break;
					}
					foreach (eScroll scroll in data.scrolls)
					{
						unit.RemoveScroll(scroll);
					}
					break;
				}
				case eAction.makeUnitIdKillable:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					unit.SetKillable(true);
					break;
				}
				case eAction.giveUnitIdMortarPassive:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					unit.mortar = true;
					break;
				}
				case eAction.deactivateObject:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// If go carries LogicComplexData, the listed objects are deactivated and go
					// stays as it is. Without the component, go itself is turned off.
					if (data == null)
					{
						go.SetActive(false);
					}
					else
					{
						foreach (GameObject obj in data.objects)
						{
							obj.SetActive(false);
						}
					}
					break;
				}
				case eAction.activateObject:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// Mirrors deactivateObject: the listed objects when go carries
					// LogicComplexData, otherwise go itself.
					if (data == null)
					{
						go.SetActive(true);
					}
					else
					{
						foreach (GameObject obj in data.objects)
						{
							obj.SetActive(true);
						}
					}
					break;
				}
				case eAction.setMultiattackOfUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					int value = 0;
					// Only the exact integer 1 enables multiattack. Any other number, or an empty
					// or non-numeric str, disables it; e.g. "2" disables.
					if (int.TryParse(str, out value) && value == 1)
					{
						unit.SetMultiattack(true);
					}
					else
					{
						unit.SetMultiattack(false);
					}
					break;
				}
				case eAction.moveUnitTowardsPointForFree:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (unit)
					{
						// Same as moveUnitTo apart from the extra true argument; go is likewise
						// not null-checked.
						unit.MoveTo(go.transform.position,true);
					}
					break;
				}
				case eAction.IceCircleBossScript:
				{
					// Among neutral units, only those with GetMaxHeal of 0 whose name equals the
					// Trl text for tFrostGolem become enemy. They also get shield_100 with value
					// 1000 and a view range equal to their attack range. Afterwards every enemy
					// with that name, whether just converted or already an enemy, is made
					// unkillable.
					Unit[] neutrals = UnitManager.GetUnits(eParty.neutral);
					if (neutrals != null)
					{
						foreach (Unit u in neutrals)
						{
							if (u.GetMaxHeal() == 0)
							{
								if (u.uName != Trl.Get("tFrostGolem"))
								{
									continue;
								}
								u.SetParty(eParty.enemy);
								u.AddScroll((int)eScroll.shield_100,1000);
								u.SetViewRange(u.attackRange);
							}
						}
					}
					Unit[] enemies = UnitManager.GetUnits(eParty.enemy);
					if (enemies != null)
					{
						foreach (Unit u in enemies)
						{
							if (u.uName == Trl.Get("tFrostGolem"))
							{
								u.SetKillable(false);
							}
						}
					}
					break;
				}
				case eAction.ForceKillUnitId:
				{
					// Each unit ID in integers is made killable and then killed. IDs with no unit
					// are skipped without ending the loop. killUnitId, by contrast, calls Die
					// without changing killable.
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					foreach (int unitId in data.integers)
					{
						Unit unit = UnitManager.GetUnitByID(unitId);
						if (!unit)
						{
							continue;
						}
						unit.SetKillable(true);
						unit.Die(false);
					}
					break;
				}
				case eAction.UnitIdCastStorm:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// integers[0] is the caster and integers[1] the target; CheckData requires
					// exactly two entries. If either unit is missing, no spell is cast.
					Unit caster = UnitManager.GetUnitByID(data.integers[0]);
					if (!caster)
					{
						break;
					}
					Unit target = UnitManager.GetUnitByID(data.integers[1]);
					if (!target)
					{
						break;
					}
					caster.CastDirectSpellOnTarget(target,eScroll.storm);
					break;
				}
				case eAction.ChangeMissilePrefab:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					int sound = 0;
					// The integer in str is cast straight to eSoundFX, and go becomes the unit's
					// new missile prefab; a non-integer str or a missing unit changes nothing.
					if (unit && int.TryParse(str, out sound))
					{
						unit.ChangeMissilePrefab(go,(eSoundFX)sound);
					}
					break;
				}
				case eAction.DisableRegenerationComponentOfUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// A unit without a Regeneration component is left unchanged.
					Regeneration regeneration = (Regeneration)unit.GetComponent(typeof(Regeneration));
					if (regeneration != null)
					{
						regeneration.disabled = true;
					}
					break;
				}
				case eAction.KillAllGates:
				{
					if (Gate.gates == null)
					{
						break;
					}
					foreach (Gate gate in Gate.gates)
					{
						// Null gates and gates without a unit are skipped; the others are made
						// killable and killed, as in ForceKillUnitId.
						if (gate && gate.unit)
						{
							gate.unit.SetKillable(true);
							gate.unit.Die(false);
						}
					}
					break;
				}
				case eAction.PlayCutscene:
				{
					// id, str and clip are handed to the cutscene manager. The error is logged
					// only when there is no manager and no MultiplayerGame instance, so a
					// multiplayer session without a manager skips the cutscene silently.
					if (CutsceneManager.HasInstance())
					{
						CutsceneManager.instance.SetCutscene(id,str,clip);
					}
					else if (!MultiplayerGame.instance)
					{
						Debug.LogError("No CutsceneManager.");
					}
					break;
				}
				case eAction.RemoveScrollFromParty:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// Only the first listed party is used; each listed scroll is removed from each
					// of that party's units.
					Unit[] units = UnitManager.GetUnits(data.parties[0]);
					if (units == null)
					{
						break;
					}
					foreach (eScroll scroll in data.scrolls)
					{
						foreach (Unit u in units)
						{
							u.RemoveScroll(scroll);
						}
					}
					break;
				}
				case eAction.ThunderPoint:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// objects[0] is the prefab and objects[1] a marker. Converting the marker's
					// position to cube coordinates and back places the spawn on the hex containing
					// it. The spawn is made enemy before it casts storm on itself, then it dies.
					GameObject spawned = Object.Instantiate(data.objects[0],Map.Cube2World(Map.World2Cube(data.objects[1].transform.position)),Quaternion.identity);
					spawned.SendMessage("SetParty",eParty.enemy);
					// The prefab must carry a Unit component; the lookup result is not
					// null-checked.
					Unit unit = (Unit)spawned.GetComponent(typeof(Unit));
					unit.CastDirectSpellOnTarget(unit,eScroll.storm);
					unit.Die(false);
					break;
				}
				case eAction.UpdateSaveVivricStatus:
				{
					// Writes only when the key is absent, so the first run stores its id and later
					// runs, even with a different id, leave the saved value unchanged.
					if (!SaveWrapper.HasKey("vivricWasSpared"))
					{
						SaveWrapper.SetInt("vivricWasSpared",id);
					}
					break;
				}
				case eAction.summonUnitsAroundPos:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					GameObject[] objects = data.objects;
					// objects[0] marks the centre and objects[1..] are prefabs, so objects[i + 1]
					// pairs with hexes[i]. E.g. 4 objects and 6 hexes spawn 3 units, each made
					// enemy with view range 99.
					var center = Map.World2Cube(objects[0].transform.position);
					Vector3[] hexes = Map.HexesSpawnable(center,1);
					if (hexes == null || hexes.Length < 1)
					{
						break;
					}
					for (int i = 0; i < hexes.Length && i < objects.Length - 1; i++)
					{
						GameObject spawned = Object.Instantiate(objects[i + 1],Map.Cube2World(hexes[i]),Quaternion.identity);
						spawned.SendMessage("SetParty",eParty.enemy);
						spawned.SendMessage("SetViewRange",99);
					}
					break;
				}
				case eAction.triggerNode:
				{
					if (go)
					{
						go.SendMessage("StepLogic");
					}
					break;
				}
				case eAction.ShowStepBasedDialog:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					string[] dialogs = data.strings;
					// chestDialogue is true only while this dialog is shown. The entry for the
					// current step is shown only when that index exists and the entry is
					// non-empty. The step then advances by id whether or not anything was shown;
					// e.g. step 1, id 1 and strings {"", "a", ""} show "a" and make the step 2.
					Dialogue.chestDialogue = true;
					if (dialogs.Length > Mission.step && !string.IsNullOrEmpty(dialogs[Mission.step]))
					{
						Dialogue.Show(dialogs[Mission.step]);
					}
					Dialogue.chestDialogue = false;
					Mission.step += id;
					break;
				}
				case eAction.removeMoveRangeOfUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// Assigns a fixed value rather than subtracting from the current move range.
					unit.moveRange = -100;
					break;
				}
				case eAction.TempleOfFlames:
				{
					// Follows the ThunderPoint pattern: objects[0] spawns as an enemy on the hex
					// of objects[1], runs TempleOfFireScript on itself with the fireTemple scroll
					// parameters at its own position, then dies.
					ScrollParam scrollParam = ScrollsParam.Get(eScroll.fireTemple);
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					GameObject spawned = Object.Instantiate(data.objects[0],Map.Cube2World(Map.World2Cube(data.objects[1].transform.position)),Quaternion.identity);
					spawned.SendMessage("SetParty",eParty.enemy);
					Unit unit = (Unit)spawned.GetComponent(typeof(Unit));
					unit.TempleOfFireScript(unit,scrollParam,unit.transform.position,100,1337,false);
					unit.Die(false);
					break;
				}
				case eAction.PlayAudio:
				{
					VoiceManager.PlayClip(clip);
					break;
				}
				case eAction.gs_final:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					// Spawnable hexes within radius 1 of the unit, with the extra true flag. The
					// unit must exist and at least one hex must be found.
					Vector3[] hexes = Map.HexesSpawnable(unit.GetPos(),1,true);
					if (hexes == null || hexes.Length < 1)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// objects holds one entry per turn, each with its own LogicComplexData listing
					// prefabs, and turn 1 reads objects[0]. When the turn exceeds the list, e.g.
					// turn 4 with 3 entries, nothing spawns.
					if (data.objects.Length < Mission.turn)
					{
						break;
					}
					LogicComplexData turnData = (LogicComplexData)data.objects[Mission.turn - 1].GetComponent(typeof(LogicComplexData));
					GameObject[] prefabs = turnData.objects;
					if (prefabs == null)
					{
						break;
					}
					for (int i = 0; i < hexes.Length && i < prefabs.Length; i++)
					{
						// One spawn per hex up to the prefab count, each taking the unit's party,
						// view range 6 and lane AI.
						GameObject spawned = Object.Instantiate(prefabs[i],Map.Cube2World(hexes[i]),Quaternion.identity);
						spawned.SendMessage("SetParty",unit.party);
						spawned.SendMessage("SetViewRange",6);
						spawned.SendMessage("SetAIsetting",eAIType.lane);
					}
					break;
				}
				case eAction.AddScrollToUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// scrolls[0], integers[0] and integers[1] are passed to AddScroll; CheckData
					// expects exactly one scroll and exactly two integers.
					unit.AddScroll((int)data.scrolls[0],data.integers[0],data.integers[1]);
					break;
				}
				case eAction.forceStanceOnUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// integers[0] is passed as the stance.
					unit.ChangeStance(data.integers[0]);
					break;
				}
				case eAction.ExtendViewRangeOfParty:
				{
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// Only the first listed party has its view range extended.
					UnitManager.ExtendViewRange(data.parties[0]);
					break;
				}
				case eAction.makeUnitIdUnkillable:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					unit.SetKillable(false);
					break;
				}
				case eAction.disableMagicImmunity:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					int[] groupIds = data.integers;
					foreach (int groupId in groupIds)
					{
						// Mirrors quick_setImmuneToMagicOfIds with false, and the loop likewise
						// ends at the first group reporting false.
						bool applied = UnitManager.SetImmuneToMagicOfGroupId(groupId,false);
						if (!applied)
						{
							break;
						}
					}
					break;
				}
				case eAction.killUnitId:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					unit.Die(false);
					break;
				}
				case eAction.changePartyToAnotherParty:
				{
					if (!go)
					{
						break;
					}
					LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
					// parties[0] is the source and parties[1] the destination; both entries must
					// exist.
					UnitManager.ChangeParty(data.parties[0],data.parties[1]);
					break;
				}
				case eAction.changeUnitInfo:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						break;
					}
					unit.info = str;
					break;
				}
				case eAction.blockableSpawnerManager:
				{
					if (go)
					{
						go.SendMessage("Work");
					}
					break;
				}
				case eAction.dwarfFinalReviveDialog:
				{
					// The dialog depends on fixed unit IDs. If unit 21 exists and is not neutral,
					// its dialog is shown. Otherwise unit 22 is checked the same way, and if
					// neither qualifies the third dialog is the fallback.
					Unit melee = UnitManager.GetUnitByID(21);
					if (melee && melee.party != eParty.neutral)
					{
						Dialogue.Show("tD_DV2_MeleeRevives");
					}
					else
					{
						Unit ranged = UnitManager.GetUnitByID(22);
						if (ranged && ranged.party != eParty.neutral)
						{
							Dialogue.Show("tD_DV2_RangedRevives");
						}
						else
						{
							Dialogue.Show("tD_DV2_MagicRevives");
						}
					}
					break;
				}
				case eAction.humanEndingVictory:
				{
					// The victory dialog depends only on whether unit 3 still exists.
					Unit unit = UnitManager.GetUnitByID(3);
					if (unit)
					{
						Dialogue.ShowVictory("tD_DE_V2");
					}
					else
					{
						Dialogue.ShowVictory("tD_DE_V");
					}
					break;
				}
				case eAction.notifyDwarfMission:
				{
					if (!go)
					{
						break;
					}
					go.SendMessage("ForceRequirePlayerToChangeStance");
					break;
				}
				case eAction.destroyObject:
				{
					if (go)
					{
						// Unity destroys the object at the end of the current frame, so it still
						// exists for actions that run later in the same frame.
						Object.Destroy(go);
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Checks the parameters of a subset of actions and logs one error per problem found, without
	/// changing anything. Actions without a case pass unchecked. Each else-if chain stops at its
	/// first problem, so a case logs at most one LogicComplexData error, but a dialog error can be
	/// logged alongside it.
	/// </summary>
	public virtual void CheckData() 
	{ 
		{
			switch (action)
			{
				case eAction.showDialog:
				{
					// The dialog key must be non-empty and known to Trl.
					if (string.IsNullOrEmpty(str) || !Trl.Has(str))
					{
						Debug.LogError("brak dialogu: " + str);
					}
					break;
				}
				case eAction.activateNode: case eAction.deactivateNode:
				{
					if (!go)
					{
						Debug.LogError("brak node to activate");
					}
					break;
				}
				case eAction.removeUnit: case eAction.healUnit: case eAction.setUnitNeutral:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						Debug.LogError("brak unita o id: " + id);
					}
					// Returns where other cases break; the switch is the last statement, so the
					// effect is the same.
					return;
				}
				case eAction.moveUnitTo:
				{
					Unit unit = UnitManager.GetUnitByID(id);
					if (!unit)
					{
						Debug.LogError("brak unita o id: " + id);
					}
					if (!go)
					{
						Debug.LogError("brak obiektu w akcji: " + action);
					}
					break;
				}
				case eAction.changeUnitIDHealthByValue: case eAction.addViewRangeToUnitID:
				{
					int value = 0;
					// Mirrors Execute, which does nothing for a non-integer str in these actions.
					if (!int.TryParse(str, out value))
					{
						Debug.LogError("2nd paramvalue must be an integer: " + str);
					}
					break;
				}
				case eAction.quick_change_AI_of_Ids:
				{
					if (!go)
					{
						Debug.LogError("No object in logic.");
					}
					else
					{
						// Requires the component, a non-empty integers list and at least one AI
						// type, since Execute reads AItypes[0].
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError("Object has no LogicComplexData component.");
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
						else if (data.AItypes == null || data.AItypes.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
					}
					break;
				}
				case eAction.quick_setImmuneToMagicOfIds:
				{
					if (!go)
					{
						Debug.LogError("No object in logic.");
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError("Object has no LogicComplexData component.");
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
					}
					break;
				}
				case eAction.healAllUnitsFromParties:
				{
					if (!go)
					{
						Debug.LogError("No object in logic.");
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError("Object has no LogicComplexData component.");
						}
						else if (data.parties == null || data.parties.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
					}
					break;
				}
				case eAction.AddScrollForDurationToParty:
				{
					if (!go)
					{
						Debug.LogError("No object in logic.");
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError("Object has no LogicComplexData component.");
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
						else if (data.parties == null || data.parties.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
					}
					break;
				}
				case eAction.showDialogIfUnitIdNotInParty:
				{
					// Checks the dialog key and the object independently, so both errors can be
					// logged for one entry.
					if (string.IsNullOrEmpty(str) || !Trl.Has(str))
					{
						Debug.LogError("brak dialogu: " + str);
					}
					if (!go)
					{
						Debug.LogError("No object in logic.");
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError("Object has no LogicComplexData component.");
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
						else if (data.parties == null || data.parties.Length == 0)
						{
							Debug.LogError("LogicComplexData is incomplete.");
						}
					}
					break;
				}
				case eAction.removeScrollsFromUnitId:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
						else if (data.scrolls == null || data.scrolls.Length == 0)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.ForceKillUnitId:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.integers == null || data.integers.Length == 0)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.UnitIdCastStorm:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.integers == null || data.integers.Length != 2)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.RemoveScrollFromParty:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.parties == null || data.parties.Length == 0)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
						else if (data.scrolls == null || data.scrolls.Length == 0)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.ThunderPoint:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.objects == null || data.objects.Length < 2)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.TempleOfFlames:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.objects == null || data.objects.Length < 2)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
				case eAction.AddScrollToUnitId:
				{
					if (!go)
					{
						Debug.LogError(MissionLogic.NO_GAME_OBJECT);
					}
					else
					{
						LogicComplexData data = (LogicComplexData)go.GetComponent(typeof(LogicComplexData));
						if (!data)
						{
							Debug.LogError(MissionLogic.NO_LOGIC_COMPLEX_DATA);
						}
						else if (data.scrolls == null || data.scrolls.Length != 1)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
						else if (data.integers == null || data.integers.Length != 2)
						{
							Debug.LogError(MissionLogic.INCOMPLETE_LOGIC_DATA);
						}
					}
					break;
				}
			}
		}
	}
}
