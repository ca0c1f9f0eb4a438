using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.Detectors;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 7: a multiplayer match on the game's server stand-in; and issue 3's anti-cheat start/stop.
public class MultiplayerTests : System.IDisposable
{
	/// <summary>
	/// Each test starts a server of its own, and the constructor points the game at it before any
	/// match is built.
	/// </summary>
	readonly GameServer server;
	// Each test plays a match of its own: a message the game still had queued when a test ended
	// (sent to the server address of that moment) can reach the next test's server, but not its match.
	static int matches;
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets a fresh id: m1, m2, and so on.
	/// </summary>
	readonly string match = "m" + ++matches;
	MultiplayerGame game;
	UI_Multiplayer ui;

	public MultiplayerTests()
	{
		// The order matters: the profile has to exist and be loaded before the server and the
		// match, just as in the game.
		Fixture.NewStart();
		Fixture.NewPlayer();
		BattleScene.Prefabs();
		Player.Init();	// the profile is loaded long before a match
		server = new GameServer().Start();
		MultiplayerWWW.serverUrl = server.Url;
		// Leaving a match loads this scene. An empty registration lets that load succeed, so tests
		// can check the active scene's name.
		EngineHost.RegisterScene("base_human", () => { });
	}

	/// <summary>
	/// The match instance and both detectors are statics. Left set, they would carry over into the
	/// next test.
	/// </summary>
	public void Dispose()
	{
		server.Dispose();
		MultiplayerGame.instance = null;
		SpeedHackDetector.Dispose();
		ObscuredCheatingDetector.Dispose();
	}

	/// <summary>
	/// Seat n plays as netPlayer1 + n on team n, so seat 0 is netPlayer1 and seat 1 is netPlayer2.
	/// </summary>
	static MultiplayerPlayer Seat(int num, uint account, string name, string clan = "")
	{
		return new MultiplayerPlayer { networkNum = num, party = eParty.netPlayer1 + num, team = num, accountUID = account, playerName = name, clanName = clan };
	}

	// The match of the scene (made inside a build); this seat is seat 0.
	void Match(params MultiplayerPlayer[] seats)
	{
		game = new GameObject("MultiplayerGame").AddComponent<MultiplayerGame>();
		game.matchId = match;
		game.players = seats.ToList();
		ui = new GameObject("UI_Multiplayer").AddComponent<UI_Multiplayer>();
	}

	static MultiplayerPlayer[] TwoSeats() { return new[] { Seat(0, 100, "Me"), Seat(1, 200, "Rival", "Wolves") }; }

	// The other seat says hello and the match starts.
	void StartMatch()
	{
		// The match waits for the other seat before it starts.
		server.Post(match, 1, "hello");
		Assert.True(Fixture.Until(() => game.IsGameStarted()));
	}

	/// <summary>
	/// Only messages from seat 0 (the local seat) count.
	/// </summary>
	bool Sent(string message) { return server.Messages(match).Contains(new KeyValuePair<int, string>(0, message)); }

