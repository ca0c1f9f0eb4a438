using UnityEngine;

/// <summary>
/// Heals its unit at every new turn (the NewTurnActivities message Unit sends). The amount is hp,
/// plus hpPerLevel for each level the unit's party has of upgrade. A mission script can switch it
/// off with disabled.
/// </summary>
[System.Serializable]
public class Regeneration : MonoBehaviour
{
	public bool disabled;
	public int hp = 10;
	public eUpgrade upgrade = eUpgrade.none;
	public int hpPerLevel;

	public virtual void NewTurnActivities()
	{
		if (disabled)
			return;
		Unit unit = (Unit)GetComponent(typeof(Unit));
		if (!unit || !unit.IsAlive())
			return;
		int amount = hp;
		if (upgrade != eUpgrade.none)
			amount += hpPerLevel * Player.GetUpgrade(unit.party, upgrade);
		if (amount > 0)
			unit.Heal(amount, false);
	}
}
