using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the base scene's colour screen: the sliders recolour the flag preview, paging works
/// through the flags, and colour grading switches on and off on a map. Each test builds the scene
/// anew from the constructor.
/// </summary>
public class ColorTests
{
	// The colour strip's middle row: slider 0 red, 0.25 green, 0.5 blue, 0.75 white.
	static readonly Color[] strip = { Color.red, Color.green, Color.blue, Color.white };
	UI_ColorConfig config;
	Renderer preview, banner;
	GameObject next, prev;

	public ColorTests()
	{
		Fixture.NewStart();
		EngineHost.CreatePrefab("_PARAMETERS/Upgrades", () =>
		{
			GameObject go = new GameObject("Upgrades");
			new GameObject("param").AddComponent<UParam>().transform.parent = go.transform;
			return go;
		});
		EngineHost.CreatePrefab("_PARAMETERS/MissionManager", () => new GameObject("MissionManager").AddComponent<MissionManager>().gameObject);
		// Twelve flag textures, flag_0 to flag_11. The paging test expects ten buttons on the
		// first page and two on the second.
		for(int n = 0; n < 12; n++) EngineHost.RegisterAsset("FLAGS/flag_" + n, new Texture2D(2, 2) { name = "flag_" + n });
		// Runs only after the prefabs and flag assets above are registered.
		NewProgramStart();
		EngineHost.RegisterScene("base", () =>
		{
			GameObject configObject = new GameObject("colorConfig");
			GameObject template = Button("flagButton", configObject, "ChooseTexture");
			next = Button("next", configObject, "OnScrollFlagsNext");
			prev = Button("prev", configObject, "OnScrollFlagsPrev");
			// The preview and the banner are built with no function, so they get no click
			// component and are never counted as flag buttons.
			preview = Button("flag", null, null).GetComponent<Renderer>();
			banner = Button("bannerOnTheBase", null, null).GetComponent<Renderer>();
			banner.gameObject.AddComponent<TeamColors>();
			// Only row 1 is filled. Slider values map onto its four columns as the comment on
			// strip says.
			Texture2D colorStrip = new Texture2D(4, 3);
			for(int x = 0; x < 4; x++) colorStrip.SetPixel(x, 1, strip[x]);
			config = configObject.AddComponent<UI_ColorConfig>();
			config.colorTexture = colorStrip;
			config.textureButton = template;
			config.buttonNext = next;
			config.buttonPrev = prev;
			config.flag = preview;
		});
	}

	/// <summary>The profile is read again from disk, as when the program starts.</summary>
	static void NewProgramStart()
	{
		// GetField returns null if this private field is renamed, and SetValue would then throw.
		typeof(Player).GetField("initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Player.Init();
	}

	// A flag or button as the base scene holds it: a renderer, a collider and a click forwarder.
	static GameObject Button(string name, GameObject target, string function)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		go.AddComponent<BoxCollider>();
		// Only flag buttons get the Int click component. ShownFlagButtons finds them by that type.
		if(function == "ChooseTexture")
		{
			MUI_click_CallFunction_Int_OpenUrl click = go.AddComponent<MUI_click_CallFunction_Int_OpenUrl>();
			click.objectToCall = target;
			click.functionToCall = function;
		}
		else if(function != null)
		{
			// Next and previous get MUI_button_enabled so the paging test can read isEnabled.
			go.AddComponent<MUI_button_enabled>();
			MUI_click_CallFunction_OpenUrl click = go.AddComponent<MUI_click_CallFunction_OpenUrl>();
			click.objectToCall = target;
			click.functionToCall = function;
		}
		return go;
	}

	GameObject[] ShownFlagButtons()
	{
		// The template is a root object and not a child of config, so only the copies under config
		// count. Inactive children are skipped by default.
		return config.GetComponentsInChildren<MUI_click_CallFunction_Int_OpenUrl>().Select(c => c.gameObject).ToArray();
	}

