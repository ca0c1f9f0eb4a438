using UnityEngine;
using System;
using JSON;

/// <summary>
/// Registry of the UParam components: the parameters prefab _PARAMETERS/Upgrades holds one UParam
/// per upgrade among its children (like ScrollsParam for scrolls). It is instantiated once, kept
/// across scenes and looked up by eUpgrade value. Also the "upgrade" part of the player's save:
/// each upgrade's level and unit count.
/// </summary>
[System.Serializable]
public class Upgrades : MonoBehaviour
{
	public static string prefabPath = "_PARAMETERS/Upgrades";

	#region local members
	UParam[] byId;          // indexed by eUpgrade value, null where the prefab has no such upgrade
	UParam[] all;           // every UParam, in the prefab's order
	int[] newGameUnitsCount; // unit counts as the prefab sets them, in the order of all
	#endregion

	private static Upgrades instance;
	private static bool reportedMissing;

	/// <summary>
	/// Null for none (which means "no prerequisite" to UParam), for an id out of range and for an
	/// upgrade the prefab does not hold.
	/// </summary>
	public static UParam GetParam(int eUpgradeId)
	{
		if (!instance)
			Init();
		if (!instance || eUpgradeId <= (int)eUpgrade.none || eUpgradeId >= instance.byId.Length)
			return null;
		return instance.byId[eUpgradeId];
	}

	public static void Init()
	{
		if (instance)
			return;
		GameObject prefab = Resources.Load(prefabPath) as GameObject;
		if (!prefab)
		{
			if (!reportedMissing)
				Debug.LogError("Upgrades: missing parameters prefab " + prefabPath);
			reportedMissing = true;
			return;
		}
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		// The parameters are data only; kept inactive, so nothing of theirs runs after this point
		// (UParam.Awake's start value is set below instead).
		obj.SetActive(false);
		if (Application.isPlaying)
			GameObject.DontDestroyOnLoad(obj);
		instance = (Upgrades)obj.GetComponent(typeof(Upgrades));
		if (!instance)
			instance = (Upgrades)obj.AddComponent(typeof(Upgrades));
		instance.InitLocal();
	}

	void InitLocal()
	{
		Component[] found = GetComponentsInChildren(typeof(UParam), true);
		all = new UParam[found.Length];
		newGameUnitsCount = new int[found.Length];
		byId = new UParam[(int)eUpgrade.num];
		for (int i = 0; i < found.Length; i++)
		{
			UParam p = (UParam)found[i];
			all[i] = p;
			newGameUnitsCount[i] = p.unitsCount;
			if ((int)p.id > (int)eUpgrade.none && (int)p.id < byId.Length)
				byId[(int)p.id] = p;
		}
		if (all.Length == 0)
			Debug.LogError("Missing UParam children in Upgrades object");

		// The prerequisite of a race's upgrade is that race's unlock (the first upgrade of its
		// block, dwarf_Race, greenskin_Race, elf_Race) at previousVal: a locked race's upgrades
		// cannot be raised. Human has no unlock; shared and premium upgrades belong to no race.
		foreach (UParam p in all)
		{
			p.previous = eUpgrade.none;
			eRace race = UParam.GetUpgradeRace(p.id);
			if (race == eRace.human || race == eRace.greenskin || race == eRace.elf || race == eRace.dwarf)
			{
				eUpgrade unlock = Player.GetUnlockRaceUpgrace(race);
				if (unlock != p.id)
					p.previous = unlock;
			}
		}

		SetNewGameValues();
	}

	void SetNewGameValues()
	{
		for (int i = 0; i < all.Length; i++)
		{
			all[i].SetVal(all[i].startVal, true);
			all[i].SetUnitsCount(newGameUnitsCount[i], true);
		}
	}

	/// <summary>
	/// An array with one entry per upgrade: {"e": upgrade name, "v": level, "u": unit count}.
	/// </summary>
	public static JSONObject GetSave()
	{
		JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
		if (!instance)
			Init();
		if (!instance)
			return arr;
		foreach (UParam p in instance.all)
		{
			JSONObject u = new JSONObject(JSONObject.Type.OBJECT);
			u.AddField("e", p.id.ToString());
			u.AddField("v", p.GetVal());
			u.AddField("u", p.GetUnitsCountWithoutMultiplayerLimits());
			arr.Add(u);
		}
		return arr;
	}

	/// <summary>
	/// Upgrades missing from the save keep their values; unknown names are skipped.
	/// </summary>
	public static void LoadSave(JSONObject save)
	{
		if (!save || save.type != JSONObject.Type.ARRAY)
			return;
		foreach (JSONObject u in save.list)
		{
			UParam p = GetParam(u);
			if (!p)
				continue;
			int val = p.GetVal();
			int units = p.GetUnitsCountWithoutMultiplayerLimits();
			u.GetField(ref val, "v");
			u.GetField(ref units, "u");
			p.SetVal(val, true);
			p.SetUnitsCount(units, true);
		}
	}

	/// <summary>
	/// How many upgrades in the save stand above their start value. The flag tells that the caller
	/// needs no check for the first (v0.0) save format; this build reads only the current format,
	/// so both answer from it.
	/// </summary>
	public static int GetNumOfUpgradesWithoutStartValInSave(JSONObject save, bool noOldFormatCheck)
	{
		int count = 0;
		if (!save || save.type != JSONObject.Type.ARRAY)
			return 0;
		foreach (JSONObject u in save.list)
		{
			UParam p = GetParam(u);
			int val = 0;
			u.GetField(ref val, "v");
			if (val > (p ? p.startVal : 0))
				count++;
		}
		return count;
	}

	static UParam GetParam(JSONObject saved)
	{
		string name = null;
		if (!saved.GetField(ref name, "e"))
			return null;
		eUpgrade id;
		if (!Enum.TryParse(name, out id) || !Enum.IsDefined(typeof(eUpgrade), id))
			return null;
		return GetParam((int)id);
	}

	/// <summary>
	/// A new game's values, as the prefab sets them, without counting as a player change.
	/// </summary>
	public static void ClearAllMembers()
	{
		if (!instance)
			Init();
		if (instance)
			instance.SetNewGameValues();
	}

	/// <summary>
	/// Resets every upgrade (UParam.Reset), counted as a player change.
	/// </summary>
	public static void ClearAll()
	{
		if (!instance)
			Init();
		if (!instance)
			return;
		foreach (UParam p in instance.all)
			p.Reset();
	}
}