	[Fact]
	public void MovesAndAttacksGoBetweenTheSeatsAndEndingTheTurnHandsItOver()
	{
		// Turns off the end-move confirmation, so the end-turn click below is all it takes to end
		// the turn.
		MUI_data.Set((int)eCheck.confirmEndMove, false);
		// A fixed seed keeps the fight's outcome and its messages the same on every run.
		UnityEngine.Random.InitState(5);
		Unit mine = null, theirs = null;
		BattleScene.Build(more: () =>
		{
			Match(TwoSeats());
			// Each side has 3 units of 10 hp, 30 in all. Three hits of 5 (25, 20, 15) leave theirs
			// at 15.
			mine = BattleScene.Add(BattleScene.UnitPrefab("Infantry", hp: 10, attack: 5, count: 3), eParty.netPlayer1, 2, 2);
			theirs = BattleScene.Add(BattleScene.UnitPrefab("Orc", hp: 10, attack: 5, count: 3), eParty.netPlayer2, 6, 2);
		});
		StartMatch();
		Assert.True(EngineHost.RunUntil(() => MultiplayerMission.IsCurrentTurnOfLocalPlayer(), 100));
		string m = mine.GetMultiUID().ToString(), t = theirs.GetMultiUID().ToString();

		Fixture.Click(mine.gameObject);
		// Cube coordinates take -(x+y) as the third value, so cell (5,2) is sent as 5,2,-7.
		BattleScene.Order("hexMove", BattleScene.Cube(5, 2));
		Assert.True(EngineHost.RunUntil(() => mine.GetPos() == BattleScene.Cube(5, 2) && !FightManager.Busy(), 500));
		BattleScene.Order("hexAttack", BattleScene.Cube(6, 2));
		// Gives the attack and the answering hits time to play out before the HP is read.
		EngineHost.RunSeconds(3f);
		Assert.Equal(15, theirs.HP);
		Fixture.Click(BattleScene.fight.endTurnButton);
		Assert.True(Fixture.Until(() => Sent("end 21 0 0,0")));
		Assert.False(MultiplayerMission.IsCurrentTurnOfLocalPlayer());
		// The full, ordered record of what seat 0 sent. Pings and the hello are left out.
		Assert.Equal(new[] { $"move {m} 3,2,-5;4,2,-6;5,2,-7", $"fmove {m} 5,2,-7 90", $"attack {m} {t}", $"hit {t} {m} {m} 5 25",
			$"fattack {m}", $"hit {t} {m} {m} 5 20", $"hit {t} {m} {m} 5 15", "end 21 0 0,0" },
			server.Messages(match).Where(kv => kv.Key == 0 && !kv.Value.StartsWith("rtt") && kv.Value != "hello").Select(kv => kv.Value));

		// The other seat plays the same commands: its unit steps next to ours and hits it.
		int turn = Mission.turn;
		// Replays the same kind of command list as seat 1. Their unit steps to (6,1), next to
		// ours, and one hit of 5 takes ours from 30 to 25.
		foreach (string command in new[] { $"move {t} 6,1,-7", $"fmove {t} 6,1,-7 270", $"attack {t} {m}", $"hit {m} {t} {t} 5 25", $"fattack {t}", "end 20 1 0,0" })
			server.Post(match, 1, command);
		Assert.True(Fixture.Until(() => MultiplayerMission.IsCurrentTurnOfLocalPlayer()));
		Assert.Equal(BattleScene.Cube(6, 1), theirs.GetPos());
		Assert.Equal(25, mine.HP);
		// Both seats have now ended a turn, so the counter has gone up by one.
		Assert.Equal(turn + 1, Mission.turn);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void WhenTheOtherSeatLeavesItsUnitsGoTheLocalSeatWinsAndLeavesWithoutAsking()
	{
		Unit theirs = null;
		GameObject finish = null, menu = null;
		BattleScene.Build(more: () =>
		{
			Match(TwoSeats());
			finish = ui.finishWindow = new GameObject("finish");
			// The window starts hidden, so its becoming active is what marks the end of the match.
			finish.SetActive(false);
			menu = new GameObject("Menu");
			menu.AddComponent<UI_Menu>().exitConfirmWindow = new GameObject("ExitConfirm");
			BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.netPlayer1, 2, 2);
			theirs = BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.netPlayer2, 6, 2);
		});
		StartMatch();
		server.Post(match, 1, "leave");
		Assert.True(Fixture.Until(() => finish.activeSelf));
		// A destroyed Unity object compares as false, so this checks that their unit is gone.
		Assert.False(theirs);
		Assert.Equal(1, game.GetLocalResult());

