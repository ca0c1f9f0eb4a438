/*
 * Fills the map grid with rock and tree prefabs and groups them into square chunks. Init, a
 * coroutine, creates one Chunk object per 8-by-8 block of cells and walks every cell: impassable
 * cells get a rock and forest cells get trees. Prefab choice and yaw come from cell coordinates,
 * so the same map and settings give the same layout. Two frames later each chunk is sent
 * MergeMeshNow and its spawned children are destroyed, one chunk per frame.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ForestBuilder : MonoBehaviour
{
    public int rockOffset;

    /// <summary>
    /// Shared by every ForestBuilder and loaded once, by the first SpawnRock call.
    /// </summary>
    [NonSerialized]
    public static GameObject[] rock;

    public eWeather weather;
    public GameObject[] forest;
    public GameObject[] manuallyPlacedForest;
    public Vector2[] manuallyPlacedPos;
    public GameObject[] manuallyPlacedZones;
    public GameObject[] removeOnObjects;
    private Vector3[] removeOnObjectsPos;
    private int parentSize = 8;
    private int parentX = 1;
    private Transform[] parents;

    /// <summary>
    /// Rock materials indexed by (int)weather.
    /// </summary>
    [NonSerialized]
    private static Material[] mat;

    public virtual void Start()
    {
    }

    public virtual IEnumerator Init()
    {
        if (removeOnObjects != null && removeOnObjects.Length > 0)
        {
            removeOnObjectsPos = new Vector3[removeOnObjects.Length];
            for (int i = 0; i < removeOnObjects.Length; i++)
            {
                // Stored as map cells so that SpawnForest can compare them with grid x and y.
                removeOnObjectsPos[i] = Map.World2Cube(removeOnObjects[i].transform.position);
            }
        }
        else
            removeOnObjectsPos = null;

        // A 64-by-64 map gives 4096 / 64 = 64 chunks and parentX = 8; both sizes are expected to
        // be multiples of parentSize so every cell's chunk index falls inside parents.
        parents = new Transform[Map.sizeX * Map.sizeY / (parentSize * parentSize)];
        parentX = Map.sizeX / parentSize;
        for (int i = 0; i < parents.Length; i++)
        {
            GameObject newParent = new GameObject();
            newParent.AddComponent(typeof(MeshFilter));
            newParent.AddComponent(typeof(MeshRenderer));
            newParent.AddComponent(typeof(MergeMesh));
            newParent.name = "Chunk";
            parents[i] = newParent.transform;
            parents[i].parent = transform;
        }

        for (int x = 0; x < Map.sizeX; x++)
            for (int y = 0; y < Map.sizeY; y++)
                if (Map.Get(x, y) == eMapObject.noMoveNoShoot)
                    SpawnRock(x, y);
                else if (Map.Get(x, y) == eMapObject.forest)
                    SpawnForest(x, y);

        yield return null;
        yield return null;

        for (int i = 0; i < parents.Length; i++)
        {
            // The chunk's spawned children are destroyed right after the merge call, and the yield
            // below spreads this work over one chunk per frame.
            parents[i].gameObject.SendMessage("MergeMeshNow");
            foreach (Transform t in parents[i])
            {
                Destroy(t.gameObject);
            }
            yield return null;
        }
    }

    public ForestBuilder()
    {
        parentSize = 8;
        parentX = 1;
    }

    public virtual void SpawnForest(int x, int y)
    {
        // Cells that hold a removeOnObjects object get no trees; the comparison is exact against
        // the stored cell coordinates.
        if (removeOnObjectsPos != null)
            foreach (Vector3 pos in removeOnObjectsPos)
                if (x == pos.x && y == pos.y)
                    return;

        // For example, x = 3 and y = 1 with four prefabs picks index 5 % 4 = 1.
        GameObject trees = forest[(x + 2 * y) % forest.Length];
        // Listed positions and zones both use the same index formula, so a cell matched by both
        // gets the same manually placed prefab.
        if (manuallyPlacedForest != null && manuallyPlacedForest.Length > 0)
        {
            if (manuallyPlacedPos != null && manuallyPlacedPos.Length > 0)
            {
                foreach (Vector2 pos2 in manuallyPlacedPos)
                {
                    if (x == pos2.x && y == pos2.y)
                    {
                        trees = manuallyPlacedForest[(x + 2 * y) % manuallyPlacedForest.Length];
                        break;
                    }
                }
            }
            if (manuallyPlacedZones != null && manuallyPlacedZones.Length > 0)
            {
                foreach (GameObject g in manuallyPlacedZones)
                {
                    Vector3 worldPos = Map.Cube2World(new Vector3(x, y, 0));
                    // A zone is a circle around its object, with the object's x scale as its
                    // diameter in world units.
                    if ((worldPos - g.transform.position).magnitude < g.transform.localScale.x / 2)
                    {
                        trees = manuallyPlacedForest[(x + 2 * y) % manuallyPlacedForest.Length];
                        break;
                    }
                }
            }
        }

        // The third coordinate is -x - y so the three coordinates sum to zero.
        GameObject newTrees = Instantiate(trees, Map.Cube2World(new Vector3(x, y, -x - y)), Quaternion.identity);

        newTrees.transform.Rotate(0, (x * 10 + y * 20), 0);
        // Cell (10, 20) with parentSize 8 and parentX 8 lands in chunk 1 + 8 * 2 = 17.
        newTrees.transform.parent = parents[x / parentSize + parentX * (y / parentSize)];
    }

    public virtual void SpawnRock(int x, int y)
    {
        if (rock == null)
            LoadRocks();
        // For example, x = 1, y = 2 and rockOffset 0 pick rock 4 of 12; rockOffset shifts the
        // whole pattern.
        GameObject newRock = Instantiate(rock[(y + 2 * x + rockOffset) % rock.Length], Map.Cube2World(new Vector3(x, y, -x - y)), Quaternion.identity);
        FixH(newRock.transform);
        // The weather value indexes mat directly, so the load order in LoadRocks decides which
        // material each weather gets.
        newRock.GetComponent<Renderer>().material = mat[(int)weather];
        newRock.transform.Rotate(0, (x * 15 + y * 20), 0);
        newRock.transform.parent = transform;
        newRock.transform.parent = parents[x / parentSize + parentX * (y / parentSize)];
    }

    public virtual void LoadRocks()
    {
        mat = new Material[6];
        mat[0] = Resources.Load("Rocks/Rock_Grass") as Material;
        mat[1] = Resources.Load("Rocks/Rock_Snow") as Material;
        mat[2] = Resources.Load("Rocks/Rock_Desert") as Material;
        mat[3] = Resources.Load("Rocks/Rock_Scorched") as Material;
        mat[4] = Resources.Load("Rocks/Rock_Mud") as Material;
        mat[5] = Resources.Load("Rocks/Rock_Desert2") as Material;
        rock = new GameObject[12];
        // Indices 0 to 8 load WD_Rock_01 to WD_Rock_09 with a zero pad, and indices 9 to 11 load
        // WD_Rock_10 to WD_Rock_12.
        for (int i = 0; i < rock.Length; i++)
            if (i < 9)
                rock[i] = (GameObject)Resources.Load("Rocks/WD_Rock_0" + (i + 1));
            else
                rock[i] = (GameObject)Resources.Load("Rocks/WD_Rock_" + (i + 1));
    }

    /// <summary>
    /// Sets y to the lowest terrain height among four points 2.5 units away along +x, -x, +z and
    /// -z, so on a slope the rock sits at its downhill edge; the centre is not sampled.
    /// </summary>
    public virtual void FixH(Transform t)
    {
        float offset = 2.5f;
        float min = Map.GetH(t.position + new Vector3(offset, 0, 0));
        float h = Map.GetH(t.position - new Vector3(offset, 0, 0));
        if (h < min)
            min = h;
        h = Map.GetH(t.position + new Vector3(0, 0, offset));
        if (h < min)
            min = h;
        h = Map.GetH(t.position - new Vector3(0, 0, offset));
        if (h < min)
            min = h;
        Vector3 pos = t.position;
        pos.y = min;
        t.position = pos;
    }

    public virtual void Main()
    {
    }
}
