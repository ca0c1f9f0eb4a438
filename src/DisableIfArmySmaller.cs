using UnityEngine;
using System;

/// <summary>
/// Sits on the skirmish button: the skirmish is disabled while the current race's army (the units
/// recruited, over all its unit upgrades) is smaller than minArmySize.
/// </summary>
[System.Serializable]
public class DisableIfArmySmaller : MonoBehaviour
{
	public int minArmySize = 3;

	static DisableIfArmySmaller instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static bool IsDisabled()
	{
		return instance && GetArmySize() < instance.minArmySize;
	}

	static int GetArmySize()
	{
		int n = 0;
		foreach (eUpgrade u in Enum.GetValues(typeof(eUpgrade)))
		{
			UParam p = Upgrades.GetParam((int)u);
			if (p && p.unit && UParam.GetUpgradeRace(u) == (eRace)Player.currentRace)
				n += p.GetUnitsCount();
		}
		return n;
	}
}
