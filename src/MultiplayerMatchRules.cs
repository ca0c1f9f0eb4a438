/// <summary>
/// The rules of one multiplayer match, agreed when it was made (MultiplayerGame.GetGameConfig()).
/// Not GameConfig (the remote settings) nor MultiplayerConfig (fixed values).
/// </summary>
[System.Serializable]
public class MultiplayerMatchRules
{
	public eMultiGameType gameType = eMultiGameType.Standard;
	public eMultiUseScrolls useScrollsAndPotions = eMultiUseScrolls.unlimited;
	public bool fastMoves = false;
	public bool armySize2x = false;
	/// <summary>Scrolls and potions each player may use in the match; 0 = no such limit.</summary>
	public int scrollsCountLimit = 0;
	/// <summary>Seconds a player's turn may last before it ends by itself; 0 = no limit.</summary>
	public float turnTimeLimit = 0f;
}
