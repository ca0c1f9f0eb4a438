using UnityEngine;

/// <summary>
/// The goblin hero's spirit. On the hero (with spiritPrefab set), its first move of a turn leaves
/// a spirit unit behind on the hex it left; the hero may swap places with it (spiritTeleport)
/// and keeps its turn after an attack while the spirit exists. The spirit goes at the end of the
/// turn (FightManager) or when the hero swaps onto it. The spirit unit carries this component too,
/// with no prefab. Where the mission rules do not handle spirits, Unit disables the component.
/// </summary>
[System.Serializable]
public class GoblinSpirit : MonoBehaviour
{
	public GameObject spiritPrefab;
	Unit spirit;

	public virtual bool SpiritExists()
	{
		return spirit && spirit.IsAlive();
	}

	public virtual void OnMove()
	{
		if (!enabled || !spiritPrefab || SpiritExists())
			return;
		Unit unit = (Unit)GetComponent(typeof(Unit));
		if (!unit)
			return;
		GameObject clone = Instantiate(spiritPrefab, Map.Cube2World(unit.GetPos()), transform.rotation);
		spirit = (Unit)clone.GetComponent(typeof(Unit));
		if (!spirit)
			return;
		spirit.party = unit.party;
		spirit.SetCreatedBy(eUnitCreateType.scroll);
		Team team = (Team)GetComponent(typeof(Team));
		Team spiritTeam = (Team)clone.GetComponent(typeof(Team));
		if (team && spiritTeam)
			spiritTeam.team = team.team;
		if (MultiplayerGame.instance)
			MultiplayerMission.InitUnitUID(spirit);
	}
}
