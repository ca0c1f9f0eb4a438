/// <summary>
/// Where the player goes back to when leaving a multiplayer mission.
/// </summary>
[System.Serializable]
public enum eBackFromMulti
{
	Exit = 0,
}
