// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs: a persistent key/value store kept in
// UnityEngine.PlayerPrefs with both the key names and the values hidden under the crypto key the
// game sets (SetNewCryptoKey). The scheme is this stand-in's own: UTF-8 bytes XOR-ed with the key
// (and, for values, the key name), then Base64. A value that does not decode under the current
// key and device lock reads as missing, so the default is returned.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public enum DeviceLockLevel { None, Soft, Strict }

		// false: a plain PlayerPrefs entry of the same name is removed when the key is written here.
		public static bool preservePlayerPrefs = false;
		// Other than None, values are bound to this machine: they do not decode elsewhere.
		public static DeviceLockLevel lockToDevice = DeviceLockLevel.None;

		const string DefaultKey = "stand-in prefs key";
		static string cryptoKey = DefaultKey;
		static string deviceId;

		public static void SetNewCryptoKey(string newKey) { cryptoKey = string.IsNullOrEmpty(newKey) ? DefaultKey : newKey; }
		public static void ForceLockToDeviceInit() { deviceId = DeviceId(); }

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(EncryptKey(key)); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(EncryptKey(key)); }
		public static void Save() { PlayerPrefs.Save(); }

		public static void SetString(string key, string value) { Write(key, 's', value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Read(key, 's', out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Write(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int r; return Read(key, 'i', out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue; }

		static void Write(string key, char kind, string text)
		{
			string stored = EncryptKey(key);
			PlayerPrefs.SetString(stored, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(kind + ":" + text), ValueKey(key))));
			if(!preservePlayerPrefs && stored != key && PlayerPrefs.HasKey(key)) PlayerPrefs.DeleteKey(key);
		}

		static bool Read(string key, char kind, out string text)
		{
			text = null;
			string stored = EncryptKey(key);
			if(!PlayerPrefs.HasKey(stored)) return false;
			string plain;
			try { plain = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(PlayerPrefs.GetString(stored)), ValueKey(key))); }
			catch(FormatException) { return false; }
			if(plain.Length < 2 || plain[0] != kind || plain[1] != ':') return false;
			text = plain.Substring(2);
			return true;
		}

		static string EncryptKey(string key) { return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(key ?? ""), Encoding.UTF8.GetBytes(cryptoKey))); }

		static byte[] ValueKey(string key)
		{
			string k = cryptoKey + "|" + key;
			if(lockToDevice != DeviceLockLevel.None) k += "|" + (deviceId ?? (deviceId = DeviceId()));
			return Encoding.UTF8.GetBytes(k);
		}

		static string DeviceId() { return Environment.MachineName + "/" + Environment.UserName; }

		static byte[] Xor(byte[] data, byte[] key)
		{
			byte[] r = new byte[data.Length];
			for(int i = 0; i < data.Length; i++) r[i] = (byte)(data[i] ^ key[i % key.Length]);
			return r;
		}
	}
}
