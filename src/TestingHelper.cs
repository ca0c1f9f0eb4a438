using UnityEngine;

/// <summary>
/// Test aid placed in a scene by hand: while it exists, units may show their soldiers without
/// icons, and the server's test gift "test_all_scrolls_10" reaches the player.
/// </summary>
[System.Serializable]
public class TestingHelper : MonoBehaviour
{
	[System.NonSerialized] public static TestingHelper instance;

	public bool hideUnitIcons = false;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	public virtual bool AreUnitIconsHidden()
	{
		return hideUnitIcons;
	}

	/// <summary>
	/// Adds count of every scroll and potion to the player's stock and saves.
	/// </summary>
	public virtual void AddAllScrollsAndPotions(int count)
	{
		foreach(eScroll id in System.Enum.GetValues(typeof(eScroll))) {
			bool scroll = id > eScroll.none && id < eScroll.___POTIONS___;
			bool potion = id > eScroll.___POTIONS___ && id < eScroll.___POTIONS__LAST__;
			if(scroll || potion)
				Player.GetScrolls().AddScroll(id, count);
		}
		Player.SaveToDisk();
	}
}
