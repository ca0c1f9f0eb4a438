using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartApplicationTests
{
	GameObject loadingText, steamWindow;

	public StartApplicationTests()
	{
		Fixture.NewStart();
		EngineHost.RegisterScene("start", () =>
		{
			loadingText = new GameObject("loadingText");
			steamWindow = new GameObject("steamNotInitializedWindow");
			steamWindow.SetActive(false);
			StartApplication start = new GameObject("StartApplication").AddComponent<StartApplication>();
			start.loadingText = loadingText;
			start.steamNotInitializedWindow = steamWindow;
		});
	}

	[Fact]
	public void StartLoadsTheMainMenuAfterTenFrames()
	{
		EngineHost.LoadScene("start");
		// Ten frames on, the scene still has not changed; the load comes after them.
		EngineHost.Step(10);
		Assert.Equal("start", SceneManager.GetActiveScene().name);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "mainmenu", 5));
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.NotNull(KeyboardShortcuts.shortcuts);
	}

	[Fact]
	public void WithTheCloudOnTheStartLoadsTheCloudSaveScene()
	{
		CloudSave_Game.SetCloudEnabled(true);
		EngineHost.LoadScene("start");
		EngineHost.Step(10);
		Assert.Equal("start", SceneManager.GetActiveScene().name);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "cloudsave", 5));
	}

	[Fact]
	public void SteamBuildWithoutSteamStopsAtTheGateAndQuitsOnConfirm()
	{
		// Platform.steam is static, so the finally block resets it and later tests do not inherit
		// it.
		Platform.steam = true;
		try
		{
			EngineHost.LoadScene("start");
			// Thirty frames is well past the usual ten, which shows the gate holds instead of
			// loading.
			EngineHost.Step(30);
			Assert.Equal("start", SceneManager.GetActiveScene().name);
			Assert.False(loadingText.activeSelf);
			Assert.True(steamWindow.activeSelf);
			Assert.False(EngineHost.quitRequested);
			GameObject.Find("StartApplication").SendMessage("OnClickConfirmSteamNotInitialized");
			Assert.True(EngineHost.quitRequested);
		}
		finally { Platform.steam = false; }
	}
}
