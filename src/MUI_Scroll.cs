using UnityEngine;

/** A scrolled area (the credits): its content is this object, moved up and down by the pointer's
 *  drag (MUI_Input), its offset kept between the minimum from SetSizeMinY and size; ResetScroll
 *  puts the content back where it started.
 */
[System.Serializable]
public class MUI_Scroll : MonoBehaviour {
	public Vector2 scrollSize;
	float sizeMinY;
	Vector3 startPosition;
	float pointerY;

	public Vector2 size { get { return scrollSize; } }

	public virtual void Awake(){
		startPosition = transform.localPosition;
	}

	public virtual void Update(){
		if(MUI_Input.drag){
			Vector3 pos = transform.localPosition;
			pos.y = startPosition.y + Mathf.Clamp(pos.y - startPosition.y + Input.mousePosition.y - pointerY, sizeMinY, scrollSize.y);
			transform.localPosition = pos;
		}
		pointerY = Input.mousePosition.y;
	}

	public void SetSize(Vector2 s){
		scrollSize = s;
	}

	public void SetSizeMinY(float y){
		sizeMinY = y;
	}

	public void ResetScroll(){
		transform.localPosition = startPosition;
	}
}
