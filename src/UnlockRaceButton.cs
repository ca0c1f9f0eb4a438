/*
 * Destroys the attached object at start once the player has already unlocked the chosen race.
 */
using UnityEngine;

[System.Serializable]
public class UnlockRaceButton : MonoBehaviour {
	
	public eRace race;
	
	public UnlockRaceButton () {
		// Greenskin is the default until another race is assigned.
		race = eRace.greenskin;
	}
	
	public virtual void Start () {
		if (Player.HasRaceUnlocked(race)) {
			Destroy(this.gameObject);
		}
	}
	
	public virtual void Main () {}
	
}
