using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// Ads on an Android build (the test's own setting): AdsManager over the AdinCube stand-in, which has
// an ad ready as soon as one is asked for and closes a shown one at once.
public class AdsTests : IDisposable
{
	readonly string dir;
	AdsManager ads;
	GameObject window;
	TextMesh windowText;

	public AdsTests()
	{
		dir = Fixture.NewStart();
		NewProgramStart();
		GameConfig.ReloadLocalValues();
		Trl.SetLanguage("en");
		Platform.android = true;
		Platform.winStandalone = false;
	}

	public void Dispose()
	{
		Platform.android = false;
		Platform.winStandalone = true;
	}

	// The profile as the program reads it at start; the build's upgrades hold remove-ads.
	static void NewProgramStart()
	{
		Fixture.RemoveAdsUpgrade();
		TapsellSDK.Tapsell.RegisterRewardedZone((string)typeof(AdsManager).GetField("tapsellZoneId_rewarded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));   // the ad server's rewarded zone
		Fixture.NewPlayer();
		Player.Init();
	}

	// The persistent AdsManager of the first scene, with its reward window and that window's buttons.
	void BuildAdsManager()
	{
		EngineHost.Build(() =>
		{
			new GameObject("camera").AddComponent<MUI_Input>();
			ads = new GameObject("ads").AddComponent<AdsManager>();
			window = new GameObject("rewardWindow");
			windowText = new GameObject("text").AddComponent<TextMesh>();
			windowText.transform.parent = window.transform;
			ads.rewardWindow = window;
			ads.rewardWindowText = windowText;
			ads.rewardWindowButtonYes = WindowButton("yes", "OnRewardViewQuestionYes");
			ads.rewardWindowButtonNo = WindowButton("no", "OnRewardViewQuestionNo");
			ads.rewardWindowButtonClose = WindowButton("close", "OnRewardedInfoClose");
			window.SetActive(false);
		});
		EngineHost.Step(2);
	}

	// A window button: calls its AdsManager handler and closes the window.
	GameObject WindowButton(string name, string handler)
	{
		GameObject b = new GameObject(name);
		b.transform.parent = window.transform;
		var call = b.AddComponent<MUI_click_CallFunction_String>();
		call.objectToCall = ads.gameObject;
		call.functionToCall = handler;
		b.AddComponent<MUI_click_ShowObject>().objectToHide = window;
		return b;
	}

	// Real time passing for the manager's clock-based delays (kept in memory, not in prefs).
	void MinutesPass(double minutes)
	{
		foreach (string f in new[] { "nextShowInterstitialTime", "nextShowVideoRewardTime" })
		{
			FieldInfo fi = typeof(AdsManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance);
			fi.SetValue(ads, ((DateTime)fi.GetValue(ads)).AddMinutes(-minutes));
		}
		EngineHost.Step(2);
	}

	[Fact]
	public void RewardVideoButtonOffersTheRewardAndYesGrantsIt()
	{
		Fixture.AwayFromMidnight();   // a gem is given once a day
		GameConfig.ApplyDownloadedConfigValues("WatchRewardVideoParams=0 1 0 0 20 100 2");
		Player.SaveToDisk();
		UnityEngine.Random.InitState(3);
		BuildAdsManager();
		GameObject button = null;
		EngineHost.Build(() =>
		{
			button = new GameObject("videoButton");
			button.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			button.AddComponent<BoxCollider>();
			new GameObject("label").AddComponent<TextMesh>().transform.parent = button.transform;
			button.AddComponent<AdsRewardVideoButton>();
		});
		EngineHost.RunSeconds(1f);
		Renderer shown = button.GetComponent<Renderer>();
		TextMesh label = button.GetComponentInChildren<TextMesh>();
		Assert.True(shown.enabled);
		Assert.Equal("Free gem", label.text);
		int gems = Player.GetGems();

		button.SendMessage("Click");
		Assert.True(window.activeSelf);
		Assert.Equal("Watch a video to get 1 gem?", windowText.text);
		Assert.True(ads.rewardWindowButtonYes.activeSelf && !ads.rewardWindowButtonClose.activeSelf);
		ads.rewardWindowButtonNo.SendMessage("Click");
		EngineHost.Step(5);
		Assert.False(window.activeSelf);
		Assert.Equal(gems, Player.GetGems());

		button.SendMessage("Click");
		ads.rewardWindowButtonYes.SendMessage("Click");
		EngineHost.RunSeconds(1f);
		Assert.Equal(gems + 1, Player.GetGems());
		Assert.True(window.activeSelf && ads.rewardWindowButtonClose.activeSelf);
		Assert.Equal("You received 1 gem.", windowText.text);
		Assert.False(shown.enabled);   // the next video waits for its delay

		// After the delay a gem is drawn again, but one was given today: gold instead.
		ads.rewardWindowButtonClose.SendMessage("Click");
		MinutesPass(11);
		EngineHost.RunSeconds(1f);
		Assert.True(shown.enabled);
		Assert.Equal("Free gold", label.text);
		button.SendMessage("Click");
		ads.rewardWindowButtonYes.SendMessage("Click");
		EngineHost.RunSeconds(1f);
		Assert.Equal(gems + 1, Player.GetGems());
		Assert.InRange(Player.GetGold(), 20, 100);
		Assert.Equal("You received " + Player.GetGold() + " gold.", windowText.text);
	}

	[Fact]
	public void InterstitialWaitsForItsDelaysAndNeverShowsWithRemovedAds()
	{
		BuildAdsManager();
		Func<int> shownCount = () => EngineHost.log.FindAll(l => l == "Ads: OnAdinCubeInterstitialShown").Count;
		Assert.False(AdsManager.ShowFullScreen());   // first delay: 3 minutes
		MinutesPass(2.5);
		Assert.False(AdsManager.ShowFullScreen());
		MinutesPass(0.6);
		Assert.True(AdsManager.ShowFullScreen());
		Assert.Equal(1, shownCount());
		Assert.False(AdsManager.ShowFullScreen());   // next delay: 5 minutes
		MinutesPass(4.5);
		Assert.False(AdsManager.ShowFullScreen());
		MinutesPass(0.6);
		Assert.True(AdsManager.ShowFullScreen());
		Assert.Equal(2, shownCount());

		Player.AddUpgrade(eUpgrade.removeAds);
		MinutesPass(60);
		Assert.False(AdsManager.ShowFullScreen());
		Assert.Equal(2, shownCount());
	}

	[Fact]
	public void BannerShowsWhileAnEnabledLocationAsksForIt()
	{
		BuildAdsManager();
		GameObject inBase = null, inMenu = null, inMission = null;
		EngineHost.Build(() =>
		{
			inMission = new GameObject("missionBanner");   // off in config: asks for nothing
			inMission.AddComponent<AdsShowBanner>().location = eShowBannerLocation.mission;
		});
		EngineHost.Step(2);
		Assert.False(AdinCube.Banner.IsVisible);
		EngineHost.Build(() =>
		{
			inBase = new GameObject("baseBanner");
			inBase.AddComponent<AdsShowBanner>().location = eShowBannerLocation.@base;
			inMenu = new GameObject("menuBanner");
			inMenu.AddComponent<AdsShowBanner>().location = eShowBannerLocation.mainMenu;
		});
		EngineHost.Step(2);
		Assert.True(AdinCube.Banner.IsVisible);
		inBase.SetActive(false);
		EngineHost.Step(2);
		Assert.True(AdinCube.Banner.IsVisible);
		UnityEngine.Object.Destroy(inMenu);
		EngineHost.Step(2);
		Assert.False(AdinCube.Banner.IsVisible);
	}

	[Fact]
	public void BoughtRemoveAdsStaysInForceAtTheNextStartButVideosAreStillOffered()
	{
		Player.AddUpgrade(eUpgrade.removeAds);
		EngineHost.Reset(dir);
		NewProgramStart();
		BuildAdsManager();
		EngineHost.Build(() => new GameObject("baseBanner").AddComponent<AdsShowBanner>().location = eShowBannerLocation.@base);
		MinutesPass(60);
		Assert.False(AdinCube.Banner.IsVisible);
		Assert.False(AdsManager.ShowFullScreen());
		Assert.True(AdsManager.CanShowNextVideoReward());
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 0)]
	public void LeavingAFinishedMissionShowsOneInterstitialUnlessAdsAreRemoved(bool removedAds, int interstitials)
	{
		if (removedAds) Player.AddUpgrade(eUpgrade.removeAds);
		BuildAdsManager();
		MinutesPass(3.1);   // past the first delay
		GameObject back = null;
		EngineHost.Build(() =>
		{
			// The mission's end: the victory window's way out goes back to the base or the map.
			UI_Victory end = new GameObject("Victory").AddComponent<UI_Victory>();
			end.victoryWindow = new GameObject("VictoryWindow");
			back = new GameObject("back");
			back.transform.parent = end.victoryWindow.transform;
			back.AddComponent<SetupBaseScene>();
			back.AddComponent<LoadSceneButton>();
		});
		EngineHost.Step(2);
		UI_Victory.Victory();
		EngineHost.Step(1);
		Assert.Empty(EngineHost.log.FindAll(l => l == "Ads: OnAdinCubeInterstitialShown"));
		Fixture.Click(back);
		Assert.True(back == null);
		Assert.Equal(interstitials, EngineHost.log.FindAll(l => l == "Ads: OnAdinCubeInterstitialShown").Count);
	}
}
