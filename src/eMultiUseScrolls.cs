/// <summary>
/// The multiplayer rule for scrolls and potions: unlimited use, or limited use, which adds the
/// offensive scroll cooldown, the smaller golem limit and the mage caps.
/// </summary>
[System.Serializable]
public enum eMultiUseScrolls
{
	unlimited = 0,
	limited = 1,
}
