/// <summary>
/// The multiplayer screen a sub-screen goes back to.
/// </summary>
public enum UIState
{
	leaderboardsScreen
}
