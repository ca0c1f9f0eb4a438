// Not part of Unity: the host's side of the engine stand-in. The example program and the tests play
// Unity's part through it: they register the scenes and prefabs that Unity's editor would have
// made, load a scene, advance the player loop a frame at a time on a fixed step, and read the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
	public static class EngineHost
	{
		public static readonly List<string> log = new List<string>();
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested;
		/// <summary>When set, every log line and every scene that becomes active is also printed.</summary>
		public static bool echo;
		public static event Action<string> SceneActivated;
		public static string resourcesPath = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Ends every object, scene, prefab and timer, and points PlayerPrefs at dataPath (when given).</summary>
		public static void Reset(string dataPath = null)
		{
			Loop.Reset();
			Resources.Reset();
			UnityEngine.SceneManagement.SceneManager.Reset();
			PlayerPrefs.Reload();
			Input.Reset();
			if(dataPath != null) Application.dataPath = dataPath;
			log.Clear();
			openedUrls.Clear();
			quitRequested = false;
			SceneActivated = null;
			// The ad SDKs start again with the program (no banner up, no ad ready), the cloud off, and
			// the random stream from one seed, so that a run does not depend on the runs before it or the clock.
			AdinCube.Reset();
			TapsellSDK.Tapsell.Reset();
			CloudSave_Game.SetCloudEnabled(false);
			UnityEngine.Random.InitState(0);
		}

		public static float deltaTime { get { return Loop.deltaTime; } set { Loop.deltaTime = value; } }

		public static void RegisterScene(string name, Action build) { Loop.scenes[name] = build; }

		/// <summary>Builds a prefab asset: its objects do not run until instantiated. Registered under path when given.</summary>
		public static GameObject CreatePrefab(string path, Func<GameObject> build)
		{
			Loop.assetMode++;
			GameObject prefab;
			try { prefab = build(); }
			finally { Loop.assetMode--; }
			if(path != null) Resources.registered[path] = prefab;
			return prefab;
		}

		public static void RegisterAsset(string path, UnityEngine.Object asset) { Resources.registered[path] = asset; }

		/// <summary>Runs build as a scene's loading does: the objects' Awake and OnEnable run after it, with their fields set.</summary>
		public static void Build(Action build)
		{
			Loop.BeginBuild();
			try { build(); }
			finally { Loop.EndBuild(); }
		}

		/// <summary>Loads a scene now, as the first scene is loaded at start.</summary>
		public static void LoadScene(string name)
		{
			Loop.pendingScene = name;
			Loop.ApplyScene();
		}

		public static void Step(int frames = 1) { for(int i = 0; i < frames; i++) Loop.Frame(); }
		public static void RunSeconds(float seconds) { float end = Time.time + seconds; while(Time.time < end - 1e-4f) Loop.Frame(); }
		/// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for(int i = 0; i < maxFrames; i++) { if(condition()) return true; Loop.Frame(); }
			return condition();
		}

		/// <summary>A new start of the program: PlayerPrefs are read again from the data folder.</summary>
		public static void ReloadPrefs() { PlayerPrefs.Reload(); }

		internal static void OnSceneActivated(string name)
		{
			if(echo) Console.WriteLine("[scene] " + name);
			if(SceneActivated != null) SceneActivated(name);
		}

		internal static void Write(LogType type, object message)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + (message == null ? "Null" : message.ToString());
			log.Add(line);
			if(echo) Console.WriteLine(line);
		}

		public static IEnumerable<string> Errors() { return log.FindAll(l => l.StartsWith("Error: ") || l.StartsWith("Exception: ")); }
	}
}
