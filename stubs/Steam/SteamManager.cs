// Stand-in for the Steam API (Steamworks.NET's SteamManager): no Steam client here, so Initialized
// is false and the game's Steam gate at start stays in force.
public class SteamManager
{
	public static bool Initialized { get { return false; } }
}
