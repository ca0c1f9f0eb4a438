/*
 * Sets the goal text on enable, using mission text if a t<mission>_Goal key exists and otherwise a
 * human or per-race default.
 */
using UnityEngine;

[System.Serializable]
public class UI_Goal : MonoBehaviour {
	
	public TextMesh text;

	public void OnEnable (){
		string missionGoal = "t" + Player.currentMission + "_Goal";
		if(Trl.Has(missionGoal)) text.text = Trl.Get(missionGoal);
		else if(Player.currentRace == (int)eRace.human) text.text = Trl.Get("tGoalHuman");
		else  text.text = Trl.Get("tGoal_" + (eRace)Player.currentRace);
	}
}
