/// <summary>
/// Set while the current battle is a skirmish rather than a mission.
/// </summary>
public class Skirmish
{
	[System.NonSerialized] public static bool skirmish = false;
}
