using System.IO;
using System.Reflection;
using StandIn;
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

	/// <summary>Player's statics as at a new start of the program: the profile is read again from the saves at Player.Init.</summary>
	public static void NewPlayer()
	{
		typeof(Player).TypeInitializer.Invoke(null, null); // (it skips fields set to their default value)
		typeof(Player).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}
}
