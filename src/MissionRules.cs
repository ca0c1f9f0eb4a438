using UnityEngine;

/// <summary>
/// A mission's special rules, set on an optional object in the mission scene. Everything is
/// reached through statics; without an instance the usual rules hold: standard AI, goblin spirits
/// handled, healers heal only their own party, summoning allowed everywhere.
/// </summary>
[System.Serializable]
public class MissionRules : MonoBehaviour
{
	public eAIType defaultAI = eAIType.standard;
	public bool handleGoblinSpirit = true;
	public bool canHealAllies = false;
	/// <summary>Hide the refused hexes when a summon scroll shows where it may be cast.</summary>
	public bool filterSummonHexes = false;
	/// <summary>Summoning is refused within noSummonRange hexes of each of these points.</summary>
	public Transform[] noSummonPoints;
	public int noSummonRange = 0;
	public string preventSummonDialogue = "tD_PreventSummon";

	[System.NonSerialized]
	static MissionRules instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static bool HasInstance()
	{
		return instance;
	}

	public static eAIType GetDefaultAI()
	{
		return instance ? instance.defaultAI : eAIType.standard;
	}

	public static bool ShouldHandleGoblinSpirit()
	{
		return instance ? instance.handleGoblinSpirit : true;
	}

	public static bool CanHealAllies()
	{
		return instance ? instance.canHealAllies : false;
	}

	public static bool ShouldFilterSummonHexes()
	{
		return instance ? instance.filterSummonHexes : false;
	}

	public static bool CanSummonAtPos(Vector3 world)
	{
		if (!instance || instance.noSummonPoints == null)
			return true;
		Vector3 cube = Map.World2Cube(world);
		foreach (Transform t in instance.noSummonPoints)
			if (t && Map.Distance(cube, Map.World2Cube(t.position)) <= instance.noSummonRange)
				return false;
		return true;
	}

	public static void ShowPreventSummonDialogue()
	{
		Dialogue.Show(instance ? instance.preventSummonDialogue : "tD_PreventSummon");
	}
}
