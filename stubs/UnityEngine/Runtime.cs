// Engine stand-in for the runtime statics: Time (the host's fixed-step clock), Application,
// Screen, Debug (messages go to the host's log) and the inspector attributes.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Loop.time; } }
		public static float unscaledTime { get { return Loop.time; } }
		public static float deltaTime { get { return Loop.deltaTime; } }
		public static int frameCount { get { return Loop.frameCount; } }
	}

	public static class Application
	{
		internal static string dataPath;
		public static int targetFrameRate = -1;
		public static string identifier = "com.example.hexgame";
		public static string version = "1.0";
		/// <summary>
		/// Always true in this stub. In Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>Where PlayerPrefs are written: the host's setting, else $GAME_DATA_PATH, else the user's local data folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if(string.IsNullOrEmpty(dataPath)) dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if(string.IsNullOrEmpty(dataPath)) dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hexgame");
				return dataPath;
			}
		}
		public static void Quit() { PlayerPrefs.Save(); StandIn.EngineHost.quitRequested = true; }
		public static void OpenURL(string url) { StandIn.EngineHost.openedUrls.Add(url); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum LogType { Error = 0, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) { StandIn.EngineHost.Write(LogType.Log, message); }
		public static void LogError(object message) { StandIn.EngineHost.Write(LogType.Error, message); }
		public static void LogException(Exception exception) { StandIn.EngineHost.Write(LogType.Exception, exception); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
