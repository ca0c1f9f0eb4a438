using UnityEngine;

#if UNITY_EDITOR
[ExecuteInEditMode]
#endif

[System.Serializable]
public class HouseGeneratorEditor : MonoBehaviour {
	
}
