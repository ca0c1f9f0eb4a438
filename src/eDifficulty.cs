/// <summary>
/// Mission difficulty; Player keeps it as an int (the stars of the mission, capped at 2).
/// </summary>
[System.Serializable]
public enum eDifficulty
{
	easy = 0,
	normal = 1,
	hard = 2,
}
