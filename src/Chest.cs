using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A chest standing on a hex: the first unit to reach the hex opens it (Chest.Check, on each
/// move of a player unit, a summon or a scripted death). Its rewards, up to two scrolls and gold,
/// go to the player who opened it and UI_Chest shows them; then the chest is gone.
/// </summary>
[System.Serializable]
public class Chest : MonoBehaviour
{
	public eScroll scroll = eScroll.none;
	public int scrollCount;
	public eScroll scroll2 = eScroll.none;
	public int scroll2Count;
	/// <summary>
	/// Raised by the party's extra mission gold upgrades when opened.
	/// </summary>
	public int gold;
	/// <summary>
	/// Only a hero may open it.
	/// </summary>
	public bool onlyHero;

	bool opened;

	static List<Chest> chests = new List<Chest>();

	public virtual void Awake()
	{
		chests.Add(this);
	}

	public virtual void OnDestroy()
	{
		chests.Remove(this);
	}

	/// <summary>
	/// Opens the chest on the hex of world, if there is one the unit may open. hero tells whether
	/// the unit is a hero; unit is the unit when known (a summon or a death passes none) and gives the
	/// party that gets the gold. In multiplayer a chest reached by another player's unit opens as
	/// "opened by other", without rewards for the local player.
	/// </summary>
	public static void Check(Vector3 world, bool hero, Unit unit = null)
	{
		Vector3 cube = Map.World2Cube(world);
		foreach (Chest c in chests.ToArray())
		{
			if (!c || c.opened || !c.gameObject.activeInHierarchy)
				continue;
			if (Map.World2Cube(c.transform.position) != cube)
				continue;
			if (c.onlyHero && !hero)
				continue;
			c.Open(unit);
			return;
		}
	}

	void Open(Unit unit)
	{
		opened = true;

		bool multiRemote = MultiplayerGame.instance && unit && !Party.IsLocalPlayerParty(unit);
		eParty party = unit ? unit.party : Party.GetLocalPlayerParty();

		int goldReward = 0;
		if (gold > 0)
			goldReward = (int)Mathf.Round(gold * Player.GetExtraMissionGoldMul(party));

		if (!multiRemote)
		{
			if (scroll != eScroll.none && scrollCount > 0)
				AddScroll(scroll, scrollCount);
			if (scroll2 != eScroll.none && scroll2Count > 0)
				AddScroll(scroll2, scroll2Count);
			if (goldReward > 0)
				Player.AddExtraGoldReward(goldReward);
		}

		UI_Chest.Open(this, goldReward, multiRemote);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// In single player the scrolls join the mission's stock, which reaches the player's at
	/// victory; in multiplayer, where casts spend the player's own stock, they go there.
	/// </summary>
	static void AddScroll(eScroll id, int count)
	{
		if (MultiplayerGame.instance)
			Player.GetScrolls().AddScroll(id, count);
		else
			Mission.AddScroll(id, count);
	}
}
