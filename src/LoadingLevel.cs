/*
 * Switches scenes either directly or through the loading scene, which then loads the requested
 * scene itself. LoadLevel stores the target and mode in static fields, and a LoadingLevel instance
 * in the loading scene reads them in Start and Update. When loading is async, that instance drives
 * a progress bar from the AsyncOperation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable] public class LoadingLevel : MonoBehaviour
{
	public GameObject progressGroup;
	public GameObject progressBar;

	[System.NonSerialized] public static string levelStart = "start";
	[System.NonSerialized] public static string levelChooseRace = "chooseRace";
	[System.NonSerialized] public static string levelMainMenu = "mainmenu";
	[System.NonSerialized] public static string levelLoading = "loading";
	[System.NonSerialized] public static string levelMultiplayer = "MultiStart";
	[System.NonSerialized] public static string levelSkirmish = "map_skirmish";
	[System.NonSerialized] public static string levelBasePrefix = "base_";
	[System.NonSerialized] public static string levelMapPrefix = "map_";

	[System.NonSerialized] private static bool loadAsync = false;
	[System.NonSerialized] private static string levelToLoad = string.Empty;

	[System.NonSerialized] private bool loading = false;
	[System.NonSerialized] private AsyncOperation asyncOp = null;

	/// <summary>
	/// Case-insensitive prefix check on the active scene name, so "Base_01" counts as a base scene.
	/// </summary>
	public static bool IsCurrentLoadedLevelBase() { return SceneManager.GetActiveScene().name.StartsWith(levelBasePrefix, System.StringComparison.OrdinalIgnoreCase); }
	public static void LoadLevel(string level, bool async) {
		levelToLoad = level;
		loadAsync = async;
		if(loadAsync) SceneManager.LoadScene(levelLoading);
		else SceneManager.LoadScene(levelToLoad);
	}

	public virtual void Start () {
		if(!loadAsync && progressGroup)
			progressGroup.SetActive(false);
	}

	public virtual void Update () {
		// The loading flag makes the scene load start once, on the first Update, instead of every
		// frame.
		if(!loading) 
		{
			loading = true;
			if(loadAsync) 
				asyncOp = SceneManager.LoadSceneAsync(levelToLoad);
			else 
				SceneManager.LoadScene(levelToLoad);
		}

		if(asyncOp != null && progressBar) {
			// Each frame the async load runs, its progress is passed to the bar material's shader
			// property.
			progressBar.GetComponent<Renderer>().material.SetFloat("_ProgressPos", asyncOp.progress);
		}

	}

	public virtual void OnDestroy() {
		if(loadAsync) 
		{
		}
	}

	/// Unity Main function
	public virtual void Main() { }
}
