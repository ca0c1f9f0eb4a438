using UnityEngine;

/** A button's enabled state, set by the message SetEnabled: a disabled button is dimmed and its
 *  collider is off, so the pointer no longer hits it and it gets no clicks.
 */
[System.Serializable]
public class MUI_button_enabled : MonoBehaviour {
	public bool isEnabled = true;
	public float disabledAlpha = 0.4f;

	void SetEnabled(bool e){
		isEnabled = e;
		Collider c = GetComponent<Collider>();
		if(c) c.enabled = e;
		Renderer r = GetComponent<Renderer>();
		if(r && r.sharedMaterial){
			Color col = r.material.color;
			col.a = e ? 1f : disabledAlpha;
			r.material.color = col;
		}
	}
}
