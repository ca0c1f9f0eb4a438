using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle map: a hex grid of sizeX × sizeY cells that the scene describes, with the queries
/// the battle asks of it (geometry, terrain, paths, line of sight).
///
/// Coordinates: a "cube" position is a Vector3 (x, y, z) with x + y + z = 0. Cell (x, y) of the
/// scene arrays, x in 0..sizeX-1 and y in 0..sizeY-1, is cube (x, y, -x-y) and array index
/// x + y * sizeX. The hexes are pointy-topped: cube +x is world +X and cube +y lies 60 degrees
/// from it, so the six neighbours of a cell sit at world yaw 30, 90, 150, 210, 270 and 330.
/// World X = cellSizeX * (x + y / 2), world Z = cellSizeX * sqrt(3) / 2 * y, and the world Y of
/// a cell centre is the cell's height. The grid is a 60-degree rhombus in the world, with cube
/// (0, 0, 0) at the world origin.
///
/// Move costs are on the scale of Unit.moveRange (three times the inspector value): plain ground
/// costs 3. A cell that a unit type cannot enter costs noPassCost.
/// </summary>
[System.Serializable]
public class Map : MonoBehaviour
{
	[System.NonSerialized]
	public static Map instance;

	// ==== Scene settings ====
	[Header("==== Cells ====")]
	public int mapSizeX = 64;                  // cells along cube x; ForestBuilder needs a multiple of 8
	public int mapSizeY = 48;                  // cells along cube y; ForestBuilder needs a multiple of 8
	public float cellSize = 5;                 // world distance between neighbouring cell centres
	public eMapObject[] cells;                 // index x + y * mapSizeX; null or missing entries are ground
	public float[] heights;                    // terrain height of each cell; null or missing entries are 0
	public int[] soundTypes;                   // step sound of each cell: 0 ground, 1 road; null is ground

	[Header("==== Look ====")]
	public string colorSetupMaterial = string.Empty;  // COLOR_STYLE name for ColorSetup, empty = none
	public Color moveHexColor = new Color(0.25f, 0.6f, 1f, 0.5f);
	public Color waterHexColor = new Color(0.1f, 0.3f, 0.9f, 0.5f);
	public bool useWaterHexColor;

	public ForestBuilder forestBuilder;        // started at Start; found in the scene when unset

	// ==== Map state (statics) ====
	[System.NonSerialized]
	public static int sizeX;
	[System.NonSerialized]
	public static int sizeY;
	[System.NonSerialized]
	public static float cellSizeX = 5;

	[System.NonSerialized]
	static eMapObject[] cell;
	[System.NonSerialized]
	static float[] height;
	[System.NonSerialized]
	static int[] sound;
	[System.NonSerialized]
	static int[] labels;

	// Per-terrain tables, indexed by (int)eMapObject: none, forest, water, noMove, noMoveNoShoot,
	// stairs, wall, lift, forceField. A value above 0 means true.
	[System.NonSerialized]
	public static int[] canAttack    = new int[] { 1, 1, 1, 1, 0, 1, 1, 1, 1 };
	[System.NonSerialized]
	public static int[] blockCharge  = new int[] { 0, 1, 1, 0, 0, 1, 1, 0, 0 };
	[System.NonSerialized]
	public static float[] terrainArmor = new float[] { 0, 20, 0, 0, 0, 0, 30, 0, 0 };

	public const int noPassCost = 1000;
	// Added when a path goes on from a cell beside an armed enemy, where a move stops. It is larger
	// than any move range, so a path avoids such cells whenever it can.
	const int zonePenalty = 10000;
	const float rowZ = 0.8660254f;             // sqrt(3) / 2

	// Cube x and y steps to the six neighbours, in order around the cell.
	[System.NonSerialized]
	static readonly int[] dirX = new int[] { 1, 1, 0, -1, -1, 0 };
	[System.NonSerialized]
	static readonly int[] dirY = new int[] { -1, 0, 1, 1, 0, -1 };

