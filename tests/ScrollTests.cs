using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ScrollTests
{
	UI_ScrollsWindow window;
	UI_Chest chestUI;

	public ScrollTests()
	{
		Fixture.NewStart();
		Fixture.NewPlayer();
		// Tutorial and skirmish flags are static, so they are cleared here to keep the battle a
		// plain mission.
		Tutorial.tutorial = false; Skirmish.skirmish = false;
		BattleScene.Prefabs(root => {
			Param(root, eScroll.iron_golem_list, eCastPlace.enemy, 0, 12);
			Param(root, eScroll.shield_50, eCastPlace.friend, 3);
			Param(root, eScroll.healing_50, eCastPlace.friend, 1);
			ScrollParam fire = Param(root, eScroll.fireball, eCastPlace.enemy, 0, 7);
			fire.range = 1;
			fire.prefab = EngineHost.CreatePrefab(null, () => { GameObject g = new GameObject("Fireball"); g.AddComponent<MissileVertical>(); return g; });
		});
		// Turns off the end-of-move confirmation, so the tests' own clicks and turn ends are not
		// held up by a prompt.
		MUI_data.Set((int)eCheck.confirmEndMove, false);
		// A fixed seed makes any random rolls in battle repeat from run to run.
		UnityEngine.Random.InitState(7);
	}

	// A scroll's settings as the ScrollsParam prefab holds them, with its buff and cast-marker prefabs.
	static ScrollParam Param(GameObject root, eScroll id, eCastPlace castOn, int turns, int damage = 0)
	{
		ScrollParam p = new GameObject("p" + id).AddComponent<ScrollParam>();
		p.transform.parent = root.transform;
		// Scrolls cast on an enemy count as negative buffs and all others as positive.
		p.id = id; p.castOn = castOn; p.type = castOn == eCastPlace.enemy ? eBuffType.negative : eBuffType.positive;
		p.turns_value = new SingleMulti_Val_int(turns); p.damage_value = new SingleMulti_Val_int(damage);
		p.icon = new Material((Shader)null) { name = id.ToString() };
		p.prefab = EngineHost.CreatePrefab(null, () => new GameObject("buff" + id));
		p.castHex = EngineHost.CreatePrefab(null, () => {
			GameObject g = new GameObject("castHex" + id);
			g.AddComponent<MeshRenderer>(); g.AddComponent<MeshCollider>();
			g.tag = "hexScroll"; g.layer = LayerMask.NameToLayer("hex");
			return g;
		});
		return p;
	}

	// The battle scene with the scroll window (its open button calls OpenWindow) and the chest window.
	void Scene(System.Action units)
	{
		BattleScene.Build(more: () => {
			window = new GameObject("ScrollsWindow").AddComponent<UI_ScrollsWindow>();
			window.button = new GameObject("open");
			MUI_click_CallFunction_OpenUrl open = window.button.AddComponent<MUI_click_CallFunction_OpenUrl>();
			open.objectToCall = window.gameObject; open.functionToCall = "OpenWindow";
			window.buttonClose = new GameObject("close"); window.window = new GameObject("window"); window.text = new GameObject("empty");
			window.iconPrefab = new GameObject("icon");
			window.iconPrefab.AddComponent<MeshRenderer>();
			ScrollIcon icon = window.iconPrefab.AddComponent<ScrollIcon>();
			icon.numText = new GameObject("num").AddComponent<TextMesh>();
			icon.numText.transform.parent = window.iconPrefab.transform;

			chestUI = new GameObject("ChestUI").AddComponent<UI_Chest>();
			chestUI.hideUI = new GameObject("hud"); chestUI.window = new GameObject("chestWindow");
			chestUI.title = new GameObject("title").AddComponent<TextMesh>();
			chestUI.title.gameObject.AddComponent<MUI_text_layout>();
			chestUI.closeSingle = new GameObject("cs"); chestUI.closeMulti = new GameObject("cm"); chestUI.infoMulti = new GameObject("im");
			chestUI.text = Enumerable.Range(0, 3).Select(i => new GameObject("slot" + i).AddComponent<TextMesh>()).ToArray();
			chestUI.icon = Enumerable.Range(0, 3).Select(i => (Renderer)new GameObject("slotIcon" + i).AddComponent<MeshRenderer>()).ToArray();
			chestUI.goldMaterial = new Material((Shader)null) { name = "gold" };
			units();
		});
	}

	static Unit Hero(float hp = 10)
	{
		// Heroes stand at (2,2); the default of 10 HP is raised only where a heal needs headroom.
		Unit hero = BattleScene.Add(BattleScene.UnitPrefab("Hero", hp: hp, count: 1), eParty.player, 2, 2);
		hero.hero = true;
		return hero;
	}

	// What the open scroll window lists: each icon's scroll and the number it shows.
	string[] Listed()
	{
		return window.window.GetComponentsInChildren<ScrollIcon>().Select(i => i.id + " " + i.numText.text).ToArray();
	}

	// The player selects the caster, opens the scroll window and clicks the scroll's icon.
	void Pick(Unit caster, eScroll id)
	{
		Fixture.Click(caster.gameObject);
		Fixture.Click(window.button);
		Fixture.Click(window.window.GetComponentsInChildren<ScrollIcon>().First(i => i.id == id).gameObject);
	}

	void Cast(Unit caster, eScroll id, Unit target)
	{
		Pick(caster, id);
		GameObject hex = BattleScene.MarkerAt("hexScroll", target.GetPos());
		Assert.NotNull(hex);
		Fixture.Click(hex);
	}

	int Stock(eScroll id)
	{
		// The window and the tests count the player's and the mission's stocks together.
		return Player.GetScrolls().GetScrollAmount(id) + Mission.GetScrolls().GetScrollAmount(id);
	}

	[Fact]
	public void AnOffensiveScrollCastOnAnEnemyHexDamagesItAndUsesOneFromTheStock()
	{
		Unit hero = null, enemy = null;
		Scene(() => {
			hero = Hero();
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 2);
		});
		Player.GetScrolls().AddScroll(eScroll.iron_golem_list, 2);
		hero.castCount = 1;
		Pick(hero, eScroll.iron_golem_list);
		// Only the enemy's cell is marked, because this scroll may be cast only on an enemy.
		Assert.Equal(new[] { enemy.GetPos() }, BattleScene.MarkedCells("hexScroll"));
		Fixture.Click(BattleScene.MarkerAt("hexScroll", enemy.GetPos()));
		// The Orc starts at 30 HP and the scroll deals 12: 30 - 12 = 18.
		Assert.Equal(18, enemy.HP);
		Assert.Equal(1, Stock(eScroll.iron_golem_list));
		Assert.Equal(0, hero.castCount);
		Assert.Empty(BattleScene.MarkedCells("hexScroll"));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AnAreaScrollShowsItsAreaOnTheFirstTapAndHitsEveryUnitInItOnTheSecond()
	{
		Unit hero = null, enemy = null, enemy2 = null, far = null;
		Scene(() => {
			hero = Hero();
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 2);
			enemy2 = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 3);
			far = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 5);
			// The area's centre marker, tapped to confirm.
			BattleScene.scrolls.hex2red = EngineHost.CreatePrefab(null, () => {
				GameObject g = new GameObject("hex2red");
				g.AddComponent<MeshCollider>(); g.tag = "hexScroll"; g.layer = LayerMask.NameToLayer("hex");
				return g;
			});
		});
		Player.GetScrolls().AddScroll(eScroll.fireball, 1);
		hero.castCount = 1;
		Cast(hero, eScroll.fireball, enemy);
		// Range 1 on a hex grid marks the centre plus its six neighbours: 7 cells.
		Assert.Equal(7, BattleScene.MarkedCells("hexScroll").Length);
		// The first tap only shows the area, so nothing has been hit yet.
		Assert.Equal(30, enemy.HP);
		Fixture.Click(BattleScene.MarkerAt("hexScroll", enemy.GetPos()));
		// The fireball lands as a falling missile, so the damage comes only after it has had time
		// to arrive.
		EngineHost.RunSeconds(6f);
		// Both adjacent Orcs lose the fireball's 7 (30 - 7 = 23); the Orc at (5,5) lies outside
		// range 1.
		Assert.Equal(new float[] { 23, 23, 30 }, new[] { enemy.HP, enemy2.HP, far.HP });
		Assert.Equal(0, Stock(eScroll.fireball));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void TheFireTemplesRainTakesTheRemoteFlagItIsGiven()
	{
		Unit hero = null, enemy = null;
		Scene(() => {
			hero = Hero();
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 2);
		});
		// A remote rain only shows: the side that cast it sends the hits.
		hero.TempleOfFireScript(hero, ScrollsParam.Get(eScroll.fireball), enemy.transform.position, 100, 1, true);
		// Missiles must still fly for a remote rain, even though it deals no damage.
		Assert.True(EngineHost.RunUntil(() => Missile.HaveActiveMissiles(), 100));
		EngineHost.RunSeconds(6f);
		Assert.Equal(30, enemy.HP);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AShieldOnAFriendHalvesTheDamageItTakesUntilItsTurnsEnd()
	{
		Unit hero = null, friend = null, enemy = null;
		Scene(() => {
			hero = Hero();
			friend = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 3, 2);
			enemy = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 8, 2);
		});
		Player.GetScrolls().AddScroll(eScroll.shield_50, 1);
		hero.castCount = 1;
		Cast(hero, eScroll.shield_50, friend);
		Assert.NotNull(friend.GetComponentInChildren<Scroll>());
		Assert.Equal(0, Stock(eScroll.shield_50));
		friend.Hit(10, enemy, null, false);
		// Half of 10 is taken while the shield lasts: 30 - 5 = 25.
		Assert.Equal(25, friend.HP);
		// After two of its three turns the shield still holds.
		UnitManager.EndTurn(true); UnitManager.EndTurn(true);
		friend.Hit(10, enemy, null, false);
		Assert.Equal(20, friend.HP);
		UnitManager.EndTurn(true);
		// A frame is stepped because the expired buff object is destroyed only at the end of the
		// frame.
		EngineHost.Step(1);
		Assert.Null(friend.GetComponentInChildren<Scroll>());
		friend.Hit(10, enemy, null, false);
		// Without the shield the full 10 lands: 20 - 10 = 10.
		Assert.Equal(10, friend.HP);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void APotionHealsTheUnitThatDrinksIt()
	{
		Unit hero = null;
		Scene(() => {
			hero = Hero(120);
		});
		hero.HP = 40;
		Player.GetScrolls().AddScroll(eScroll.healing_50, 1);
		hero.castCount = 1;
		Cast(hero, eScroll.healing_50, hero);
		// The potion heals 50 at once: 40 + 50 = 90, and it leaves no buff behind.
		Assert.Equal(90, hero.HP);
		Assert.Null(hero.GetComponentInChildren<Scroll>());
		Assert.Equal(0, Stock(eScroll.healing_50));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void ACastWithNoCastLeftOrOnAHexTheScrollMayNotTargetIsRefusedAndTheStockKept()
	{
		Unit hero = null, friend = null;
		Scene(() => {
			hero = Hero();
			friend = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 3, 2);
			BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.enemy, 5, 2);
		});
		Player.GetScrolls().AddScroll(eScroll.iron_golem_list, 2);
		hero.castCount = 0; // no cast left this turn: no hex is offered
		Pick(hero, eScroll.iron_golem_list);
		// With no cast left the scroll can be picked, but no hex is offered.
		Assert.Empty(BattleScene.MarkedCells("hexScroll"));
		hero.castCount = 1;
		Pick(hero, eScroll.iron_golem_list);
		Assert.NotEmpty(BattleScene.MarkedCells("hexScroll"));
		// This scroll targets enemies only, so the friend's cell gets no marker.
		Assert.Null(BattleScene.MarkerAt("hexScroll", friend.GetPos()));
		Fixture.Click(friend.gameObject);
		Assert.Equal(30, friend.HP);
		Assert.Equal(2, Stock(eScroll.iron_golem_list));
		// A refused cast keeps both the stock and the cast count, and clears the selection.
		Assert.Equal(1, hero.castCount);
		Assert.False(ScrollManager.Busy());
		Assert.Empty(BattleScene.MarkedCells("hexScroll"));
	}

	[Fact]
	public void TheScrollWindowListsThePlayersAndTheMissionsStockMergedInPriorityOrder()
	{
		Unit hero = null;
		Scene(() => {
			hero = Hero();
		});
		Player.GetScrolls().AddScroll(eScroll.healing_50, 3);
		Player.GetScrolls().AddScroll(eScroll.shield_50, 1);
		Mission.AddScroll(eScroll.healing_50, 1);
		Mission.AddScroll(eScroll.iron_golem_list, 2);
		// The open button stays hidden until a unit is selected.
		Assert.False(window.button.activeSelf);
		Fixture.Click(hero.gameObject);
		Fixture.Click(window.button);
		Assert.True(window.window.activeSelf);
		// Healing shows 3 + 1 = 4, from the player's and the mission's stocks merged into one
		// entry.
		Assert.Equal(new[] { "iron_golem_list 2", "shield_50 1", "healing_50 4" }, Listed());
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AUnitSteppingOntoAChestOpensItsRewardsWhichReachThePlayersStockAtVictory()
	{
		Unit u = null;
		Chest chest = null;
		Scene(() => {
			u = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.player, 2, 2);
			chest = new GameObject("Chest").AddComponent<Chest>();
			chest.transform.position = Map.Cube2World(BattleScene.Cube(4, 2));
			chest.scroll = eScroll.shield_50; chest.scrollCount = 2; chest.gold = 100;
		});
		int gold = Player.GetGold();
		Fixture.Click(u.gameObject);
		BattleScene.Order("hexMove", BattleScene.Cube(4, 2));
		EngineHost.RunSeconds(4f);
		Assert.Equal(BattleScene.Cube(4, 2), u.GetPos());
		Assert.True(chestUI.window.activeSelf);
		Assert.False(chest.gameObject.activeSelf);
		// Slot 0 stays hidden; slot 1 shows the scroll and slot 2 the gold.
		Assert.Equal(new[] { false, true, true }, chestUI.icon.Select(i => i.gameObject.activeSelf));
		Assert.Equal("shield_50", chestUI.icon[1].material.name);
		Assert.Equal(new[] { "2x", "100" }, new[] { chestUI.text[1].text, chestUI.text[2].text });
		// Gold is credited as soon as the chest opens, but scrolls reach the player's stock only
		// at victory.
		Assert.Equal(gold + 100, Player.GetGold());
		UI_Victory.Victory();
		Assert.Equal(2, Player.GetScrolls().GetScrollAmount(eScroll.shield_50));
		Assert.Empty(EngineHost.Errors());
	}
}
