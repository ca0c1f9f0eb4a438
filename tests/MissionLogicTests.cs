using StandIn;
using UnityEngine;
using Xunit;

public class MissionLogicTests
{
	public MissionLogicTests()
	{
		Fixture.NewStart();
		Fixture.NewPlayer();
		BattleScene.Prefabs();
		Player.Init();
		MUI_data.Set((int)eCheck.confirmEndMove, false);
		// A fixed seed makes the attack below end the same way on every run.
		UnityEngine.Random.InitState(3);
	}

	/// <summary>
	/// conditions may be null for a node that acts without conditions.
	/// </summary>
	static MissionLogic Node(string name, Condition[] conditions, params Action[] actions)
	{
		MissionLogic n = new GameObject(name).AddComponent<MissionLogic>();
		n.conditions = conditions;
		n.actions = actions;
		return n;
	}

	[Fact]
	public void WhenTheLastEnemyDiesTheVictoryNodeShowsTheVictoryAndTheStarReachesTheProfile()
	{
		Player.SetCurrentMission("human_1");
		Unit u = null, enemy = null;
		BattleScene.Build(more: () => {
			u = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc", hp: 4, count: 2), eParty.enemy, 3, 2);
			Node("win", new[] { new Condition { condition = Condition.eCondition.enemyPartyDestroyed } }, new Action { action = Action.eAction.victory });
		});
		Fixture.Click(BattleScene.newTurnButton);
		Assert.False(BattleScene.victoryWindow.activeSelf);
		Fixture.Click(u.gameObject);
		BattleScene.Order("hexAttack", BattleScene.Cube(3, 2));
		EngineHost.RunSeconds(3f);
		Assert.False(enemy.IsAlive());
		BattleScene.NextTurn();
		Assert.True(BattleScene.victoryWindow.activeSelf);
		Assert.True(BattleScene.stars[0].activeSelf && !BattleScene.stars[1].activeSelf);
		// Reloading the profile proves the star was saved to disk.
		Fixture.NewPlayer();
		Assert.Equal(1, MissionManager.GetStars("human_1"));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AMissionContinuedAfterItsTargetDiedIsWonWhenTheVictoryNodesOtherConditionHolds()
	{
		Player.SetCurrentMission("human_1");
		GameObject infantry = BattleScene.UnitPrefab("Infantry"), orc = BattleScene.UnitPrefab("Orc");
		foreach (GameObject p in new[] { infantry, orc })
		{
			// The path and asset let units be respawned when the saved mission loads.
			p.GetComponent<Unit>().prefabPath = "Units/" + p.name;
			EngineHost.RegisterAsset("Units/" + p.name, p);
		}
		Unit target = null;
		EngineHost.RegisterScene("human_1", () => {
			BattleScene.Objects();
			BattleScene.Add(infantry, eParty.player, 2, 2);
			target = BattleScene.Add(orc, eParty.enemy, 12, 12);
			// Matches param 5 of the unitID_destroyed condition.
			target.missionID = 5;
			Node("win", new[] {
				new Condition { condition = Condition.eCondition.unitID_destroyed, param = 5 },
				new Condition { condition = Condition.eCondition.turnEqualOrGreaterThan, param = 3 } },
				new Action { action = Action.eAction.victory });
		});
		EngineHost.LoadScene("human_1");
		EngineHost.Step(15);
		Fixture.Click(BattleScene.newTurnButton);
		// The target dies on turn 1, but victory also needs turn 3 or later.
		target.Die(false);
		BattleScene.NextTurn();

		EngineHost.LoadScene("mainmenu");
		Assert.True(SaveLoadManager.LoadLastMissionFromMainMenu());
		EngineHost.Step(15);
		// After reloading, the unit is gone, yet its death must still count for the victory node.
		Assert.Null(UnitManager.GetUnitByID(5));
		Fixture.Click(BattleScene.newTurnButton);
		Assert.Equal(2, Mission.turn);
		Assert.False(BattleScene.victoryWindow.activeSelf);
		BattleScene.NextTurn();
		Assert.True(BattleScene.victoryWindow.activeSelf);
	}

	[Fact]
	public void OnItsTurnANodeShowsItsDialogueAndActivatesTheNextWhichSpawnsAnEnemy()
	{
		Unit boss = null;
		MissionLogic next = null;
		GameObject orc = BattleScene.UnitPrefab("Orc");
		BattleScene.Build(more: () => {
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2);
			boss = BattleScene.Add(orc, eParty.enemy, 12, 12);
			boss.missionID = 7;
			next = Node("spawn", null,
				new Action { action = Action.eAction.spawnUnitAroundUnitID, id = 7, go = orc },
				new Action { action = Action.eAction.deactivateNode });
			// The spawn node starts inactive and deactivates itself, so it spawns one orc once,
			// giving two enemies.
			next.active = false;
			next.actions[1].go = next.gameObject;
			Node("turn2", new[] { new Condition { condition = Condition.eCondition.turnEqual, param = 2 } },
				new Action { action = Action.eAction.showDialog, str = "tVerPrefix" },
				new Action { action = Action.eAction.activateNode, go = next.gameObject });
		});
		// The boss only passes, so no fighting changes the enemy count.
		boss.SetAIsetting(eAIType.PassTurn);
		Fixture.Click(BattleScene.newTurnButton);
		Assert.False(BattleScene.dialogueWindow.activeSelf);
		BattleScene.NextTurn();
		Assert.True(BattleScene.dialogueWindow.activeSelf);
		Assert.Equal(Trl.Get("tVerPrefix"), BattleScene.dialogueText.text);
		EngineHost.Step(10);
		Assert.Equal(2, UnitManager.CountUnits(eParty.enemy));
		Assert.False(next.IsNodeActive());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void BadDataIsReportedInTheLog()
	{
		BattleScene.Build(more: () => {
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2).missionID = 1;
			GameObject noData = new GameObject("noData");
			Node("bad", null,
				new Action { action = Action.eAction.showDialog, str = "tNoSuchText" },
				new Action { action = Action.eAction.AddScrollToUnitId, id = 1, go = noData },
				new Action { action = Action.eAction.setStep, id = 3 });
			// A modulo of 0 must be reported as "Division by 0".
			Node("badCondition", new[] { new Condition { condition = Condition.eCondition.turnModuloIsEqualTo, param = 0 } },
				new Action { action = Action.eAction.setStep, id = 5 });
		});
		Fixture.Click(BattleScene.newTurnButton);
		// CheckData only logs: the actions still run (the scroll one, without its data, throws).
		Assert.Contains(EngineHost.Errors(), l => l.Contains("tNoSuchText"));
		Assert.Contains(EngineHost.Errors(), l => l.Contains(MissionLogic.NO_LOGIC_COMPLEX_DATA));
		Assert.Contains(EngineHost.Errors(), l => l.Contains("Division by 0"));
	}
}