	public virtual void Awake()
	{
		instance = this;
		sizeX = Mathf.Max(0, mapSizeX);
		sizeY = Mathf.Max(0, mapSizeY);
		cellSizeX = cellSize;
		int n = sizeX * sizeY;
		if (cells == null || cells.Length < n)
		{
			eMapObject[] a = new eMapObject[n];
			for (int i = 0; cells != null && i < cells.Length && i < n; i++) a[i] = cells[i];
			cells = a;
		}
		if (heights == null || heights.Length < n)
		{
			float[] a = new float[n];
			for (int i = 0; heights != null && i < heights.Length && i < n; i++) a[i] = heights[i];
			heights = a;
		}
		if (soundTypes == null || soundTypes.Length < n)
		{
			int[] a = new int[n];
			for (int i = 0; soundTypes != null && i < soundTypes.Length && i < n; i++) a[i] = soundTypes[i];
			soundTypes = a;
		}
		// The statics share the scene's arrays, so later changes to a cell are seen at once.
		cell = cells;
		height = heights;
		sound = soundTypes;
		labels = new int[n];
	}

	public virtual void Start()
	{
		if (!forestBuilder)
			forestBuilder = (ForestBuilder)FindObjectOfType(typeof(ForestBuilder));
		if (forestBuilder)
			forestBuilder.StartCoroutine(forestBuilder.Init());
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// ================================================
	//   Geometry
	// ================================================
	public static Vector3 World2Cube(Vector3 world)
	{
		float fy = world.z / (cellSizeX * rowZ);
		float fx = world.x / cellSizeX - fy * 0.5f;
		return Round(fx, fy);
	}

	public static Vector3 Cube2World(Vector3 cube)
	{
		return new Vector3(cellSizeX * (cube.x + cube.y * 0.5f), CellHeight(Index(cube)), cellSizeX * rowZ * cube.y);
	}

	public static int Distance(Vector3 a, Vector3 b)
	{
		int dx = Mathf.RoundToInt(a.x - b.x);
		int dy = Mathf.RoundToInt(a.y - b.y);
		int dz = -dx - dy;
		return (Mathf.Abs(dx) + Mathf.Abs(dy) + Mathf.Abs(dz)) / 2;
	}

	/// <summary>Terrain height under a world position: the height of the cell it lies in.</summary>
	public static float GetH(Vector3 world)
	{
		return CellHeight(Index(World2Cube(world)));
	}

	/// <summary>Scale of a unit's soldier formation; 1 at a cell size of 5 world units.</summary>
	public static float Spread(Vector3 world)
	{
		return cellSizeX / 5f;
	}

	// ================================================
	//   Cells
	// ================================================
	public static eMapObject Get(Vector3 cube)
	{
		return CellType(Index(cube));
	}

	public static eMapObject Get(int x, int y)
	{
		return CellType(Index(x, y));
	}

	public static bool IsValid(Vector3 cube)
	{
		return Index(cube) >= 0;
	}

	public static bool NoUnitHere(Vector3 cube)
	{
		return !UnitManager.GetUnitAt(cube);
	}

	/// <summary>The first of the objects that stands on the cell of a world point, or null.</summary>
	public static T FindOnCell<T>(List<T> objects, Vector3 world) where T : Component
	{
		Vector3 cube = World2Cube(world);
		foreach (T o in objects)
			if (o && World2Cube(o.transform.position) == cube)
				return o;
		return null;
	}

	/// <summary>Armour the terrain gives, in percent; 10 is one shield icon.</summary>
	public static float GetArmor(Vector3 cube)
	{
		return terrainArmor[(int)Get(cube)];
	}

	public static int GetMoveCost(Vector3 cube, Unit u)
	{
		return MoveCost(Get(cube), u.type, u.IsFlying());
	}

	public static int GetSoundType(Vector3 cube)
	{
		int i = Index(cube);
		return i < 0 ? 0 : sound[i];
	}

	// ================================================
	//   Paths
	// ================================================

	/// <summary>
	/// Cheapest path from one cell to another: the cells stepped on, without the start and ending
	/// at the target, or null when there is none (or from equals to). Units block every cell but
	/// the target. A cell beside an armed enemy, where Unit.Move stops, is left only when no other
	/// way exists.
	/// </summary>
	public static Vector3[] GetPath(Vector3 from, Vector3 to, eUnitType type, eParty party, Unit unit)
	{
		int s = Index(from);
		int g = Index(to);
		if (s < 0 || g < 0 || s == g)
			return null;
		bool flying = IsFlyingType(type);
		int n = sizeX * sizeY;
		int[] dist = NewFilled(n, int.MaxValue);
		int[] prev = NewFilled(n, -1);
		sbyte[] occupied = new sbyte[n];
		sbyte[] zone = new sbyte[n];
		PriorityQueue<int, int> open = new PriorityQueue<int, int>();
		dist[s] = 0;
		open.Enqueue(s, 0);
		int c, d;
		while (open.TryDequeue(out c, out d))
		{
			if (d > dist[c])
				continue;
			if (c == g)
				break;
			int extra = (c != s && IsZone(c, unit, party, zone)) ? zonePenalty : 0;
			for (int k = 0; k < 6; k++)
			{
				int nb = Neighbour(c, k);
				if (nb < 0)
					continue;
				int cost = MoveCost(CellType(nb), type, flying);
				if (nb != g && (cost >= noPassCost || IsOccupied(nb, occupied)))
					continue;
				int nd = d + cost + extra;
				if (nd < dist[nb])
				{
					dist[nb] = nd;
					prev[nb] = c;
					open.Enqueue(nb, nd);
				}
			}
		}
		if (prev[g] < 0)
			return null;
		List<Vector3> path = new List<Vector3>();
		for (int i = g; i != s; i = prev[i])
			path.Add(CellCube(i));
		path.Reverse();
		return path.ToArray();
	}

	/// <summary>
	/// Cells a unit can end its move on with the given move points, without its own cell, or null
	/// when there are none. Units block; a move stops on a cell beside an armed enemy; flying units
	/// pass over noMove and water but do not end there.
	/// </summary>
	public static Vector3[] HexesToMove(Vector3 start, eUnitType type, int range, eParty party, Unit unit)
	{
		int s = Index(start);
		if (s < 0 || range <= 0)
			return null;
		bool flying = IsFlyingType(type);
		int n = sizeX * sizeY;
		int[] dist = NewFilled(n, int.MaxValue);
		sbyte[] occupied = new sbyte[n];
		sbyte[] zone = new sbyte[n];
		List<int> reached = new List<int>();
		PriorityQueue<int, int> open = new PriorityQueue<int, int>();
		dist[s] = 0;
		open.Enqueue(s, 0);
		int c, d;
		while (open.TryDequeue(out c, out d))
		{
			if (d > dist[c])
				continue;
			if (c != s)
			{
				reached.Add(c);
				if (IsZone(c, unit, party, zone))
					continue;
			}
			for (int k = 0; k < 6; k++)
			{
				int nb = Neighbour(c, k);
				if (nb < 0)
					continue;
				int nd = d + MoveCost(CellType(nb), type, flying);
				if (nd > range || nd >= dist[nb] || IsOccupied(nb, occupied))
					continue;
				dist[nb] = nd;
				open.Enqueue(nb, nd);
			}
		}
		List<Vector3> result = new List<Vector3>();
		foreach (int i in reached)
		{
			eMapObject o = CellType(i);
			if (flying && (o == eMapObject.noMove || o == eMapObject.water))
				continue;
			result.Add(CellCube(i));
		}
		return result.Count > 0 ? result.ToArray() : null;
	}

	/// <summary>Valid cells at a distance of at most range, nearest first; empty when none.</summary>
	public static Vector3[] HexesInRange(Vector3 center, int range)
	{
		return HexesInRanges(center, 0, range);
	}

	/// <summary>Valid cells at a distance from min to max, nearest first; empty when none.</summary>
	public static Vector3[] HexesInRanges(Vector3 center, int min, int max)
	{
		List<Vector3> result = new List<Vector3>();
		int cx = Mathf.RoundToInt(center.x);
		int cy = Mathf.RoundToInt(center.y);
		for (int k = Mathf.Max(0, min); k <= max; k++)
			AddRing(cx, cy, k, result);
		return result.ToArray();
	}

	/// <summary>
	/// Cells within range, nearest first, where a unit can stand (not noMove, noMoveNoShoot or
	/// water) and, when checkUnit is set, no unit stands; null when none.
	/// </summary>
	public static Vector3[] HexesEmpty(Vector3 center, int range, bool checkUnit)
	{
		List<Vector3> result = new List<Vector3>();
		foreach (Vector3 p in HexesInRange(center, range))
			if (IsStandable(CellType(Index(p))) && (!checkUnit || NoUnitHere(p)))
				result.Add(p);
		return result.Count > 0 ? result.ToArray() : null;
	}

	public static Vector3[] HexesSpawnable(Vector3 center, int range)
	{
		return HexesSpawnable(center, range, false);
	}

	/// <summary>
	/// Free cells to spawn units on around center, nearest first: cells a unit can stand on, with
	/// no unit, reached from center in at most range steps over such cells (units do not cut the
	/// way). The center itself is a candidate only with includeCenter. Null when none.
	/// </summary>
	public static Vector3[] HexesSpawnable(Vector3 center, int range, bool includeCenter)
	{
		int s = Index(center);
		if (s < 0)
			return null;
		int n = sizeX * sizeY;
		int[] steps = NewFilled(n, -1);
		List<int> queue = new List<int>();
		steps[s] = 0;
		queue.Add(s);
		List<Vector3> result = new List<Vector3>();
		for (int q = 0; q < queue.Count; q++)
		{
			int c = queue[q];
			Vector3 p = CellCube(c);
			if ((c != s || includeCenter) && IsStandable(CellType(c)) && NoUnitHere(p))
				result.Add(p);
			if (steps[c] >= range)
				continue;
			for (int k = 0; k < 6; k++)
			{
				int nb = Neighbour(c, k);
				if (nb < 0 || steps[nb] >= 0 || !IsStandable(CellType(nb)))
					continue;
				steps[nb] = steps[c] + 1;
				queue.Add(nb);
			}
		}
		return result.Count > 0 ? result.ToArray() : null;
	}

	/// <summary>
	/// Path distance labels from pos, ignoring units: every reachable cell but the start gets 1 plus
	/// the move cost of the cheapest way there; the start and unreachable cells get 0. Read with
	/// GetLabel.
	/// </summary>
	public static void FillLabelsNoUnits(Vector3 pos, eUnitType type, bool flying)
	{
		int n = sizeX * sizeY;
		for (int i = 0; i < n; i++)
			labels[i] = 0;
		int s = Index(pos);
		if (s < 0)
			return;
		flying = flying || IsFlyingType(type);
		int[] dist = NewFilled(n, int.MaxValue);
		PriorityQueue<int, int> open = new PriorityQueue<int, int>();
		dist[s] = 0;
		open.Enqueue(s, 0);
		int c, d;
		while (open.TryDequeue(out c, out d))
		{
			if (d > dist[c])
				continue;
			labels[c] = c == s ? 0 : d + 1;
			for (int k = 0; k < 6; k++)
			{
				int nb = Neighbour(c, k);
				if (nb < 0)
					continue;
				int cost = MoveCost(CellType(nb), type, flying);
				if (cost >= noPassCost || d + cost >= dist[nb])
					continue;
				dist[nb] = d + cost;
				open.Enqueue(nb, d + cost);
			}
		}
	}

	public static int GetLabel(Vector3 cube)
	{
		int i = Index(cube);
		return i < 0 ? 0 : labels[i];
	}

	// ================================================
	//   Line of sight
	// ================================================
	public static bool IsVisible(Vector3 from, Vector3 to)
	{
		return IsVisible(from, to, false);
	}

	/// <summary>
	/// Line of sight between two cells: false when a cell the straight line crosses, between the
	/// two, is noMoveNoShoot or off the map. Where the line runs along the edge of two cells, the
	/// cell on one fixed side is taken; with lenient set the line is blocked there only when both
	/// cells block.
	/// </summary>
	public static bool IsVisible(Vector3 from, Vector3 to, bool lenient)
	{
		int n = Distance(from, to);
		for (int i = 1; i < n; i++)
		{
			float t = (float)i / n;
			float fx = from.x + (to.x - from.x) * t;
			float fy = from.y + (to.y - from.y) * t;
			bool blocked = BlocksSight(Round(fx + 1e-3f, fy + 2e-3f));
			if (blocked && lenient)
				blocked = BlocksSight(Round(fx - 1e-3f, fy - 2e-3f));
			if (blocked)
				return false;
		}
		return true;
	}

	// ================================================
	//   Look
	// ================================================
	public static Color GetMoveHexColor()
	{
		return instance ? instance.moveHexColor : new Color(0.25f, 0.6f, 1f, 0.5f);
	}

	public static Color GetWaterHexColor()
	{
		return instance ? instance.waterHexColor : new Color(0.1f, 0.3f, 0.9f, 0.5f);
	}

	public static bool ShouldUseWaterHexColor()
	{
		return instance && instance.useWaterHexColor;
	}

	// ================================================
	//   Helpers
	// ================================================
	static Vector3 Round(float fx, float fy)
	{
		float fz = -fx - fy;
		int rx = Mathf.RoundToInt(fx);
		int ry = Mathf.RoundToInt(fy);
		int rz = Mathf.RoundToInt(fz);
		float ex = Mathf.Abs(rx - fx);
		float ey = Mathf.Abs(ry - fy);
		float ez = Mathf.Abs(rz - fz);
		if (ex > ey && ex > ez)
			rx = -ry - rz;
		else if (ey > ez)
			ry = -rx - rz;
		else
			rz = -rx - ry;
		return new Vector3(rx, ry, rz);
	}

	static int Index(Vector3 cube)
	{
		return Index(Mathf.RoundToInt(cube.x), Mathf.RoundToInt(cube.y));
	}

	static int Index(int x, int y)
	{
		if (x < 0 || y < 0 || x >= sizeX || y >= sizeY)
			return -1;
		return x + y * sizeX;
	}

	static Vector3 CellCube(int i)
	{
		int x = i % sizeX;
		int y = i / sizeX;
		return new Vector3(x, y, -x - y);
	}

	static int Neighbour(int i, int k)
	{
		return Index(i % sizeX + dirX[k], i / sizeX + dirY[k]);
	}

	static eMapObject CellType(int i)
	{
		return i < 0 ? eMapObject.noMoveNoShoot : cell[i];
	}

	static float CellHeight(int i)
	{
		return i < 0 ? 0 : height[i];
	}

	static bool IsStandable(eMapObject o)
	{
		return o != eMapObject.noMove && o != eMapObject.noMoveNoShoot && o != eMapObject.water;
	}

	static bool BlocksSight(Vector3 cube)
	{
		return Get(cube) == eMapObject.noMoveNoShoot;
	}

	static bool IsFlyingType(eUnitType type)
	{
		return type == eUnitType.flying || type == eUnitType.flying2;
	}

	/// <summary>
	/// Cost of entering a cell. Rocks (noMoveNoShoot) stop everyone. Flying units cross the rest at
	/// 3. Ships keep to water. On foot: noMove is closed, water is open only to spirits, and forest
	/// costs 6, 3 for elves, ghosts, spirits and wolves and 9 for cavalry, unicorns and vehicles.
	/// </summary>
	static int MoveCost(eMapObject o, eUnitType type, bool flying)
	{
		if (o == eMapObject.noMoveNoShoot)
			return noPassCost;
		if (flying)
			return 3;
		if (type == eUnitType.ship)
			return o == eMapObject.water ? 3 : noPassCost;
		switch (o)
		{
			case eMapObject.noMove:
				return noPassCost;
			case eMapObject.water:
				return (type == eUnitType.spirit || type == eUnitType.elfGhost) ? 3 : noPassCost;
			case eMapObject.forest:
				switch (type)
				{
					case eUnitType.elf:
					case eUnitType.elfGhost:
					case eUnitType.spirit:
					case eUnitType.wolf:
						return 3;
					case eUnitType.calvary:
					case eUnitType.unicorn:
					case eUnitType.vehicle:
						return 9;
					default:
						return 6;
				}
			default:
				return 3;
		}
	}

	static bool IsOccupied(int i, sbyte[] cache)
	{
		if (cache[i] == 0)
			cache[i] = (sbyte)(UnitManager.GetUnitAt(CellCube(i)) ? 2 : 1);
		return cache[i] == 2;
	}

	static bool IsZone(int i, Unit unit, eParty party, sbyte[] cache)
	{
		if (!unit)
			return false;
		if (cache[i] == 0)
			cache[i] = (sbyte)(UnitManager.IsEnemyArmedUnitAround(unit, CellCube(i), party) ? 2 : 1);
		return cache[i] == 2;
	}

	static void AddRing(int cx, int cy, int k, List<Vector3> result)
	{
		if (k == 0)
		{
			if (Index(cx, cy) >= 0)
				result.Add(new Vector3(cx, cy, -cx - cy));
			return;
		}
		int x = cx + dirX[4] * k;
		int y = cy + dirY[4] * k;
		for (int side = 0; side < 6; side++)
		{
			for (int j = 0; j < k; j++)
			{
				if (Index(x, y) >= 0)
					result.Add(new Vector3(x, y, -x - y));
				x += dirX[side];
				y += dirY[side];
			}
		}
	}

	static int[] NewFilled(int n, int value)
	{
		int[] a = new int[n];
		for (int i = 0; i < n; i++)
			a[i] = value;
		return a;
	}
}
