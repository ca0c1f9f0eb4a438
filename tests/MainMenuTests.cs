using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
	readonly string dataDir;
	MainMenu menu;
	GameObject start, chooseRace, exit;
	TextMesh exitLabel, formatLabel;

	public MainMenuTests()
	{
		// NewStart returns the data folder. The exit test reads prefs.txt from it.
		dataDir = Fixture.NewStart();
		Fixture.NewPlayer();
		// Reruns SaveWrapper's static constructor so its static state is rebuilt for this test's
		// data.
		typeof(SaveWrapper).TypeInitializer.Invoke(null, null);
		GameConfig.ReloadLocalValues();
		Trl.SetLanguage("en");
		EngineHost.CreatePrefab(MissionManager.prefabPath, () =>
		{
			MissionManager m = new GameObject("MissionManager").AddComponent<MissionManager>();
			// The first missions that the tests give stars to.
			m.humanFirstMission = "map_human_1";
			m.greenskinFirstMission = "map_greenskin_1";
			return m.gameObject;
		});
		EngineHost.CreatePrefab(Upgrades.prefabPath, () =>
		{
			GameObject u = new GameObject("Upgrades");
			UParam p = new GameObject("removeAds").AddComponent<UParam>();
			p.id = eUpgrade.removeAds;
			p.transform.parent = u.transform;
			return u;
		});
		// BuildMenu runs on every load of mainmenu, so the fields always point at the current
		// scene's objects.
		EngineHost.RegisterScene("mainmenu", BuildMenu);
	}

	static TextMesh Label(string name, string text, Transform parent = null)
	{
		TextMesh t = new GameObject(name).AddComponent<TextMesh>();
		t.text = text;
		t.gameObject.AddComponent<MUI_text_layout>();
		t.transform.parent = parent;
		return t;
	}

	GameObject Button(string name, string function)
	{
		MUI_click_CallFunction_OpenUrl b = new GameObject(name).AddComponent<MUI_click_CallFunction_OpenUrl>();
		// Needs menu to exist, so BuildMenu creates the menu before any button.
		b.objectToCall = menu.gameObject;
		b.functionToCall = function;
		return b.gameObject;
	}

	void BuildMenu()
	{
		new GameObject("GameConfig").AddComponent<GameConfig>();
		new GameObject("MUI_Input").AddComponent<MUI_Input>();
		menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.mainScreen = new GameObject("mainScreen");
		start = Button("start", "OnStartGame");
		menu.startGameButtonText = Label("startText", "", start.transform);
		chooseRace = Button("chooseRace", "OnSelectRace");
		menu.selectRaceText = Label("selectRaceText", "", chooseRace.transform);
		exit = Button("exit", "OnExit");
		// The label holds the translation key. MUI_text_translate replaces it ("Exit", then
		// "Beenden").
		exitLabel = Label("exitText", "tMainMenuExit", exit.transform);
		exitLabel.gameObject.AddComponent<MUI_text_translate>();
		formatLabel = Label("formatLabel", "tAppUpdateAvailableInfo");
		// The parameter fills the translated text, giving "Version 2.0 is available…".
		formatLabel.gameObject.AddComponent<TranslateFormat>().param = "2.0";
		menu.versionText = Label("version", "");
		menu.versionInfo = Label("versionInfo", "");
		menu.updateAvailableInfo = Label("update", "");
		menu.updateAvailableInfo.gameObject.AddComponent<OpenUrl>();
		menu.newLanguageChangeScreen = new GameObject("newLanguage");
		menu.newLanguageChangeText = Label("newLanguageText", "");
		menu.langButtonArea = new GameObject("langArea");
		// The language buttons are laid out inside these mesh bounds, 6 by 6 around the origin.
		menu.langButtonArea.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-3, -3, 0), new Vector3(3, 3, 0) } };
		menu.langButtonArea.AddComponent<MeshRenderer>();
		GameObject languages = new GameObject("languages");
		// The template for the language buttons. Its child label gets the language name.
		MUI_click_CallFunction_String lang = new GameObject("langTemplate").AddComponent<MUI_click_CallFunction_String>();
		lang.objectToCall = menu.gameObject;
		lang.functionToCall = "SetLanguage";
		lang.transform.parent = languages.transform;
		Label("langText", "", lang.transform);
		menu.langButtonPrefab = lang.gameObject;
		menu.langButtonBack = new GameObject("langBack");
	}

	[Fact]
	public void StartShowsTheVersionAndALanguageButtonEachAndSwitchingRetranslates()
	{
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		Assert.Equal("Version 1.0", menu.versionText.text);
		Transform languages = GameObject.Find("languages").transform;
		Assert.Equal(2, languages.childCount);
		Assert.Equal("English", GameObject.Find("en").transform.GetChild(0).GetComponent<TextMesh>().text);
		GameObject de = GameObject.Find("de");
		Assert.Equal("Deutsch", de.transform.GetChild(0).GetComponent<TextMesh>().text);
		Assert.Equal(0.75f, de.transform.position.y, 3);
		Assert.Equal("Exit", exitLabel.text);
		Assert.Equal("Version 2.0 is available. Tap here to update.", formatLabel.text);

		Fixture.Click(de);
		Assert.Equal("Beenden", exitLabel.text);
		Assert.Equal("de", PlayerPrefs.GetString("Language"));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void WithNoSaveStartLoadsTheTutorialOfTheStartRace()
	{
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		Assert.Equal("Start game", menu.startGameButtonText.text);
		start.SendMessage("Click");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial", 60));
		Assert.Equal(eRace.human, Player.raceAfterTutorial);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void WithTheFirstMissionWonAndABaseStartLoadsThatBase()
	{
		Player.SetTutorialFinished(eRace.elf);
		Player.SetCurrentRace(eRace.greenskin);
		MissionManager.SetStars("map_greenskin_1", 1);
		Player.SaveToDisk();
		// NewPlayer reads the profile from disk again, so only what was saved and stored counts.
		SaveLoadManager.StoreLastRaceBase();
		Fixture.NewPlayer();

		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		Assert.Equal("Continue", menu.startGameButtonText.text);
		start.SendMessage("Click");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "base_greenskin", 60));
		Assert.Equal((int)eRace.greenskin, Player.currentRace);
	}

	[Fact]
	public void ChooseRaceLoadsItsSceneAndExitSavesTheOptionsAndQuits()
	{
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		chooseRace.SendMessage("Click");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "chooseRace", 60));

		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		MUI_data.SetFloat(eSlider.MusicSlider, 0.25f);
		exit.SendMessage("Click");
		// Exit saves the options first. The quit is asked for only later, not within 0.5 seconds.
		EngineHost.RunSeconds(0.5f);
		Assert.Contains("MUI_slider0\t0.25", File.ReadAllText(Path.Combine(dataDir, "prefs.txt")));
		Assert.False(EngineHost.quitRequested);
		Assert.True(EngineHost.RunUntil(() => EngineHost.quitRequested, 60));
	}

	[Fact]
	public void VersionNotesKeepTheLinesOfThisPlatformWithoutTheirTags()
	{
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		Assert.Equal("Version 1.0\nLead your army across the hex fields.",
			menu.versionInfo.text);
	}

	[Theory]
	[InlineData(false, "map_human")]
	[InlineData(true, "base_human")]
	public void AfterTheTutorialStartLoadsTheMapUntilTheFirstMissionIsWon(bool firstMissionWon, string scene)
	{
		Player.SetTutorialFinished(eRace.elf);
		if(firstMissionWon) MissionManager.SetStars("map_human_1", 1);
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		start.SendMessage("Click");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == scene, 60));
	}

	[Fact]
	public void ADwarfBuildIgnoresAnotherRacesBaseAndStartsTheDwarfTutorial()
	{
		Player.SetCurrentRace(eRace.human);
		SaveLoadManager.StoreLastRaceBase();
		// Build flags are static and restored in finally.
		Platform.races_all = false;
		Platform.races_dwarf = true;
		try
		{
			EngineHost.LoadScene("mainmenu");
			EngineHost.Step(2);
			Assert.False(chooseRace.activeSelf);
			Assert.Equal("Continue game", menu.selectRaceText.text);
			start.SendMessage("Click");
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "TutorialDwarf", 60));
			Assert.Equal(eRace.dwarf, Player.raceAfterTutorial);
		}
		finally { Platform.races_all = true; Platform.races_dwarf = false; }
	}

	[Fact]
	public void ANewLanguageNoticeFromTheConfigShowsOnceAfterSwitching()
	{
		// A notice downloaded for de is shown once after switching to de.
		GameConfig.ApplyDownloadedConfigValues("NewLanguageInfo_de=Neu: Deutsch!");
		EngineHost.LoadScene("mainmenu");
		EngineHost.Step(2);
		menu.SetLanguage("de");
		EngineHost.Step(1);
		Assert.False(menu.mainScreen.activeSelf);
		Assert.True(menu.newLanguageChangeScreen.activeSelf);
		Assert.Equal("Neu: Deutsch!", menu.newLanguageChangeText.text);
		menu.OnApplyNewLanguageChange();
		// After the notice is applied, switching again must not bring it back.
		menu.SetLanguage("de");
		Assert.False(GameConfig.HaveNewLanguageInfo());
	}

	[Theory]
	[InlineData("1.1", true)]
	[InlineData("1.0", false)]
	public void TheUpdateNoticeShowsWhenTheServerOffersANewerVersion(string latest, bool shown)
	{
		// Saved and restored in finally. Platform.google selects the Google update link.
		string url = MultiplayerWWW.serverUrl;
		Platform.google = true;
		using(GameServer server = new GameServer().Start())
			try
			{
				server.config["LatestApplicationVersion"] = latest;
				server.config["UpdatesLink_Google"] = "https://example.com/update";
				MultiplayerWWW.serverUrl = server.Url;
				EngineHost.LoadScene("mainmenu");
				Assert.True(Fixture.Until(() => GameConfig.IsCurrentConfigDownloadConnectionSucceeded()));
				EngineHost.Step(2);
				Assert.Equal(shown, menu.updateAvailableInfo.gameObject.activeSelf);
				// Returning inside try still runs the finally.
				if(!shown) return;
				Assert.Equal("Version 1.1 is available. Tap here to update.", menu.updateAvailableInfo.text);
				menu.updateAvailableInfo.SendMessage("Click");
				Assert.Equal(new[] { "https://example.com/update" }, EngineHost.openedUrls);
			}
			finally { Platform.google = false; MultiplayerWWW.serverUrl = url; }
	}

	[Fact]
	public void TheCreditsOpenAndADragScrollsTheirTextNoFartherThanTheScrollsSize()
	{
		EngineHost.LoadScene("mainmenu");
		GameObject credits = null, open = null;
		EngineHost.Build(() =>
		{
			// The credits window: an anchor holding the scrolled text and its background, 20 tall.
			credits = new GameObject("credits");
			credits.SetActive(false);
			menu.creditsAnchor = new GameObject("anchor");
			menu.creditsAnchor.AddComponent<MUI_Anchor>();
			menu.creditsAnchor.transform.parent = credits.transform;
			menu.creditsAnchorTop = new GameObject("anchorTop");
			menu.creditsAnchorTop.transform.position = new Vector3(0, 5, 0);
			menu.creditsScroller = new GameObject("scroller");
			menu.creditsScroller.AddComponent<MUI_Scroll>();
			menu.creditsScroller.transform.parent = menu.creditsAnchor.transform;
			menu.creditsText = Label("creditsText", "", menu.creditsScroller.transform);
			menu.creditsText.gameObject.AddComponent<MeshRenderer>();
			menu.creditsBkg = new GameObject("creditsBkg");
			menu.creditsBkg.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) } };
			menu.creditsBkg.AddComponent<MeshRenderer>();
			menu.creditsBkg.transform.parent = menu.creditsScroller.transform;
			// A mesh 2 tall scaled by 10 gives the 20-tall background, which size must exceed.
			menu.creditsBkg.transform.localScale = new Vector3(1, 10, 1);
			// Its button shows the window, then lays the credits out.
			open = new GameObject("openCredits");
			open.AddComponent<MUI_click_ShowObject>().objectToShow = credits;
			MUI_click_CallFunction_OpenUrl call = open.AddComponent<MUI_click_CallFunction_OpenUrl>();
			call.objectToCall = menu.gameObject;
			call.functionToCall = "UpdateCreditsText";
		});
		EngineHost.Step(2);
		Fixture.Click(open);
		Assert.True(credits.activeSelf);
		Assert.Equal("Credits\n\nThanks for playing!", menu.creditsText.text);
		Transform text = menu.creditsText.transform;
		// The anchor's scale turns screen pixels into world units.
		float top = text.position.y, scale = menu.creditsAnchor.transform.localScale.y;
		float size = menu.creditsScroller.GetComponent<MUI_Scroll>().size.y;
		Assert.True(size > 20);

		// The user drags the credits up: 20 pixels, then far past their end.
		Input.pointerObject = menu.creditsBkg;
		// The drag has to start on the background to reach the scroller.
		Input.mousePosition = new Vector3(600, 100, 0);
		Input.SetMouseButton(0, true);
		EngineHost.Step(1);
		Input.mousePosition = new Vector3(600, 120, 0);
		EngineHost.Step(1);
		// A 20-pixel drag moves the text 20 × scale.
		Assert.Equal(20 * scale, text.position.y - top, 3);
		Input.mousePosition = new Vector3(600, 900, 0);
		EngineHost.Step(1);
		Input.SetMouseButton(0, false);
		EngineHost.Step(2);
		// The far drag stops at size × scale once the scroll settles after release.
		Assert.Equal(size * scale, text.position.y - top, 3);
		Assert.Empty(EngineHost.Errors());
	}
}