	[Fact]
	public void SlidersRecolourThePreviewAndAcceptedColoursComeBackAfterARestart()
	{
		Player.SetCurrentRace(eRace.elf);
		EngineHost.LoadScene("base");
		EngineHost.Step(1);
		MUI_data.SetFloat(eSlider.Red, 0f);
		MUI_data.SetFloat(eSlider.Green, 0.5f);
		MUI_data.SetFloat(eSlider.Blue, 0.25f);
		EngineHost.Step(1);
		Material m = preview.sharedMaterial;
		// Green at 0.5 picks column 2, blue, for _Color2. Blue at 0.25 picks column 1, green, for
		// _Color3.
		Assert.Equal(new[] { Color.red, Color.blue, Color.green }, new[] { m.GetColor("_Color1"), m.GetColor("_Color2"), m.GetColor("_Color3") });
		ShownFlagButtons()[3].SendMessage("Click");
		Assert.Equal("flag_3", m.GetTexture("_MainTex").name);
		config.SendMessage("Accept");
		Assert.Equal(Color.blue, banner.sharedMaterial.GetColor("_Color2"));

		NewProgramStart();
		Player.SetCurrentRace(eRace.elf); // entering the elf base again
		// Set to 0.9 before loading. The assertion below expects the accepted 0 back, so the saved
		// value must override it.
		MUI_data.SetFloat(eSlider.Red, 0.9f);
		EngineHost.LoadScene("base");
		EngineHost.Step(1);
		Assert.Equal(new[] { 0f, 0.5f, 0.25f }, new[] { MUI_data.GetFloat(eSlider.Red), MUI_data.GetFloat(eSlider.Green), MUI_data.GetFloat(eSlider.Blue) });
		m = preview.sharedMaterial;
		Assert.Equal(new[] { Color.red, Color.blue, Color.green }, new[] { m.GetColor("_Color1"), m.GetColor("_Color2"), m.GetColor("_Color3") });
		Assert.Equal("flag_3", m.GetTexture("_MainTex").name);
		// The accepted colours belong to the elf race. Human colours stay as they were.
		Assert.NotEqual(Color.red, TeamColorManager.GetColors((int)eRace.human).color1);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void PagingThroughTheFlagsEnablesNextAndPreviousAtTheEnds()
	{
		EngineHost.LoadScene("base");
		EngineHost.Step(1);
		System.Func<GameObject, bool> enabled = b => b.GetComponent<MUI_button_enabled>().isEnabled;
		Assert.Equal(10, ShownFlagButtons().Length);
		Assert.False(enabled(prev));
		Assert.True(enabled(next));

		next.SendMessage("Click");
		GameObject[] shown = ShownFlagButtons();
		Assert.Equal(2, shown.Length);
		Assert.True(enabled(prev));
		Assert.False(enabled(next));
		shown[1].SendMessage("Click");
		Assert.Equal("flag_11", preview.sharedMaterial.GetTexture("_MainTex").name);

		prev.SendMessage("Click");
		Assert.Equal(10, ShownFlagButtons().Length);
		Assert.False(enabled(prev));
		Assert.True(enabled(next));
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void ColourGradingRendersThroughTheMapsStyleAndOffStraightToTheScreen()
	{
		Camera cam = null;
		GameObject quad = null;
		// The map names the style in lower case, but the asset is registered only under the
		// upper-case path.
		EngineHost.RegisterAsset("COLOR_STYLE/COLOR_STYLE_3", new Material((Shader)null) { name = "COLOR_STYLE_3" });
		EngineHost.RegisterScene("map", () =>
		{
			Map map = new GameObject("Map").AddComponent<Map>();
			map.mapSizeX = map.mapSizeY = 2;
			map.colorSetupMaterial = "color_style_3";
			cam = new GameObject("camera").AddComponent<Camera>();
			quad = new GameObject("quad");
			quad.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			quad.SetActive(false);
			ColorSetup setup = new GameObject("ColorSetup").AddComponent<ColorSetup>();
			setup.cam = cam;
			setup.quad = quad;
		});
		MUI_data.Set((int)eCheck.ColorSetup, true);
		// Screen size is static and shared with other tests, so it is restored in finally.
		int width = Screen.width, height = Screen.height;
		try
		{
			EngineHost.LoadScene("map");
			EngineHost.Step(1);
			RenderTexture rt = cam.targetTexture;
			Assert.Equal((1280, 720), (rt.width, rt.height));
			Assert.True(quad.activeSelf);
			Material shown = quad.GetComponent<Renderer>().sharedMaterial;
			Assert.Equal("COLOR_STYLE_3", shown.name);
			Assert.Same(rt, shown.GetTexture("_MainTex"));

			// A resize must release the old render texture and bind a new one of the new size to
			// both the camera and the quad.
			Screen.width = 1920; Screen.height = 1080;
			EngineHost.Step(1);
			Assert.True(rt.released);
			Assert.Equal((1920, 1080), (cam.targetTexture.width, cam.targetTexture.height));
			Assert.Same(cam.targetTexture, quad.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex"));

			// When switched off, the camera renders straight to the screen again and the quad is
			// hidden.
			MUI_data.Set((int)eCheck.ColorSetup, false);
			EngineHost.Step(1);
			Assert.Null(cam.targetTexture);
			Assert.Equal(CameraClearFlags.Depth, cam.clearFlags);
			Assert.False(quad.activeSelf);
			Assert.Empty(EngineHost.Errors());
		}
		finally { Screen.width = width; Screen.height = height; }
	}
}
