using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>
/// A battle scene as the game's mission scenes hold it, built in code: the map with its cells, the
/// fight and unit managers, the scroll manager, the pointer (MUI_Input), the battle camera, the
/// HUD objects FightManager drives, the damage pop-up template, the dialogue, message and victory
/// windows; plus the prefabs the battle code loads. Units are made from unit prefabs as the game's
/// are (a Unit with its soldier prefab holding an AnimatedCharacter).
/// </summary>
public static class BattleScene
{
	public static Map map;
	public static FightManager fight;
	public static ScrollManager scrolls;
	public static GameObject victoryWindow, defeatWindow, dialogueWindow, messageBar, newTurnButton;
	public static GameObject[] stars;
	public static TextMesh dialogueText;
	public static GameObject soldier, archer;

	/// <summary>The prefabs the battle code loads; fill adds ScrollParam children to the scrolls' prefab.</summary>
	public static void Prefabs(System.Action<GameObject> fillScrolls = null)
	{
		Trl.SetLanguage("en");
		EngineHost.CreatePrefab("_PARAMETERS/ScrollsParam", () => {
			GameObject root = new GameObject("ScrollsParam");
			root.AddComponent<ScrollsParam>();
			if (fillScrolls != null) fillScrolls(root);
			return root;
		});
		EngineHost.CreatePrefab(Upgrades.prefabPath, () => {
			GameObject root = new GameObject("Upgrades");
			UParam p = new GameObject("teamSize").AddComponent<UParam>();
			p.id = eUpgrade.human_TeamSize; p.maxVal = 3; p.transform.parent = root.transform;
			return root;
		});
		EngineHost.CreatePrefab(MissionManager.prefabPath, () => {
			MissionManager m = new GameObject("MissionManager").AddComponent<MissionManager>();
			m.humanFirstMission = "human_1";
			return m.gameObject;
		});
		EngineHost.CreatePrefab("FX/FX_BloodHit", () => new GameObject("Blood"));
		EngineHost.CreatePrefab("FX/FX_shadow_person", () => new GameObject("Shadow"));
		EngineHost.CreatePrefab("Units/Unit_Icon", () => {
			GameObject g = new GameObject("Icon");
			g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>(); g.AddComponent<UnitIcon_Floating_New>();
			return g;
		});
		soldier = EngineHost.CreatePrefab(null, () => Soldier(null));
		archer = EngineHost.CreatePrefab(null, () => {
			GameObject arrow = EngineHost.CreatePrefab(null, () => { GameObject m = new GameObject("Arrow"); m.AddComponent<Missile>().speed = 40; return m; });
			return Soldier(arrow);
		});
	}

	static GameObject Soldier(GameObject missile)
	{
		GameObject s = new GameObject("Soldier");
		s.AddComponent<Animation>();
		s.AddComponent<MeshRenderer>();
		AnimatedCharacter ac = s.AddComponent<AnimatedCharacter>();
		if (missile)
		{
			GameObject mp = new GameObject("MissilePos");
			mp.transform.parent = s.transform;
			ac.missilePos = mp.transform;
			ac.missilePrefab = missile;
		}
		return s;
	}

