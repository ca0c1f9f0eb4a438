/*
 * Runs a tutorial step for the dwarf hero. A coroutine started in Awake waits until stance
 * changing is required, then enables it and shows an arrow. It keeps a second arrow's SinMove
 * origin on unit 1 each frame until the stance change is reported. The static methods read the
 * registered instance; with none, stance changes are allowed and notifications are ignored.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class TutorialDwarfStance : MonoBehaviour
{
	public GameObject arrow;
	public GameObject arrow2;
	
	public bool enableChangeStance = false;
	public bool requirePlayerToChangeStance = false;
	public bool playerChangedStance = false;
	
	[System.NonSerialized]
	static TutorialDwarfStance instance = null;
	

	public void Awake() 
	{
		instance = this;
		StartCoroutine(Work());
	}

	public static bool IsDwarfFirstMission()
	{
		return instance != null;
	}
	
	public static bool IsChangeStanceEnabled()
	{
		// Outside this tutorial (no instance), stance changing is always allowed.
		return (instance != null) ? instance.enableChangeStance : true;
	}

	public static void NotifyStanceChanged()
	{
		if (instance == null)
			return;
		
		Unit hero;

		// Before the change is required, a stance change only updates unit 1's info text; after
		// it, the change also counts as completing the step.
		if (!instance.requirePlayerToChangeStance)
		{
			hero = UnitManager.GetUnitByID(1);
			hero.info = "tUnitInfoDwarfMainHeroEarly";
		}
		else
		if (instance.requirePlayerToChangeStance)
		{			
			hero = UnitManager.GetUnitByID(1);
			hero.info = "tUnitInfoDwarfMainHeroRanged";
			instance.playerChangedStance = true;
		}
	}
	
	public void ForceRequirePlayerToChangeStance()
	{
		requirePlayerToChangeStance = true;
	}
	
	
	public IEnumerator Work() 
	{
		arrow.SetActive(false);
		
		// Checked once per frame until ForceRequirePlayerToChangeStance sets the flag.
		while (!requirePlayerToChangeStance)
			yield return null;
		
		enableChangeStance = true;
		
		Unit hero = UnitManager.GetUnitByID(1);
		if (hero == null) 
		{
			Debug.LogError("No hero!");
			yield break;
		}
		
		arrow.SetActive(true);
		
    	SinMove sinArrow = (SinMove)arrow2.gameObject.GetComponent(typeof(SinMove));
		
		hero = UnitManager.GetUnitByID(1);
		hero.info = "tUnitInfoDwarfMainHeroMelee";
		
		if (sinArrow != null)
			sinArrow.UpdateOriginalPosition(hero.gameObject.transform.position);
		
		// Ends when the hero reference becomes null or NotifyStanceChanged sets
		// playerChangedStance, after which the arrow is hidden.
		while (hero != null && !playerChangedStance)
		{
			if (sinArrow != null)
				sinArrow.UpdateOriginalPosition(hero.gameObject.transform.position);
			
			yield return null;
		}
		
		arrow.SetActive(false);

	}
}
