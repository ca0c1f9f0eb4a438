/*
 * Every three seconds, enables or disables the attached renderer, hiding it whenever MUI_data
 * reports the lowQuality setting as on.
 */
using UnityEngine;

[System.Serializable]
public class HideOnLowQuality : MonoBehaviour {
    private float time;
    public virtual void Start(){
        time  = Time.time + 3;
    }
    
    public virtual void Update () {
        if(time <= Time.time) {
            time = Time.time + 3;
            GetComponent<Renderer>().enabled = !MUI_data.Get(eCheck.lowQuality);
        }
    }	
}
