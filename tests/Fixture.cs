using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Fixture
{
	/// <summary>A new start of the program: no objects, no scenes, an empty data folder.</summary>
	public static string NewStart()
	{
		string dir = Path.Combine(Path.GetTempPath(), "hexgame-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineHost.Reset(dir);
		// The clock starts again at 0: a fade left running by an earlier test would cover the new one's first seconds.
		typeof(MUI_Fade).GetField("fadeEnd", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		return dir;
	}

	/// <summary>
	/// Runs frames until the condition holds, for answers that come over the network: they take real
	/// time and the stand-in's frames take none, so the bound is 10 s of real time, not a frame count.
	/// </summary>
	public static bool Until(System.Func<bool> condition)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.ElapsedMilliseconds > 10000) return false;
			EngineHost.Step();
		}
		return true;
	}

	/// <summary>For code that reads the day from the real clock: a test that starts in the last 10 s of a day waits for the next.</summary>
	public static void AwayFromMidnight()
	{
		System.TimeSpan left = System.DateTime.Today.AddDays(1) - System.DateTime.Now;
		if (left < System.TimeSpan.FromSeconds(10))
			System.Threading.Thread.Sleep(left + System.TimeSpan.FromMilliseconds(100));
	}

	/// <summary>The build's upgrades, as the ads and the shop need them: remove-ads only.</summary>
	public static void RemoveAdsUpgrade()
	{
		EngineHost.CreatePrefab(Upgrades.prefabPath, () =>
		{
			UParam removeAds = new GameObject("Upgrades").AddComponent<UParam>();
			removeAds.id = eUpgrade.removeAds;
			removeAds.maxVal = 1;
			return removeAds.gameObject;
		});
	}

	/// <summary>A label as the scenes hold them: a TextMesh laid out by MUI_text_layout.</summary>
	public static TextMesh Text(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<MUI_text_layout>();
		return go.AddComponent<TextMesh>();
	}

	/// <summary>A button that calls the function on the target on Click (with its int when param is given), and takes SetEnabled.</summary>
	public static GameObject Button(string name, GameObject target, string function, int param = -1)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MUI_button_enabled>();
		if (param < 0)
		{
			MUI_click_CallFunction_OpenUrl c = go.AddComponent<MUI_click_CallFunction_OpenUrl>();
			c.objectToCall = target; c.functionToCall = function;
		}
		else
		{
			MUI_click_CallFunction_Int_OpenUrl c = go.AddComponent<MUI_click_CallFunction_Int_OpenUrl>();
			c.objectToCall = target; c.functionToCall = function; c.param = param;
		}
		return go;
	}

	/// <summary>A tap on the object as the user gives it: pointer over it, press, release (MUI_Input reads it).</summary>
	public static void Click(GameObject go)
	{
		Input.pointerObject = go;
		Input.SetMouseButton(0, true);
		EngineHost.Step(1);
		Input.SetMouseButton(0, false);
		EngineHost.Step(2);
		Input.pointerObject = null;
	}

	/// <summary>Player's statics as at a new start of the program: the profile is read again from the saves at Player.Init.</summary>
	public static void NewPlayer()
	{
		typeof(Player).TypeInitializer.Invoke(null, null); // (it skips fields set to their default value)
		typeof(Player).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}
}
