/*
 * Destroys the attached game object at start when the player has no base for the current race.
 */
using UnityEngine;

[System.Serializable]
public class OnlyWhenHaveBase : MonoBehaviour {
	
	public OnlyWhenHaveBase () {}
	
	public virtual void Start () {
		if (!Player.HasBaseForCurrentRace()) {
			Destroy(this.gameObject);
		}
	}
	
	public virtual void Main () {}
	
}
