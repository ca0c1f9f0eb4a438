/*
 * A singleton that gathers its child spawners, runs the active ones each turn and records whether
 * any unit appeared.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BlockableSpawnerManager : MonoBehaviour
{
	[NonSerialized]
    public static BlockableSpawnerManager instance;
	public GameObject specialWaveGO;
	private bool spawnedThisTurn;

	private BlockableSpawner[] blockableSpawners;

	public virtual void Awake ()
	{
		BlockableSpawnerManager.instance = this;
	}

	public virtual void Start ()
	{
		// Passing true includes inactive children, so spawners switched off now are still listed
		// and can run once reactivated.
		Component[] components = this.GetComponentsInChildren(typeof(BlockableSpawner), true);
		this.blockableSpawners = new BlockableSpawner[components.Length];
		
		for (int i = 0; i < components.Length; i++)
		{
			this.blockableSpawners[i] = (BlockableSpawner)components[i];
		}
	}
	
	public virtual void Work()
	{
		this.spawnedThisTurn = false;
		
		// Spawn deactivates a spawner whether it succeeds or not, so each one is tried at most
		// once until something turns it back on.
		for (int i = 0, imax = this.blockableSpawners.Length; i < imax; i++)
		{					
			if (this.blockableSpawners[i] == null || !this.blockableSpawners[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			if (this.blockableSpawners[i].Spawn())
			{
				this.spawnedThisTurn = true;
			}
		}
    }
	
	public static bool DidUnitSpawnThisTurn()
	{
		// False when no manager exists in the scene.
		return BlockableSpawnerManager.instance && BlockableSpawnerManager.instance.spawnedThisTurn;
	}
	
	public static void ActivateSpecialWave()
	{
		// Does nothing if there is no manager or no special wave object.
		if (!BlockableSpawnerManager.instance)
			return;
		
		if (!BlockableSpawnerManager.instance.specialWaveGO)
			return;
		
		BlockableSpawnerManager.instance.specialWaveGO.SetActive(true);
	}
}
