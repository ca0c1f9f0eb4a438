// Stand-in for the cloud save and sign-in service (the CloudSave_* plug-in). The cloud is off and
// nobody is signed in unless a test's own call turns the cloud on (CloudSave_Game.SetCloudEnabled)
// or signs an account in (CloudSave_UserSession.SignIn); sending saves does nothing while the cloud
// is off. Its helpers (Base64, random strings) do their real work.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CloudSave_Config
{
	public static string cloudSaveSceneName = "cloudsave";
}

public static class CloudSave_Game
{
	static bool cloudEnabled;

	public static bool IsCloudEnabled() { return cloudEnabled; }
	// Test hook: the cloud on or off (off again at each new start, EngineHost.Reset).
	public static void SetCloudEnabled(bool enabled) { cloudEnabled = enabled; }
}

public class CloudSave_Controller
{
	public static readonly CloudSave_Controller Instance = new CloudSave_Controller();

	public static void ResetLastSendTime() { }
	public bool IsLoggingIn() { return false; }
	// Sending needs the cloud and a signed-in account; neither is here, so nothing is sent.
	public void TrySendDeletedSave() { if(!CloudSave_Game.IsCloudEnabled() || !CloudSave_UserSession.IsLoggedIn()) return; }
	public void TrySendChangedLocalSave() { if(!CloudSave_Game.IsCloudEnabled() || !CloudSave_UserSession.IsLoggedIn()) return; }
}

public static class CloudSave_UserSession
{
	public static uint logged_account_id;	// 0: nobody signed in
	public static uint logged_clan_id;
	public static bool newsletter_agree;
	public static string add_sku_items = string.Empty;	// gifts from the server, ';'-separated

	public static bool IsLoggedIn() { return logged_account_id != 0; }

	// Test hooks: sign an account in (with its clan, 0 for none), or sign it out.
	public static void SignIn(uint accountId, uint clanId)
	{
		if(accountId == 0) throw new ArgumentException("an account id is never 0", "accountId");
		logged_account_id = accountId; logged_clan_id = clanId;
	}
	public static void SignOut() { logged_account_id = 0; logged_clan_id = 0; newsletter_agree = false; add_sku_items = string.Empty; }
}

public static class CloudSave_GameInterface
{
	public enum CompareSaveResult { OldLocalSave, NewLocalSave, Incompatible, EqualsSave }
}

public static class CloudSave_Utils
{
	public static string EncodeBase64(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? "")); }
	public static string DecodeBase64(string base64) { return string.IsNullOrEmpty(base64) ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }

	const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
	public static string GenRandomString(int length)
	{
		StringBuilder b = new StringBuilder(length);
		for(int i = 0; i < length; i++) b.Append(letters[RandomNumberGenerator.GetInt32(letters.Length)]);
		return b.ToString();
	}
}

// A tap (the Click that MUI_Input sends) flips the box and sends the new value to the function on the target.
public class CloudSave_Checkbox : MonoBehaviour
{
	public bool isChecked;
	public GameObject objectToCall;
	public string functionToCall;

	void Click()
	{
		isChecked = !isChecked;
		if(objectToCall && functionToCall != string.Empty) objectToCall.SendMessage(functionToCall, isChecked);
	}
}
