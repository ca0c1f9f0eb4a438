using System.Collections.Generic;

/// <summary>
/// One seat of a multiplayer match: who plays it (account, name, clan), its party on the map, its
/// team, its network number and what it brings to the game (race, upgrade levels).
/// </summary>
[System.Serializable]
public class MultiplayerPlayer
{
	public string playerName = string.Empty;
	public string clanName = string.Empty;
	public eParty party = eParty.netPlayer1;
	public int team;
	public int networkNum;
	public uint accountUID;		// 0 = no account (AI)
	public GameplayInfo gameplayInfo = new GameplayInfo();

	/// <summary>What the seat plays with: its race and its upgrade levels.</summary>
	[System.Serializable]
	public class GameplayInfo
	{
		public eRace race = eRace.human;
		public Dictionary<eUpgrade, int> upgrades = new Dictionary<eUpgrade, int>();

		public eRace GetRace()
		{
			return race;
		}

		public int GetUpgrade(eUpgrade upgrade)
		{
			int val;
			return upgrades.TryGetValue(upgrade, out val) ? val : 0;
		}
	}
}
