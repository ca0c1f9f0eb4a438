using UnityEngine;
using System;
using JSON;

[System.Serializable]
public class ScrollData
{
	// eScroll
	public eScroll id;
	public int amount;

	public virtual void CloneFrom (ScrollData sd)
	{
		this.id = sd.id;
		this.amount = sd.amount;
	}	
}
	
/// <summary>
/// Scroll stock with at most one entry per id, kept in a plain array that grows by one per new id.
/// </summary>
[System.Serializable]
public class Scrolls
{
	protected ScrollData[] aSD;

	public Scrolls ()
	{
			this.aSD = new ScrollData[0];
	}

	public virtual int GetScrollAmount (eScroll id)
	{
		for (int i=0; i<aSD.Length; i++) {
			if (aSD [i].id == id)
				return aSD [i].amount;
		}
		return 0; 
	}

	public virtual void PrintDebug ()
	{
	}

	public virtual void AddScroll (eScroll id, int val)
	{
		AddScroll (id, val, false);
	}

	/// <summary>
	/// fromSave skips the change counter so loading a save does not count as a player change.
	/// </summary>
	public virtual void AddScroll (eScroll id, int val, bool fromSave)
	{
		int i;
		for (i=0; i<aSD.Length; i++) {
			if (aSD [i].id == id) {
				aSD [i].amount += val;
				if (!fromSave)
						Player.RaiseChangesCounter ();
				PrintDebug ();
				return;
			}
		}
		ScrollData[] tmp = aSD;
		aSD = new ScrollData[tmp.Length + 1];
		for (i=0; i<tmp.Length; i++)
			aSD [i] = tmp [i];
		// After the copy loop i equals the old length, the new last slot.
		aSD [i] = new ScrollData ();
		aSD [i].id = id;
		aSD [i].amount = val;
		if (!fromSave)
			Player.RaiseChangesCounter ();
		PrintDebug ();
	}

	public virtual bool RemoveOneScroll (eScroll id)
	{
		for (int i=0; i<aSD.Length; i++) {
			// Only decrements a positive amount; returns false when the scroll is absent or used
			// up.
			if ((aSD [i].id == id) && (aSD [i].amount > 0)) {
				aSD [i].amount--;
							Player.RaiseChangesCounter ();
				return true;
			}
		}
		return false;
	}

