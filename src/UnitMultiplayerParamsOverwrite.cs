/*
 * Lets a unit prefab carry values that replace its stats. They are applied on Awake only when a
 * multiplayer game exists and a Unit sits on the same object.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitMultiplayerParamOverwrite
{
	public eUnitParam type;

	public float val;
}
[Serializable]
public class UnitMultiplayerParamsOverwrite : MonoBehaviour
{
	public UnitMultiplayerParamOverwrite[] @params;

	public virtual void Awake()
	{
		if (@params == null)
		{
			return;
		}
		if (MultiplayerGame.instance != null)
		{
			Unit unit = (Unit)gameObject.GetComponent(typeof(Unit));
			if (unit)
			{
				OverwriteParamsOnUnit(unit);
			}
		}
	}

	public virtual void OverwriteParamsOnUnit(Unit unit)
	{
		if (!unit)
		{
			return;
		}
		// Entries apply in order, so a later duplicate type wins. Int fields truncate (for
		// example, 2.7 becomes 2), and unlisted types are ignored.
		for (int i = 0; i < @params.Length; i++)
		{
			switch (@params[i].type)
			{
			case eUnitParam.HP:
				unit.HP = @params[i].val;
				break;
			case eUnitParam.attack:
				unit.attack = @params[i].val;
				break;
			case eUnitParam.moveRange:
				unit.moveRange = (int)@params[i].val;
				break;
			case eUnitParam.attackRange:
				unit.attackRange = (int)@params[i].val;
				break;
			case eUnitParam.armor:
				unit.armor = @params[i].val;
				break;
			case eUnitParam.shield:
				unit.shield = (int)@params[i].val;
				break;
			}
		}
	}
}
