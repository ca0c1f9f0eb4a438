// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes). The
// game only sets each type's crypto key for the run (AntiCheat.Initialize) and keeps no values in
// them, so each type here holds just that key, the one new values would be hidden with.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool { public static byte CryptoKey { get; private set; } public static void SetNewCryptoKey(byte newKey) { CryptoKey = newKey; } }
	public struct ObscuredByte { public static byte CryptoKey { get; private set; } public static void SetNewCryptoKey(byte newKey) { CryptoKey = newKey; } }
	public struct ObscuredChar { public static char CryptoKey { get; private set; } public static void SetNewCryptoKey(char newKey) { CryptoKey = newKey; } }
	public struct ObscuredDecimal { public static long CryptoKey { get; private set; } public static void SetNewCryptoKey(long newKey) { CryptoKey = newKey; } }
	public struct ObscuredDouble { public static long CryptoKey { get; private set; } public static void SetNewCryptoKey(long newKey) { CryptoKey = newKey; } }
	public struct ObscuredLong { public static long CryptoKey { get; private set; } public static void SetNewCryptoKey(long newKey) { CryptoKey = newKey; } }
	public struct ObscuredFloat { public static int CryptoKey { get; private set; } public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; } }
	public struct ObscuredInt { public static int CryptoKey { get; private set; } public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; } }
	public struct ObscuredQuaternion { public static int CryptoKey { get; private set; } public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; } }
	public struct ObscuredVector2 { public static int CryptoKey { get; private set; } public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; } }
	public struct ObscuredVector3 { public static int CryptoKey { get; private set; } public static void SetNewCryptoKey(int newKey) { CryptoKey = newKey; } }
	public struct ObscuredSByte { public static sbyte CryptoKey { get; private set; } public static void SetNewCryptoKey(sbyte newKey) { CryptoKey = newKey; } }
	public struct ObscuredShort { public static short CryptoKey { get; private set; } public static void SetNewCryptoKey(short newKey) { CryptoKey = newKey; } }
	public struct ObscuredUInt { public static uint CryptoKey { get; private set; } public static void SetNewCryptoKey(uint newKey) { CryptoKey = newKey; } }
	public struct ObscuredULong { public static ulong CryptoKey { get; private set; } public static void SetNewCryptoKey(ulong newKey) { CryptoKey = newKey; } }
	public struct ObscuredUShort { public static ushort CryptoKey { get; private set; } public static void SetNewCryptoKey(ushort newKey) { CryptoKey = newKey; } }
	public sealed class ObscuredString { public static string CryptoKey { get; private set; } public static void SetNewCryptoKey(string newKey) { CryptoKey = newKey; } }
}
