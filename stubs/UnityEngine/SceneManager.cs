// Engine stand-in for UnityEngine.SceneManagement: scenes are made by builders that the host
// registers (StandIn.EngineHost.RegisterScene); a load ends the current scene's objects (not the
// DontDestroyOnLoad ones) at the end of the frame, runs the new scene's builder and fires sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene(Loop.activeScene); }
		public static void LoadScene(string sceneName) { Loop.RequestScene(sceneName, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Loop.LoadAsync(sceneName); }

		internal static void Loaded(string name)
		{
			StandIn.EngineHost.OnSceneActivated(name);
			if(sceneLoaded != null) sceneLoaded(new Scene(name), LoadSceneMode.Single);
		}
		internal static void Reset() { sceneLoaded = null; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
