using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BaseScreenTests : IDisposable
{
	// Every scene here runs without an error logged.
	public void Dispose() { Assert.Equal("", string.Join("\n", EngineHost.Errors())); }

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a fresh start and
	/// player, with these two prefabs registered.
	/// </summary>
	public BaseScreenTests()
	{
		Fixture.NewStart();
		EngineHost.CreatePrefab("_PARAMETERS/Upgrades", () =>
		{
			GameObject root = new GameObject("Upgrades");
			UParam militia = new GameObject("militia").AddComponent<UParam>();
			militia.transform.parent = root.transform;
			// The prefab's militia has 2 units, which the skirmish test treats as too small an
			// army.
			militia.id = eUpgrade.human_Militia;
			militia.unitsCount = 2;
			UParam elf = new GameObject("elf").AddComponent<UParam>();
			elf.transform.parent = root.transform;
			elf.id = eUpgrade.elf_Race;
			elf.maxVal = 1;
			return root;
		});
		EngineHost.CreatePrefab("_PARAMETERS/MissionManager", () =>
		{
			MissionManager m = new GameObject("MissionManager").AddComponent<MissionManager>();
			// e05 is the mission that unlocks the second elf hero and h01 is the first human one;
			// the tests set stars on these names.
			m.humanFirstMission = "h01";
			m.elfHero2Mission = "e05";
			return m.gameObject;
		});
		// The prefabs are registered before the player is created and initialised, so any load
		// from here on finds them.
		Fixture.NewPlayer();
		Player.Init();
		Trl.SetLanguage("en");
		GameConfig.ReloadLocalValues();
		// Session, skirmish and tutorial state are static and would otherwise carry over from an
		// earlier test.
		CloudSave_UserSession.SignOut();
		Skirmish.skirmish = Tutorial.tutorial = false;
	}

	static string Active() { return SceneManager.GetActiveScene().name; }

	/// <summary>
	/// The object is named after the function, so GameObject.Find(function) gets the same button
	/// back later.
	/// </summary>
	static GameObject Button(GameObject target, string function)
	{
		MUI_click_CallFunction_String b = new GameObject(function).AddComponent<MUI_click_CallFunction_String>();
		b.objectToCall = target;
		b.functionToCall = function;
		return b.gameObject;
	}

	/// <summary>
	/// Static so the static scene builder can set it; it holds the message box of the scene loaded
	/// last.
	/// </summary>
	static MessageBox box;

	static void Scene(string name, System.Action build)
	{
		// Every scene gets an input handler and a message box ahead of the test's own objects.
		EngineHost.RegisterScene(name, () =>
		{
			new GameObject("MUI_Input").AddComponent<MUI_Input>();
			box = new GameObject("MessageBox").AddComponent<MessageBox>();
			build();
		});
		EngineHost.LoadScene(name);
	}

	GameObject hud, market, upgrades, hero1, hero2, uiBase;

	static GameObject Window(string name)
	{
		GameObject go = new GameObject(name);
		// Windows start inactive, so a test can see which ones UI_Base opens.
		go.SetActive(false);
		return go;
	}

	void BaseScene()
	{
		Scene("base_human", () =>
		{
			hud = new GameObject("UI_Ingame");
			hud.AddComponent<UI_Ingame>();
			market = Window("market");
			upgrades = Window("upgrades");
			hero1 = Window("hero1");
			hero2 = Window("hero2");
			UI_Base b = new GameObject("UI_Base").AddComponent<UI_Base>();
			b.uiWindows = new[] {
				new BaseUIWindow { type = eBaseUIWindow.PremiumMarket, window = market },
				new BaseUIWindow { type = eBaseUIWindow.Upgrades, window = upgrades },
				new BaseUIWindow { type = eBaseUIWindow.Upgrades_elf_Hero1, window = hero1 },
				new BaseUIWindow { type = eBaseUIWindow.Upgrades_elf_Hero2, window = hero2 } };
			uiBase = b.gameObject;
			new GameObject("skirmishButton").AddComponent<DisableIfArmySmaller>();
		});
	}

	[Fact]
	public void BaseOpensTheMarketASecondAfterStartWhenConfigSays()
	{
		// The config must be applied before the scene loads. The 0.9 s and 0.2 s runs put the
		// market's opening between them.
		GameConfig.ApplyDownloadedConfigValues("ShowIAPMarketOnStart=1");
		BaseScene();
		EngineHost.RunSeconds(0.9f);
		Assert.False(market.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.True(market.activeSelf);
		Assert.False(hud.activeSelf);
	}

	[Fact]
	public void AHeroPanelOpensInsideUpgradesOnlyOnceItsMissionIsDone()
	{
		BaseScene();
		// Mission e05 has no stars yet, so the unlock message shows and the upgrades window stays
		// closed.
		UI_Base.ShowUIWindow(eBaseUIWindow.Upgrades_elf_Hero2);
		Assert.Equal(Trl.Get("te_Hero_2_unlock"), MessageBox.GetText());
		Assert.False(upgrades.activeSelf);
		// The box is closed before the second try so its text can't carry over.
		box.SendMessage("OnOk");
		MissionManager.SetStars("e05", 1);
		// Hero 1's panel is opened first to show that opening hero 2 closes it.
		hero1.SetActive(true);
		UI_Base.ShowUIWindow(eBaseUIWindow.Upgrades_elf_Hero2);
		Assert.True(upgrades.activeSelf && hero2.activeSelf);
		Assert.False(hero1.activeSelf || hud.activeSelf);
	}

	[Fact]
	public void SkirmishIsRefusedWhileTheArmyIsTooSmall()
	{
		BaseScene();
		Fixture.Click(Button(uiBase, "OnEnterSkirmish"));
		EngineHost.RunSeconds(2);
		Assert.Equal(Trl.Get("tNoSkirmishInfo"), MessageBox.GetText());
		Assert.Equal("base_human", Active());
		box.SendMessage("OnOk");
		// Raising militia from the prefab's 2 units to 3 is enough to let the skirmish start.
		Upgrades.GetParam((int)eUpgrade.human_Militia).SetUnitsCount(3);
		Fixture.Click(GameObject.Find("OnEnterSkirmish"));
		Assert.True(EngineHost.RunUntil(() => Active() == "map_skirmish", 100));
	}

	[Fact]
	public void MultiplayerIsRefusedUntilSignedIn()
	{
		BaseScene();
		GameObject button = Button(uiBase, "OnEnterMultiplayer");
		Fixture.Click(button);
		EngineHost.RunSeconds(2);
		Assert.Equal(Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer"), MessageBox.GetText());
		Assert.Equal("base_human", Active());
		box.SendMessage("OnOk");
		// Id 7 is the same user the newsletter test asks the server about.
		CloudSave_UserSession.SignIn(7, 0);
		Fixture.Click(button);
		Assert.True(EngineHost.RunUntil(() => Active() == "MultiStart", 100));
	}

	[Fact]
	public void GoalShowsTheMissionsGoalOrTheRacesOne()
	{
		string en = File.ReadAllText(Path.Combine(EngineHost.resourcesPath, "Languages", "en.txt"));
		// The language file is re-registered with an extra goal key, and the language is set again
		// so the key is read.
		EngineHost.RegisterAsset("Languages/en", new TextAsset(en + "\nth02_Goal=Hold the bridge"));
		Trl.SetLanguage("en");
		TextMesh text = null;
		Scene("h02", () => { text = Fixture.Text("goal"); text.gameObject.AddComponent<UI_Goal>().text = text; });
		Player.SetCurrentMission("h02");
		// Deactivating and reactivating makes the component refill the text on enable.
		text.gameObject.SetActive(false); text.gameObject.SetActive(true);
		Assert.Equal("Hold the bridge", text.text);
		// h03 has no goal key of its own, so the race's goal is shown.
		Player.SetCurrentMission("h03");
		Player.SetCurrentRace(eRace.elf);
		text.gameObject.SetActive(false); text.gameObject.SetActive(true);
		Assert.Equal(Trl.Get("tGoal_elf"), text.text);
	}

	[Fact]
	public void GemCountFollowsAddGem()
	{
		TextMesh text = null;
		Scene("base_human", () => { text = Fixture.Text("gems"); text.gameObject.AddComponent<UI_Gem>().text = text; });
		// One step lets the component write the starting count of 1.
		EngineHost.Step();
		Assert.Equal("1", text.text);
		text.gameObject.SendMessage("AddGem", 4);
		EngineHost.RunSeconds(1.1f);
		// 1 + 4 gems.
		Assert.Equal("5", text.text);
	}

	[Fact]
	public void MenuWindowSavesAndClearSaveResetsTheProfile()
	{
		MenuWindow menu = null;
		Scene("base_human", () => { menu = new GameObject("menu").AddComponent<MenuWindow>(); menu.textMessage = Fixture.Text("message"); });
		// The 9 added gems on top of the starting 1 make 10, and clearing the save brings the
		// count back to 1.
		Player.AddGems(9);
		menu.SendMessage("Save");
		Assert.True(Player.HaveGameSave());
		Assert.Equal(Trl.Get("tGameSavedInfo"), menu.textMessage.text);
		menu.SendMessage("ClearSave");
		Assert.False(Player.HaveGameSave());
		Assert.Equal(1, Player.GetGems());
		Assert.Equal(Trl.Get("tSaveDeletedInfo"), menu.textMessage.text);
	}

	[Fact]
	public void ExitFromAMissionWarnsAndReturnsToTheBase()
	{
		MissionManager.SetStars("h01", 1);
		Player.SetTutorialFinished(eRace.elf);
		Player.SetCurrentMission("h02");
		GameObject menu = null, confirm = null, yes = null;
		Scene("h02", () =>
		{
			confirm = new GameObject("exitConfirm");
			confirm.SetActive(false);
			confirm.AddComponent<UI_ExitMissionConfirm>().text = Fixture.Text("warning", confirm.transform);
			yes = new GameObject("yes");
			yes.transform.parent = confirm.transform;
			yes.AddComponent<SetupBaseScene>();
			yes.AddComponent<LoadSceneButton>();
			menu = new GameObject("menu");
			menu.AddComponent<UI_Menu>().exitConfirmWindow = confirm;
		});
		menu.SendMessage("OnExit");
		Assert.False(menu.activeSelf);
		Assert.True(confirm.activeSelf);
		Assert.Equal(Trl.Get("tExitMissionWarning"), confirm.GetComponent<UI_ExitMissionConfirm>().text.text);
		Fixture.Click(yes);
		Assert.Equal("base_human", Active());
	}

	UI_Settings Settings()
	{
		UI_Settings s = null;
		Scene("base_human", () =>
		{
			s = new GameObject("settings").AddComponent<UI_Settings>();
			s.newsletterCheckbox = new GameObject("newsletter").AddComponent<CloudSave_Checkbox>();
			s.newsletterInfo = new GameObject("newsletterInfo");
		});
		// The profile is saved with 10 gems, so the tests can see whether deleting removed it.
		Player.AddGems(9);
		Player.SaveToDisk();
		return s;
	}

	[Fact]
	public void DeleteSaveAsksTwiceThenEmptiesTheProfile()
	{
		Settings().SendMessage("OnDeleteSave");
		Assert.Equal(Trl.Get("tDeleteSaveWarningInfo1"), MessageBox.GetText());
		box.SendMessage("OnYes");
		Assert.Equal(Trl.Get("tDeleteSaveWarningInfo2"), MessageBox.GetText());
		box.SendMessage("OnYes");
		EngineHost.Step();
		Assert.Equal("mainmenu", Active());
		Assert.False(Player.HaveGameSave());
		Assert.Equal(1, Player.GetGems());
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void NoAtEitherQuestionKeepsTheSave(int question)
	{
		Settings().SendMessage("OnDeleteSave");
		// Question 2 answers yes to the first warning, so No lands on the second one.
		if (question == 2) box.SendMessage("OnYes");
		box.SendMessage("OnNo");
		EngineHost.Step();
		Assert.False(MessageBox.IsShown());
		Assert.Equal("base_human", Active());
		Assert.True(Player.HaveGameSave());
		Assert.Equal(10, Player.GetGems());
	}

	[Fact]
	public void NewsletterCheckboxIsSentToTheServer()
	{
		// serverUrl and the session are static, so they are restored in finally even when an
		// assert fails.
		string url = MultiplayerWWW.serverUrl;
		using (GameServer server = new GameServer().Start())
			try
			{
				MultiplayerWWW.serverUrl = server.Url;
				CloudSave_UserSession.SignIn(7, 0);
				UI_Settings s = Settings();
				Assert.True(s.newsletterCheckbox.gameObject.activeSelf);
				s.SendMessage("OnChangedSignToNewsletterCheckbox", true);
				Assert.True(Fixture.Until(() => server.GetNewsletter(7) == true));
			}
			finally { MultiplayerWWW.serverUrl = url; CloudSave_UserSession.SignOut(); }
	}

	TextMesh DailyScene(int daysSinceReward)
	{
		// Keeps the test away from midnight so DateTime.Today doesn't change between the setup and
		// the asserts.
		Fixture.AwayFromMidnight();
		Player.SaveToDisk();
		ObscuredPrefs.SetString("DailyReward_FirstTime", DateTime.Now.AddDays(-3).ToString("s"));
		// A value of 0 means a reward was already taken today, and 1 means a day has passed.
		ObscuredPrefs.SetString("DailyReward_Prev", DateTime.Now.AddDays(-daysSinceReward).ToString("s"));
		TextMesh text = null;
		Scene("mainmenu", () =>
		{
			text = Fixture.Text("rewardInfo");
			new GameObject("dailyReward").AddComponent<DailyReward>().rewardInfoText = text;
		});
		EngineHost.Step();
		return text;
	}

	[Fact]
	public void DailyRewardShowsTheTimeLeftBeforeTheDayHasPassed()
	{
		TextMesh text = DailyScene(0);
		TimeSpan left = DateTime.Today.AddDays(1) - DateTime.Now;
		// The text after the prefix is hours:minutes. At 21:30, for example, 150 minutes are left
		// and "2:30" is shown; one minute either way is allowed.
		string[] shown = text.text.Substring("Next daily reward in ".Length).Split(':');
		Assert.StartsWith("Next daily reward in ", text.text);
		Assert.Equal(2, shown[1].Length);
		Assert.InRange(int.Parse(shown[0]) * 60 + int.Parse(shown[1]), (int)left.TotalMinutes - 1, (int)left.TotalMinutes + 1);
		// A click before the day has passed leaves the player in the main menu.
		GameObject.Find("dailyReward").SendMessage("OnClickDailyReward");
		EngineHost.Step();
		Assert.Equal("mainmenu", Active());
	}

	[Fact]
	public void DailyRewardClickLoadsTheRewardAndStoresTheDate()
	{
		TextMesh text = DailyScene(1);
		Assert.Equal(Trl.Get("tMMDailyReward"), text.text);
		GameObject.Find("dailyReward").SendMessage("OnClickDailyReward");
		EngineHost.Step();
		Assert.Equal("DailyReward", Active());
		Assert.Equal(DateTime.Today, DateTime.Parse(ObscuredPrefs.GetString("DailyReward_Prev")).Date);
	}

	[Fact]
	public void ConditionsHideOrKeepTheirObjectAsBuildAndProfileSay()
	{
		GameObject steamOnly = null, notSteam = null, dwarfOnly = null, withBase = null, unlockGreen = null, unlockElf = null;
		// The builder runs on each scene load, so the fields always point at the latest objects.
		System.Action build = () =>
		{
			steamOnly = new GameObject("steamOnly");
			steamOnly.AddComponent<PlatformCondition>();
			PlatformCondition c = (notSteam = new GameObject("notSteam")).AddComponent<PlatformCondition>();
			c.showIfWindowsSteam = false; c.destroyIfNotShow = true;
			(dwarfOnly = new GameObject("dwarfOnly")).AddComponent<GameRacesCondition>().showIfAllRaces = false;
			(withBase = new GameObject("withBase")).AddComponent<OnlyWhenHaveBase>();
			(unlockGreen = new GameObject("unlockGreen")).AddComponent<UnlockRaceButton>();
			(unlockElf = new GameObject("unlockElf")).AddComponent<UnlockRaceButton>().race = eRace.elf;
		};
		// Platform.steam is static and is reset in finally.
		Platform.steam = true;
		try
		{
			Player.AddUpgrade(eUpgrade.elf_Race);
			Scene("mainmenu", build);
			EngineHost.Step();
			Assert.True(steamOnly.activeSelf);
			// notSteam is destroyed rather than hidden because destroyIfNotShow is set; a
			// destroyed object compares equal to null.
			Assert.True(notSteam == null);
			Assert.False(dwarfOnly.activeSelf);
			Assert.True(withBase == null);
			// The elf race is bought, so its unlock button goes while the green one stays.
			Assert.True(unlockGreen != null && unlockElf == null);
			// With stars on h01 the player has a base, and withBase survives the reload.
			MissionManager.SetStars("h01", 1);
			Scene("mainmenu", build);
			EngineHost.Step();
			Assert.True(withBase != null);
		}
		finally { Platform.steam = false; }
	}
}
