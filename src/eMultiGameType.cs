/// <summary>
/// The kind of a multiplayer match. In Royale every other player is an enemy whatever the team,
/// flying units fight as infantry and scrolls have their own limits.
/// </summary>
public enum eMultiGameType
{
	Standard = 0,
	Royale = 1,
}
