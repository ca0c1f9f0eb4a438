/*
 * Spawns one enemy unit at its own position if that map cell is free, then switches itself off
 * whether or not it spawned.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BlockableSpawner : MonoBehaviour
{
	public GameObject unitToSpawn;
	public int setMissionId = -1;

	public virtual bool Spawn()
	{
		if (Map.NoUnitHere(Map.World2Cube(this.transform.position)))
		{
			GameObject unit = UnityEngine.Object.Instantiate(unitToSpawn, this.transform.position, Quaternion.identity);
			// The new unit gets its party and mission id by SendMessage, matched by method name.
			unit.SendMessage("SetParty", eParty.enemy);
			unit.SendMessage("SetMissionId", setMissionId);
			this.gameObject.SetActive(false);
			return true;
		}

		this.gameObject.SetActive(false);
		return false;
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(this.transform.position, 1);
	}
	
}
