/// <summary>
/// What a map cell holds. The values index Map's per-terrain tables (canAttack, blockCharge,
/// terrainArmor), so they run from 0 without gaps. none is plain ground and is 0, so a cell array
/// that was never filled reads as ground.
/// </summary>
[System.Serializable]
public enum eMapObject
{
	none = 0,
	forest = 1,
	water = 2,
	noMove = 3,
	noMoveNoShoot = 4,
	stairs = 5,
	wall = 6,
	lift = 7,
	forceField = 8,
}
