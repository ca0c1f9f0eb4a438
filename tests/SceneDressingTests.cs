using StandIn;
using UnityEngine;
using Xunit;

public class SceneDressingTests
{
	public SceneDressingTests() { Fixture.NewStart(); }

	static GameObject WithRenderer(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return go;
	}

	[Fact]
	public void HideChildrenOnAwakeAndHideOnStart()
	{
		GameObject parent = null, child = null, grandchild = null, shown = null;
		EngineHost.Build(() =>
		{
			parent = new GameObject("parent");
			child = new GameObject("child");
			child.transform.parent = parent.transform;
			grandchild = new GameObject("grandchild");
			grandchild.transform.parent = child.transform;
			parent.AddComponent<HideChildrenOnAwake>();
			shown = WithRenderer("shown");
			shown.AddComponent<HideOnStart>();
		});
		// Only direct children are deactivated. The grandchild keeps its own active flag.
		Assert.False(child.activeSelf);
		Assert.True(grandchild.activeSelf);
		Assert.True(shown.GetComponent<Renderer>().enabled);
		EngineHost.Step();
		// HideOnStart turns off the renderer at Start, not at Awake, and leaves the object active.
		Assert.False(shown.GetComponent<Renderer>().enabled);
		Assert.True(shown.activeSelf);
	}

	[Fact]
	public void SetupFogSetsTheGlobalFogValues()
	{
		EngineHost.Build(() =>
		{
			SetupFog fog = new GameObject("fog").AddComponent<SetupFog>();
			fog.fogColor = Color.red;
			fog.fogBase = 3f;
			fog.fogUVMul = 2f;
			fog.onAwake = true;
		});
		Assert.Equal(Color.red, Shader.GetGlobalColor("_ColorFog"));
		Assert.Equal(3f, Shader.GetGlobalFloat("_FogBase"));
		// The value is derived from fogUVMul rather than copied, so it is checked to 5 places.
		Assert.Equal(0.016f, Shader.GetGlobalFloat("_FogUV"), 5);
	}

	[Fact]
	public void HangmanSwingsAndOffsetTextureScrolls()
	{
		GameObject hangman = new GameObject("hangman");
		hangman.AddComponent<Hangman>();
		GameObject water = WithRenderer("water");
		water.AddComponent<OffsetTexture>();
		EngineHost.Step();
		float yaw = hangman.transform.localEulerAngles.y;
		Vector2 offset = water.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
		EngineHost.RunSeconds(0.06f);
		Assert.NotEqual(offset, water.GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
		EngineHost.RunSeconds(8f);
		Assert.NotEqual(yaw, hangman.transform.localEulerAngles.y, 3);
		// The swing changes the yaw over time but keeps it between 5 and 215 degrees.
		Assert.InRange(hangman.transform.localEulerAngles.y, 5f, 215f);
	}
}
