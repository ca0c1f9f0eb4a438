using UnityEngine;

/** Class to call other object function depending on the click/touch event.
 */
public class MUI_click_CallFunction_OpenUrl : MonoBehaviour {
    public GameObject objectToCall;//object to call
    public string functionToCall;//function to call

	public MUI_click_CallFunction_OpenUrl(){//constructor
	}
    void Down(){
    }
    void Click(){
        Call();
    }
    void Call(){
        // No check on the function name here, unlike the int variant; only a missing target is
        // reported.
        if(objectToCall){
            objectToCall.SendMessage(functionToCall);
        }else{
            Debug.LogError(gameObject.name+" - MUI:  no object to call");
        }
    }
}
