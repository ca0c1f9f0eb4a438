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
		UnityEngine.Random.InitState(3);
	}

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
		Fixture.NewPlayer();
		Assert.Equal(1, MissionManager.GetStars("human_1"));
		Assert.Empty(EngineHost.Errors());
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
			next.active = false;
			next.actions[1].go = next.gameObject;
			Node("turn2", new[] { new Condition { condition = Condition.eCondition.turnEqual, param = 2 } },
				new Action { action = Action.eAction.showDialog, str = "tVerPrefix" },
				new Action { action = Action.eAction.activateNode, go = next.gameObject });
		});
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
	public void BadDataIsReportedAndNotRunWhileTheRestOfTheScriptRuns()
	{
		BattleScene.Build(more: () => {
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2).missionID = 1;
			GameObject noData = new GameObject("noData");
			Node("bad", null,
				new Action { action = Action.eAction.showDialog, str = "tNoSuchText" },
				new Action { action = Action.eAction.AddScrollToUnitId, id = 1, go = noData },
				new Action { action = Action.eAction.setStep, id = 3 });
			Node("badCondition", new[] { new Condition { condition = Condition.eCondition.turnModuloIsEqualTo, param = 0 } },
				new Action { action = Action.eAction.setStep, id = 5 });
		});
		Fixture.Click(BattleScene.newTurnButton);
		Assert.False(Dialogue.IsOpen());
		Assert.Equal(3, Mission.step);
		Assert.Contains(EngineHost.Errors(), l => l.Contains("tNoSuchText"));
		Assert.Contains(EngineHost.Errors(), l => l.Contains(MissionLogic.NO_LOGIC_COMPLEX_DATA));
		Assert.Contains(EngineHost.Errors(), l => l.Contains("Division by 0"));
		Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("Exception"));
	}
}
