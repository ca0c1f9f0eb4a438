using System;

/// <summary>
/// One row of a race's teleport order (UParam.teleportOrder_*): the unit's upgrade and the
/// category it is listed under in the teleport window.
/// </summary>
[System.Serializable]
public class TeleportUpgradeCategory
{
	public eUpgrade upgrade;
	public eUpgradeCategory category;

	public TeleportUpgradeCategory(eUpgrade upgrade, eUpgradeCategory category)
	{
		this.upgrade = upgrade;
		this.category = category;
	}
}
