/*
 * Displays the player's gem count and refreshes it at most once a second, so changes made through
 * AddGem show within about a second.
 */
using UnityEngine;

[System.Serializable]
public class UI_Gem : MonoBehaviour {

	public TextMesh text;
	float time;
	
	public void Start (){
		text.text =  "" + Player.GetGems();
		time = Time.time + 1;
	}

	
	public void AddGem ( int amount  ){
		Player.AddGems(amount);
	}
	
	public void AddGold ( int amount  ){
		Player.AddGold(amount);
	}
	
	public void Update (){
		if(time < Time.time){
			time = Time.time + 1;
			text.text =  "" + Player.GetGems();
		}
	}

}
