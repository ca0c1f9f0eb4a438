/*
 * On start, it may swap the in-game UI for the market window, but only when the config flag is on,
 * a window is assigned and the free-bonus check passes.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BaseUI : MonoBehaviour
{
    public GameObject marketWindow;

	/// <summary>
	/// Unity runs this IEnumerator Start as a coroutine, so the waits don't block the frame.
	/// </summary>
	public new IEnumerator Start()
    {
        if (GameConfig.GetConfigValueAsBool("ShowIAPMarketOnStart") && marketWindow && UI_Upgrades.CanShowFreeBonusItemInfo()) {
            yield return new WaitForSeconds(1f);

            // Wait for the game to load, show the market window.
            while (!UI_Ingame.IsVisible())
                yield return null;
            
            UI_Ingame.Hide ();
            marketWindow.SetActive(true);
        }
    }
}
