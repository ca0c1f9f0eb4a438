using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A missile (arrow, bolt, cannon ball) on the missile prefab of a shooting soldier. SetData sends
/// it: it flies at speed units a second toward its target on the engine's clock, then hits the
/// target with the damage (Unit.Hit) and is removed. AnimatedCharacter.GetMissileTime counts on
/// that speed. While any missile flies, HaveActiveMissiles is true; moves and the end of a turn
/// wait for it. Without SetData the object does nothing.
/// </summary>
[System.Serializable]
public class Missile : MonoBehaviour
{
	public float speed = 40f;

	protected Unit attacker;
	protected Unit shooter;
	protected Unit target;
	protected float damage;
	protected bool remote;
	protected Vector3 targetPos;
	protected bool flying;

	[System.NonSerialized]
	static List<Missile> active = new List<Missile>();

	public virtual void SetData(Unit attacker, Unit shooter, Unit target, float damage, bool remote)
	{
		this.attacker = attacker;
		this.shooter = shooter;
		this.target = target;
		this.damage = damage;
		this.remote = remote;
		if (target)
			targetPos = target.transform.position;
		Launch();
	}

	protected void Launch()
	{
		flying = true;
		if (!active.Contains(this))
			active.Add(this);
		transform.LookAt(targetPos);
	}

	public static bool HaveActiveMissiles()
	{
		active.RemoveAll(m => !m || !m.flying);
		return active.Count > 0;
	}

	public virtual void Update()
	{
		if (!flying)
			return;
		if (target)
			targetPos = target.transform.position;
		Vector3 d = targetPos - transform.position;
		float step = speed * Time.deltaTime;
		if (speed <= 0 || d.magnitude <= step)
		{
			transform.position = targetPos;
			flying = false;
			active.Remove(this);
			Strike();
			Destroy(gameObject);
			return;
		}
		transform.position = transform.position + d.normalized * step;
		transform.LookAt(targetPos);
	}

	/// <summary>What the missile does when it arrives.</summary>
	protected virtual void Strike()
	{
		if (target)
			target.Hit(damage, attacker, shooter, remote);
	}

	public virtual void OnDestroy()
	{
		flying = false;
		active.Remove(this);
	}
}
