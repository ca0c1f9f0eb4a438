/*
 * Keeps its object active only if an enabled flag matches a race mode set on Platform.
 */
using UnityEngine;

[System.Serializable] public class GameRacesCondition : MonoBehaviour
{
	public bool showIfAllRaces = true;
	public bool showIf3Races = true;
	public bool showIfDwarfRace = true;
	
	public bool destroyIfNotShow = false;

	public virtual void Awake() {

		bool show = false;
		if(showIfAllRaces && Platform.races_all)
			show = true;
		if(showIf3Races && Platform.races_3)
			show = true;
		if(showIfDwarfRace && Platform.races_dwarf)
			show = true;

		this.gameObject.SetActive(show);

		// A hidden object is destroyed only when destroyIfNotShow is set; otherwise it just stays
		// inactive.
		if(!this.gameObject.activeSelf && destroyIfNotShow)
			GameObject.Destroy(this.gameObject);
	}
	
	/// Unity Main function
	public virtual void Main() { }
}
