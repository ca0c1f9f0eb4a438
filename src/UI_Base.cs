/*
 * Holds the base screen's windows, each keyed by eBaseUIWindow, and a static instance through
 * which ShowUIWindow opens one of them after hiding the in-game UI. On start it may open the
 * premium market after a delay, then removes hero units whose unlocking mission the player lacks.
 * The multiplayer and skirmish coroutines share the busy flag, so only one fade-and-load runs at a
 * time. Hero upgrade window types are all shown through the common Upgrades window, with only the
 * matching hero panel active.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class BaseUIWindow
{
	public eBaseUIWindow type;
	public GameObject window;
}

[System.Serializable]
public class UI_Base : MonoBehaviour
{
	/// <summary>
	/// Searched in order by GetUIWindow; with duplicate types the first entry wins.
	/// </summary>
	public BaseUIWindow[] uiWindows;
	
	[System.NonSerialized]
	public static UI_Base instance = null;
	
	/// <summary>
	/// Set during the fade before a level load, so a second entry call returns at once instead of
	/// starting another fade.
	/// </summary>
	protected bool busy = false;
	
	public void Awake()
	{
		SaveLoadManager.StoreLastRaceBase();
		// Only the first instance registers, and a later one does not replace it; Destroy clears
		// the reference only when called on the registered object.
		if(instance == null) instance = this;
	}
	
	public void Destroy()
	{
		if(instance == this) instance = null;
	}
	
	public IEnumerator Start()
	{
		GameObject marketWindow = GetUIWindow(eBaseUIWindow.PremiumMarket);
	    // The market opens only if its window exists and free bonus info can be shown, and either
	    // the config asks for it on start or the cafeBazaar platform flag is set with a positive
	    // discount.
	    if((GameConfig.GetConfigValueAsBool("ShowIAPMarketOnStart") || (Platform.cafeBazaar && GameConfig.GetConfigValueAsInt("CafeBazaarDiscount") > 0)) && marketWindow != null && UI_Upgrades.CanShowFreeBonusItemInfo())
		{
			// Waits a second, then until the in-game UI is visible, so that hiding it comes before
			// the market is shown.
			yield return new WaitForSeconds(1);
			while(!UI_Ingame.IsVisible()) yield return null;
			UI_Ingame.Hide();
			marketWindow.SetActive(true);
		}
		
		// One more frame passes before the hero checks; each check below is skipped when no
		// MissionManager exists.
		yield return null;		
		
		//Destroy elves hero 2 unit if we have no mission to unlock it
		if(Player.currentRace == (int)eRace.elf)
			if(MissionManager.instance != null)
				if(!Player.HasMission(MissionManager.instance.elfHero2Mission))
				{
					Unit hero = UnitManager.GetUnitByUpgrade(eUpgrade.elf_Hero2);
					if(hero != null) hero.Remove();
				}
		
		//Destroy orc hero unit if we have no mission to unlock it
		if(Player.currentRace == (int)eRace.greenskin)
			if(MissionManager.instance != null)
				if(!Player.HasMission(MissionManager.instance.greenskinOrcHeroMission))
				{
					Unit hero = UnitManager.GetUnitByUpgrade(eUpgrade.greenskin_OrcHero);
					if(hero != null) hero.Remove();
				}		
		
		//Destroy crossbow hero unit if we have no mission to unlock it
		if(Player.currentRace == (int)eRace.dwarf)
			if(MissionManager.instance != null)
				if(!Player.HasMission(MissionManager.instance.dwarfCrossbowHeroMission))
				{
					Unit hero = UnitManager.GetUnitByUpgrade(eUpgrade.dwarf_CrossbowHero);
					if(hero != null) hero.Remove();
				}		
	}
	
	public IEnumerator OnEnterMultiplayer() 
	{
		if(!CloudSave_UserSession.IsLoggedIn())
		{
			MessageBox.Show(Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer"));
			yield break;
		}
		
		if(busy) yield break;
		busy = true;
		float fadeTime = 1.0f;
		MUI_Fade.Out(fadeTime);
		// With fadeTime 1.0 the load starts after 0.95 seconds, just before the fade ends.
		yield return new WaitForSeconds(fadeTime-0.05f);
		
		LoadingLevel.LoadLevel(LoadingLevel.levelMultiplayer, false);
		// Cleared only after LoadLevel returns; the early returns above happen before busy is set,
		// so they leave it unchanged.
		busy = false;
	}
	
	public IEnumerator OnEnterSkirmish() 
	{
		if(DisableIfArmySmaller.IsDisabled())
		{
			MessageBox.Show(Trl.Get("tNoSkirmishInfo"));
			yield break;
		}
		
		if(busy) yield break;
		busy = true;
		float fadeTime = 1.0f;
		MUI_Fade.Out(fadeTime);
		yield return new WaitForSeconds(fadeTime-0.05f);
		
		LoadingLevel.LoadLevel(LoadingLevel.levelSkirmish, false);
		busy = false;
	}
	
	public GameObject GetUIWindow(eBaseUIWindow type)
	{
		// An unset array or an absent type both give null, which callers treat as no window.
		if(uiWindows == null) return null;
		
		for(int i=0; i<uiWindows.Length; ++i)
			if(uiWindows[i].type == type)
				return uiWindows[i].window;
		
		return null;
	}
	
	public static void ShowUIWindow(eBaseUIWindow type)
	{
		// Without a registered instance the request is ignored.
		if(instance == null) return;
		
		// A locked hero panel shows an unlock message instead of opening.
		if(type == eBaseUIWindow.Upgrades_elf_Hero2 && MissionManager.instance != null && !Player.HasMission(MissionManager.instance.elfHero2Mission))
		{
			MessageBox.Show(Trl.Get("te_Hero_2_unlock"));
			return;
		}
		
		if(type == eBaseUIWindow.Upgrades_greenskin_OrcHero && MissionManager.instance != null && !Player.HasMission(MissionManager.instance.greenskinOrcHeroMission))
		{
			MessageBox.Show(Trl.Get("tg_OrcHero_unlock"));
			return;
		}
		
		if(type == eBaseUIWindow.Upgrades_dwarf_CrossbowHero && MissionManager.instance != null && !Player.HasMission(MissionManager.instance.dwarfCrossbowHeroMission))
		{
			MessageBox.Show(Trl.Get("td_CrossbowHero_unlock"));
			return;
		}
		
		eBaseUIWindow shownType = type;
		
		// Every hero upgrade type opens the common Upgrades window, and each hero panel found is
		// activated only if it matches the request; for example, Upgrades_dwarf_TankHero shows
		// Upgrades with only the dwarf tank panel active and the other seven hidden.
		if(	type == eBaseUIWindow.Upgrades_elf_Hero1 || 
			type == eBaseUIWindow.Upgrades_elf_Hero2 || 
			type == eBaseUIWindow.Upgrades_greenskin_DragonHero || 
			type == eBaseUIWindow.Upgrades_greenskin_GoblinHero || 
			type == eBaseUIWindow.Upgrades_greenskin_OrcHero || 
			type == eBaseUIWindow.Upgrades_dwarf_MainHero ||
			type == eBaseUIWindow.Upgrades_dwarf_TankHero ||
			type == eBaseUIWindow.Upgrades_dwarf_CrossbowHero)
			
		{
			shownType = eBaseUIWindow.Upgrades;
			
			GameObject eh1 = instance.GetUIWindow(eBaseUIWindow.Upgrades_elf_Hero1);
			GameObject eh2 = instance.GetUIWindow(eBaseUIWindow.Upgrades_elf_Hero2);
			
			GameObject gd = instance.GetUIWindow(eBaseUIWindow.Upgrades_greenskin_DragonHero);
			GameObject gg = instance.GetUIWindow(eBaseUIWindow.Upgrades_greenskin_GoblinHero);
			GameObject go = instance.GetUIWindow(eBaseUIWindow.Upgrades_greenskin_OrcHero);
			
			GameObject dm = instance.GetUIWindow(eBaseUIWindow.Upgrades_dwarf_MainHero);
			GameObject dt = instance.GetUIWindow(eBaseUIWindow.Upgrades_dwarf_TankHero);
			GameObject dc = instance.GetUIWindow(eBaseUIWindow.Upgrades_dwarf_CrossbowHero);
			
			if(eh1 != null)
				eh1.SetActive(type == eBaseUIWindow.Upgrades_elf_Hero1);
			
			if(eh2 != null)
				eh2.SetActive(type == eBaseUIWindow.Upgrades_elf_Hero2);
			
			if(gd != null)
				gd.SetActive(type == eBaseUIWindow.Upgrades_greenskin_DragonHero);
			
			if(gg != null)
				gg.SetActive(type == eBaseUIWindow.Upgrades_greenskin_GoblinHero);
			
			if(go != null)
				go.SetActive(type == eBaseUIWindow.Upgrades_greenskin_OrcHero);
			
			if(dm != null)
				dm.SetActive(type == eBaseUIWindow.Upgrades_dwarf_MainHero);
			
			if(dt != null)
				dt.SetActive(type == eBaseUIWindow.Upgrades_dwarf_TankHero);
			
			if(dc != null)
				dc.SetActive(type == eBaseUIWindow.Upgrades_dwarf_CrossbowHero);
			
		}
		
		GameObject window = instance.GetUIWindow(shownType);
		// If the target window is missing, the in-game UI is left as it is.
		if(window == null) return;
		
		UI_Ingame.Hide();
		window.SetActive(true);
	}
}
