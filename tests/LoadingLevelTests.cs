using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingLevelTests
{
	public LoadingLevelTests() { Fixture.NewStart(); }

	[Fact]
	public void LoadLevelMakesTheSceneActiveAndTellsBases()
	{
		// With false the level loads directly, without the loading scene.
		LoadingLevel.LoadLevel("base_human", false);
		EngineHost.Step();
		Assert.Equal("base_human", SceneManager.GetActiveScene().name);
		Assert.True(LoadingLevel.IsCurrentLoadedLevelBase());
		LoadingLevel.LoadLevel("mainmenu", false);
		EngineHost.Step();
		Assert.False(LoadingLevel.IsCurrentLoadedLevelBase());
	}

	[Fact]
	public void AsyncLoadPassesThroughTheLoadingSceneAndDrivesTheBar()
	{
		Material bar = null;
		EngineHost.RegisterScene("loading", () =>
		{
			GameObject barObject = new GameObject("bar");
			barObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			LoadingLevel loading = new GameObject("loading").AddComponent<LoadingLevel>();
			loading.progressBar = barObject;
			bar = barObject.GetComponent<Renderer>().material;
		});
		System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
		EngineHost.SceneActivated += seen.Add;
		// With true the loading scene comes first. Its bar's _ProgressPos must move between 0.1
		// and 0.95 while loading.
		LoadingLevel.LoadLevel("base_human", true);
		EngineHost.Step();
		Assert.Equal("loading", SceneManager.GetActiveScene().name);
		EngineHost.Step(2);
		Assert.InRange(bar.GetFloat("_ProgressPos"), 0.1f, 0.95f);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "base_human", 20));
		// Exactly two activations, in this order.
		Assert.Equal(new[] { "loading", "base_human" }, seen);
	}
}