	static GameObject Shown(string name)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return g;
	}

	static GameObject Marker(string name, string tag)
	{
		GameObject g = Shown(name);
		g.AddComponent<MeshCollider>();
		g.tag = tag;
		g.layer = LayerMask.NameToLayer("hex");
		return g;
	}

	// An interface button calling the function on the object when clicked.
	static GameObject Button(GameObject button, GameObject target, string function)
	{
		MUI_click_CallFunction_OpenUrl c = button.AddComponent<MUI_click_CallFunction_OpenUrl>();
		c.objectToCall = target; c.functionToCall = function;
		return button;
	}

	/// <summary>The scene's objects, made inside EngineHost.Build (or a registered scene's builder); cells[x + y * sizeX].</summary>
	public static void Objects(int sizeX = 16, int sizeY = 16, eMapObject[] cells = null)
	{
		map = new GameObject("Map").AddComponent<Map>();
		map.mapSizeX = sizeX; map.mapSizeY = sizeY; map.cells = cells;
		new GameObject("UnitManager").AddComponent<UnitManager>();
		GameObject cam = new GameObject("Camera");
		cam.AddComponent<Camera>(); cam.tag = "MainCamera"; cam.AddComponent<CameraMove>();
		scrolls = new GameObject("ScrollManager").AddComponent<ScrollManager>();
		scrolls.hex2red = Shown("hex2red");
		new GameObject("UI").AddComponent<MUI_Input>();

		fight = new GameObject("FightManager").AddComponent<FightManager>();
		fight.endTurnButton = Shown("endTurn"); fight.newTurnWindow = Shown("newTurn"); fight.undoMoveButton = Shown("undo");
		fight.ingameUI = Shown("ingame"); fight.endTurnConfirmMsg = Shown("confirm");
		fight.enemyTurnText = Shown("enemyTurn").AddComponent<TextMesh>();
		fight.hex = Marker("hex", "hexMove"); fight.hexAttack = Marker("hexAttack", "hexAttack");
		fight.hexHeal = Marker("hexHeal", "hexHeal"); fight.hexJoin = Marker("hexJoin", "hexJoin");
		fight.hexJoin.SetActive(false); // a template, as the scene holds it: the game shows its copies
		fight.hexSelect = Shown("hexSelect"); fight.hexRange = Shown("hexRange");
		fight.arrowMove = new GameObject[] { Shown("arrow1"), Shown("arrow2"), Shown("arrow3") };
		Button(fight.endTurnButton, fight.gameObject, "EndTurn");
		Button(fight.undoMoveButton, fight.gameObject, "UndoMove");
		newTurnButton = Button(Shown("newTurnOk"), fight.gameObject, "StartNewTurn");
		newTurnButton.transform.parent = fight.newTurnWindow.transform;
		MUI_click_ShowObject close = newTurnButton.AddComponent<MUI_click_ShowObject>();
		close.objectToHide = fight.newTurnWindow; close.objectToShow = fight.ingameUI;
		fight.arrowAttack = Shown("arrowAttack"); fight.arrowHeal = Shown("arrowHeal"); fight.arrowMoveEnd = Shown("arrowEnd");

		// The damage pop-up: three digit renderers, ten digit materials named after their digit.
		FlyingNumber fn = new GameObject("FlyingNumber").AddComponent<FlyingNumber>();
		fn.counter1 = Shown("d1").GetComponent<Renderer>(); fn.counter2 = Shown("d2").GetComponent<Renderer>(); fn.counter3 = Shown("d3").GetComponent<Renderer>();
		fn.mat = Enumerable.Range(0, 10).Select(i => new Material((Shader)null) { name = i.ToString() }).ToArray();

		Dialogue d = new GameObject("Dialogue").AddComponent<Dialogue>();
		dialogueWindow = d.window = Button(new GameObject("DialogueWindow"), d.gameObject, "Click");
		dialogueText = d.text = new GameObject("DialogueText").AddComponent<TextMesh>();
		Message msg = new GameObject("Message").AddComponent<Message>();
		messageBar = msg.bar = new GameObject("MessageBar");
		msg.text = new GameObject("MessageText").AddComponent<TextMesh>();
		UI_Victory uv = new GameObject("Victory").AddComponent<UI_Victory>();
		victoryWindow = uv.victoryWindow = new GameObject("VictoryWindow");
		defeatWindow = uv.defeatWindow = new GameObject("DefeatWindow");
		uv.victoryText = new GameObject("VictoryText").AddComponent<TextMesh>();
		stars = uv.stars = new[] { new GameObject("star1"), new GameObject("star2"), new GameObject("star3") };
	}

	/// <summary>Builds the scene now (as a loaded scene) and runs the frames FightManager and the units take to set up.</summary>
	public static void Build(int sizeX = 16, int sizeY = 16, System.Action more = null)
	{
		EngineHost.Build(() => { Objects(sizeX, sizeY); if (more != null) more(); });
		EngineHost.Step(15);
	}

	/// <summary>A unit prefab as the game's Units/ prefabs are: HP and attack per soldier, range in hexes, move in the inspector's scale.</summary>
	public static GameObject UnitPrefab(string name, float hp = 10, float attack = 5, int count = 3, int range = 1, int move = 4, GameObject soldierPrefab = null)
	{
		GameObject s = soldierPrefab ? soldierPrefab : range > 1 ? archer : soldier;
		return EngineHost.CreatePrefab(null, () => {
			GameObject g = new GameObject(name);
			g.AddComponent<MeshRenderer>();
			g.AddComponent<MeshCollider>();
			g.layer = LayerMask.NameToLayer("unit");
			Unit u = g.AddComponent<Unit>();
			u.prefab = s; u.uName = name; u.upgrade = eUpgrade.none;
			u.HP = hp; u.attack = attack; u.count = count; u.attackRange = range; u.moveRange = move;
			return g;
		});
	}

	/// <summary>Places a unit of the prefab for the party at cell (x, y); it sets itself up over the next frames (Step(10)).</summary>
	public static Unit Add(GameObject prefab, eParty party, int x, int y)
	{
		Unit u = ((GameObject)Object.Instantiate(prefab, Map.Cube2World(new Vector3(x, y, -x - y)), Quaternion.identity)).GetComponent<Unit>();
		u.party = party;
		return u;
	}

	public static Vector3 Cube(int x, int y) { return new Vector3(x, y, -x - y); }

	/// <summary>The player ends the turn (end-turn button), the AI parties play, and the player starts the next turn (new-turn window's button).</summary>
	public static void NextTurn()
	{
		Fixture.Click(fight.endTurnButton);
		Xunit.Assert.True(EngineHost.RunUntil(() => fight.newTurnWindow.activeSelf, 3000), "the turn did not end");
		Fixture.Click(newTurnButton);
	}

	/// <summary>Clicks the shown marker of the tag on the cell twice: the first click shows the plan, the second carries it out.</summary>
	public static void Order(string tag, Vector3 cell)
	{
		GameObject marker = MarkerAt(tag, cell);
		Xunit.Assert.True(marker, "no " + tag + " marker on " + cell);
		Fixture.Click(marker);
		Fixture.Click(marker);
	}

	/// <summary>The shown marker of the tag standing on the cell, or null.</summary>
	public static GameObject MarkerAt(string tag, Vector3 cube)
	{
		return GameObject.FindGameObjectsWithTag(tag).FirstOrDefault(g => g.activeInHierarchy && g != fight.hex && g != fight.hexAttack && Map.World2Cube(g.transform.position) == cube);
	}

	/// <summary>The cells the shown markers of the tag stand on.</summary>
	public static Vector3[] MarkedCells(string tag)
	{
		return GameObject.FindGameObjectsWithTag(tag).Where(g => g.activeInHierarchy).Select(g => Map.World2Cube(g.transform.position)).ToArray();
	}

	/// <summary>The number the newest damage pop-up shows (its digit materials), or -1 when none shows.</summary>
	public static int FlyingNumberShown()
	{
		FlyingNumber f = FlyingNumber.last ? FlyingNumber.last.GetComponent<FlyingNumber>() : null;
		if (!f || !f.gameObject.activeInHierarchy) return -1;
		string s = (f.counter3.enabled ? f.counter3.material.name : "") + (f.counter2.enabled ? f.counter2.material.name : "") + f.counter1.material.name;
		return int.Parse(s);
	}
}
