/*
 * Menu window handlers that save or clear the player's progress and report the result in the
 * message text.
 */
using UnityEngine;

[System.Serializable] public class MenuWindow : MonoBehaviour
{
	public TextMesh textMessage;
	
	public virtual void Start () { }
	
	public virtual void Update () { }
	
	public virtual void Save() {
		Player.SaveToDisk();
		textMessage.text = Trl.Get("tGameSavedInfo");
	}
	
	public virtual void ClearSave() {
		Player.ClearSave(true);
		textMessage.text = Trl.Get("tSaveDeletedInfo");
	}

	/// Unity Main function
	public virtual void Main() { }
}
