/// <summary>
/// A mission script that runs when a unit dies (Unit.OnDeath). none runs nothing.
/// </summary>
[System.Serializable]
public enum eDeathAction 
{
	none = 0,
	VivricStorm = 1,
	Brazier = 2,
	NecromancerHeal = 3,
	NecromancerDeath = 4,
}
