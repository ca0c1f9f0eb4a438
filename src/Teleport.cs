using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A teleport standing on a map cell. It may start disabled and be switched on by a mission
/// action. FindTeleportAtPoint tells which teleport stands on the cell of a world point.
/// </summary>
[System.Serializable]
public class Teleport : MonoBehaviour
{
	[System.NonSerialized]
	static List<Teleport> teleports = new List<Teleport>();

	public virtual void Awake()
	{
		teleports.Add(this);
	}

	public virtual void OnDestroy()
	{
		teleports.Remove(this);
	}

	/// <summary>The teleport on the cell of a world point, or null.</summary>
	public static Teleport FindTeleportAtPoint(Vector3 world)
	{
		return Map.FindOnCell(teleports, world);
	}
}
