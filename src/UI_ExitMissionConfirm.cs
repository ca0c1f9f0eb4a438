/*
 * Sets the exit-confirmation text each time the window is enabled, choosing a warning by game
 * mode, then notifies the text object of the change.
 */
using UnityEngine;

[System.Serializable]
public class UI_ExitMissionConfirm : MonoBehaviour {

	public TextMesh text;

	public void OnEnable (){
		if(MultiplayerGame.instance){
			if(MultiplayerGame.instance.IsExitGameWithoutPenalty()){
				text.text = Trl.Get("tExitWarningMultiNoPenalty");
				// In multiplayer, a second line about the fairness rating is appended in both
				// branches whenever leaving is not free of that penalty.
				if(!MultiplayerGame.instance.IsExitGameWithoutFairnessPenalty())
					text.text += "\n" + Trl.Get("tExitWarningMulti2FairnessRating");
			}
			else{
				text.text = Trl.Get("tExitWarningMultiWithPenalty");
				if(!MultiplayerGame.instance.IsExitGameWithoutFairnessPenalty())
					text.text += "\n" + Trl.Get("tExitWarningMulti2FairnessRating");
			}
		}
		else if(Skirmish.skirmish){
			text.text = Trl.Get("tExitSkirmishWarning");
		}
		else{
			if(Player.currentMission == null || Player.currentMission == string.Empty || Tutorial.tutorial)
				text.text = Trl.Get("tExitTutorialWarning");
			else
				text.text = Trl.Get("tExitMissionWarning");
		}

		text.gameObject.SendMessage("TextChanged");

	}

	public void OnExitMultiplayer (){
		UI_Multiplayer.BackFromMissionToBase(eBackFromMulti.Exit);
	}
}
