/*
 * Keeps a static handle to the first registered in-game window, so that static helpers can show,
 * hide or query it and can hide the listed windows when an automatic dialog appears. Each helper
 * does nothing, or returns null or false, when no instance exists.
 */
using UnityEngine;


[System.Serializable]
public class UI_Ingame: MonoBehaviour
{	
	public GameObject[] hideWindowsOnAutoDialog;
	public static UI_Ingame instance;
	
	public void Awake (){
		if(instance == null)
			instance = this;
	}
	public void Destroy (){
		if(instance == this)
			instance = null;
	}
	
	public static bool IsVisible (){
		return instance && instance.gameObject.activeSelf;		
	}
	
	public static void  Show (){
		if(instance)
			instance.gameObject.SetActive(true);
	}
	
	public static void  Hide (){
		if(instance)
			instance.gameObject.SetActive(false);
	}

	public static GameObject  GetWindow (){
		if(!instance)
			return null;
		return instance.gameObject;
	}

	public static void HideWindowsOnShowAutoDialog (){
		if(!instance || instance.hideWindowsOnAutoDialog == null)
			return;
		for(int i=0; i< instance.hideWindowsOnAutoDialog.Length; i++)
			instance.hideWindowsOnAutoDialog[i].SetActive(false);
	}
}
