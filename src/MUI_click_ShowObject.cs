using UnityEngine;

/** A close button: on Click it hides objectToHide and shows objectToShow (set by the message
 *  SetObjectToShow), if set.
 */
[System.Serializable]
public class MUI_click_ShowObject : MonoBehaviour {
	public GameObject objectToHide;
	public GameObject objectToShow;

	void Click(){
		if(objectToHide) objectToHide.SetActive(false);
		if(objectToShow) objectToShow.SetActive(true);
	}
	void SetObjectToShow(GameObject go){
		objectToShow = go;
	}
}