		// The match already has a result, so exiting goes straight to the base without asking.
		menu.SendMessage("OnExit");
		EngineHost.Step(1);
		Assert.Equal("base_human", SceneManager.GetActiveScene().name);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void TheTurnEndsByItselfAfterTheTimeLimitAndOurUnitsThenTakeNoOrders()
	{
		Unit mine = null;
		BattleScene.Build(more: () =>
		{
			Match(TwoSeats());
			// At 9 seconds the turn is still ours. By 10.5 it has ended on its own and the end
			// message has been sent.
			game.rules.turnTimeLimit = 10f;
			mine = BattleScene.Add(BattleScene.UnitPrefab("Infantry"), eParty.netPlayer1, 2, 2);
			BattleScene.Add(BattleScene.UnitPrefab("Orc"), eParty.netPlayer2, 6, 2);
		});
		StartMatch();
		Assert.True(EngineHost.RunUntil(() => MultiplayerMission.IsCurrentTurnOfLocalPlayer(), 100));
		EngineHost.RunSeconds(9f);
		Assert.True(MultiplayerMission.IsCurrentTurnOfLocalPlayer());
		EngineHost.RunSeconds(1.5f);
		Assert.False(MultiplayerMission.IsCurrentTurnOfLocalPlayer());
		Assert.True(Fixture.Until(() => Sent("end 21 0 0,0")));

		// After the turn has timed out, an order is ignored: the unit stays at (2,2) and no move
		// is sent.
		Fixture.Click(mine.gameObject);
		BattleScene.Order("hexMove", BattleScene.Cube(4, 2));
		EngineHost.RunSeconds(2f);
		Assert.Equal(BattleScene.Cube(2, 2), mine.GetPos());
		Assert.DoesNotContain(server.Messages(match), kv => kv.Value.StartsWith("move"));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void MatchStartRunsTheCheatDetectorsADetectionLeavesAndTheEndStopsThem()
	{
		AntiCheat.Initialize();
		EngineHost.Build(() => Match(TwoSeats()));
		StartMatch();
		Assert.True(SpeedHackDetector.IsRunning);
		Assert.True(ObscuredCheatingDetector.IsRunning);

		// Either detector firing leaves the match. The scene change takes one step, and the other
		// detector is stopped as well.
		Assert.True(SpeedHackDetector.SimulateDetection());
		EngineHost.Step(1);
		Assert.Equal("base_human", SceneManager.GetActiveScene().name);
		Assert.False(ObscuredCheatingDetector.IsRunning);
		Assert.True(Fixture.Until(() => Sent("leave")));	// sent as the match object goes
	}

	[Fact]
	public void AnObscuredValueDetectionLeavesTheMatchAndStopsTheDetectors()
	{
		AntiCheat.Initialize();
		EngineHost.Build(() => Match(TwoSeats()));
		StartMatch();
		Assert.True(ObscuredCheatingDetector.SimulateDetection());
		EngineHost.Step(1);
		Assert.Equal("base_human", SceneManager.GetActiveScene().name);
		Assert.False(SpeedHackDetector.IsRunning);
		Assert.True(Fixture.Until(() => Sent("leave")));	// sent as the match object goes
	}

	[Fact]
	public void OnIOSTheMatchRunsNoCheatDetectors()
	{
		AntiCheat.Initialize();
		// Platform.iOS is static, so the finally block restores it for the tests that follow.
		Platform.iOS = true;
		try
		{
			Assert.False(AntiCheat.IsCheckMultiplayerCheating());
			EngineHost.Build(() => Match(TwoSeats()));
			StartMatch();
			Assert.False(SpeedHackDetector.IsRunning);
			Assert.False(ObscuredCheatingDetector.IsRunning);
		}
		finally { Platform.iOS = false; }
	}

	[Fact]
	public void PlayerListShowsTheOthersWithPingColoursAndBansOne()
	{
		UI_Multiplayer_Players list = null;
		TextMesh[] names = null, pings = null;
		GameObject[] bans = null;
		EngineHost.Build(() =>
		{
			// Neither the local seat nor the seat with account 0 gets a row. Rival and Slow fill
			// two of the three rows, and the third row is hidden.
			Match(Seat(0, 100, "Me"), Seat(1, 200, "Rival", "Wolves"), Seat(2, 0, "AI"), Seat(3, 300, "Slow"));
			list = new GameObject("Players").AddComponent<UI_Multiplayer_Players>();
			names = list.playersNames = new[] { Fixture.Text("name0", list.transform), Fixture.Text("name1", list.transform), Fixture.Text("name2", list.transform) };
			pings = list.playersPingTexts = new[] { Fixture.Text("ping0", list.transform), Fixture.Text("ping1", list.transform), Fixture.Text("ping2", list.transform) };
			bans = list.playersBanButtons = new[] { Fixture.Button("ban0", list.gameObject, "OnBanPlayer", 0), Fixture.Button("ban1", list.gameObject, "OnBanPlayer", 1), Fixture.Button("ban2", list.gameObject, "OnBanPlayer", 2) };
			list.buttonClose = new GameObject("close");
			list.buttonClose.AddComponent<MUI_click_ShowObject>();
			list.buttonScrollPrev = new GameObject("prev");
			list.buttonScrollNext = new GameObject("next");
		});
		server.Post(match, 1, "rtt 90");
		server.Post(match, 3, "rtt 400");
		// Waits for the later of the two pings to be shown. By then the earlier one is shown too.
		Assert.True(Fixture.Until(() => pings[1].text == "400 ms"));

		Assert.Equal("[Wolves] Rival", names[0].text);
		Assert.Equal("Slow", names[1].text);
		Assert.False(names[2].gameObject.activeSelf);
		Assert.Equal("90 ms", pings[0].text);
		// 90 ms is shown in the low colour and 400 ms in the high one.
		Assert.Equal(list.pingColorLow, pings[0].color);
		Assert.Equal(list.pingColorHigh, pings[1].color);
		Assert.True(bans[1].activeSelf);

		// The ban button on row 1 bans the account of the seat shown in that row (300), not seat
		// 1's account.
		bans[1].SendMessage("Click");
		Assert.True(Player.IsNetBannedPlayerID(300));
		Assert.False(Player.IsNetBannedPlayerID(200));
		Assert.Equal("Slow (banned)", names[1].text);
		Assert.False(bans[1].activeSelf);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void AScrolledPlayerListShowsTheNextPlayersAndRefreshesEachPingInItsRow()
	{
		UI_Multiplayer_Players list = null;
		TextMesh[] names = null, pings = null;
		EngineHost.Build(() =>
		{
			// Three other seats and two rows: scrolling once moves the rows from A, B to B, C, and
			// the next button hides because there is nothing further.
			Match(Seat(0, 100, "Me"), Seat(1, 200, "A"), Seat(2, 300, "B"), Seat(3, 400, "C"));
			list = new GameObject("Players").AddComponent<UI_Multiplayer_Players>();
			names = list.playersNames = new[] { Fixture.Text("name0", list.transform), Fixture.Text("name1", list.transform) };
			pings = list.playersPingTexts = new[] { Fixture.Text("ping0", list.transform), Fixture.Text("ping1", list.transform) };
			list.playersBanButtons = new[] { new GameObject("ban0"), new GameObject("ban1") };
			list.buttonClose = new GameObject("close");
			list.buttonClose.AddComponent<MUI_click_ShowObject>();
			list.buttonScrollPrev = new GameObject("prev");
			list.buttonScrollNext = Fixture.Button("next", list.gameObject, "OnScrollNext");
		});
		server.Post(match, 2, "rtt 90");
		server.Post(match, 3, "rtt 400");
		// Before the scroll, row 1 shows B (seat 2), so this waits for B's ping.
		Assert.True(Fixture.Until(() => pings[1].text == "90 ms"));

		list.buttonScrollNext.SendMessage("Click");
		Assert.Equal(new[] { "B", "C" }, names.Select(n => n.text));
		EngineHost.RunSeconds(1.5f); // the next ping refresh
		Assert.Equal(new[] { "90 ms", "400 ms" }, pings.Select(p => p.text));
		Assert.False(list.buttonScrollNext.activeSelf);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void LeavingAStartedMatchAsksWithThePenaltyTextAndGoesBackToTheBase()
	{
		GameObject menu = null, confirm = null;
		TextMesh text = null;
		EngineHost.Build(() =>
		{
			Match(TwoSeats());
			menu = new GameObject("Menu");
			confirm = new GameObject("ExitConfirm");
			confirm.SetActive(false);
			menu.AddComponent<UI_Menu>().exitConfirmWindow = confirm;
			text = confirm.AddComponent<UI_ExitMissionConfirm>().text = Fixture.Text("text", confirm.transform);
			Fixture.Button("exit", menu, "OnExit").transform.parent = menu.transform;
			Fixture.Button("yes", confirm, "OnExitMultiplayer").transform.parent = confirm.transform;
		});
		StartMatch();
		int rating = Player.GetMultiplayerFairnessRating();

		// While the match is running, exiting asks first. The menu hides and the confirm window
		// shows the penalty text.
		GameObject.Find("exit").SendMessage("Click");
		Assert.False(menu.activeSelf);
		Assert.True(confirm.activeSelf);
		Assert.Equal("Leave the game? It counts as a defeat.\nYour fairness rating will drop.", text.text);
		GameObject.Find("yes").SendMessage("Click");
		EngineHost.Step(1);
		Assert.Equal("base_human", SceneManager.GetActiveScene().name);
		Assert.True(Fixture.Until(() => Sent("leave")));	// sent as the match object goes
		Assert.Equal(rating, Player.GetMultiplayerFairnessRating());
		Assert.Empty(EngineHost.Errors());
	}
}
