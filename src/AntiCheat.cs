/*
 * Sets up the anti-cheat library once per run and switches its detectors on and off around
 * multiplayer matches. Initialize seeds Unity's random generator from the clock, gives each
 * obscured type a new key and caches a config flag. The start and end calls set up and tear down
 * two detectors, and IsCheckMultiplayerCheating combines the cached flag with the platform.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

[System.Serializable]
public class AntiCheat : MonoBehaviour
{
	[System.NonSerialized]
	protected static bool initialized; //do not Initialize or setup options twice
	[System.NonSerialized]
	protected static bool multiplayerNotCheckCheatingValues;

	static AntiCheat ()
	{
	}
	
	public static void Initialize ()
	{
		if(initialized)
			return;

		initialized = true;

		// avoid saving prefs with old key
		ObscuredPrefs.preservePlayerPrefs = false;
		ObscuredPrefs.lockToDevice = ObscuredPrefs.DeviceLockLevel.None;
		ObscuredPrefs.ForceLockToDeviceInit();

		ObscuredPrefs.SetNewCryptoKey("PREFS_CRYPTO_KEY_PLACEHOLDER");
		// Seeds Unity's shared generator from minute, second and millisecond, so seeds repeat each
		// hour; at 12:34:56.789 it is 789 + 56000 + 2040000 = 2096789. Other code using Random
		// shares this seed.
		Random.InitState(
			(int)System.DateTime.Now.Millisecond +
			(int)System.DateTime.Now.Second * 1000 +
			(int)System.DateTime.Now.Minute * 1000 * 60);
		
		// Keys are drawn from that seeded generator in this fixed order, then cast to each type's
		// key width.
		ObscuredBool.SetNewCryptoKey((byte)Random.Range(1000, 100000));
		ObscuredByte.SetNewCryptoKey((byte)Random.Range(1000, 100000));
		ObscuredChar.SetNewCryptoKey((char)Random.Range(1000, 100000));
		ObscuredDecimal.SetNewCryptoKey((long)Random.Range(1000, 100000));
		ObscuredDouble.SetNewCryptoKey((long)Random.Range(1000, 100000));
		ObscuredFloat.SetNewCryptoKey((int)Random.Range(1000, 100000));
		ObscuredInt.SetNewCryptoKey((int)Random.Range(1000, 100000));
		ObscuredLong.SetNewCryptoKey((long)Random.Range(1000, 100000));
		ObscuredQuaternion.SetNewCryptoKey((int)Random.Range(1000, 100000));
		ObscuredSByte.SetNewCryptoKey((sbyte)Random.Range(1000, 100000));
		ObscuredShort.SetNewCryptoKey((short)Random.Range(1000, 100000));
		ObscuredString.SetNewCryptoKey(CloudSave_Utils.GenRandomString(10));
		ObscuredUInt.SetNewCryptoKey((uint)Random.Range(1000, 100000));
		ObscuredULong.SetNewCryptoKey((uint)Random.Range(1000, 100000));
		ObscuredUShort.SetNewCryptoKey((ushort)Random.Range(1000, 100000));
		ObscuredVector2.SetNewCryptoKey((int)Random.Range(1000, 100000));
		ObscuredVector3.SetNewCryptoKey((int)Random.Range(1000, 100000));

		// Read only here; IsCheckMultiplayerCheating uses this cached value.
		multiplayerNotCheckCheatingValues = GameConfig.GetConfigValueAsBool("MultiplayerNotCheckCheatingValues");
	}

	public static void OnStartMultiplayer()
	{
		// Both detectors report to MultiplayerGame.instance, which must exist and be a
		// MultiplayerGame at this point.
		SpeedHackDetector.StartDetection(((MultiplayerGame)MultiplayerGame.instance).OnSpeedHackDetected, 1, 5, 30);
		ObscuredCheatingDetector.StartDetection(((MultiplayerGame)MultiplayerGame.instance).OnObscuredHackDetected);
	}

	public static void OnEndMultiplayer()
	{
		SpeedHackDetector.StopDetection();
		SpeedHackDetector.Dispose();
		ObscuredCheatingDetector.StopDetection();
		ObscuredCheatingDetector.Dispose();
	}

	public static bool IsCheckMultiplayerCheating()
	{
		// True only when the config flag is off and the build is neither iOS nor macOS standalone.
		return multiplayerNotCheckCheatingValues ? false : (Platform.iOS || Platform.macOsStandalone) ? false : true;
	}
}
