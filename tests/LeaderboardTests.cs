using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Issue 15: the multiplayer scene's leaderboard and rules screens, on the game's server stand-in.
public class LeaderboardTests : System.IDisposable
{
	readonly GameServer server;
	MultiplayerSession session;
	MultiplayerLeaderboardsScreen board;
	GameObject startScreen, clanScreen, prev, switchType, switchClans;
	TextMesh typeText;
	TextMesh[] pos, names, points, games;

	public LeaderboardTests()
	{
		Fixture.NewStart();
		// The English text is asserted below. Signing out clears any user left from an earlier
		// test.
		Trl.SetLanguage("en");
		Platform.races_3 = false;
		CloudSave_UserSession.SignOut();
		server = new GameServer().Start();
		MultiplayerWWW.serverUrl = server.Url;
	}

	public void Dispose()
	{
		server.Dispose();
		// The sign-in is static, so it is cleared here too.
		CloudSave_UserSession.SignOut();
	}

	// The multiplayer scene with its session, start and clan screens and the leaderboard screen (3 rows), opened.
	void OpenLeaderboards()
	{
		EngineHost.Build(() =>
		{
			session = new GameObject("session").AddComponent<MultiplayerSession>();
			startScreen = new GameObject("startScreen");
			clanScreen = new GameObject("clanScreen");
			GameObject screen = new GameObject("leaderboards");
			session.startScreen = startScreen;
			session.clanMainScreen = clanScreen;
			// The session switches between these screens. The start and clan screens start hidden,
			// so only the leaderboard is shown.
			session.screens = new[] { startScreen, clanScreen, screen };
			startScreen.SetActive(false);
			clanScreen.SetActive(false);
			board = screen.AddComponent<MultiplayerLeaderboardsScreen>();
			board.session = session;
			typeText = board.leaderboardTypeText = Fixture.Text("type", screen.transform);
			pos = board.positionsValues = Enumerable.Range(0, 3).Select(i => Fixture.Text("pos" + i, screen.transform)).ToArray();
			names = board.playerNamesValues = Enumerable.Range(0, 3).Select(i => Fixture.Text("name" + i, screen.transform)).ToArray();
			points = board.pointsValues = Enumerable.Range(0, 3).Select(i => Fixture.Text("points" + i, screen.transform)).ToArray();
			games = board.gamesCntValues = Enumerable.Range(0, 3).Select(i => Fixture.Text("games" + i, screen.transform)).ToArray();
			prev = board.scrollPrevButton = Fixture.Button("prev", screen, "OnPrevLeaderboard");
			board.scrollNextButton = Fixture.Button("next", screen, "OnNextLeaderboard");
			switchType = Fixture.Button("switchType", screen, "OnSwitchLeaderboardType");
			switchClans = Fixture.Button("switchClans", screen, "OnSwitchPlayersClans");
			// One button per row, passing the row index 0 to 2.
			for (int i = 0; i < 3; i++)
				Fixture.Button("line" + i, screen, "OnClickScoreLine", i);
		});
	}

	// Runs frames until the screen's request to the server has been answered.
	static void Answered() { Assert.True(Fixture.Until(() => !GameObject.Find("MultiplayerWWW"))); }

	/// <summary>
	/// Waits out any request still open before clicking, then runs frames until shown holds.
	/// </summary>
	void Click(GameObject button, System.Func<bool> shown)
	{
		Answered();
		button.SendMessage("Click");
		Assert.True(Fixture.Until(shown));
	}

	static bool Enabled(GameObject button) { return button.GetComponent<MUI_button_enabled>().isEnabled; }

