using UnityEngine;

/// <summary>
/// The multiplayer scene's screens: one shows at a time. The start screen is the way in; a clan's
/// main page opens from another screen, which it remembers to go back to.
/// </summary>
[System.Serializable]
public class MultiplayerSession : MonoBehaviour
{
	public GameObject startScreen;
	public GameObject clanMainScreen;
	public GameObject[] screens;		// every screen of the scene, start and clan page included

	public uint shownClanId;
	public object shownClanInfo;		// what the opener already had of the clan (null: none)
	public UIState clanReturnState;

	public virtual void OnBackToStartScreen()
	{
		Show(startScreen);
	}

	public virtual void ShowClanMainScreen(uint clanId, object preloadedClanInfo, UIState returnTo)
	{
		shownClanId = clanId;
		shownClanInfo = preloadedClanInfo;
		clanReturnState = returnTo;
		Show(clanMainScreen);
	}

	protected virtual void Show(GameObject screen)
	{
		if (screens != null)
			foreach (GameObject s in screens)
				if (s && s != screen)
					s.SetActive(false);
		if (screen)
			screen.SetActive(true);
	}
}
