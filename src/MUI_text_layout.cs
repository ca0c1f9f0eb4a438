using UnityEngine;

/** A label's layout hook: receives TextChanged, sent after its TextMesh text is set. Text is not
 *  measured here, so there is nothing to lay out again.
 */
[System.Serializable]
public class MUI_text_layout : MonoBehaviour {
	void TextChanged(){
	}
}
