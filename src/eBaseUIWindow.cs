/// <summary>
/// The base screen's windows (UI_Base.uiWindows); the Upgrades_* entries are hero panels inside
/// the Upgrades window.
/// </summary>
public enum eBaseUIWindow
{
	PremiumMarket,
	Upgrades,
	Upgrades_elf_Hero1,
	Upgrades_elf_Hero2,
	Upgrades_greenskin_DragonHero,
	Upgrades_greenskin_GoblinHero,
	Upgrades_greenskin_OrcHero,
	Upgrades_dwarf_MainHero,
	Upgrades_dwarf_TankHero,
	Upgrades_dwarf_CrossbowHero
}
