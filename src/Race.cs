/// <summary>
/// The playable races and their display names (Trl keys, indexed by (int)eRace).
/// </summary>
public class Race
{
	[System.NonSerialized] public static eRace[] allPlayableRaces = new eRace[] { eRace.human, eRace.greenskin, eRace.elf, eRace.dwarf };

	[System.NonSerialized] public static string[] raceNames = new string[] { "tRaceHuman", "tRaceGreenskin", "tRaceElf", "tRaceDwarf", "tRaceMagic" };

	public static bool IsAnyPlayableRace(eRace race)
	{
		for(int i = 0; i < allPlayableRaces.Length; i++)
			if(allPlayableRaces[i] == race)
				return true;
		return false;
	}
}
