// The start: this program does the host's part that Unity plays for the game. It registers the
// first scene, "start" (a GameObject with StartApplication and the two objects it references),
// loads it, runs the player loop and prints each scene that becomes active and what the game logs.
using StandIn;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		EngineHost.echo = true;
		EngineHost.RegisterScene(LoadingLevel.levelStart, () =>
		{
			GameObject loadingText = new GameObject("loadingText");
			GameObject steamWindow = new GameObject("steamNotInitializedWindow");
			steamWindow.SetActive(false);
			StartApplication start = new GameObject("StartApplication").AddComponent<StartApplication>();
			start.loadingText = loadingText;
			start.steamNotInitializedWindow = steamWindow;
		});
		EngineHost.LoadScene(LoadingLevel.levelStart);
		int frames = args.Length > 0 ? int.Parse(args[0]) : 60;
		for(int i = 0; i < frames && !EngineHost.quitRequested; i++) EngineHost.Step();
		System.Console.WriteLine("[end] after " + Time.frameCount + " frames, active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		return 0;
	}
}
