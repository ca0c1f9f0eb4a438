/*
 * Hides the attached renderer once at start, leaving the GameObject active.
 */
using UnityEngine;

[System.Serializable]
public class HideOnStart : MonoBehaviour {
    public virtual void Start(){
        GetComponent<Renderer>().enabled = false;
    }
}
