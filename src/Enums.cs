/// <summary>
/// Defines the serializable integer enumerations the game uses for parties, races, scrolls and
/// potions, sounds, teams, unit data, upgrades, weather and windows. Each member has an explicit
/// number. A serialized enum field is stored as that number, so renumbering an existing member
/// changes the meaning of data already saved or set up. Several enums split their values into
/// numbered bands, with marker members at the band edges. Members named num sit after the real
/// values.
/// </summary>
[System.Serializable]
public enum eParty 
{
	player = 0,
	enemy = 1,
	neutral = 2,
	friend = 3,
	rage = 4,
	/// <summary>
	/// Value 5 is skipped, so eParty is not contiguous; casting 5 to eParty gives an unnamed value.
	/// </summary>
	creatureUnprovoked = 6,
	creatureAggressive = 7,
	delayed = 8,
	/// <summary>
	/// The sixteen network players occupy 20 to 35, so network player n has value 19 + n; for
	/// example, netPlayer4 is 23.
	/// </summary>
	netPlayer1 = 20,
	netPlayer2 = 21,
	netPlayer3 = 22,
	netPlayer4 = 23,
	netPlayer5 = 24,
	netPlayer6 = 25,
	netPlayer7 = 26,
	netPlayer8 = 27,
	netPlayer9 = 28,
	netPlayer10 = 29,
	netPlayer11 = 30,
	netPlayer12 = 31,
	netPlayer13 = 32,
	netPlayer14 = 33,
	netPlayer15 = 34,
	netPlayer16 = 35,
}

[System.Serializable]
public enum eRace 
{
	human = 0,
	greenskin = 1,
	elf = 2,
	dwarf = 3,
	magic = 4,
	/// <summary>
	/// num = 5 equals the count of the real races 0 to 4. all = 100 lies outside that range and is
	/// not counted.
	/// </summary>
	num = 5,
	all = 100,
}

[System.Serializable]
public enum eScroll 
{
	/// <summary>
	/// none = 0 is also the value of any eScroll field that was never assigned.
	/// </summary>
	none = 0,
	spawn_Skeletons = 1,
	spawn_SkeletonsArchers = 2,
	rage = 3,
	weaponDamage50 = 4,
	weaponDamage75 = 5,
	weaponDamage100 = 6,
	fireRain = 7,
	storm = 8,
	freeze = 9,
	petrify = 10,
	poison_cloud = 11,
	weakening_50 = 12,
	shield_50 = 13,
	shield_75 = 14,
	shield_100 = 15,
	mindControl = 16,
	golem_stone = 17,
	golem_lava = 18,
	iron_golem_list = 19,
	clay_golem_shield = 20,
	clay_golem_spear = 21,
	goblin_golem_2 = 22,
	goblin_golem_3 = 23,
	mind_steal = 24,
	beggar_to_worker = 25,
	fireball = 26,
	energy_wave = 27,
	/// <summary>
	/// eScroll is banded: spells run from 1 to 27, potions from 101 upward, and abilities from 201
	/// upward. A test of value &gt; ___POTIONS___ and value &lt; ___POTIONS__LAST__ therefore picks
	/// out potions; for example, haste_3 = 107 falls inside it.
	/// </summary>
	___POTIONS___ = 100,
	healing_50 = 101,
	healing_100 = 102,
	healing_200 = 103,
	poison_30 = 104,
	poison_60 = 105,
	poison_90 = 106,
	haste_3 = 107,
	haste_5 = 108,
	haste_x = 109,
	reg_5 = 110,
	reg_10 = 111,
	reg_20 = 112,
	/// <summary>
	/// The Royale heals are drunk like the other potions; ScrollManager heals with them at once and
	/// counts them toward the Royale healing limit.
	/// </summary>
	healing_royale = 113,
	firstaid_royale = 114,
	moraleBoost_royale = 115,
	/// <summary>
	/// 199 closes the potion range and leaves room for new potions after moraleBoost_royale (115)
	/// without touching the ability numbers.
	/// </summary>
	___POTIONS__LAST__ = 199,
	/// <summary>
	/// The ability band starts just above this marker and currently ends at smallForceField = 226.
	/// </summary>
	___ABILITIES___ = 200,
	dot_20 = 201,
	root = 202,
	maim = 203,
	arandur_dispel = 204,
	dot_40 = 205,
	chasing = 206,
	disabled = 207,
	invulnerable = 208,
	burn = 209,
	absorb = 210,
	transferHealth = 211,
	spiritTeleport = 212,
	greaterMaim = 213,
	wyvernNewAcid = 214,
	trollSpecial = 215,
	fireTemple = 216,
	removeSomeDefense = 217,
	stance = 218,
	heroMaim = 219,
	taunt = 220,
	poisonCloudAbility = 221,
	acidImmunity = 222,
	regBuff = 223,
	curse = 224,
	iceArmor = 225,
	smallForceField = 226,
}

