/*
 * Stores the settings for each scroll. SingleMulti_Val_int and SingleMulti_Val_float keep one
 * value for singleplayer and one for multiplayer, and ScrollParam's castRange, damage and turns
 * properties pick the multiplayer one whenever MultiplayerGame.instance is not null. Each
 * ScrollParam component carries inspector settings for one scroll id. Its static tables map ids to
 * fixed armour, healing, regeneration and attack-percent numbers that Scroll reads during play.
 * Names and descriptions come from translation keys built from the numeric id, with these numbers
 * passed as format arguments.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SingleMulti_Val_int
{
	public int singleplayer;
	public int multiplayer;

	public SingleMulti_Val_int()
	{
		singleplayer = 0;
		multiplayer = 0;
	}

	public SingleMulti_Val_int(int val)
	{
		this.singleplayer = this.multiplayer = val;
	}

	public SingleMulti_Val_int(int s, int m)
	{
		singleplayer = s;
		multiplayer = m;
	}
}


[System.Serializable]
public class SingleMulti_Val_float
{
	public float singleplayer;
	public float multiplayer;

	public SingleMulti_Val_float()
	{
		singleplayer = 0;
		multiplayer = 0;
	}

	public SingleMulti_Val_float(float val)
	{
		this.singleplayer = this.multiplayer = val;
	}

	public SingleMulti_Val_float(float s, float m)
	{
		singleplayer = s;
		multiplayer = m;
	}
}

[System.Serializable]
public class ScrollParam : MonoBehaviour
{
		public eScroll id;
		public eRace race = eRace.all;
		public eCastPlace castOn;
		public Material icon;
		public GameObject prefab;
		/// <summary>
		/// Defaults used until the inspector overrides them: cast range 4 and damage 0 in both
		/// modes, and turns_value below gives 3 turns in both.
		/// </summary>
		public SingleMulti_Val_int castRange_value = new SingleMulti_Val_int(4);
		public SingleMulti_Val_int damage_value = new SingleMulti_Val_int(0);

		public int range;
		public SingleMulti_Val_int turns_value = new SingleMulti_Val_int(3);
		public int cost_gold = 100;
		public GameObject castHex;
		public GameObject castEffect;
		public eSoundFX castSound;
		public eBuffType type = eBuffType.none;

		public bool applicableEarly = true;


		public virtual int castRange {
			get {
				// For example, a castRange_value of (4, 6) gives 6 while a multiplayer game exists
				// and 4 otherwise.
				if (MultiplayerGame.instance != null) {
					return castRange_value.multiplayer;
				}

				return castRange_value.singleplayer;
			}
		}

		public virtual int damage {
			get {
				if (MultiplayerGame.instance != null) {
					return damage_value.multiplayer;
				}

				return damage_value.singleplayer;
			}
		}

		public virtual int turns {
			get {
				if (MultiplayerGame.instance != null) {
					return turns_value.multiplayer;
				}

				return turns_value.singleplayer;
			}
		}

		public virtual bool IsApplicableEarly ()
		{
			return applicableEarly;
		}

		public virtual bool IsAvailable ()
		{
				// Race all is available to every race; any other race must equal
				// Player.currentRace compared as an int.
				return race == eRace.all || (int)race == Player.currentRace;
		}

		public virtual string Name ()
		{
				return Trl.Get ("tScroll_" + (int)id);
		}

		public virtual string Descr ()
		{
				string trl = "tScrollD_" + (int)id;
				// In multiplayer GetArmour gives shield_100 only 85, so its description key gets
				// an m suffix.
				if (id == eScroll.shield_100 && GetArmour (id) < 100)
						trl += "m";
				return GetScrollDescription (trl);
		}

		// "needed to show spell descriptions dynamically, i.e. - the player upgrades given - not only in menu"
		public virtual string GetScrollDescription (string trl)
		{

				// Summon scrolls also report the summoned group's total HP, total attack and
				// attack range, read from the prefab's Unit.
				if (Scroll.IsSpawnUnitScroll (id) && prefab != null) {

						GameObject gPref = prefab;
						bool needDestroy = false;

						// In multiplayer, when the prefab has UnitMultiplayerParamsOverwrite, the
						// Unit is read from an inactive instantiated copy instead of the prefab
						// asset, and the copy is destroyed once the numbers are read.
						if (MultiplayerGame.instance && prefab.GetComponent (typeof(UnitMultiplayerParamsOverwrite))) {
								gPref = GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;
								gPref.SetActive (false);
								needDestroy = true;
						}


						Unit u = (Unit)gPref.GetComponent (typeof(Unit));

						bool premium = false;
						UParam up = Upgrades.GetParam ((int)u.upgrade);
						if (up != null)
								premium = up.premium;

						int count = u.count;
						// Non-premium summons are capped at the local party's team size: a count
						// of 6 with a team size of 4 gives 4.
						if (!premium)
								count = Mathf.Min (count, Player.GetTeamSize (Party.GetLocalPlayerParty ()));

						int realCount = count;
						// A melee unit counts at most 3 towards attack but every unit towards HP:
						// 4 units of HP 30 and attack 10 give 120 HP and 30 attack.
						if (u.attackRange == 1)
								realCount = Mathf.Min (count, 3);

						int sumHP = (int)((u.HP) * count);
						int sumAttack = (int)(realCount * Mathf.Max (0, u.attack));
						int range = u.attackRange;

						if (needDestroy)
								GameObject.Destroy (gPref);

						// Format arguments in order: damage, turns, armour, healing, regeneration
						// and attack percent as absolute values, then total HP, total attack and
						// range; Abs turns dot_20 into 20.
						return Trl.GetFormat (trl, string.Empty + damage, string.Empty + turns, string.Empty + GetArmour (id), string.Empty + GetHealing (id), string.Empty + Mathf.Abs (GetRegeneration (id)), string.Empty + Mathf.Abs (GetDamagePercent (id)), string.Empty + sumHP, string.Empty + sumAttack, string.Empty + range);
				} else {
						return Trl.GetFormat (trl, string.Empty + damage, string.Empty + turns, string.Empty + GetArmour (id), string.Empty + GetHealing (id), string.Empty + Mathf.Abs (GetRegeneration (id)), string.Empty + Mathf.Abs (GetDamagePercent (id)));
				}
		}


		public virtual bool IsPositiveOrNeutral ()
		{
				return type == eBuffType.positive || type == eBuffType.neutral;
		}

		public virtual bool isNegativeOrNeutral ()
		{
				return type == eBuffType.negative || type == eBuffType.neutral;
		}

		public virtual bool IsPositive ()
		{
				return type == eBuffType.positive;
		}

		public virtual bool IsNegative ()
		{
				return type == eBuffType.negative;
		}

		public virtual GameObject Prefab ()
		{
				return prefab;
		}


		//**
		// STATIC
		// TEMPLATE

		public static int GetArmour (eScroll s)
		{
				// on: 0 -> no armour
				// off: 100 -> absolut protection
	
				int amount = 0;

				// Curse is the only negative entry and adds -43 to armour; ids not listed give 0.
				switch (s) {
				case eScroll.shield_50:
						amount = 50;
						break;
				case eScroll.shield_75:
						amount = 75;
						break;
				case eScroll.shield_100:
						if (MultiplayerGame.instance)
								amount = 85;
						else
								amount = 100;
						break;
				case eScroll.invulnerable:
				case eScroll.smallForceField:
						amount = 100;
						break;
				case eScroll.curse:
						amount = -43;
						break;
				}
				return amount;
		}

		/// <summary>
		/// Scroll.BeforeApply heals once by this amount and does not keep the scroll; for the three
		/// royale ids it uses 0 instead of these values.
		/// </summary>
		public static int GetHealing (eScroll s)
		{
				int amount = 0;
				switch (s) {
				case eScroll.healing_50:
						amount = 50;
						break;
				case eScroll.healing_100:
						amount = 100;
						break;
				case eScroll.healing_200:
						amount = 200;
						break;
				case eScroll.healing_royale:
						amount = 100;
						break;
				case eScroll.firstaid_royale:
						amount = 50;
						break;
				case eScroll.moraleBoost_royale:
						amount = 25;
						break;
				}
				return amount;
		}

		/// <summary>
		/// Positive values heal and negative ones damage the owner each turn in
		/// Scroll.StepScrollTurn, which also subtracts a burn's param1, so a burn with param1 15
		/// deals 15 per turn.
		/// </summary>
		public static int GetRegeneration (eScroll s)
		{
				int amount = 0;
				switch (s) {
				case eScroll.reg_5:
						amount = 5;
						break;
				case eScroll.reg_10:
						amount = 10;
						break;
				case eScroll.reg_20:
						amount = 20;
						break;
				case eScroll.regBuff:
						amount = 10;
						break;
				case eScroll.dot_20:
						amount = -20;
						break;
				case eScroll.dot_40:
						amount = -40;
						break;
				case eScroll.poisonCloudAbility:
						amount = -2;
						break;
				}
				return amount;
		}

		/// <summary>
		/// Percent of the base attack added by Scroll.AddDamage, which never goes below minus the
		/// base: disabled on attack 40 gives 40 * -1000 / 100 = -400, clamped to -40, so attack
		/// drops to 0.
		/// </summary>
		public static int GetDamagePercent (eScroll s)
		{
				int percent = 0;
				switch (s) {
				case eScroll.poison_cloud:
						percent = -50;
						break;
				case eScroll.weakening_50:
						percent = -50;
						break;
				case eScroll.weaponDamage50:
						percent = 50;
						break;
				case eScroll.weaponDamage75:
						percent = 75;
						break;
				case eScroll.weaponDamage100:
						percent = 100;
						break;
				case eScroll.poison_30:
						percent = 30;
						break;
				case eScroll.poison_60:
						percent = 60;
						break;
				case eScroll.poison_90:
						percent = 90;
						break;
				case eScroll.disabled:
						percent = -1000;
						break;
				}
				return percent;
		}

		public static bool GetDebuffImmunity (eScroll s)
		{
				return s == eScroll.arandur_dispel;
		}
}
