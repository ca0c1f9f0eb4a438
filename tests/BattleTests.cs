using StandIn;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static Vector3 Cube(int x, int y) { return BattleScene.Cube(x, y); }

	public BattleTests()
	{
		Fixture.NewStart();
		Fixture.NewPlayer();
		BattleScene.Prefabs();
		Player.Init();
		// Turns off confirmEndMove so the tests don't stop on it.
		MUI_data.Set((int)eCheck.confirmEndMove, false);
		// A fixed seed makes random results repeat from run to run.
		UnityEngine.Random.InitState(5);
	}

	[Fact]
	public void SelectingAUnitShowsItsMovesAndClickingAMoveHexWalksItThere()
	{
		Unit u = null;
		BattleScene.Build(more: () => u = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2));
		Fixture.Click(u.gameObject);
		Assert.Equal(u, FightManager.selected);
		Vector3[] moves = BattleScene.MarkedCells("hexMove");
		// Infantry has 12 move points and each hex costs 3 (12 becomes 9 after one hex in the
		// end-turn test). Four hexes, up to column 6, are in reach; column 7 is not.
		Assert.Contains(Cube(6, 2), moves);
		Assert.DoesNotContain(Cube(7, 2), moves);
		BattleScene.Order("hexMove", Cube(4, 2));
		EngineHost.RunSeconds(1f);
		// After 1 s the unit is one hex along; after 3 more it has arrived.
		Assert.Equal(Cube(3, 2), u.GetPos());
		EngineHost.RunSeconds(3f);
		Assert.Equal(Cube(4, 2), u.GetPos());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AttackingAnEnemyInReachHurtsItShowsTheDamageAndKillsItAtZero()
	{
		Unit u = null, enemy = null;
		BattleScene.Build(more: () => {
			u = BattleScene.Add(BattleScene.UnitPrefab("Infantry", hp: 10, attack: 5, count: 3), eParty.player, 2, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc", hp: 4, count: 2), eParty.enemy, 3, 2);
		});
		Fixture.Click(u.gameObject);
		BattleScene.Order("hexAttack", Cube(3, 2));
		// The orc starts with 8 HP (2 × 4). An attack of 5 leaves 3, and 5 is also the number
		// shown.
		EngineHost.RunUntil(() => enemy.HP < 8, 100);
		Assert.Equal(3, enemy.HP);
		Assert.Equal(5, BattleScene.FlyingNumberShown());
		EngineHost.RunSeconds(3f);
		Assert.False(enemy.IsAlive());
		Assert.Equal(0, UnitManager.CountUnits(eParty.enemy));
		Assert.Null(UnitManager.GetUnitAt(Cube(3, 2)));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void WithMoreEnemiesInReachThanAttackMarkersTheMarkersAllStandOnTargets()
	{
		Unit archer = null;
		BattleScene.Build(more: () => {
			archer = BattleScene.Add(BattleScene.UnitPrefab("Archer", range: 12), eParty.player, 2, 2);
			GameObject orc = BattleScene.UnitPrefab("Orc", count: 1);
			// 36 orcs in a 6 × 6 block, columns 5–10 and rows 2–7, against the 32 attack markers
			// expected below.
			for (int i = 0; i < 36; i++) BattleScene.Add(orc, eParty.enemy, 5 + i % 6, 2 + i / 6);
		});
		Fixture.Click(archer.gameObject);
		Vector3[] marked = BattleScene.MarkedCells("hexAttack");
		Assert.Equal(32, marked.Length);
		Assert.All(marked, c => Assert.NotNull(UnitManager.GetUnitAt(c)));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void UnitDataGivesTheUnitOfAPrefabUnderUnits()
	{
		EngineHost.RegisterAsset("Units/Unit_Catapult", BattleScene.UnitPrefab("Catapult"));
		// The cached prefab is cleared so the registered catapult asset is loaded.
		UnitData.prefab = null;
		Assert.Equal("Catapult", UnitData.GetUnit(0).uName);
		Assert.Null(UnitData.GetUnit(3));
	}

	[Fact]
	public void AHealerHealsAWoundedFriend()
	{
		Unit healer = null, friend = null;
		BattleScene.Build(more: () => {
			healer = BattleScene.Add(BattleScene.UnitPrefab("Priest", attack: -4, count: 1, range: 2), eParty.player, 2, 2);
			friend = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 4, 2);
		});
		// 30 − 12 = 18; the healer's attack of −4 heals it back to 22.
		friend.HP -= 12;
		Fixture.Click(healer.gameObject);
		BattleScene.Order("hexHeal", Cube(4, 2));
		EngineHost.RunSeconds(2f);
		Assert.Equal(22, friend.HP);
		Assert.False(healer.CanAttackTargetAllies());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AJoinMarkerStandsOnlyOnAWoundedUnitOfItsKindInReachAndJoinsThem()
	{
		Unit a = null, b = null, other = null, far = null;
		BattleScene.Build(more: () => {
			GameObject infantry = BattleScene.UnitPrefab("Infantry");
			a = BattleScene.Add(infantry, eParty.player, 2, 2);
			b = BattleScene.Add(infantry, eParty.player, 3, 2);
			BattleScene.Add(infantry, eParty.player, 1, 2);
			other = BattleScene.Add(BattleScene.UnitPrefab("Archer", range: 3), eParty.player, 2, 3);
			far = BattleScene.Add(infantry, eParty.player, 14, 14);
		});
		a.Hit(20, null, null, false);
		// Only b is wounded, of the same kind and in reach. The other infantry is unhurt, other is
		// an archer and far is out of reach.
		foreach (Unit u in new[] { b, other, far }) u.Hit(10, null, null, false);
		Fixture.Click(a.gameObject);
		Assert.Equal(new[] { Cube(3, 2) }, BattleScene.MarkedCells("hexJoin"));
		BattleScene.Order("hexJoin", Cube(3, 2));
		EngineHost.Step(3);
		Assert.Equal(3, b.count);
		// a keeps 10 HP and b keeps 20, so the joined unit has 30. a is destroyed, and a destroyed
		// object converts to false.
		Assert.Equal(30, b.HP);
		Assert.False(a);
		Assert.Empty(BattleScene.MarkedCells("hexJoin"));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void EndTurnRunsTheEnemyAIAndTheNextTurnRefreshesThePlayersUnits()
	{
		Unit u = null, enemy = null;
		BattleScene.Build(more: () => {
			u = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 8, 2);
		});
		// The first click on this button starts turn 1.
		Fixture.Click(BattleScene.newTurnButton);
		Assert.Equal(1, Mission.turn);
		Fixture.Click(u.gameObject);
		BattleScene.Order("hexMove", Cube(3, 2));
		EngineHost.RunSeconds(3f);
		Assert.Equal(9, u.MoveRange());

		Fixture.Click(BattleScene.fight.endTurnButton);
		Assert.True(EngineHost.RunUntil(() => BattleScene.fight.newTurnWindow.activeSelf, 2000));
		// The orc walks four hexes, from column 8 to column 4, next to u, and attacks it.
		Assert.Equal(Cube(4, 2), enemy.GetPos());
		Assert.True(u.HP < 30);
		Fixture.Click(BattleScene.newTurnButton);
		Assert.Equal(2, Mission.turn);
		Assert.Equal(12, u.MoveRange());
		Assert.True(BattleScene.fight.ingameUI.activeSelf);
		Assert.Empty(EngineHost.Errors());
	}

	// The dialogue the script waits on opens with the key's text; a tap on its window closes it.
	static void Dialogue(string key)
	{
		Assert.True(EngineHost.RunUntil(() => global::Dialogue.IsOpen(), 1000), "no dialogue " + key);
		Assert.Equal(Trl.Get(key), BattleScene.dialogueText.text);
		Fixture.Click(BattleScene.dialogueWindow);
	}

	[Fact]
	public void TheTutorialStepsForwardOnItsConditionsAndSavesItsCompletion()
	{
		Unit[] units = new Unit[4], enemies = new Unit[9];
		Transform[] points = new Transform[5];
		EngineHost.RegisterScene("Tutorial", () => {
			BattleScene.Objects();
			GameObject infantry = BattleScene.UnitPrefab("Infantry");
			// Only unit 0 starts on the player's side. Enemy 0 stands at (6, 2) and the rest wait
			// on row 12.
			for (int i = 0; i < 4; i++) units[i] = BattleScene.Add(infantry, i == 0 ? eParty.player : eParty.neutral, 2, 2 + 2 * i);
			for (int i = 0; i < 9; i++) enemies[i] = BattleScene.Add(infantry, eParty.neutral, 6 + i, i == 0 ? 2 : 12);
			for (int i = 0; i < 5; i++) { points[i] = new GameObject("point" + i).transform; points[i].position = Map.Cube2World(Cube(4, 5 + 2 * i)); }
			Tutorial t = new GameObject("Tutorial").AddComponent<Tutorial>();
			t.unit = units; t.enemy = enemies; t.point = points;
		});
		EngineHost.LoadScene("Tutorial");
		EngineHost.Step(15);
		Assert.False(enemies[0].gameObject.activeSelf);
		Fixture.Click(BattleScene.newTurnButton);
		Dialogue("tDT_3");
		Fixture.Click(units[0].gameObject);
		EngineHost.RunSeconds(1f); // the script looks for the selection twice a second
		BattleScene.Order("hexMove", Cube(3, 2));
		Dialogue("tDT_4");
		Assert.True(EngineHost.RunUntil(() => Tutorial.step == 1 && BattleScene.fight.endTurnButton.activeSelf, 200));
		BattleScene.NextTurn();
		Dialogue("tDT_5");
		Assert.Equal(eParty.enemy, enemies[0].party);
		enemies[0].Die(false);
		Dialogue("tDT_7");
		// Units are put straight onto the points the script waits for, which skips the walk there.
		units[0].TeleportTo(Map.World2Cube(points[1].position));
		units[2].TeleportTo(Map.World2Cube(points[2].position));
		Dialogue("tDT_6");
		Fixture.Click(units[1].gameObject);
		EngineHost.RunSeconds(1f);
		units[1].TeleportTo(Map.World2Cube(points[0].position));
		// The enemies fall in waves of 1–2, 3–5 and 6–8, each after its own dialogue.
		foreach (int[] wave in new[] { new[] { 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 } })
		{
			Dialogue(wave[0] == 1 ? "tDT_8" : wave[0] == 3 ? "tDT_9" : "tDT_10");
			foreach (int e in wave) enemies[e].Die(false);
		}
		Assert.True(EngineHost.RunUntil(() => BattleScene.victoryWindow.activeSelf, 1000));
		// A new player has to read the tutorial flag back from the save.
		Fixture.NewPlayer();
		Assert.True(Player.IsTutorialFinished(eRace.elf));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AnArcherShootsAnEnemyInReachWhoseShieldHalvesTheDamage()
	{
		Unit archer = null, enemy = null;
		BattleScene.Build(more: () => {
			archer = BattleScene.Add(BattleScene.UnitPrefab("Archer", attack: 6, count: 1, range: 4), eParty.player, 2, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 2);
			enemy.shield = 50;
			BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 12, 2);
		});
		Fixture.Click(archer.gameObject);
		// The second orc at column 12 is outside the range of 4, so only one hex is marked.
		Assert.Equal(new[] { Cube(5, 2) }, BattleScene.MarkedCells("hexAttack"));
		BattleScene.Order("hexAttack", Cube(5, 2));
		Assert.True(EngineHost.RunUntil(() => Missile.HaveActiveMissiles(), 200));
		Assert.True(EngineHost.RunUntil(() => enemy.HP < 30, 200));
		// An attack of 6 is halved by the 50 shield to 3, so 30 becomes 27.
		Assert.Equal(27, enemy.HP);
		Assert.Equal(3, BattleScene.FlyingNumberShown());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AnAIHealerHealsTheWoundedAllyInReachAndOneOutOfReachWalksTowardIt()
	{
		Unit wounded = null, near = null, far = null;
		BattleScene.Build(more: () => {
			GameObject healer = BattleScene.UnitPrefab("Shaman", attack: -4, count: 1, move: 2);
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 1, 14);
			wounded = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 4, 2);
			near = BattleScene.Add(healer, eParty.enemy, 6, 2);
			far = BattleScene.Add(healer, eParty.enemy, 14, 2);
		});
		wounded.HP = 10;
		// PassTurn keeps the wounded orc in place, so the distances below stay fixed.
		wounded.SetAIsetting(eAIType.PassTurn);
		Fixture.Click(BattleScene.newTurnButton);
		BattleScene.NextTurn();
		// 10 + 4 healed. The far healer walks its 2 hexes, from column 14 to 12.
		Assert.Equal(14, wounded.HP);
		Assert.Equal(1, Map.Distance(near.GetPos(), wounded.GetPos()));
		Assert.Equal(Cube(12, 2), far.GetPos());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AnAIHealerWithNoWoundedAllyWalksTowardTheNearestUnit()
	{
		Unit ally = null, healer = null;
		BattleScene.Build(more: () => {
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 1, 14);
			ally = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 4, 2);
			healer = BattleScene.Add(BattleScene.UnitPrefab("Shaman", attack: -4, count: 1, move: 2), eParty.enemy, 14, 2);
		});
		ally.SetAIsetting(eAIType.PassTurn);
		Fixture.Click(BattleScene.newTurnButton);
		BattleScene.NextTurn();
		// The healer walks its 2 hexes toward the orc at column 4.
		Assert.Equal(Cube(12, 2), healer.GetPos());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AnEnemyOutOfReachIsAttackedAfterAWalkAndAMoveCanBeUndone()
	{
		Unit u = null, enemy = null;
		BattleScene.Build(more: () => {
			u = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc", hp: 20), eParty.enemy, 6, 2);
		});
		Fixture.Click(BattleScene.newTurnButton);
		Fixture.Click(u.gameObject);
		BattleScene.Order("hexMove", Cube(2, 4));
		Assert.True(EngineHost.RunUntil(() => BattleScene.fight.undoMoveButton.activeSelf, 500));
		Fixture.Click(BattleScene.fight.undoMoveButton);
		Assert.Equal(Cube(2, 2), u.GetPos());
		// Undo returns the unit to where it started, with all 12 move points.
		Assert.Equal(12, u.MoveRange());

		// The enemy at column 6 is beyond a plain attack, so the unit first walks next to it.
		BattleScene.Order("hexAttack", Cube(6, 2));
		EngineHost.RunSeconds(10f);
		Assert.Equal(1, Map.Distance(u.GetPos(), enemy.GetPos()));
		Assert.Equal(45, enemy.HP);
		Assert.Empty(EngineHost.Errors());
	}
}