[System.Serializable]
public enum eShowBannerLocation 
{
	mainMenu = 0,
	/// <summary>
	/// The @ prefix allows the C# keyword base as a member name; the member's name is still base.
	/// </summary>
	@base = 1,
	mission = 2,
}

[System.Serializable]
public enum eShowCondition 
{
	none = 0,
	tutorialStep = 1,
	stars = 2,
}

[System.Serializable]
public enum eSoundFX 
{
	none = 0,
	attack_sword = 1,
	attack_axe = 2,
	attack_club = 3,
	attack_pike = 4,
	shot_bow = 5,
	shot_crossbow = 6,
	fire_catapult = 7,
	fire_rifle = 8,
	fire_cannon = 9,
	fire_multicannon = 10,
	attack_wolf = 11,
	cast_fireball = 12,
	fire_mortar = 13,
	fire_ballista = 14,
	fire_scorpion = 15,
	attack_lava_golem = 16,
	attack_stone_golem = 17,
	attack_dragon = 18,
	attack_wyvern = 19,
	attack_bear = 20,
	attack_unicorn = 21,
	/// <summary>
	/// Sounds are grouped by hundreds: attacks and shots 1 to 21, movement 100 to 162, hits 300 to
	/// 310, spells 400 to 410, potions 500 to 503 and animations 600 to 603. This marker sits just
	/// below its group. The later markers (163, 311, 411, 504) instead follow the last value of the
	/// group before them; for example, ____HIT______ = 163 comes right after move_bear_road = 162,
	/// while hits start at 300.
	/// </summary>
	______MOVE_________ = 99,
	/// <summary>
	/// Movement sounds come in ground/road pairs, and each road value is one above its ground
	/// value; for example, move_horse_ground is 110 and move_horse_road is 111.
	/// </summary>
	move_human_ground = 100,
	move_human_road = 101,
	move_horse_ground = 110,
	move_horse_road = 111,
	move_vechicle_ground = 120,
	move_vechicle_road = 121,
	move_orc_ground = 130,
	move_orc_road = 131,
	move_wolf_ground = 140,
	move_wolf_road = 141,
	move_pikeman_ground = 143,
	move_pikeman_road = 144,
	move_crossbow_ground = 146,
	move_crossbow_road = 147,
	move_woman_ground = 149,
	move_woman_road = 150,
	move_goblin_ground = 152,
	move_goblin_road = 153,
	move_skeleton_ground = 155,
	move_skeleton_road = 156,
	move_golem_ground = 157,
	move_golem_road = 158,
	move_dragon_fly_ground = 159,
	move_dragon_fly_road = 160,
	move_bear_ground = 161,
	move_bear_road = 162,
	____HIT______ = 163,
	hit_bow = 300,
	hit_crossbow = 301,
	hit_catapult = 302,
	hit_cannon = 303,
	hit_mortar = 304,
	hit_multicannon = 305,
	hit_ballista = 306,
	hit_scorpion = 307,
	hit_fireball = 308,
	hit_acid = 309,
	hit_water = 310,
	____SPELLS____ = 311,
	spell_spawn = 400,
	spell_lighting = 401,
	spell_fireRain = 402,
	spell_Rage = 403,
	spell_weaponDamage = 404,
	spell_freeze = 405,
	spell_weaken = 406,
	spell_shield = 407,
	spell_mindControl = 408,
	spell_deadClimers = 409,
	spell_teleport = 410,
	____POTIONS___ = 411,
	potion_heal = 500,
	potion_reg = 501,
	potion_poison = 502,
	potion_speed = 503,
	____ANIMATIONS___ = 504,
	switch_lever = 600,
	necromancer_boss1 = 601,
	necromancer_boss2 = 602,
	necromancer_boss3 = 603,
}

