using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SceneSetupTests
{
	public SceneSetupTests()
	{
		Fixture.NewStart();
		// Caches of the assets a previous start loaded.
		ForestBuilder.rock = null;
		SetupUnits.mat = null;
	}

	/// <summary>
	/// One triangle gives 3 vertices per model, so a merged chunk holds 3 vertices for each model
	/// placed.
	/// </summary>
	static Mesh Triangle()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
		m.triangles = new[] { 0, 1, 2 };
		return m;
	}

	static GameObject Model(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = Triangle();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		if (parent) go.transform.parent = parent;
		return go;
	}

	static Map SmallMap(int sizeX, int sizeY)
	{
		Map map = new GameObject("map").AddComponent<Map>();
		map.mapSizeX = sizeX;
		map.mapSizeY = sizeY;
		map.cells = new eMapObject[sizeX * sizeY];
		map.heights = new float[sizeX * sizeY];
		return map;
	}

	[Fact]
	public void ForestBuilderPlacesTreesAndRocksAtTheCellsHeightsAndMergesEachChunk()
	{
		for (int i = 1; i <= 12; i++)
			EngineHost.CreatePrefab("Rocks/WD_Rock_" + i.ToString("00"), () => Model("rock", null));
		GameObject trees = EngineHost.CreatePrefab(null, () => Model("trees", null));
		ForestBuilder builder = null;
		Transform placed = null;
		EngineHost.Build(() =>
		{
			// Two chunks of 8×8 cells: the left one at height 2 with two forest cells, the right
			// one at height 3 with a rock.
			Map map = SmallMap(16, 8);
			for (int i = 0; i < map.heights.Length; i++)
				map.heights[i] = i % 16 < 8 ? 2f : 3f;
			map.cells[2 + 3 * 16] = eMapObject.forest;
			map.cells[4 + 4 * 16] = eMapObject.forest;
			map.cells[11 + 4 * 16] = eMapObject.noMoveNoShoot;
			builder = new GameObject("forest").AddComponent<ForestBuilder>();
			builder.forest = new[] { trees };
			// A hand-placed grove that Forest snaps to the ground.
			placed = Model("tree", new GameObject("grove").AddComponent<Forest>().transform).transform;
		});
		// Placed 10 units above cell (12,2) in the right chunk. Forest brings it down to that
		// cell's height of 3.
		placed.position = Map.Cube2World(new Vector3(12, 2, -14)) + new Vector3(0, 10, 0);
		EngineHost.Step(10);

		Transform[] chunks = builder.transform.Cast<Transform>().ToArray();
		Assert.Equal(2, chunks.Length);
		Vector3[] left = chunks[0].GetComponent<MeshFilter>().sharedMesh.vertices;
		Vector3[] right = chunks[1].GetComponent<MeshFilter>().sharedMesh.vertices;
		// Left: two forest cells × 3 vertices = 6. Right: one rock = 3.
		Assert.Equal(6, left.Length);
		Assert.Equal(2f, left.Min(v => v.y), 3);
		Assert.Equal(3, right.Length);
		Assert.Equal(3f, right.Min(v => v.y), 3);
		// The rock sits on the centre of its cell, (11,4,-15) in cube coordinates.
		Assert.Equal(Map.Cube2World(new Vector3(11, 4, -15)).x, right[0].x, 3);
		// The models are merged into the chunk mesh, so no child objects remain.
		Assert.All(chunks, c => Assert.Equal(0, c.childCount));
		Assert.Equal(3f, placed.position.y, 3);
	}

	[Fact]
	public void SetupScriptsGiveTheUnitsUnderThemPartyHexMaterialGroupAndUpgradeUse()
	{
		Material enemyHex = new Material((Shader)null);
		EngineHost.RegisterAsset("Party/hexEnemy", enemyHex);
		Unit direct = null, nested = null;
		EngineHost.Build(() =>
		{
			GameObject group = new GameObject("group");
			group.AddComponent<SetupUnits>().setParty = eParty.enemy;
			group.AddComponent<SetupMissionId>().missionID = -3;
			group.AddComponent<SetupUsePlayerUpgrade>().usePlayerUpgrade = true;
			direct = Model("direct", group.transform).AddComponent<Unit>();
			GameObject row = new GameObject("row");
			row.transform.parent = group.transform;
			// A unit two levels below the group gets the same settings as a direct child.
			nested = Model("nested", row.transform).AddComponent<Unit>();
		});
		foreach (Unit u in new[] { direct, nested })
		{
			Assert.Equal(eParty.enemy, u.party);
			Assert.Same(enemyHex, u.GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(-3, u.missionID);
			Assert.True(u.usePlayerUpgrade);
		}
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void SetupMissionIdRefusesANonNegativeId()
	{
		Unit unit = null;
		EngineHost.Build(() =>
		{
			GameObject group = new GameObject("group");
			group.AddComponent<SetupMissionId>().missionID = 4;
			unit = Model("unit", group.transform).AddComponent<Unit>();
		});
		// The unit keeps -1, and the refused id is logged as an error.
		Assert.Equal(-1, unit.missionID);
		Assert.Contains(EngineHost.Errors(), l => l.Contains("MissionID must be negative"));
	}

	[Fact]
	public void AHorseFollowsItsRidersAnimationState()
	{
		AnimatedCharacter rider = null;
		Animation horse = null;
		EngineHost.Build(() =>
		{
			SmallMap(8, 8);
			rider = new GameObject("rider").AddComponent<AnimatedCharacter>();
			rider.gameObject.AddComponent<Animation>();
			rider.shadowScale = Vector3.zero;
			// No shadow and no step sounds keep the test to the animation state alone.
			rider.MuteSteps();
			horse = new GameObject("horse").AddComponent<Animation>();
			horse.transform.parent = rider.transform;
			horse.gameObject.AddComponent<Horse>();
		});
		// Two steps let the rider and the horse finish setting up before the move.
		EngineHost.Step(2);
		rider.MoveTo(Map.Cube2World(new Vector3(3, 0, -3)));
		EngineHost.Step();
		Assert.Equal(BodyState.move, horse.GetComponent<Horse>().state);
		Assert.Equal("run_fast", horse.current);
		Assert.True(EngineHost.RunUntil(() => rider.state == BodyState.idle, 500));
		EngineHost.Step();
		Assert.Equal("idle_03", horse.current);
	}

	[Fact]
	public void CheckAppInstalledAnswersNotInstalledAndRemovesItself()
	{
		CheckAppInstalled answer = null;
		GameObject check = new GameObject("check");
		CheckAppInstalled c = check.AddComponent<CheckAppInstalled>();
		c.bundleID = "com.example.other";
		c.resultCallback = r => answer = r;
		EngineHost.Step(2);
		// The object is destroyed by now, and Unity's == treats destroyed objects as null. Casting
		// to object checks the reference itself.
		Assert.NotNull((object)answer);
		Assert.False(answer.isInstalled);
		Assert.False(check);
	}
}
