using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A lift platform on a lift cell. Move carries it up or down to a height (its transform's y) as
/// units step on and off.
/// </summary>
[System.Serializable]
public class Lift : MonoBehaviour
{
	[System.NonSerialized]
	static List<Lift> lifts = new List<Lift>();

	public float speed = 4;                     // world units per second

	int moveId;

	public virtual void Awake()
	{
		lifts.Add(this);
	}

	public virtual void OnDestroy()
	{
		lifts.Remove(this);
	}

	/// <summary>The lift on the cell of a world point, or null.</summary>
	public static Lift GetLift(Vector3 world)
	{
		return Map.FindOnCell(lifts, world);
	}

	/// <summary>
	/// Moves the platform to targetHeight at its speed, or at once when fast. A later Move takes
	/// over from one still running.
	/// </summary>
	public virtual IEnumerator Move(float targetHeight, bool fast)
	{
		int id = ++moveId;
		Vector3 p = transform.position;
		if (fast || speed <= 0)
		{
			p.y = targetHeight;
			transform.position = p;
			yield break;
		}
		while (id == moveId && Mathf.Abs(transform.position.y - targetHeight) > 0.001f)
		{
			p = transform.position;
			p.y = Mathf.MoveTowards(p.y, targetHeight, speed * Time.deltaTime);
			transform.position = p;
			yield return null;
		}
	}
}
