/*
 * Picks a random material for this renderer and rerolls once if it matches the last pick made by
 * any instance.
 */
using UnityEngine;

[System.Serializable]
public class HorseMaterial : MonoBehaviour {
    [System.NonSerialized]
    public static int last = -1;
    public Material[] mat;
	public virtual void Awake () {
        var skin = Random.Range(0, mat.Length);
        if (skin == last)
            skin = Random.Range(0, mat.Length);
        last = skin;
        GetComponent<Renderer>().material = mat[last];
	}

}
