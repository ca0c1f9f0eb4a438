using UnityEngine;

/** A scrolled area (the credits): its content is this object; size is the scrolled range and
 *  ResetScroll puts the content back where it started.
 */
[System.Serializable]
public class MUI_Scroll : MonoBehaviour {
	public Vector2 scrollSize;
	Vector3 startPosition;

	public Vector2 size { get { return scrollSize; } }

	public virtual void Awake(){
		startPosition = transform.localPosition;
	}

	public void SetSize(Vector2 s){
		scrollSize = s;
	}

	public void SetSizeMinY(float y){
	}

	public void ResetScroll(){
		transform.localPosition = startPosition;
	}
}
