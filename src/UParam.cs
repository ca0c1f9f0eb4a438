/*
 * Holds one upgrade's level and unit count as a Unity component, together with static per-race
 * tables shared by all upgrades. The level lives in currentVal, is seeded from startVal in Awake,
 * and is kept within startVal..maxVal by SetVal and AddVal. The unit count is clamped to 0..6 when
 * set, and GetUnitsCount may cap it further for mages when read in multiplayer. SetVal,
 * SetUnitsCount, AddVal and Reset call Player.RaiseChangesCounter, except when the fromSave
 * overloads receive true. Prerequisite checks fetch the upgrade named by previous through
 * Upgrades.GetParam and compare its level with previousVal, while GetUpgradeRace builds a shared
 * upgrade-to-race map on its first call and answers lookups from it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class UParam : MonoBehaviour
{
	/// <summary>
	/// Shared lookup filled by GetUpgradeRace; it stays null until that method's first call, and
	/// the null check is how the method knows it still has to build the map.
	/// </summary>
	[NonSerialized]
	public static Dictionary<eUpgrade, eRace> upgrade2Race;
	
	/// <summary>
	/// Key of this upgrade; UpdateName copies it into the GameObject name, and GetUnitsCount and
	/// Reset test it for specific upgrades.
	/// </summary>
	public eUpgrade id;
	/// <summary>
	/// Floor of the level: Awake and Reset set the level to it and every clamp uses it as the lower
	/// bound, so with startVal 1 a SetVal(0) stores 1.
	/// </summary>
	public int startVal;
	/// <summary>
	/// Ceiling of the level for every clamp; CanUpgrade turns false once the level reaches it.
	/// </summary>
	public int maxVal = 5;
	/// <summary>
	/// Prerequisite upgrade, passed to Upgrades.GetParam as its int value; it is not serialized, so
	/// it starts as none on each new instance unless set at runtime.
	/// </summary>
	[NonSerialized][HideInInspector]public eUpgrade previous = eUpgrade.none;
	/// <summary>
	/// Level the prerequisite must reach; with previousVal 2, a prerequisite at level 1 makes
	/// CanUpgrade, CanBuild and IsPreviousAvailable return false.
	/// </summary>
	public int previousVal = 1;
	public bool unit = true;
	public int unitsCount; // количество юнитов данного типа бо2ше шести нет у любого юнита (для разрушител2. ставить 0)
	/// <summary>
	/// Reset gives premium upgrades one unit instead of zero.
	/// </summary>
	public bool premium; // платый
	public string sku = string.Empty;
	public string skuPrice = "0.99$/1.99$";
	/// <summary>
	/// Current level; being private without a serialization attribute, Unity does not load it from
	/// the scene or prefab, so Awake has to give it its first value.
	/// </summary>
	private EncodedInt currentVal;

	/// <summary>
	/// The five P variants of the human units; GetUpgradeRace maps each of them to eRace.num, not
	/// to eRace.human.
	/// </summary>
	[NonSerialized]
	public static eUpgrade[] allTemplarsUpgrades = new eUpgrade[] {
		eUpgrade.human_CatapultP,
		eUpgrade.human_PikemanP,
		eUpgrade.human_CalvaryP,
		eUpgrade.human_CrossbowP,
		eUpgrade.human_ShieldBearerP
	};
	
	/// <summary>
	/// Per-race table pairing upgrades with a category, kept grouped as all meele entries, then
	/// ranged, then vehicle; the human table holds 9, 5 and 7. Each of the four tables also
	/// contains the same fourteen P upgrades, all mapped to eRace.num in GetUpgradeRace, mixed in
	/// among that race's own units, and every entry in the four tables has a key in that map.
	/// </summary>
	[NonSerialized]
	public static TeleportUpgradeCategory[] teleportOrder_human = new TeleportUpgradeCategory[] {
		new TeleportUpgradeCategory(eUpgrade.human_Militia, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_ShieldBearer, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_ShieldBearerP, eUpgradeCategory.meele),		
		new TeleportUpgradeCategory(eUpgrade.greenskin_TrollP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_Pikeman, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_PikemanP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_BoarP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_Calvary, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_CalvaryP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_Crossbow, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CrossbowP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_SniperP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_Mage, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_HealerP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_Catapult, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.human_CatapultP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.human_BallistaP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MortarP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_CannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MulticannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_TeslaP, eUpgradeCategory.vehicle)
	};
	
	/// <summary>
	/// Elf table: 8 meele, 7 ranged and 8 vehicle entries, in the same grouped layout as the human
	/// table.
	/// </summary>
	[NonSerialized]
	public static TeleportUpgradeCategory[] teleportOrder_elf = new TeleportUpgradeCategory[] {
		new TeleportUpgradeCategory(eUpgrade.elf_Sword, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_ShieldBearerP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_TrollP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_PikemanP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.elf_Bear, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_BoarP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.elf_Unicorn, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_CalvaryP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.elf_Scout, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_Archer, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CrossbowP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_SniperP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_Mage, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_Healer, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_HealerP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CatapultP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.elf_Ballista, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.human_BallistaP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.elf_Scorpion, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MortarP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_CannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MulticannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_TeslaP, eUpgradeCategory.vehicle)
	};
	
	/// <summary>
	/// Greenskin table: 10 meele, 8 ranged and 6 vehicle entries; it lists the New variants such as
	/// greenskin_BowNew, not greenskin_Bow.
	/// </summary>
	[NonSerialized]
	public static TeleportUpgradeCategory[] teleportOrder_greenskin = new TeleportUpgradeCategory[] {
		new TeleportUpgradeCategory(eUpgrade.greenskin_MeleeNew, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_Shield, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_heavyOrc, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_ShieldBearerP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_TrollP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_Orc, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_PikemanP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_WolfNew, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_BoarP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_CalvaryP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_BowNew, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.greenskin_OrcBowNew, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CrossbowP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_SniperP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.greenskin_WyvernNew, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.greenskin_Mage, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.greenskin_Shaman, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_HealerP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CatapultP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.human_BallistaP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MortarP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_CannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MulticannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_TeslaP, eUpgradeCategory.vehicle)
	};
	
	/// <summary>
	/// Dwarf table: 9 meele, 5 ranged and 9 vehicle entries; dwarf_Mortar, dwarf_Cannon and
	/// dwarf_Multicannon appear next to their P entries.
	/// </summary>
	[NonSerialized]
	public static TeleportUpgradeCategory[] teleportOrder_dwarf = new TeleportUpgradeCategory[] {
		new TeleportUpgradeCategory(eUpgrade.dwarf_Hammer, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Miner, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Berserk, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_ShieldBearerP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.greenskin_TrollP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_PikemanP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_BoarNew, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_BoarP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.human_CalvaryP, eUpgradeCategory.meele),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Axethrower, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.dwarf_RifleNew, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CrossbowP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.elf_SniperP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_HealerP, eUpgradeCategory.ranged),
		new TeleportUpgradeCategory(eUpgrade.human_CatapultP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.human_BallistaP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Mortar, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MortarP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Cannon, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_CannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_Multicannon, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_MulticannonP, eUpgradeCategory.vehicle),
		new TeleportUpgradeCategory(eUpgrade.dwarf_TeslaP, eUpgradeCategory.vehicle)
	};
	
	/// <summary>
	/// Returns eRace.num both for entries mapped to it and for any upgrade missing from the map, so
	/// a caller cannot tell those two cases apart from the result alone.
	/// </summary>
	public static eRace GetUpgradeRace(eUpgrade u){
		// Once the map exists, every lookup goes through this branch.
		if(upgrade2Race != null){
			if(upgrade2Race.ContainsKey(u))
				return upgrade2Race[u];
			else{
				// A missing upgrade is logged on every lookup, since nothing is added to the map
				// for it.
				Debug.Log("Undefined race of upgrade " + u);
				return eRace.num;
			}
		}
		
		// Reached only on the first call; the entries below are added one by one, and Add throws
		// on a repeated key, so each upgrade may appear only once.
		upgrade2Race = new Dictionary<eUpgrade, eRace>();
		
		// special
		upgrade2Race.Add(eUpgrade.removeAds, eRace.num);
		upgrade2Race.Add(eUpgrade.human_ArmySize, eRace.human);
		upgrade2Race.Add(eUpgrade.human_TeamSize, eRace.human);
		upgrade2Race.Add(eUpgrade.human_ShieldBearer, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Militia, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Crossbow, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Pikeman, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Catapult, eRace.human);
		// Each P variant, here and in the other race blocks, maps to eRace.num rather than to the
		// race in its name.
		upgrade2Race.Add(eUpgrade.human_CatapultP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_Hero1, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Hero1Regeneration, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Mage, eRace.human);
		upgrade2Race.Add(eUpgrade.human_MagesGuild, eRace.human);
		upgrade2Race.Add(eUpgrade.human_AlchemyGuild, eRace.human);
		upgrade2Race.Add(eUpgrade.human_Calvary, eRace.human);
		upgrade2Race.Add(eUpgrade.human_PikemanP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_CalvaryP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_CrossbowP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_ScrollRange, eRace.human);
		upgrade2Race.Add(eUpgrade.human_ScrollCount, eRace.human);
		upgrade2Race.Add(eUpgrade.human_ExtraMissionGold, eRace.human);
		upgrade2Race.Add(eUpgrade.human_ShieldBearerP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_HealerP, eRace.num);
		upgrade2Race.Add(eUpgrade.human_BallistaP, eRace.num);
		// These four entries, like removeAds, map to eRace.num as well.
		upgrade2Race.Add(eUpgrade.resetTeleport, eRace.num);
		upgrade2Race.Add(eUpgrade.allTemplars, eRace.num);
		upgrade2Race.Add(eUpgrade.cheapTeleport, eRace.num);
		upgrade2Race.Add(eUpgrade.extraTeleportSlot, eRace.num);
		
		// dwarf
		upgrade2Race.Add(eUpgrade.dwarf_Race, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_ArmySize, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_TeamSize, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Hero1, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Cannon, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Mortar, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Multicannon, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Rifle, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Hammer, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Berserk, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Boar, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MortarP, eRace.num);
		upgrade2Race.Add(eUpgrade.dwarf_MulticannonP, eRace.num);
		upgrade2Race.Add(eUpgrade.dwarf_CannonP, eRace.num);
		upgrade2Race.Add(eUpgrade.dwarf_BoarP, eRace.num);
		upgrade2Race.Add(eUpgrade.dwarf_CrossbowHero, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Miner, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_BoarNew, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_RifleNew, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MainHero, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_Axethrower, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_TankHero, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_TankHeroWeakenBonus, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MainHeroRegeneration, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_TankHeroRegeneration, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_CrossbowHeroRegeneration, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_ScrollRange, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_ScrollCount, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_ExtraMissionGold, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MagesGuild, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_AlchemyGuild, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MainHeroMelee, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_MainHeroRanged, eRace.dwarf);
		upgrade2Race.Add(eUpgrade.dwarf_TeslaP, eRace.num);
		upgrade2Race.Add(eUpgrade.dwarf_Engineering, eRace.dwarf);
		
		// greenskin
		upgrade2Race.Add(eUpgrade.greenskin_Race, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_ArmySize, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Mage, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Melee, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Bow, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Shield, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Orc, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_heavyOrc, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Wolf, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_OrcBow, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Hero1, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Hero2, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Wyvern, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_Shaman, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_DragonHero, eRace.greenskin);		
		upgrade2Race.Add(eUpgrade.greenskin_GoblinHero, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_BowNew, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_MeleeNew, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_WolfNew, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_WyvernNew, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_OrcHero, eRace.greenskin);
		upgrade2Race.Add(eUpgrade.greenskin_GoblinHeroRegeneration, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_GoblinHeroPiercing, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_OrcHeroRegeneration, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_OrcHeroPiercing, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_DragonHeroRegeneration, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_DragonHeroBurn, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_ExtraMissionGold, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_ScrollRange, eRace.greenskin);		
		upgrade2Race.Add(eUpgrade.greenskin_ScrollCount, eRace.greenskin);		
		upgrade2Race.Add(eUpgrade.greenskin_DefenceBonus, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_MagesGuild, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_AlchemyGuild, eRace.greenskin);	
		upgrade2Race.Add(eUpgrade.greenskin_TrollP, eRace.num);
		upgrade2Race.Add(eUpgrade.greenskin_OrcBowNew, eRace.greenskin);
		
		// elf
		upgrade2Race.Add(eUpgrade.elf_Race, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Ballista, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Scorpion, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Sword, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Scout, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Archer, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Mage, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Healer, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Unicorn, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero1, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero2, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Bear, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero2Regeneration, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero1IgnoreArmor, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero1HMul, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_ScrollRange, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_ScrollCount, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_ExtraMissionGold, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_Hero2HealAbility, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_MagesGuild, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_AlchemyGuild, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_ArmySize, eRace.elf);
		upgrade2Race.Add(eUpgrade.elf_SniperP, eRace.num);
		
		// Recurses once: the map is now non-null, so this call takes the lookup branch and cannot
		// rebuild it.
		return GetUpgradeRace(u);
	}
	
	/// <summary>
	/// Seeds the level from startVal before any GetVal; unlike SetVal, it does not raise the
	/// changes counter.
	/// </summary>
	public virtual void Awake ()
	{
		currentVal.setValue(startVal);
	}
	
	/// <summary>
	/// Concatenating with an empty string turns the enum into its name, so an id of human_Mage
	/// gives the object the name human_Mage.
	/// </summary>
	public virtual void UpdateName ()
	{
		gameObject.name = "" + id;
	}
	
	/// <summary>
	/// Returns unitsCount, except in a multiplayer game whose config does not allow unlimited
	/// scrolls and potions, where mages are capped: human mages at 3, and elf and greenskin mages
	/// at 5 with armySize2x or 3 without. Example: an elf mage with unitsCount 6 and armySize2x
	/// yields 5, while the stored value stays 6.
	/// </summary>
	public virtual int GetUnitsCount ()
	{
		int res = unitsCount;
		
		// The cap applies only when a MultiplayerGame instance exists; Unity's object truth test
		// also treats a destroyed instance as absent.
		if (MultiplayerGame.instance) {
			if(MultiplayerGame.instance.GetGameConfig().useScrollsAndPotions != eMultiUseScrolls.unlimited){
				if(id == eUpgrade.human_Mage || id == eUpgrade.elf_Mage || id == eUpgrade.greenskin_Mage){
					if(id == eUpgrade.human_Mage)
						res = Mathf.Min(res, 3);
					else
						res = Mathf.Min(res, MultiplayerGame.instance.GetGameConfig().armySize2x ? 5 : 3);
				}
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Raw stored count, skipping the multiplayer mage cap that GetUnitsCount applies.
	/// </summary>
	public virtual int GetUnitsCountWithoutMultiplayerLimits ()
	{
		return unitsCount;
	}
	
	/// <summary>
	/// Treated as a non-save change, so the changes counter is raised.
	/// </summary>
	public virtual void SetUnitsCount (int a)
	{
		SetUnitsCount(a, false);
	}
	
	/// <summary>
	/// Clamps to 0..6, so 9 stores 6 and -1 stores 0; passing fromSave as true skips
	/// Player.RaiseChangesCounter.
	/// </summary>
	public virtual void SetUnitsCount(int a, bool fromSave){
		unitsCount = Mathf.Clamp(a, 0, 6);
		
		if(!fromSave)
			Player.RaiseChangesCounter();
	}
	
	public virtual int GetVal ()
	{
		return currentVal.getValue();
	}
	
	/// <summary>
	/// Treated as a non-save change, so the changes counter is raised.
	/// </summary>
	public virtual void SetVal (int a)
	{
		SetVal(a, false);
	}
	
	/// <summary>
	/// Clamps into startVal..maxVal: with startVal 1 and maxVal 5, a value of 7 stores 5 and a
	/// value of 0 stores 1.
	/// </summary>
	public virtual void SetVal(int a, bool fromSave){
		currentVal.setValue(Mathf.Clamp(a, startVal, maxVal));
		
		if(!fromSave)
			Player.RaiseChangesCounter();
	}
	
	/// <summary>
	/// Adds a delta under the same clamp, so negative deltas work as well: at level 2 with startVal
	/// 1, AddVal(-3) gives 1. The counter is raised even when the clamp leaves the level unchanged.
	/// </summary>
	public virtual void AddVal (int a)
	{
		currentVal.setValue(Mathf.Clamp(currentVal.getValue() + a, startVal, maxVal));
		Player.RaiseChangesCounter();
	}
	
	/// <summary>
	/// True while the level is below maxVal and, if a prerequisite object is found, its level is at
	/// least previousVal. Example: level 3 of 5, with the prerequisite at 1 and previousVal 2,
	/// returns false.
	/// </summary>
	public virtual bool CanUpgrade(){
		UParam u = Upgrades.GetParam((int)previous);
		// Unity's implicit bool makes a null or destroyed result count as having no prerequisite.
		if(!u)
			return (currentVal.getValue() < maxVal);
		else
			return (currentVal.getValue() < maxVal) && (u.GetVal() >= previousVal);
	}
	
	/// <summary>
	/// Uses the same test as CanUpgrade when a prerequisite is found, but without one it returns
	/// true even at maxVal.
	/// </summary>
	public virtual bool CanBuild(){
		UParam u = Upgrades.GetParam((int)previous);
		if(!u)
			return true;
		else
			return (currentVal.getValue() < maxVal) && (u.GetVal() >= previousVal);
	}
	
	/// <summary>
	/// Checks only the prerequisite and ignores this upgrade's own level and maxVal; returns true
	/// when no prerequisite object is found.
	/// </summary>
	public virtual bool IsPreviousAvailable (){
		UParam u = Upgrades.GetParam((int)previous);
		return !u || (u.GetVal() >= previousVal);
	}
	
	/// <summary>
	/// Restores the level to startVal and sets the unit count to 1 for premium upgrades and
	/// human_Militia and to 0 otherwise, writing the field directly without SetUnitsCount, then
	/// raises the counter.
	/// </summary>
	public virtual void Reset(){
		currentVal.setValue(startVal);
		if(premium || id == eUpgrade.human_Militia)
			unitsCount = 1;
		else
			unitsCount = 0;
		
		Player.RaiseChangesCounter();
	}
	
	/// <summary>
	/// Integer division raises the gem price by one every three levels: levels 0 to 2 cost 1,
	/// levels 3 to 5 cost 2, and level 6 costs 3.
	/// </summary>
	public virtual int UpgradePriceGem (){
		return 1 + currentVal.getValue() / 3;
	}
	
	/// <summary>
	/// The body is empty, so calling it has no effect unless a subclass overrides it.
	/// </summary>
	public virtual void Main ()
	{

	}
}
