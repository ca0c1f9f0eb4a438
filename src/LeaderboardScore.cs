/// <summary>
/// One row of a leaderboard as the game's server sends it (field names as on the wire). In a clan
/// list the id and name are the clan's.
/// </summary>
[System.Serializable]
public class LeaderboardScore
{
	public uint account_id;
	public string playerName;
	public int position;	// 0 = unranked
	public int points;
	public int gamesCnt;
}
