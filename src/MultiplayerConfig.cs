/// <summary>
/// Fixed multiplayer settings (the match rules of one game are elsewhere).
/// </summary>
public class MultiplayerConfig
{
	/// <summary>
	/// In the first round every unit may move at least this many hexes (a hex costs 3 points).
	/// </summary>
	[System.NonSerialized] public static int firstRoundMinMoveRange = 3;

	/// <summary>
	/// Whether path arrows show for other players' units, and outside the local player's turn.
	/// </summary>
	[System.NonSerialized] public static bool showOtherUnitsMove = false;
	[System.NonSerialized] public static bool showOtherTurnMove = false;

	/// <summary>
	/// Leaderboard types: the all-time list, then one monthly list per playable race. A type
	/// indexes leaderboardScoreType2Race; the all-time type maps to eRace.all.
	/// </summary>
	[System.NonSerialized] public static int totalLeaderboardType = 0;
	[System.NonSerialized] public static int minLeaderboardType = 0;
	[System.NonSerialized] public static int maxLeaderboardType = 4;
	[System.NonSerialized] public static eRace[] leaderboardScoreType2Race = new eRace[] { eRace.all, eRace.human, eRace.greenskin, eRace.elf, eRace.dwarf };

	/// <summary>
	/// Called once at start: builds the leaderboard types again from the playable races.
	/// </summary>
	public static void StartupIninitialize()
	{
		leaderboardScoreType2Race = new eRace[Race.allPlayableRaces.Length + 1];
		leaderboardScoreType2Race[totalLeaderboardType] = eRace.all;
		for(int i = 0; i < Race.allPlayableRaces.Length; i++)
			leaderboardScoreType2Race[i + 1] = Race.allPlayableRaces[i];
		minLeaderboardType = 0;
		maxLeaderboardType = leaderboardScoreType2Race.Length - 1;
	}

	/// <summary>
	/// A clan name as shown in lists, e.g. "[Wolves]".
	/// </summary>
	public static string ClanTag(string clanName)
	{
		return "[" + clanName + "]";
	}
}
