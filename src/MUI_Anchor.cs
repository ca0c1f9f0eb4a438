using UnityEngine;

/** An interface anchor: UpdateScale scales its object with the screen's height, 1 at 768 pixels
 *  (the height ColorSetup takes as its reference).
 */
[System.Serializable]
public class MUI_Anchor : MonoBehaviour {
	public void UpdateScale(){
		float s = MUI_Screen.height / 768f;
		transform.localScale = new Vector3(s, s, s);
	}
}