	[Fact]
	public void MonthlyLeaderboardShowsRowsHighlightsOwnAndPagesBackToTheLowerBound()
	{
		CloudSave_UserSession.SignIn(7, 0);
		// Arguments: clan list or not, list type, month (0 the current one, else yyyymm such as
		// 202405 for May 2024), id, name, position, points, games.
		server.AddLeaderboardRow(false, 1, 0, 5, "Bob", 2, 80, 9);
		server.AddLeaderboardRow(false, 1, 0, 7, "Ann", 1, 120, 10);
		server.AddLeaderboardRow(false, 1, 202405, 5, "Bob", 1, 40, 4);
		server.AddLeaderboardRow(false, 1, 202404, 9, "Cid", 1, 30, 3);
		OpenLeaderboards();
		Click(switchType, () => names[0].text == "Ann");	// type 1: the humans' monthly list

		Assert.Equal("Humans: this month", typeText.text);
		// Only two rows exist, so the third row stays blank.
		Assert.Equal(new[] { "1.", "2.", "" }, pos.Select(t => t.text));
		Assert.Equal(new[] { "Ann", "Bob", "" }, names.Select(t => t.text));
		Assert.Equal(new[] { "120", "80", "" }, points.Select(t => t.text));
		Assert.Equal(new[] { "10", "9", "" }, games.Select(t => t.text));
		// The signed-in id 7 is Ann's row. It gets the highlight colour and bold points.
		Assert.Equal(board.ourScoreFontColor, names[0].color);
		Assert.Equal(FontStyle.Bold, points[0].fontStyle);
		Assert.Equal(Color.white, names[1].color);
		Assert.True(Enabled(prev));
		// Next is off on the current month. Previous stays on until the oldest month with rows,
		// April 2024.
		Assert.False(Enabled(board.scrollNextButton));

		Click(prev, () => names[0].text == "Bob");
		Assert.Equal("Humans: May 2024", typeText.text);
		Assert.Equal(Color.white, names[0].color);
		Assert.True(Enabled(prev));
		Click(prev, () => names[0].text == "Cid");
		Assert.Equal("Humans: April 2024", typeText.text);
		Assert.False(Enabled(prev));
		Assert.True(Enabled(board.scrollNextButton));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void ClanLeaderboardRowOpensTheClanPage()
	{
		// The second argument is the clan id. Clan 40 is Wolves, which gets highlighted.
		CloudSave_UserSession.SignIn(7, 40);
		server.AddLeaderboardRow(true, 0, 0, 41, "Bears", 1, 300, 30);
		server.AddLeaderboardRow(true, 0, 0, 40, "Wolves", 2, 200, 20);
		OpenLeaderboards();
		Click(switchClans, () => names[0].text == "[Bears]");

		Assert.Equal("[Wolves]", names[1].text);
		Assert.Equal(board.ourScoreFontColor, names[1].color);
		// Row 0 is Bears, clan 41. The clan page must come back to the leaderboards.
		GameObject.Find("line0").SendMessage("Click");
		Assert.True(clanScreen.activeSelf);
		Assert.False(board.gameObject.activeSelf);
		Assert.Equal(41u, session.shownClanId);
		Assert.Equal(UIState.leaderboardsScreen, session.clanReturnState);
	}

	[Fact]
	public void WithoutServerOrSignInTheScreenShowsTheErrorAndNoRows()
	{
		CloudSave_UserSession.SignIn(7, 0);
		server.AddLeaderboardRow(false, 0, 0, 7, "Ann", 1, 120, 10);
		// The server is stopped before the screen opens, so the first request fails to connect and
		// no rows are filled.
		server.Stop();
		OpenLeaderboards();
		Assert.True(Fixture.Until(() => EngineHost.log.Contains("CallbackGetScoreLeaderboardError: ErrorConnectingServer")));
		Assert.All(names.Concat(pos).Concat(points), t => Assert.Equal("", t.text));

		// Once signed out, switching fails with the not-logged-in error and the rows stay blank.
		CloudSave_UserSession.SignOut();
		Click(switchClans, () => EngineHost.log.Contains("CallbackGetScoreLeaderboardError: CloudSaveNotLoggedIn"));
		Assert.All(names, t => Assert.Equal("", t.text));
	}

	[Fact]
	public void DwarfListIsEmptyOnThreeRaceBuildsWithoutTheDwarfGame()
	{
		CloudSave_UserSession.SignIn(7, 0);
		// Types 1 to 4 hold H, G, E and D. The board opens on type 0, so each switch moves one
		// type on.
		string[] shown = { "H", "G", "E", "D" };
		for (int type = 1; type <= 4; type++)
			server.AddLeaderboardRow(false, type, 0, 7, shown[type - 1], 1, 10 * type, type);
		Platform.races_3 = true;
		try
		{
			OpenLeaderboards();
			foreach (string name in new[] { "H", "G", "E" })
				Click(switchType, () => names[0].text == name);
			// On three-race builds the dwarf list shows nothing, even though the server has a row
			// for it.
			Click(switchType, () => names[0].text == "");
			Assert.Equal("Dwarves: this month", typeText.text);
			Assert.Equal("", points[0].text);
		}
		finally { Platform.races_3 = false; }
	}

	[Fact]
	public void RulesScreenShowsTheConfigValuesAndGoesBack()
	{
		GameObject rules = null;
		TextMesh info = null;
		EngineHost.Build(() =>
		{
			session = new GameObject("session").AddComponent<MultiplayerSession>();
			startScreen = new GameObject("startScreen");
			rules = new GameObject("rules");
			session.startScreen = startScreen;
			session.screens = new[] { startScreen, rules };
			startScreen.SetActive(false);
			MultiplayerGameRulesScreen screen = rules.AddComponent<MultiplayerGameRulesScreen>();
			screen.session = session;
			info = screen.infoText = Fixture.Text("info", rules.transform);
			Fixture.Button("back", rules, "OnBack");
		});
		EngineHost.Step(1);

		Assert.StartsWith("Points are not given for games against a player met in the last 30 minutes.\nYour fairness rating goes from -10 to 10", info.text);
		Assert.Contains("Below -5 you only meet players like you; it rises by itself every 60 minutes.", info.text);
		GameObject.Find("back").SendMessage("Click");
		Assert.True(startScreen.activeSelf);
		Assert.False(rules.activeSelf);
		Assert.Empty(EngineHost.Errors());
	}
}
