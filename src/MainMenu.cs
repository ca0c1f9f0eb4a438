/*
 * Drives the main menu. Start builds the language buttons, fills in the version and update texts,
 * and picks the start button label from race progress. Update shows an update notice once the
 * remote config download succeeds, and swaps to the new-language screen when one is reported. The
 * button handlers are coroutines that share the loading flag, so only the first one clicked fades
 * out and changes scene. Start calls FillLanguagesScreen once, and it destroys the placeholder
 * area and prefab it reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

[System.Serializable] public class MainMenu : MonoBehaviour
{
	public GameObject mainScreen;

	public TextMesh startGameButtonText;
	public TextMesh selectRaceText;
	public TextMesh versionText;
	public TextMesh versionUnderscore;
	public TextMesh versionInfo;

	public GameObject newLanguageChangeScreen;
	public TextMesh newLanguageChangeText;

	public GameObject langButtonArea;
	public GameObject langButtonPrefab;
	public GameObject langButtonBack;
	public TextMesh specialVersionInfo;

	public TextMesh updateAvailableInfo;

	public GameObject creditsAnchor;
	public GameObject creditsScroller;
	public GameObject creditsAnchorTop;
	public TextMesh creditsText;
	public GameObject creditsBkg;

	/// <summary>
	/// Layouts indexed by language count: row n holds n+1 positions, one per language button with
	/// the back button last. Positions are in units of a third of the button area's half-size, so
	/// x=1.1 on an area of half-width 3 gives an offset of 1.1.
	/// </summary>
	public Vector2[][] langPositions =
	{
		new Vector2[] {
			new Vector2(0,2)
		},
		new Vector2[] {
			new Vector2(0,2),
			new Vector2(0,0.65f)
		},
		new Vector2[] {
			new Vector2(0,2),
			new Vector2(0, 0.75f),
			new Vector2(0,-0.6f)
		},
		new Vector2[] {
			new Vector2(0,2),
			new Vector2(0, 0.75f),
			new Vector2(0,-0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-1.1f,2),
			new Vector2(1.1f,2 ),
			new Vector2(-1.1f,0.75f),
			new Vector2(1.1f,0.75f),
			new Vector2(0, -0.6f)
		},
		new Vector2[] {
			new Vector2(-1.1f,2),
			new Vector2(1.1f,2 ),
			new Vector2(-1.1f,0.75f),
			new Vector2(1.1f,0.75f),
			new Vector2(0, -0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-1.1f,2),
			new Vector2(1.1f,2 ),
			new Vector2(-1.1f,0.75f),
			new Vector2(1.1f,0.75f),
			new Vector2(-1.1f,-0.5f),
			new Vector2(1.1f,-0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2),
			new Vector2( 0,2),
			new Vector2(2.1f,2),
			new Vector2(-2.1f,0.75f),
			new Vector2( 0,0.75f),
			new Vector2(2.1f,0.75f),
			new Vector2( 0, -0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2),
			new Vector2( 0,2),
			new Vector2(2.1f,2),
			new Vector2(-2.1f,0.75f),
			new Vector2( 0,0.75f),
			new Vector2(2.1f,0.75f),
			new Vector2(-1.1f, -0.5f),
			new Vector2(1.1f, -0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2),
			new Vector2( 0,2),
			new Vector2(2.1f,2),
			new Vector2(-2.1f,0.75f),
			new Vector2( 0,0.75f),
			new Vector2(2.1f,0.75f),
			new Vector2(-2.1f, -0.5f),
			new Vector2( 0, -0.5f),
			new Vector2(2.1f, -0.5f),
			new Vector2(0,-1.85f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2.5f),
			new Vector2( 0,2.5f),
			new Vector2(2.1f,2.5f),
			new Vector2(-2.1f,1.25f),
			new Vector2( 0,1.25f),
			new Vector2(2.1f,1.25f),
			new Vector2(-2.1f,   0),
			new Vector2(0,0),
			new Vector2(2.1f,   0),
			new Vector2( 0, -1.25f),
			new Vector2( 0, -2.6f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2.5f),
			new Vector2( 0,2.5f),
			new Vector2(2.1f,2.5f),
			new Vector2(-2.1f,1.25f),
			new Vector2( 0,1.25f),
			new Vector2(2.1f,1.25f),
			new Vector2(-2.1f,0),
			new Vector2(0,0),
			new Vector2(2.1f,0),
			new Vector2(-1.1f,-1.25f),
			new Vector2(1.1f,-1.25f),
			new Vector2(0,-2.6f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2.5f),
			new Vector2( 0,2.5f),
			new Vector2(2.1f,2.5f),
			new Vector2(-2.1f,1.25f),
			new Vector2( 0,1.25f),
			new Vector2(2.1f,1.25f),
			new Vector2(-2.1f,   0),
			new Vector2(0,0),
			new Vector2(2.1f,   0),
			new Vector2(-2.1f, -1.25f),
			new Vector2( 0, -1.25f),
			new Vector2(2.1f, -1.25f),
			new Vector2(0, -2.6f)
		},
		new Vector2[] {
			new Vector2(-2.1f,2.5f),
			new Vector2( 0,2.5f),
			new Vector2(2.1f,2.5f),
			new Vector2(-2.1f,1.25f),
			new Vector2( 0,1.25f),
			new Vector2(2.1f,1.25f),
			new Vector2(-2.1f,   0),
			new Vector2(0,0),
			new Vector2(2.1f,   0),
			new Vector2(-2.1f, -1.25f),
			new Vector2( 0, -1.25f),
			new Vector2(2.1f, -1.25f),
			new Vector2(-2.1f, -2.5f),
			new Vector2(2.1f, -2.5f)
		}
	};

	/// <summary>
	/// Set by the first handler that starts a scene change and not cleared here, so later clicks
	/// are ignored while the fade runs.
	/// </summary>
	[System.NonSerialized] private bool loading = false;
	/// <summary>
	/// Set in Start when an update label exists; Update checks the config once and then clears it.
	/// </summary>
	[System.NonSerialized] private bool checkUpdateAvailableInfo = false;
	/// <summary>
	/// Makes UpdateCreditsText size the credits only the first time; later calls just reset the
	/// scroll.
	/// </summary>
	[System.NonSerialized] private bool creditsUpdated = false;

	public virtual void Start () {

		FillLanguagesScreen();

		// Shows a fixed test-build label, or hides the label on normal builds.
		if(specialVersionInfo && Platform.testVersionWithoutSaves)
			specialVersionInfo.text = "INTERNAL TESTING VERSION";
		else if(specialVersionInfo)
			specialVersionInfo.gameObject.SetActive(false);

		if(updateAvailableInfo)
		{
			updateAvailableInfo.gameObject.SetActive(false);
			checkUpdateAvailableInfo = true;
		}

		if(versionText)
		{
			versionText.text = Trl.Get("tVerPrefix") + " " + GameConfig.GetApplicationVersion();
			
			// Grows the underscore one character at a time until its rendered width reaches the
			// version text, capped at 15 extra characters so the loop ends even if it never does.
			if(versionUnderscore && versionUnderscore.gameObject.activeSelf)
			{
				versionUnderscore.text = "_";
				int u=0;
				Renderer underscoreRendered = versionUnderscore.GetComponent<Renderer>();
				Renderer versionTextRendered = versionText.GetComponent<Renderer>();
				while(underscoreRendered.bounds.size.x < versionTextRendered.bounds.size.x && u<15) {
					versionUnderscore.text += "_";
					u++;
				}
			}
		}
		
		if(versionInfo)
		{
			string verInfo = null;
			string verNr = GameConfig.GetApplicationVersion();
			// Version 3.1 on these platforms reuses the 1.0 info text with "1.0" replaced by the
			// real version number; otherwise the text keyed by the version is used, falling back
			// to a plain "Ver." line.
			if(verNr == "3.1" && (Platform.iOS || Platform.steam || Platform.winStore || Platform.macOsStandalone)) 
			{
				verNr = "1.0";
				verInfo = Trl.Get("tVersionInfo" + verNr);
				verInfo = verInfo.Replace("1.0", GameConfig.GetApplicationVersion());
			}
			else if(Trl.Has("tVersionInfo" + GameConfig.GetApplicationVersion()))
				verInfo = Trl.Get("tVersionInfo" + GameConfig.GetApplicationVersion());
			else
				verInfo = "Ver. " + GameConfig.GetApplicationVersion(); 

			// Lines tagged <net>, <kbd> or <android> are conditional: they are dropped where the
			// condition fails, else the tag is cut off (5 or 9 characters) and the rest kept. For
			// example, "<kbd>Press F1" becomes "Press F1" only with a keyboard.
			string[] spl = verInfo.Replace("\r\n","\n").Split(new char[] { '\n' });
			verInfo = string.Empty;
			for(int i=0; i<spl.Length; i++)
			{
				if(spl[i].StartsWith("<net>")) {
					if(Platform.winStore || Platform.winPhone) continue;
					else spl[i] = spl[i].Substring(5);
				}
				else if(spl[i].StartsWith("<kbd>")) {
					if(!Platform.keyboardAvailable) continue;
					else spl[i] = spl[i].Substring(5);
				}
				else if(spl[i].StartsWith("<android>")) {
					if(!Platform.android) continue;
					else spl[i] = spl[i].Substring(9);
				}

				// Joins the kept lines with newlines, without a leading one.
				if(verInfo.Length > 0)
					verInfo += "\n";
				verInfo += spl[i];
			}
			versionInfo.text = verInfo;
		}

		// Saves count as present when any race in play on this platform has its first mission
		// finished; dwarf-only builds look at dwarves only, and three-race builds skip dwarves.
		bool haveSaves = false;
		for(int i=0; i<Race.allPlayableRaces.Length; i++) 
		{ 
			if( (Platform.races_dwarf && Race.allPlayableRaces[i] != eRace.dwarf) ||	
				(Platform.races_3 && Race.allPlayableRaces[i] == eRace.dwarf) 
			) continue;

			if(Player.IsFirstRaceMissionFinished(Race.allPlayableRaces[i])) {
				haveSaves = true;
				break; 
			}
		}

		// Dwarf-only builds relabel the race button as a continue action, and hide its parent
		// below when there is nothing to continue.
		if(Platform.races_dwarf) {
			selectRaceText.text = Trl.Get("tRaceContinueGame");
			selectRaceText.gameObject.SendMessage("TextChanged");
		}

		if(!haveSaves) 
		{
			startGameButtonText.text = Trl.Get("tStartGame");
			if(Platform.races_dwarf)
				selectRaceText.gameObject.transform.parent.gameObject.SetActive(false);
		}
		else startGameButtonText.text = Trl.Get("tMainMenuContinue");

		startGameButtonText.gameObject.SendMessage("TextChanged");
	}

	public virtual void Update() {
		// Runs its body once, after the config download has connected.
		if(checkUpdateAvailableInfo && GameConfig.IsCurrentConfigDownloadConnectionSucceeded()) {
			checkUpdateAvailableInfo = false;

			if(GameConfig.GetNewerApplicationVersionAvailable().Length > 0) {
				// Only Amazon Appstore, Amazon Underground and Google builds have a store link;
				// elsewhere the url stays empty and no notice appears even if a newer version
				// exists.
				string url = string.Empty;
				if(Platform.amazonAppstore) url = GameConfig.GetConfigValue("UpdatesLink_AmazonAppstore");
				else if(Platform.amazonUnderground) url = GameConfig.GetConfigValue("UpdatesLink_AmazonUnderground");
				else if(Platform.google) url = GameConfig.GetConfigValue("UpdatesLink_Google");

				if(url.Length > 0) {
					updateAvailableInfo.text = Trl.GetFormat("tAppUpdateAvailableInfo", GameConfig.GetNewerApplicationVersionAvailable());
					updateAvailableInfo.gameObject.SetActive(true);
					updateAvailableInfo.gameObject.SendMessage("SetUrl", url);
				}
			}
		}

		// When the config reports a new language, the main screen is swapped for the notice
		// screen; mainScreen is then inactive, so this does not repeat every frame.
		if(mainScreen.activeSelf && GameConfig.HaveNewLanguageInfo()) {
			newLanguageChangeText.text = GameConfig.GetNewLanguageInfoMessage();
			mainScreen.SetActive(false);
			newLanguageChangeScreen.SetActive(true);
		}
	}

	public virtual void OnStartGame() {
		// The continue path tries the last saved mission first.
		StartCoroutine(OnStartGame2(true));
	}
	
	public virtual IEnumerator OnStartGame2(bool loadLastMission) 
	{
		// Returns before the fade while a cloud login is in progress or another scene change has
		// begun.
		if(CloudSave_Controller.Instance.IsLoggingIn()) yield break;
		if(loading) yield break;
		loading = true;

		MUI_Fade.SetText(Trl.Get("tLoading"));
		MUI_Fade.Out(0.50f);
		// Waits just under the 0.5 s fade before loading.
		yield return new WaitForSeconds(0.49f);
		
		// A true result from LoadLastMissionFromMainMenu ends the coroutine here.
		if(loadLastMission && SaveLoadManager.LoadLastMissionFromMainMenu()) yield break;

		eRace race;

		// A saved base race is used only when it fits the platform's race set: dwarf-only builds
		// need dwarf and three-race builds exclude it. Otherwise the fallbacks below run.
		if(SaveLoadManager.HaveLastBaseRace())
		{
			race = SaveLoadManager.GetLastBaseRace();
			if((Platform.races_dwarf && race != eRace.dwarf) || (Platform.races_3 && race == eRace.dwarf))
			{
				// ignore
			}
			else
			{
				Player.SetCurrentRace(race);
				LoadingLevel.LoadLevel(Player.GetBaseSceneName(race), false);
				yield break;
			}
		}
		
		eRace startRace;
		if(Platform.races_dwarf) startRace = eRace.dwarf;
		else startRace = eRace.human;
		
		// Fallback order: tutorial if none is finished, then the start race's first map, then the
		// start race's base.
		if(!Player.IsAnyTutorialFinished())
		{
			Player.SetCurrentMission(string.Empty);
			Player.SetCurrentRace(Player.GetTutorialSceneRace(startRace));
			
			Player.OverwriteDifficulty(-1);
			Player.SetRaceAfterTutorial(startRace);
			
			LoadingLevel.LoadLevel(Player.GetTutorialSceneName(startRace), false);
		}
		else if(!Player.IsFirstRaceMissionFinished(startRace)) {
			Player.SetCurrentRace(startRace);
			LoadingLevel.LoadLevel(Player.GetMapSceneName(startRace), false);
		}
		else
		{
			race = startRace;
			
			Player.SetCurrentRace(race);
			LoadingLevel.LoadLevel(Player.GetBaseSceneName(race), false);
		}
	}

	public virtual IEnumerator OnSelectRace() 
	{
		// Dwarf-only builds have no race choice, so this button continues the game without trying
		// the last mission.
		if(Platform.races_dwarf) {
			StartCoroutine(OnStartGame2(false));
			yield break;
		}

		if(CloudSave_Controller.Instance.IsLoggingIn()) yield break;
		if(loading) yield break;
		loading = true;
		
		MUI_Fade.SetText(Trl.Get("tLoading"));
		MUI_Fade.Out(0.50f);
		yield return new WaitForSeconds(0.49f);
		
		LoadingLevel.LoadLevel(LoadingLevel.levelChooseRace, false);
	}

	public virtual IEnumerator OnExit() 
	{
		if(loading) yield break;
		loading = true;

		MUI_data.Save();
		
		// Data is saved before the 1 s fade, and quit happens just before the fade ends.
		MUI_Fade.Out(1f);
		yield return new WaitForSeconds(0.99f);
		Application.Quit();
	}

	public virtual IEnumerator OnCloud() 
	{
		// Builds without saves have no cloud screen.
		if(Platform.testVersionWithoutSaves) yield break;

		if(CloudSave_Controller.Instance.IsLoggingIn()) yield break;
		if(loading) yield break;
		loading = true;

		MUI_Fade.Out(0.35f);
		yield return new WaitForSeconds(0.3f);

		SceneManager.LoadScene(CloudSave_Config.cloudSaveSceneName);
	}

	public virtual void FillLanguagesScreen() 
	{
		// The area's renderer bounds are read before the placeholder is destroyed; buttons are
		// placed relative to its center and extents.
		var bounds = langButtonArea.GetComponent<Renderer>().bounds;
		GameObject.Destroy(langButtonArea);

		var allLanguagesInfo = GameConfig.GetLocalizationsInfo();
		int totalLang = allLanguagesInfo.Length;
		// With more languages than layouts, the last layout is used and only that many languages
		// get buttons: 20 languages with 14 layouts show 13.
		if(totalLang >= langPositions.Length) {
			Debug.LogError("MainMenu - not enough langPositions");
			totalLang = langPositions.Length - 1;
		}
		var langPos = langPositions[totalLang];

		// Each layout must hold one slot per language plus the back button.
		if(langPos.Length != totalLang+1)
			Debug.LogError("MainMenu - langPositions - invalid number of items on index=" + totalLang);

		int i;
		for(i=0; i<totalLang; i++)
		{
			// Clones the prefab at its own position under the same parent, then moves it in x and
			// y only, so z stays the prefab's.
			var langButton = (GameObject)GameObject.Instantiate(langButtonPrefab, langButtonPrefab.transform.position, langButtonPrefab.transform.rotation);
			langButton.GetComponent("MUI_click_CallFunction_String").SendMessage("SetParam", allLanguagesInfo[i].languageCode);
			langButton.name = allLanguagesInfo[i].languageCode;
			langButton.transform.parent = langButtonPrefab.transform.parent;
			
			// Example: center.x 0, extents.x 6 and slot x -1.1 give x = -2.2.
			var x = bounds.center.x + langPos[i].x * bounds.extents.x / 3f;
			var xX = langButton.transform.position;
			xX.x = x;
			langButton.transform.position = xX;

			var y = bounds.center.y + langPos[i].y * bounds.extents.y / 3f;
			var yY = langButton.transform.position;
			yY.y = y;
			langButton.transform.position = yY;
			
			((TextMesh)langButton.transform.GetChild(0).GetComponent(typeof(TextMesh))).text = allLanguagesInfo[i].name;
		}

		{ // back btn
			// After the loop i equals totalLang, so the back button takes the layout's last slot.
			var x = bounds.center.x + langPos[i].x * bounds.extents.x / 3f;
			var xX = langButtonBack.transform.position;
			xX.x = x;
			langButtonBack.transform.position = xX;
			
			var y = bounds.center.y + langPos[i].y * bounds.extents.y / 3f;
			var yY = langButtonBack.transform.position;
			yY.y = y;
			langButtonBack.transform.position = yY;
		}

		// The prefab is destroyed only after all clones exist.
		GameObject.Destroy(langButtonPrefab);
	}

	public virtual void SetLanguage(string lan)
	{
		Trl.SetLanguage(lan);
		
		// FindObjectsOfTypeAll also returns inactive objects, so texts on hidden screens are
		// retranslated too.
		var trans = (MUI_text_translate[]) Resources.FindObjectsOfTypeAll(typeof(MUI_text_translate));
		Debug.Log("Set Language " + lan + "  tran len: " + trans.Length);
		foreach(MUI_text_translate tran in trans)
			tran.Translate();

		// Without a GameConfig instance, only the texts change.
		if(GameConfig.instance)
			GameConfig.instance.CheckUpdateChangedLanguage(lan);
	}

	public virtual void OnApplyNewLanguageChange()
	{
		if(GameConfig.instance)
			GameConfig.instance.OnApplyNewLanguageChange();
	}
	
	public virtual void UpdateCreditsText()
	{
		// Does nothing without a credits text or background.
		if(!creditsText || !creditsBkg) return;

		MUI_Scroll scroll = (MUI_Scroll)creditsScroller.GetComponent(typeof(MUI_Scroll));
		
		// Layout is computed once; later openings just rewind the scroll.
		if(creditsUpdated == true) {
			scroll.ResetScroll();
			return;
		}
		creditsUpdated = true;

		// The anchor's scale is refreshed before measuring, since later steps divide by it.
		creditsAnchor.SendMessage("UpdateScale");

		// The original background scale, position and text height are taken before the text is
		// replaced, so the growth can be measured.
		float orgSizeY = creditsBkg.transform.localScale.y;
		float orgPosY = creditsBkg.transform.localPosition.y;
		float orgTextSizeY = creditsText.GetComponent<Renderer>().bounds.size.y;
		
		creditsText.text = Trl.Get("tCredits");
		creditsText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		
		var bkScale = creditsBkg.transform.localScale;
		// The background grows in y by the text's extra height, converted from world to
		// anchor-local units; shorter text never shrinks it. For example, text growing from 2 to
		// 10 under anchor scale 2 adds 4.
		bkScale.y = orgSizeY + Mathf.Max(creditsText.GetComponent<Renderer>().bounds.size.y - orgTextSizeY, 0) / creditsAnchor.transform.localScale.y;
		creditsBkg.transform.localScale = bkScale;
		creditsBkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
		
		var bkPos = creditsBkg.transform.localPosition;
		// Shifts the background down by half its growth, so with a centered pivot its top edge
		// stays put.
		bkPos.y = orgPosY - (creditsBkg.transform.localScale.y - orgSizeY)/2f;
		creditsBkg.transform.localPosition = bkPos;
		
		Vector2 size = scroll.size;
		float sizeY = creditsBkg.GetComponent<Renderer>().bounds.size.y;
		// h is twice the world distance between the two anchors. The scroll range is the
		// background height beyond h plus 3, in anchor units, plus 3 more, then doubled: sizeY 20,
		// h 10 and scale 2 give 13, 6.5, 9.5, and finally 19.
		float h = (creditsAnchorTop.transform.position.y - creditsAnchor.transform.position.y) * 2;
		size.y = Mathf.Max(sizeY - h + 3, 0);
		size.y = size.y / creditsAnchor.transform.localScale.y;
		size.y += 3;

		scroll.SetSize(size * 2);
		scroll.SetSizeMinY(0);
		scroll.ResetScroll();
	}

	/// Unity Main function
	public virtual void Main() { }
}
