using UnityEngine;

/// <summary>
/// Build flags: which store, device and race set this build is for. This build is a Windows
/// standalone, neither Steam nor Facebook, with every race. The flags are plain statics, so a
/// test can describe another platform (Android for the ads, Steam for the start gate).
/// </summary>
public class Platform
{
	// devices and stores
	[System.NonSerialized] public static bool android = false;
	[System.NonSerialized] public static bool amazon = false;
	[System.NonSerialized] public static bool amazonAppstore = false;
	[System.NonSerialized] public static bool amazonUnderground = false;
	[System.NonSerialized] public static bool cafeBazaar = false;
	[System.NonSerialized] public static bool facebook = false;
	[System.NonSerialized] public static bool google = false;
	[System.NonSerialized] public static bool iOS = false;
	[System.NonSerialized] public static bool onet = false;
	[System.NonSerialized] public static bool onetNK = false;
	[System.NonSerialized] public static bool steam = false;
	[System.NonSerialized] public static bool webGL = false;
	[System.NonSerialized] public static bool winPhone = false;
	[System.NonSerialized] public static bool winStore = false;
	[System.NonSerialized] public static bool winStandalone = true;
	[System.NonSerialized] public static bool macOsStandalone = false;
	[System.NonSerialized] public static bool linuxStandalone = false;
	[System.NonSerialized] public static bool keyboardAvailable = true;

	// features
	[System.NonSerialized] public static bool noAds = false;
	[System.NonSerialized] public static bool noRewardAds = false;
	[System.NonSerialized] public static bool noIAPshop = false;
	[System.NonSerialized] public static bool testVersionWithoutSaves = false;

	// race sets: all four races, the three without the dwarf, or the dwarf alone
	[System.NonSerialized] public static bool races_all = true;
	[System.NonSerialized] public static bool races_3 = false;
	[System.NonSerialized] public static bool races_dwarf = false;

	/// <summary>
	/// The device's Android API level, read only on Android builds.
	/// </summary>
	[System.NonSerialized] public static int androidVersion = 24;

	/// <summary>
	/// The Android API level, or 0 when this is no Android build (ads start from 11, banners show
	/// below 26).
	/// </summary>
	public static int GetAndroidVersion()
	{
		return android ? androidVersion : 0;
	}
}
