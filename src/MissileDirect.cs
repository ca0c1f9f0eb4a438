using UnityEngine;

/// <summary>
/// A spell that strikes where it is created (lightning, energy wave, storm: ScrollManager's
/// DeployDirectSpell and DeployDirectSpellOnUnits create it on the target hex). On the next
/// frame it hits the unit on its hex, as a spell: no attacker, the caster as shooter.
/// </summary>
[System.Serializable]
public class MissileDirect : Missile
{
	public virtual void SetData(Unit caster, int damage, bool remote)
	{
		this.attacker = null;
		this.shooter = caster;
		this.target = null;
		this.damage = damage;
		this.remote = remote;
		targetPos = transform.position;
		Launch();
	}

	protected override void Strike()
	{
		Unit unit = UnitManager.GetUnitAt(Map.World2Cube(targetPos));
		if (unit)
			unit.Hit(damage, null, shooter, remote);
	}
}
