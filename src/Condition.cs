/*
 * Evaluates one configurable mission test. Check reads the enum in condition and walks an if/else
 * chain to a single rule, which uses param, go and range as its inputs. It returns false when no
 * branch sets result. The rules read shared static state (Mission.step and Mission.turn,
 * UnitManager lookups, Player difficulty, Map pathfinding), so the answer depends on when Check is
 * called. Several branches also read data from a LogicComplexData or MissionLogic component on go.
 * CheckData is a separate pass that only logs errors for badly set up conditions; it does not stop
 * Check from running.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Condition
{
	/// <summary>
	/// Each value selects one branch in Check. Unity stores a serialized enum field as its integer
	/// value, so inserting or reordering members would change which condition saved data selects.
	/// </summary>
	[System.Serializable]
	public enum eCondition
	{
		turnEqual,
		stepEqual,
		unitID_destroyed,
		enemyPartyDestroyed,
		unitID_at_object,
		always_true,
		objectRemoved,
		unitID_at_object_range,
		hp_below,
		enemyPartyCountLowerThan,
		unitID_isAlive,
		isAnyPlayerUnitNearUnitID,
		isAnyPlayerUnitNearGameObject,
		isEnemyUnitIdEliminated,
		UnitIdCanReachObject,
		turnModuloIsEqualTo,
		ePartyCountLowerThan,
		isAnyEnemyUnitNearGameObject,
		isGroupIdEliminated,
		unitID_not_at_object_range,
		isAnyUnitEliminated,
		isDifficultyHigherThan,
		isDifficultyEqualTo,
		isAnyPlayerOrFriendUnitNearGameObject,
		isUnitIdInParty,
		isAnyUnitInAttackRangeOfUnitId,
		unitIdHasScrollBonus,
		unitIdDoesNotHaveScrollBonus,
		IsUnitIdCloserToFirstObject,
		WomenCountLowerThan,
		IsAnyUnitAlive,
		IsNodeActive,
		IsNodeNotActive,
		turnEqualOrGreaterThan,
		isUnitIdWounded,
		isUnitIdAtFullHealth,
		blockableSpawnerManagerGeneratedUnitThisTurn
	}

	// ---

	public eCondition	condition;
    
	/// <summary>
	/// Its meaning depends on condition: a unit ID, turn or step number, group ID, count threshold,
	/// difficulty level, a party cast from int, or a modulo divisor.
	/// </summary>
	public int			param;
	/// <summary>
	/// The target whose position distance tests measure against, or the holder of the
	/// LogicComplexData or MissionLogic component that some branches read.
	/// </summary>
	public GameObject	go;

	/// <summary>
	/// A second number: a distance multiplier, HP threshold, search range, expected remainder for
	/// turnModuloIsEqualTo, or count threshold for ePartyCountLowerThan.
	/// </summary>
	public int			range;
	

	// ---

	public virtual bool Check()
	{
		bool  result = false;

		eCondition e = condition;
		// stepEqual and turnEqual need an exact match, so a check that skips the matching step or
		// turn never fires later; turnEqualOrGreaterThan does not have this limit.
		if(		e == eCondition.stepEqual					){ if(Mission.step == param)			{ result = true; } }
		else if(e == eCondition.turnEqual					){ if(Mission.turn == param)			{ result = true; } }
		else if(e == eCondition.enemyPartyDestroyed			){ result = ( UnitManager.CountUnits( eParty.enemy ) < 1 ); }
		else
		if( e == eCondition.unitID_destroyed )
		{
	        { if(!UnitManager.GetUnitByID( param ) ){ result = true; } }
		}
		else if( e == eCondition.unitID_at_object )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			// The threshold is a fixed 5 world units. A missing unit leaves result false.
			if( unit ){ if( ( unit.transform.position - go.transform.position ).magnitude < 5 ){ result = true; } }
		}
		else if( e == eCondition.unitID_at_object_range )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			// The threshold grows with range: range 0 gives 5 units, range 2 gives 15.
			if( unit ){ if( ( unit.transform.position - go.transform.position ).magnitude < 5*(range+1) ){ result = true; } }
		}
		else if( e == eCondition.unitID_not_at_object_range )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			// A missing unit also gives false here, so this is not the exact negation of
			// unitID_at_object_range.
			if( unit ){ if( ( unit.transform.position - go.transform.position ).magnitude >= 5*(range+1) ){ result = true; } }
		}
		else if( e == eCondition.objectRemoved )
		{
			// Unity's bool conversion of a GameObject is false once it is destroyed, so this fires
			// after destruction as well as when go is unassigned.
			if(!go ){ result = true; }
		}
		else if( e == eCondition.always_true )
		{
			result = true;
		}
		else if( e == eCondition.hp_below )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			// range is the HP limit and the comparison is strict: with range 10, HP 9 is true and
			// HP 10 is false.
			if( unit ){ if( unit.GetHP() < range ){ result = true; } }
		}
		else if( e == eCondition.enemyPartyCountLowerThan )
		{
			result = ( UnitManager.CountUnits( eParty.enemy ) < param );
		}
		else if( e == eCondition.unitID_isAlive )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if(unit){ if( unit.GetHP() > 0 ){ result = true; } }
		}
		else if( e == eCondition.isAnyPlayerUnitNearUnitID )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if( unit )
			{
				result = 
				UnitManager.IsAnyUnitInRange( unit.pos, 1, range, eParty.player, false, false );
			}
		}
		else if( e == eCondition.isAnyPlayerUnitNearGameObject )
		{
			result = UnitManager.IsAnyUnitAtObjectRange( go, range, eParty.player );
		}
		else if( e == eCondition.isEnemyUnitIdEliminated )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			// The unit counts as eliminated if it is missing, has HP at or below 0.1, or no longer
			// belongs to the enemy party.
			if( !unit || unit.GetHP() <= 0.1f ){ result = true; }
			else
			if( unit.GetParty() != eParty.enemy ){ result = true; }
		}
		else
		if( e == eCondition.UnitIdCanReachObject )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if( unit )
			{
				// The target cell is go's world position converted by Map.World2Cube. Any non-null
				// path counts as reachable.
				if( Map.GetPath( unit.GetPos(),Map.World2Cube( go.transform.position ), unit.type, unit.GetParty(), unit ) != null ){ result = true; }
			}
		}
		else
		if( e == eCondition.turnModuloIsEqualTo )
		{
			// Example: turn 7, param 3, range 1 gives 7 % 3 = 1, so true. param must be nonzero,
			// which CheckData reports.
			result = ( Mission.turn % param == range );
		}
		else
		if( e == eCondition.ePartyCountLowerThan )
		{
			// param is cast to eParty and range is the count limit.
			result = ( UnitManager.CountUnits( (eParty)param ) < range );
		}
		else
		if( e == eCondition.isAnyEnemyUnitNearGameObject )
		{
			result = UnitManager.IsAnyUnitAtObjectRange( go, range, eParty.enemy );
		}
		else
		if( e == eCondition.isGroupIdEliminated )
		{
			// CheckData expects group IDs of -2 or lower.
			result = UnitManager.IsGroupIdEliminated( param );
		}
		else
		if( e == eCondition.isAnyUnitEliminated ) // integers, parties.
		{
			// Unit IDs come from integers and the party from parties[0], which defaults to enemy.
			// The result is true as soon as one listed unit is missing, at or below 0.1 HP, or
			// outside that party. An empty list gives false.
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			if( logic && logic.integers != null )
			{
				eParty party = eParty.enemy;
				if( logic.parties != null && logic.parties.Length >= 1 ){ party = logic.parties[0]; }

				foreach( int id in logic.integers )
				{
					Unit unit = UnitManager.GetUnitByID( id );
					     if( !unit || unit.GetHP() <= 0.1f ){ result = true; break; }
					else if( unit.GetParty() != party ){     result = true; break; }
				}
			}
		}
		else
		if( e == eCondition.isDifficultyHigherThan )
		{
			result = ( Player.GetDifficulty() > param );
		}
		else
		if( e == eCondition.isDifficultyEqualTo )
		{
			result = ( Player.GetDifficulty() == param );
		}
		else
		if( e == eCondition.isAnyPlayerOrFriendUnitNearGameObject )
		{
			result = UnitManager.IsAnyFriendlyUnitAtObjectRange( go, range );
		}
		else
		if( e == eCondition.isUnitIdInParty ) // integers, parties.
		{
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			// integers[0] and parties[0] are indexed without checks. CheckData is the pass that
			// reports missing data. A dead or missing unit returns false.
			Unit unit = UnitManager.GetUnitByID( logic.integers[0] );
			if( !unit || !unit.IsAlive() ){ return false; }
			result = ( unit.GetParty() == logic.parties[0] );
		}
		else
		if( e == eCondition.isAnyUnitInAttackRangeOfUnitId ) // param.
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if( !unit || !unit.IsAlive() ){ return false; }
			// The result is true whenever the returned array is non-null; its length is not
			// examined.
			Unit[] unitsInRange = UnitManager.GetUnitsInRange( unit.GetPos(),unit.attackRangeMin,unit.attackRange, unit.GetParty(), !unit.mortar, true, unit );
			result = ( unitsInRange != null );
		}
		else
		if( e == eCondition.unitIdHasScrollBonus ) // integers, scrolls.
		{
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			Unit unit = UnitManager.GetUnitByID( logic.integers[0] );
			if( !unit ){ return false; }
			// A missing unit returns false here and in the next branch, so the two scroll
			// conditions are not exact complements.
			result = unit.HasScroll( logic.scrolls[0] );
		}
		else
		if( e == eCondition.unitIdDoesNotHaveScrollBonus ) // integers, scrolls.
		{
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			Unit unit = UnitManager.GetUnitByID( logic.integers[0] );
			if( !unit ){ return false; }
			result = !unit.HasScroll( logic.scrolls[0] );
		}
		else
		if( e == eCondition.IsUnitIdCloserToFirstObject ) // integers, objects.
		{
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			Unit unit = UnitManager.GetUnitByID( logic.integers[0] );
			if( !unit ){ return false; }
			result = true;

			// Squared distances keep the order without a square root. Because the test is strict,
			// a tie with another object still counts as closer: 9 against 9 stays true.
			float distance = (unit.transform.position -logic.objects[0].transform.position).sqrMagnitude;
			for( int n=1; n < logic.objects.Length; n++ )
			{
				if( (unit.transform.position -logic.objects[n].transform.position).sqrMagnitude < distance ){ result = false; break; }
			}
		}
		else
		if( e == eCondition.WomenCountLowerThan ) // param.
		{
			// Counts units matched by the string Trl.Get returns for that key, summed across the
			// player and friend parties. Example: 2 + 1 < 4 is true.
			result = ( UnitManager.CountUnits( Trl.Get("tVillagers"),eParty.player ) + UnitManager.CountUnits( Trl.Get("tVillagers"),eParty.friend ) < param );
		}
		else
		if( e == eCondition.IsAnyUnitAlive )
		{
			result = false;
			LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
			if( logic && logic.integers != null )
			{
				foreach( int id in logic.integers )
				{
					Unit unit = UnitManager.GetUnitByID( id );
					// The 0.1 cutoff matches the elimination tests, so a unit at 0.05 HP counts as
					// dead here too.
					if( unit && unit.GetHP() > 0.1f ){ result = true; break; }
				}
			}
		}
		else
		if( e == eCondition.IsNodeActive )
		{
			MissionLogic node = (MissionLogic) go.GetComponent( typeof(MissionLogic) );
			// go must carry a MissionLogic component, and the result mirrors that node's active
			// state.
			result = node.IsNodeActive();
		}
		else
		if( e == eCondition.IsNodeNotActive )
		{
			MissionLogic node = (MissionLogic) go.GetComponent( typeof(MissionLogic) );
			result = !node.IsNodeActive();
		}
		else
		if( e == eCondition.turnEqualOrGreaterThan )
		{
			result = ( Mission.turn >= param );
		}
		else
		if( e == eCondition.isUnitIdWounded )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if( !unit ){ return false; }
			// True for a missing unit is blocked by the early return; GetCondition is HP over max HP,
			// so anything below 1 counts as wounded.
			result = ( unit.GetCondition() < 1f );
		} 
		else
		if( e == eCondition.isUnitIdAtFullHealth )
		{
			Unit unit = UnitManager.GetUnitByID( param );
			if( !unit ){ return false; }
			// A missing unit returns false, so it is neither wounded nor at full health.
			result = ( unit.GetCondition() >= 1f );
		}
		else
		if( e == eCondition.blockableSpawnerManagerGeneratedUnitThisTurn )
		{
			// Whether a spawn happened this turn is tracked entirely by BlockableSpawnerManager.
			result = BlockableSpawnerManager.DidUnitSpawnThisTurn();
		}

		return result;
		
	}
	
	
	
	
	
	/// <summary>
	/// Validates only the conditions listed below; every other condition passes silently. Problems
	/// are logged through Debug.LogError and nothing is thrown.
	/// </summary>
	public virtual void CheckData()
	{
		eCondition e = condition;
		if( e == eCondition.hp_below
		||	e == eCondition.unitID_destroyed
		)
		{
		    // A missing unit is reported, so for unitID_destroyed this pass is only useful while
		    // the unit still exists.
		    if(!UnitManager.GetUnitByID( param ) )
			{
				UnityEngine.Debug.LogError( "brak unita o ID:"+ param );
			}
		}
		else
		if( e == eCondition.turnModuloIsEqualTo )
		{
		    if( param == 0 )
			{
				UnityEngine.Debug.LogError( "Division by 0." );
			}
		}
		else
		if( e == eCondition.isGroupIdEliminated ) // param. 
		{
			// Values of -1 and above are reported.
			if( param >= -1 ){ UnityEngine.Debug.LogError( "GroupId must be lower or equal to -2." ); }
		}
		else
		if( e == eCondition.isUnitIdInParty ) // integers, parties.
		{
			// Each LogicComplexData branch checks the same chain: go assigned, component present,
			// then the arrays that Check indexes at [0] being non-null and non-empty.
			if(!go ){ UnityEngine.Debug.LogError( MissionLogic.NO_GAME_OBJECT ); }
			else
			{
				LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
				if(!logic         ){ UnityEngine.Debug.LogError( MissionLogic.NO_LOGIC_COMPLEX_DATA ); }
				else
				if( logic.integers == null || logic.integers.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else if( logic.parties == null || logic.parties.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else
				{
				}
			}
		}
		else
		if( e == eCondition.unitIdHasScrollBonus ) // integers, scrolls.
		{
			if(!go ){ UnityEngine.Debug.LogError( MissionLogic.NO_GAME_OBJECT ); }
			else
			{
				LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
				if(!logic         ){ UnityEngine.Debug.LogError( MissionLogic.NO_LOGIC_COMPLEX_DATA ); }
				else
				if( logic.integers == null || logic.integers.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else if( logic.scrolls == null || logic.scrolls.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else
				{
				}
			}
		}
		else
		if( e == eCondition.unitIdDoesNotHaveScrollBonus ) // integers, scrolls.
		{
			if(!go ){ UnityEngine.Debug.LogError( MissionLogic.NO_GAME_OBJECT ); }
			else
			{
				LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
				if(!logic         ){ UnityEngine.Debug.LogError( MissionLogic.NO_LOGIC_COMPLEX_DATA ); }
				else
				if( logic.integers == null || logic.integers.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else if( logic.scrolls == null || logic.scrolls.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else
				{
				}
			}
		}
		else
		if( e == eCondition.IsUnitIdCloserToFirstObject ) // integers, objects.
		{
			// Check uses objects[0] as the reference distance, so at least one entry is required;
			// with exactly one entry the result is always true.
			if(!go ){ UnityEngine.Debug.LogError( MissionLogic.NO_GAME_OBJECT ); }
			else
			{
				LogicComplexData logic = (LogicComplexData) go.GetComponent( typeof( LogicComplexData ) );
				if(!logic         ){ UnityEngine.Debug.LogError( MissionLogic.NO_LOGIC_COMPLEX_DATA ); }
				else
				if( logic.integers == null || logic.integers.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else if( logic.objects == null || logic.objects.Length == 0 ){ UnityEngine.Debug.LogError( MissionLogic.INCOMPLETE_LOGIC_DATA ); }
				else
				{
				}
			}
		}
	}







}
