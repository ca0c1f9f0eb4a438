using UnityEngine;

/// <summary>
/// The battle camera, on the camera object. Its state is static: t is the camera transform
/// (billboards turn to it), zoom runs from 0 (near) to 1 (far), and locZoom keeps the zoom fixed
/// while a tutorial runs. The camera keeps its rotation and looks at a focus point from a
/// distance that grows with the zoom. The focus stays inside the boundaries: the part of the map
/// around the units of the local player and its friends, which only grows as they move (the
/// revealed map).
/// </summary>
[System.Serializable]
public class CameraMove : MonoBehaviour
{
	[System.NonSerialized]
	public static Transform t;
	[System.NonSerialized]
	public static float zoom = 0.3f;
	[System.NonSerialized]
	public static bool locZoom;

	public float nearDistance = 25;           // distance to the focus at zoom 0
	public float farDistance = 120;           // distance to the focus at zoom 1
	public int revealCells = 6;               // cells of margin around the units inside the boundaries

	[System.NonSerialized]
	static CameraMove instance;
	[System.NonSerialized]
	static Vector3 focus;
	[System.NonSerialized]
	static Vector3 savedFocus;
	[System.NonSerialized]
	static bool haveBounds;
	[System.NonSerialized]
	static Vector3 boundsMin;
	[System.NonSerialized]
	static Vector3 boundsMax;

	public virtual void Awake()
	{
		instance = this;
		t = transform;
		haveBounds = false;
		SetupCamera setup = (SetupCamera)FindObjectOfType(typeof(SetupCamera));
		if (setup)
			zoom = Mathf.Clamp(setup.initialZoom, 0, 1);
		// The focus starts where the camera looks now, at ground level.
		focus = t.position + t.forward * Mathf.Lerp(nearDistance, farDistance, zoom);
		focus.y = 0;
		savedFocus = focus;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			t = null;
		}
	}

	public static void LookAt(Vector3 world)
	{
		focus = Clamp(world);
		Place();
	}

	public static void SavePos()
	{
		savedFocus = focus;
	}

	public static void RestorePos()
	{
		LookAt(savedFocus);
	}

	/// <summary>
	/// Grows the boundaries to hold every living unit of the local player and its friends with a
	/// margin, kept within the map, and brings the focus back inside them.
	/// </summary>
	public static void UpdateBoundaries()
	{
		Unit[] units = UnitManager.GetAllUnits();
		if (units != null)
		{
			float margin = (instance ? instance.revealCells : 6) * Map.cellSizeX;
			foreach (Unit u in units)
			{
				if (!u || !u.IsAlive() || !(Party.IsLocalPlayerParty(u) || Party.IsFriendOfLocalPlayerParty(u)))
					continue;
				Vector3 p = u.transform.position;
				Vector3 lo = new Vector3(p.x - margin, 0, p.z - margin);
				Vector3 hi = new Vector3(p.x + margin, 0, p.z + margin);
				if (!haveBounds)
				{
					boundsMin = lo;
					boundsMax = hi;
					haveBounds = true;
				}
				else
				{
					boundsMin = Vector3.Min(boundsMin, lo);
					boundsMax = Vector3.Max(boundsMax, hi);
				}
			}
		}
		if (haveBounds && Map.sizeX > 0 && Map.sizeY > 0)
		{
			// The map is a rhombus: its box runs from cell (0, 0) to the far corners.
			Vector3 a = Map.Cube2World(new Vector3(0, 0, 0));
			Vector3 b = Map.Cube2World(new Vector3(Map.sizeX - 1, 0, 1 - Map.sizeX));
			Vector3 c = Map.Cube2World(new Vector3(0, Map.sizeY - 1, 1 - Map.sizeY));
			Vector3 d = Map.Cube2World(new Vector3(Map.sizeX - 1, Map.sizeY - 1, 2 - Map.sizeX - Map.sizeY));
			Vector3 mapMin = Vector3.Min(Vector3.Min(a, b), Vector3.Min(c, d));
			Vector3 mapMax = Vector3.Max(Vector3.Max(a, b), Vector3.Max(c, d));
			boundsMin = new Vector3(Mathf.Max(boundsMin.x, mapMin.x), 0, Mathf.Max(boundsMin.z, mapMin.z));
			boundsMax = new Vector3(Mathf.Min(boundsMax.x, mapMax.x), 0, Mathf.Min(boundsMax.z, mapMax.z));
		}
		LookAt(focus);
	}

	static Vector3 Clamp(Vector3 p)
	{
		if (!haveBounds)
			return p;
		p.x = Mathf.Clamp(p.x, boundsMin.x, Mathf.Max(boundsMin.x, boundsMax.x));
		p.z = Mathf.Clamp(p.z, boundsMin.z, Mathf.Max(boundsMin.z, boundsMax.z));
		return p;
	}

	static void Place()
	{
		if (!t)
			return;
		float near = instance ? instance.nearDistance : 25;
		float far = instance ? instance.farDistance : 120;
		t.position = focus - t.forward * Mathf.Lerp(near, far, zoom);
	}
}
