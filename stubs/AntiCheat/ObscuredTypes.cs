// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes). The
// game only sets each type's crypto key for the run (AntiCheat.Initialize) and keeps no values in
// them, so each type here only takes that key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool { public static void SetNewCryptoKey(byte newKey) { } }
	public struct ObscuredByte { public static void SetNewCryptoKey(byte newKey) { } }
	public struct ObscuredChar { public static void SetNewCryptoKey(char newKey) { } }
	public struct ObscuredDecimal { public static void SetNewCryptoKey(long newKey) { } }
	public struct ObscuredDouble { public static void SetNewCryptoKey(long newKey) { } }
	public struct ObscuredLong { public static void SetNewCryptoKey(long newKey) { } }
	public struct ObscuredFloat { public static void SetNewCryptoKey(int newKey) { } }
	public struct ObscuredInt { public static void SetNewCryptoKey(int newKey) { } }
	public struct ObscuredQuaternion { public static void SetNewCryptoKey(int newKey) { } }
	public struct ObscuredVector2 { public static void SetNewCryptoKey(int newKey) { } }
	public struct ObscuredVector3 { public static void SetNewCryptoKey(int newKey) { } }
	public struct ObscuredSByte { public static void SetNewCryptoKey(sbyte newKey) { } }
	public struct ObscuredShort { public static void SetNewCryptoKey(short newKey) { } }
	public struct ObscuredUInt { public static void SetNewCryptoKey(uint newKey) { } }
	public struct ObscuredULong { public static void SetNewCryptoKey(ulong newKey) { } }
	public struct ObscuredUShort { public static void SetNewCryptoKey(ushort newKey) { } }
	public sealed class ObscuredString { public static void SetNewCryptoKey(string newKey) { } }
}
