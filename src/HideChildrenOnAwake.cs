/*
 * Deactivates every direct child GameObject as soon as this component wakes.
 */
using UnityEngine;

[System.Serializable]
public class HideChildrenOnAwake : MonoBehaviour {
    public virtual void Awake() {
        foreach (Transform child in transform)
            child.gameObject.SetActive(false);

    }
}