	public virtual JSONObject GetSave ()
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		JSONObject arr = new JSONObject (JSONObject.Type.ARRAY);
		for (int i=0; i<aSD.Length; i++) {
			// Entries at zero or below are left out of the save.
			if (aSD [i].amount > 0) {
				JSONObject sd = new JSONObject (JSONObject.Type.OBJECT);
				sd.AddField ("e", aSD [i].id.ToString ());
				sd.AddField ("v", aSD [i].amount);
				arr.Add (sd);
			}
		}
		j.AddField ("aSD", arr);
		return j;
	}

	public virtual void LoadSave (JSONObject jsonSave)
	{
		if (!jsonSave)
			return;

		JSONObject arr = jsonSave.GetField ("aSD");
		if (arr) {
			if (arr.type == JSONObject.Type.ARRAY) {
				foreach (JSONObject sd in arr.list) {
					string id = null;
					int val = 0;
					// Ids are saved as enum names, so renaming an eScroll member drops that entry
					// on load.
					sd.GetField (ref id, "e");
					sd.GetField (ref val, "v");
									
					// Unknown names are skipped.
					if (Enum.IsDefined (typeof(eScroll), id)) {
						this.AddScroll ((eScroll)Enum.Parse (typeof(eScroll), id), val, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns clones, so callers cannot alter this stock, and null instead of an empty array.
	/// </summary>
	public virtual ScrollData[] GetScrollsArray (bool includeNotAvailable)
	{
		int i;
		int count = 0;
		foreach (ScrollData sd in aSD) {
			if (includeNotAvailable || ScrollsParam.Get (sd.id).IsAvailable ())
				count++;
		}

		if (count < 1)
			return null;
		ScrollData[] sa = new ScrollData[count];

		i = 0;
		foreach (ScrollData sd in aSD) {
			if (includeNotAvailable || ScrollsParam.Get (sd.id).IsAvailable ()) {
				sa [i] = new ScrollData ();
				sa [i].CloneFrom (sd);
				i++;
			}
					
		}
		return sa;
	}

	public virtual void CopyScrollsFrom (Scrolls s, bool includeNotAvailable)
	{
		if (s == null)
			return;
		ScrollData[] sa = s.GetScrollsArray (includeNotAvailable);
		if (sa != null) {
			// Amounts add onto what is already held.
			foreach (ScrollData sd in sa)
				this.AddScroll (sd.id, sd.amount);
		}
	}

	/**
	 * Needed to remove scrolls like: poison (that were apply as "undead" / debuff mode) from Hero that was updated to
	 * the last season - he has no longer undead status - no spell in summonery.
	 **/

	public virtual void RemoveNegativeScrolls ()
	{
		if (aSD == null)
			return;
		foreach (ScrollData sd in aSD) {
			if (sd.amount < 0)
				sd.amount = 0;
		}
	}
}

/// <summary>
/// One scroll, potion or ability that lasts on a unit: Unit.AddScroll instantiates the scroll's
/// prefab under the unit and keeps this component in its scroll list. Its effect follows from the
/// id and the ScrollParam tables: armour (GetArmour), attack (GetDamagePercent), move range, freeze
/// and root, absorbing damage, and a per-turn heal or damage (GetRegeneration, burn). A healing
/// potion heals once when applied and does not stay. The duration counts down in StepScrollTurn,
/// called once for each UnitManager.EndTurn; at 0 the scroll ends and its object is destroyed.
/// </summary>
[System.Serializable]
public class Scroll : MonoBehaviour
{
	Unit owner;
	eScroll id = eScroll.none;
	int turns;
	int param1;
	eParty createdAtRoundOfParty;
	bool fromSave;
	bool ended;

	/// <summary>
	/// turns and param1 arrive resolved (Unit.AddScroll fills an unset duration from the
	/// ScrollParam); createdAtRoundOf is the party whose round created it, e.g. the caster's.
	/// </summary>
	public virtual void SetData(Unit owner, eScroll id, int turns, int param1, eParty createdAtRoundOf, bool fromSave)
	{
		this.owner = owner;
		this.id = id;
		this.turns = turns;
		this.param1 = param1;
		this.createdAtRoundOfParty = createdAtRoundOf;
		this.fromSave = fromSave;
		ended = false;
	}

	/// <summary>
	/// Applies what happens once, when the scroll lands. False means it is done at once and is not
	/// kept (Unit.AddScroll destroys it): a healing potion, or a dispel cast on an enemy. A scroll
	/// restored from a save keeps its state and applies nothing again, except that a stance is set.
	/// </summary>
	public virtual bool BeforeApply(Unit owner)
	{
		this.owner = owner;

		if (id == eScroll.stance)
		{
			owner.SetStanceScroll(this);
			return true;
		}

		if (fromSave)
			return true;

		// The Royale heals are applied by ScrollManager itself.
		int heal = IsRoyaleHeal(id) ? 0 : ScrollParam.GetHealing(id);
		if (heal > 0)
		{
			// Every side applies the same potion, so nothing is sent here.
			owner.Heal(heal, false, false);
			return false;
		}

		if (id == eScroll.arandur_dispel)
		{
			// From an enemy it strips the positive effects; from a friend it clears the negative
			// ones and stays, keeping the unit immune to debuffs while it lasts.
			if (Party.AreEnemies((int)createdAtRoundOfParty, (int)owner.party))
			{
				owner.RemoveScrollsByType(eBuffType.positive);
				return false;
			}
			owner.RemoveScrollsByType(eBuffType.negative);
		}

		return true;
	}

	public virtual eScroll GetID()
	{
		return id;
	}

	public virtual int GetTurns()
	{
		return turns;
	}

	public virtual void SetTurns(int turns)
	{
		this.turns = turns;
	}

	public virtual int GetParam1()
	{
		return param1;
	}

	public virtual void SetParam1(int param1)
	{
		this.param1 = param1;
	}

	public virtual eParty GetCreatedAtRoundOfParty()
	{
		return createdAtRoundOfParty;
	}

	/// <summary>
	/// One turn passes: the per-turn heal or damage is applied, then the duration drops and the
	/// scroll ends at 0. Unit.StepScrollsTurn resolves death afterwards. A stance is a mode, not a
	/// timed effect, and does not count down.
	/// </summary>
	public virtual void StepScrollTurn()
	{
		if (ended || !owner)
			return;
		if (id == eScroll.stance)
			return;

		int amount = ScrollParam.GetRegeneration(id);
		// param1 is the strength of a burn.
		if (id == eScroll.burn)
			amount -= param1;

		if (amount > 0)
			owner.Heal(amount, false, false);
		else if (amount < 0 && owner.HP > 0)
		{
			float damage = Mathf.Min(-amount, owner.HP);
			owner.HP -= damage;
			FlyingNumber.Show(damage, owner.transform.position + Vector3.up * 2);
		}

		turns--;
		if (turns <= 0)
			End(false);
	}

	/// <summary>
	/// Move points added (negative: taken); Unit.MoveRange caps the sum at +9 and handles heroMaim
	/// itself.
	/// </summary>
	public virtual int AddMoveRange()
	{
		if (ended)
			return 0;
		switch (id)
		{
			case eScroll.haste_3:
				return 3;
			case eScroll.haste_5:
				return 5;
			case eScroll.haste_x:
				return 9;
			case eScroll.maim:
			case eScroll.greaterMaim:
				return -param1;
		}
		return 0;
	}

	/// <summary>
	/// Attack added to a positive base attack by the scroll's damage percent; a weakening never
	/// takes more than the base, and healers (attack of 0 or less) are not changed.
	/// </summary>
	public virtual int AddDamage(int baseAttack)
	{
		if (ended || baseAttack <= 0)
			return 0;
		int percent = ScrollParam.GetDamagePercent(id);
		return Mathf.Max(-baseAttack, baseAttack * percent / 100);
	}

	/// <summary>
	/// Armour percent added (negative: taken); removeSomeDefense takes its param1.
	/// </summary>
	public virtual int AddArmor()
	{
		if (ended)
			return 0;
		int armor = ScrollParam.GetArmour(id);
		if (id == eScroll.removeSomeDefense)
			armor -= param1;
		return armor;
	}

	/// <summary>
	/// A frozen or petrified unit cannot act.
	/// </summary>
	public virtual bool IsFreeze()
	{
		return !ended && (id == eScroll.freeze || id == eScroll.petrify);
	}

	/// <summary>
	/// A rooted unit cannot move.
	/// </summary>
	public virtual bool IsFreezeOrRoot()
	{
		return IsFreeze() || (!ended && id == eScroll.root);
	}

	/// <summary>
	/// An absorb scroll soaks up damage while its param1 (the points left) is above 0.
	/// </summary>
	public virtual bool CanAbsorb()
	{
		return !ended && id == eScroll.absorb && param1 > 0;
	}

	/// <summary>
	/// Takes what it can from the damage out of param1 and returns the rest.
	/// </summary>
	public virtual int AbsorbDamage(int damage)
	{
		if (!CanAbsorb() || damage <= 0)
			return damage;
		int absorbed = Mathf.Min(damage, param1);
		param1 -= absorbed;
		return damage - absorbed;
	}

	/// <summary>
	/// Ends the scroll now: it has no effect from here on and its object is destroyed. dispelled is
	/// true when a dispel removed it (Unit.RemoveScrollsByType); it ends the same way.
	/// </summary>
	public virtual void End(bool dispelled)
	{
		if (ended)
			return;
		ended = true;
		turns = 0;
		Destroy(gameObject);
	}

	public virtual bool HasEnded()
	{
		return ended;
	}

	static bool IsRoyaleHeal(eScroll s)
	{
		return s == eScroll.healing_royale || s == eScroll.firstaid_royale || s == eScroll.moraleBoost_royale;
	}

	/// <summary>
	/// Scrolls of one group are stronger or weaker forms of one effect (shield 50/75/100, the
	/// healing potions …); a unit holding one is not offered another in multiplayer.
	/// </summary>
	public static bool AreScrollsFromOneGroup(eScroll a, eScroll b)
	{
		if (a == b)
			return true;
		int group = GetGroup(a);
		return group != 0 && group == GetGroup(b);
	}

	static int GetGroup(eScroll s)
	{
		switch (s)
		{
			case eScroll.shield_50:
			case eScroll.shield_75:
			case eScroll.shield_100:
				return 1;
			case eScroll.weaponDamage50:
			case eScroll.weaponDamage75:
			case eScroll.weaponDamage100:
				return 2;
			case eScroll.healing_50:
			case eScroll.healing_100:
			case eScroll.healing_200:
				return 3;
			case eScroll.healing_royale:
			case eScroll.firstaid_royale:
			case eScroll.moraleBoost_royale:
				return 4;
			case eScroll.poison_30:
			case eScroll.poison_60:
			case eScroll.poison_90:
				return 5;
			case eScroll.haste_3:
			case eScroll.haste_5:
			case eScroll.haste_x:
				return 6;
			case eScroll.reg_5:
			case eScroll.reg_10:
			case eScroll.reg_20:
				return 7;
			case eScroll.dot_20:
			case eScroll.dot_40:
				return 8;
			case eScroll.freeze:
			case eScroll.petrify:
				return 9;
			case eScroll.maim:
			case eScroll.greaterMaim:
			case eScroll.heroMaim:
				return 10;
			case eScroll.clay_golem_shield:
			case eScroll.clay_golem_spear:
				return 11;
			case eScroll.goblin_golem_2:
			case eScroll.goblin_golem_3:
				return 12;
		}
		return 0;
	}

	/// <summary>
	/// The scrolls whose prefab is a Unit that the cast summons.
	/// </summary>
	public static bool IsSpawnUnitScroll(eScroll s)
	{
		switch (s)
		{
			case eScroll.spawn_Skeletons:
			case eScroll.spawn_SkeletonsArchers:
			case eScroll.golem_stone:
			case eScroll.golem_lava:
			case eScroll.clay_golem_shield:
			case eScroll.clay_golem_spear:
			case eScroll.goblin_golem_2:
			case eScroll.goblin_golem_3:
				return true;
		}
		return false;
	}

	/// <summary>
	/// The scroll window's order, first to last: attack spells, defensive spells, summons, then
	/// the potions with the heals together. Higher comes first; ids not listed get 0 and go last.
	/// </summary>
	static readonly eScroll[] order = new eScroll[] {
		eScroll.fireball, eScroll.energy_wave, eScroll.storm, eScroll.fireRain, eScroll.iron_golem_list,
		eScroll.freeze, eScroll.petrify, eScroll.poison_cloud, eScroll.weakening_50,
		eScroll.mindControl, eScroll.mind_steal, eScroll.beggar_to_worker, eScroll.rage,
		eScroll.shield_50, eScroll.shield_75, eScroll.shield_100,
		eScroll.weaponDamage50, eScroll.weaponDamage75, eScroll.weaponDamage100,
		eScroll.spawn_Skeletons, eScroll.spawn_SkeletonsArchers, eScroll.golem_stone, eScroll.golem_lava,
		eScroll.clay_golem_shield, eScroll.clay_golem_spear, eScroll.goblin_golem_2, eScroll.goblin_golem_3,
		eScroll.healing_50, eScroll.healing_100, eScroll.healing_200,
		eScroll.healing_royale, eScroll.firstaid_royale, eScroll.moraleBoost_royale,
		eScroll.reg_5, eScroll.reg_10, eScroll.reg_20,
		eScroll.haste_3, eScroll.haste_5, eScroll.haste_x,
		eScroll.poison_30, eScroll.poison_60, eScroll.poison_90,
	};

	public static int GetScrollOrderPriority(eScroll s)
	{
		for (int i = 0; i < order.Length; i++)
		{
			if (order[i] == s)
				return order.Length - i;
		}
		return 0;
	}
}
