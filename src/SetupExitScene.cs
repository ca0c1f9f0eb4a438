/*
 * At start, sends the attached object a SetSceneToLoad message naming the player's base scene,
 * looked up from the map when fromMap is set.
 */
using UnityEngine;

[System.Serializable]
public class SetupExitScene : MonoBehaviour {
	
	public bool fromMap;
	
	public SetupExitScene () {}
	
	public virtual void Start () {
		if (fromMap) gameObject.SendMessage("SetSceneToLoad", Player.GetBaseSceneNameFromMap()); else gameObject.SendMessage("SetSceneToLoad", Player.GetBaseSceneName());
	}
	
	public virtual void Main () {}
	
}