[System.Serializable]
public enum eTeam 
{
	/// <summary>
	/// For each race, the empire value is followed directly by the player value: human 0/1, dwarf
	/// 3/4, goblin 5/6 and elf 7/8. duke = 2 sits between the human and dwarf pairs.
	/// </summary>
	humanEmpire = 0,
	humanPlayer = 1,
	duke = 2,
	dwarfEmpire = 3,
	dwarfPlayer = 4,
	goblinEmpire = 5,
	goblinPlayer = 6,
	elfEmpire = 7,
	elfPlayer = 8,
}

[System.Serializable]
public enum eUnitCreateType 
{
	other = 0,
	teleport = 1,
	scroll = 2,
}

[System.Serializable]
public enum eUnitIdentifier 
{
	/// <summary>
	/// none = 0 is the default value, meaning the unit carries no special identifier.
	/// </summary>
	none = 0,
	WyvernBoss = 1,
	Dummy = 2,
	GoblinSpirit = 3,
	NecromancerAntihero = 4,
}

[System.Serializable]
public enum eUnitParam 
{
	HP = 0,
	attack = 1,
	moveRange = 2,
	attackRange = 3,
	armor = 4,
	shield = 5,
}

[System.Serializable]
public enum eUnitType 
{
	infantry = 0,
	calvary = 1,
	vehicle = 2,
	pikeman = 3,
	wolf = 4,
	bigMonster = 5,
	crossbow = 6,
	elf = 7,
	ship = 8,
	unicorn = 9,
	flying = 10,
	civil = 11,
	flying2 = 12,
	spirit = 13,
	elfGhost = 14,
}

