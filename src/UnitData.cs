/*
 * Lazily loads three named unit prefabs from Resources into a shared static array on first use.
 * GetUnit returns the Unit component of the prefab asset itself, while SpawnUnit instantiates a
 * copy at the origin and returns the copy's Unit.
 */
using System;
using UnityEngine;

[System.Serializable]public class UnitData
{
	public static GameObject[] prefab;
	static string[] UnitPrefabName = {"Unit_Catapult","Unit_Crossbow_1_2","Unit_Infantry_1_2"};
	
	public static Unit GetUnit(int id)
	{
		if(prefab == null)Init();
		// Ids below zero or past the prefab count return null instead of throwing.
		if(id < 0 || id >= prefab.Length)return null;
		return prefab[id].GetComponent(typeof(Unit)) as Unit;		
	}

	public static Unit SpawnUnit(int id, Vector3 pos, float condition)
	{
		if(prefab == null)Init();
		if(id < 0 || id >= prefab.Length)return null;
		var spawned = GameObject.Instantiate(prefab[id], Vector3.zero, Quaternion.identity) as GameObject;
		return spawned.GetComponent(typeof(Unit)) as Unit;		
	}

	public static void Init()
	{
		prefab = new GameObject[UnitPrefabName.Length];
		for(var i = 0; i < UnitPrefabName.Length; ++i)
		{
			// Each entry is loaded from the Units folder by name, in the same order as
			// UnitPrefabName, so id 0 is the first name.
			prefab[i] = Resources.Load("Units/" + UnitPrefabName[i]) as GameObject;
		}			
	}
}
