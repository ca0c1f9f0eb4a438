using UnityEngine;

/// <summary>
/// The lane of a map: waypoints in order (the waypoints array, or else the children in their
/// order) that lane and runner AI units walk along. The local player's and its friends' units
/// walk it from the last waypoint to the first; all other units from the first to the last.
/// </summary>
[System.Serializable]
public class WaypointManager : MonoBehaviour
{
	[System.NonSerialized]
	public static WaypointManager instance;

	public Transform[] waypoints;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Cube position a unit should head for: the waypoint nearest to it, or the one after it once
	/// the nearest is reached (within one cell) or already behind the unit. The last waypoint stays
	/// the target at the end of the lane. Without waypoints it is the unit's own cell.
	/// </summary>
	public static Vector3 FindBestMovePos(Unit u)
	{
		Vector3 pos = u.GetPos();
		if (!instance)
			return pos;
		Vector3[] lane = instance.GetLane();
		if (lane.Length == 0)
			return pos;
		if (Party.IsLocalPlayerParty(u.party) || Party.IsFriendOfLocalPlayerParty(u.party))
			System.Array.Reverse(lane);
		int best = 0;
		for (int i = 1; i < lane.Length; i++)
			if (Map.Distance(pos, lane[i]) < Map.Distance(pos, lane[best]))
				best = i;
		if (best < lane.Length - 1 &&
			(Map.Distance(pos, lane[best]) <= 1 || Map.Distance(pos, lane[best + 1]) < Map.Distance(lane[best], lane[best + 1])))
			best++;
		return lane[best];
	}

	Vector3[] GetLane()
	{
		Transform[] points = waypoints;
		if (points == null || points.Length == 0)
		{
			points = new Transform[transform.childCount];
			for (int i = 0; i < points.Length; i++)
				points[i] = transform.GetChild(i);
		}
		int n = 0;
		Vector3[] lane = new Vector3[points.Length];
		foreach (Transform p in points)
			if (p)
				lane[n++] = Map.World2Cube(p.position);
		System.Array.Resize(ref lane, n);
		return lane;
	}
}