[System.Serializable]
public enum eUpgrade 
{
	/// <summary>
	/// Upgrades are banded by race. Human and non-race upgrades lie below 100, dwarf upgrades from
	/// 100 to 134, greenskin from 200 to 234 and elf from 300 to 322. Within the human band, 15 is
	/// unused.
	/// </summary>
	none = 0,
	removeAds = 1,
	human_ArmySize = 2,
	human_TeamSize = 3,
	human_ShieldBearer = 4,
	human_Militia = 5,
	human_Crossbow = 6,
	human_Pikeman = 7,
	human_Catapult = 8,
	human_CatapultP = 9,
	human_Hero1 = 10,
	human_Hero1Regeneration = 11,
	human_Mage = 12,
	human_MagesGuild = 13,
	human_AlchemyGuild = 14,
	human_Calvary = 16,
	human_PikemanP = 17,
	human_CalvaryP = 18,
	human_CrossbowP = 19,
	human_ScrollRange = 20,
	human_ScrollCount = 21,
	human_ExtraMissionGold = 22,
	human_ShieldBearerP = 23,
	human_HealerP = 24,
	human_BallistaP = 25,
	/// <summary>
	/// These four teleport and templar upgrades have no race prefix and take the top of the first
	/// band, 96 to 99.
	/// </summary>
	resetTeleport = 96,
	allTemplars = 97,
	cheapTeleport = 98,
	extraTeleportSlot = 99,
	dwarf_Race = 100,
	dwarf_ArmySize = 101,
	dwarf_TeamSize = 102,
	dwarf_Hero1 = 103,
	dwarf_Cannon = 104,
	dwarf_Mortar = 105,
	dwarf_Multicannon = 106,
	dwarf_Rifle = 107,
	dwarf_Hammer = 108,
	dwarf_Berserk = 109,
	dwarf_Boar = 110,
	dwarf_MortarP = 111,
	dwarf_MulticannonP = 112,
	dwarf_CannonP = 113,
	dwarf_BoarP = 114,
	dwarf_CrossbowHero = 115,
	dwarf_Miner = 116,
	dwarf_BoarNew = 117,
	dwarf_RifleNew = 118,
	dwarf_MainHero = 119,
	dwarf_Axethrower = 120,
	dwarf_TankHero = 121,
	dwarf_TankHeroWeakenBonus = 122,
	dwarf_MainHeroRegeneration = 123,
	dwarf_TankHeroRegeneration = 124,
	dwarf_CrossbowHeroRegeneration = 125,
	dwarf_ScrollRange = 126,
	dwarf_ScrollCount = 127,
	dwarf_ExtraMissionGold = 128,
	dwarf_MagesGuild = 129,
	dwarf_AlchemyGuild = 130,
	dwarf_MainHeroMelee = 131,
	dwarf_MainHeroRanged = 132,
	dwarf_TeslaP = 133,
	dwarf_Engineering = 134,
	greenskin_Race = 200,
	greenskin_ArmySize = 201,
	greenskin_Mage = 202,
	greenskin_Melee = 203,
	greenskin_Bow = 204,
	greenskin_Shield = 205,
	greenskin_Orc = 206,
	greenskin_heavyOrc = 207,
	greenskin_Wolf = 208,
	greenskin_OrcBow = 209,
	greenskin_Hero1 = 210,
	greenskin_Hero2 = 211,
	greenskin_Wyvern = 212,
	greenskin_Shaman = 213,
	greenskin_DragonHero = 214,
	greenskin_GoblinHero = 215,
	greenskin_BowNew = 216,
	greenskin_MeleeNew = 217,
	greenskin_WolfNew = 218,
	greenskin_WyvernNew = 219,
	greenskin_OrcHero = 220,
	greenskin_GoblinHeroRegeneration = 221,
	greenskin_GoblinHeroPiercing = 222,
	greenskin_OrcHeroRegeneration = 223,
	greenskin_OrcHeroPiercing = 224,
	greenskin_DragonHeroRegeneration = 225,
	greenskin_DragonHeroBurn = 226,
	greenskin_ExtraMissionGold = 227,
	greenskin_ScrollRange = 228,
	greenskin_ScrollCount = 229,
	greenskin_DefenceBonus = 230,
	greenskin_MagesGuild = 231,
	greenskin_AlchemyGuild = 232,
	greenskin_TrollP = 233,
	greenskin_OrcBowNew = 234,
	elf_Race = 300,
	elf_Ballista = 301,
	elf_Scorpion = 302,
	elf_Sword = 303,
	elf_Scout = 304,
	elf_Archer = 305,
	elf_Mage = 306,
	elf_Healer = 307,
	elf_Unicorn = 308,
	elf_Hero1 = 309,
	elf_Hero2 = 310,
	elf_Bear = 311,
	elf_Hero2Regeneration = 312,
	elf_Hero1IgnoreArmor = 313,
	elf_Hero1HMul = 314,
	elf_ScrollRange = 315,
	elf_ScrollCount = 316,
	elf_ExtraMissionGold = 317,
	elf_Hero2HealAbility = 318,
	elf_MagesGuild = 319,
	elf_AlchemyGuild = 320,
	elf_ArmySize = 321,
	elf_SniperP = 322,
	/// <summary>
	/// num = 323 is one above elf_SniperP = 322, the highest value. It is not a count of members,
	/// because the bands leave gaps.
	/// </summary>
	num = 323,
}

[System.Serializable]
public enum eUpgradeCategory 
{
	meele = 0,
	ranged = 1,
	vehicle = 2,
	/// <summary>
	/// num = 3 equals the count of the categories 0 to 2.
	/// </summary>
	num = 3,
}

[System.Serializable]
public enum eVO 
{
	dead = 0,
	hit = 1,
	hitBack = 2,
	hitWeak = 3,
	attack = 4,
	select = 5,
	move = 6,
	selectEnemy = 7,
	special = 8,
}

[System.Serializable]
public enum eVideoRewardType 
{
	gold = 0,
	gem = 1,
	scroll = 2,
	potion = 3,
	/// <summary>
	/// num = 4 equals the count of the reward types 0 to 3.
	/// </summary>
	num = 4,
}

[System.Serializable]
public enum eWeather 
{
	summer = 0,
	winter = 1,
	desert = 2,
	scorched = 3,
	mud = 4,
	desert2 = 5,
	/// <summary>
	/// num = 6 equals the count of the weather types 0 to 5.
	/// </summary>
	num = 6,
}

[System.Serializable]
public enum eWindow 
{
	captureField = 0,
	defendField = 1,
	breakAlliance = 2,
	attackField = 3,
	startAlliance = 4,
	searchMinerals = 5,
	buildMine = 6,
	cutForest = 7,
	buildCastleVillage = 8,
	buildTown = 9,
	buildCapitol = 10,
	destroyCastle = 11,
}
