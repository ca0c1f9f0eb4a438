/*
 * Exits at once when the multiplayer game allows leaving without a warning; otherwise it swaps
 * this menu for the confirmation window.
 */
using UnityEngine;

[System.Serializable]
public class UI_Menu : MonoBehaviour {
	public GameObject exitConfirmWindow;
	public void OnExit (){
		if(MultiplayerGame.instance && MultiplayerGame.instance.IsExitGameWithoutWarning()){
			UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Exit);
		}
		else{
			gameObject.SetActive(false);
			exitConfirmWindow.SetActive(true);
		}
	}
}
