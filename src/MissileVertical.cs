using UnityEngine;

/// <summary>
/// A missile that falls from the sky onto a hex (the fireball rain of ScrollManager's
/// DeployRangeSpell, created above the hex). It flies at speed to targetWorld and there hits the
/// unit on that hex, as a spell: no attacker, the caster as shooter.
/// </summary>
[System.Serializable]
public class MissileVertical : Missile
{
	public virtual void SetData(Unit caster, Vector3 targetWorld, int damage, bool remote)
	{
		this.attacker = null;
		this.shooter = caster;
		this.target = null;
		this.damage = damage;
		this.remote = remote;
		targetPos = targetWorld;
		Launch();
	}

	protected override void Strike()
	{
		Unit unit = UnitManager.GetUnitAt(Map.World2Cube(targetPos));
		if (unit)
			unit.Hit(damage, null, shooter, remote);
	}
}
