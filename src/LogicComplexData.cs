using UnityEngine;

/// <summary>
/// The extra data of one mission-script entry, on the object an Action's or Condition's go points
/// at: what each list holds depends on the action or condition (e.g. integers are unit or group
/// ids, parties the parties to change to, objects prefabs or marker objects). Their CheckData
/// reports a list that is missing or too short.
/// </summary>
[System.Serializable]
public class LogicComplexData : MonoBehaviour
{
	public GameObject[] objects;
	public int[] integers;
	public eParty[] parties;
	public eAIType[] AItypes;
	public eScroll[] scrolls;
	public string[] strings;
}
