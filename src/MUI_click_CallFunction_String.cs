using UnityEngine;

/** Class to call other object function with a string parameter on the click/touch event.
 */
[System.Serializable]
public class MUI_click_CallFunction_String : MonoBehaviour {
	public GameObject objectToCall;//object to call
	public string functionToCall;//function to call
	public string param = string.Empty;

	void Down(){
	}
	void Click(){
		if(objectToCall && functionToCall != string.Empty){
			objectToCall.SendMessage(functionToCall, param);
		}
	}
	void SetParam(string p){
		param = p;
	}
}
