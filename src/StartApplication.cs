/*
 * Runs at application start. Awake initializes anti-cheat, multiplayer config and keyboard
 * shortcuts. The Start coroutine stops with a Steam error window if Steam is required but not
 * initialized. Otherwise it sets the frame rate and disables screen sleep, waits briefly, then
 * loads the cloud-save scene or the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable()]
public class StartApplication : MonoBehaviour
{
	public GameObject loadingText;
	public GameObject steamNotInitializedWindow;

	public virtual void  Awake()
	{
		AntiCheat.Initialize();
		MultiplayerConfig.StartupIninitialize();
		KeyboardShortcuts.Init();
	}

	public virtual IEnumerator Start()
	{
        float maxFpsBigPower = 60f;
        float maxFpsLowPower = 30f;
		
		yield return null;
		
		if(Platform.steam && !SteamManager.Initialized)
		{
			loadingText.SetActive(false);			
			steamNotInitializedWindow.SetActive(true);			
			// Ends startup here, leaving the error window shown until it is confirmed.
			yield break;
		}
		
		// WebGL keeps its default frame rate, desktop and Windows Store builds target 60 and all
		// other platforms target 30.
		if(Platform.webGL)
		{
		} else if(Platform.winStore || Platform.winStandalone || Platform.macOsStandalone || Platform.linuxStandalone)
		{
            Application.targetFrameRate = (int)maxFpsBigPower;
		} else
		{
            Application.targetFrameRate = (int)maxFpsLowPower;
		}
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;		
		
		// Android builds that may show a main-menu banner wait 2.5 seconds; all others wait ten
		// frames.
		if(Platform.android && !Platform.noAds && !Player.HasRemovedAds() && GameConfig.GetConfigValueAsBool("ShowBannerInMainMenu") == true)
		{
			yield return new WaitForSeconds(2.5f);
		} else
		{
			for(int i = 0; i < 10; ++i)
			{
				yield return null;
			}
		}
		
		if(CloudSave_Game.IsCloudEnabled())
		{
			SceneManager.LoadScene(CloudSave_Config.cloudSaveSceneName);
		} else
		{
			SceneManager.LoadScene(LoadingLevel.levelMainMenu);
		}
	}
	
	/// <summary>
	/// Quits when the Steam error is confirmed.
	/// </summary>
	public virtual void  OnClickConfirmSteamNotInitialized()
	{
		Application.Quit();
	}
}
