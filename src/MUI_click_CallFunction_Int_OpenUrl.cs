using UnityEngine;

/** Class to call other object function depending on the click/touch event.
 */
public class MUI_click_CallFunction_Int_OpenUrl : MonoBehaviour {
    public GameObject objectToCall;//object to call
    public string functionToCall;//function to call
    public int param;

	public MUI_click_CallFunction_Int_OpenUrl(){//constructor
	}
    void Down(){
    }
    void Click(){
        Call();
    }
    void Call(){
        // Skips the call when no target is set or the function name is empty, so nothing is sent
        // and no error is logged.
        if(objectToCall && functionToCall != string.Empty){
            // Sends param as the single argument, so the receiving method should accept one int.
            objectToCall.SendMessage(functionToCall, param);
        }
    }
    
    //extra:
    void MUI_SetGameObject(GameObject go){
        objectToCall = go;
    }
    
    void MUI_SetFunction(string fun){
        functionToCall = fun;
    }
    
    void MUI_SetParam(int p){
        param = p;
    }
}
