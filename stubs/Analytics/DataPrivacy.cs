// Stand-in for Unity Analytics' data-privacy page (UnityEngine.Analytics.DataPrivacy): no analytics
// service here, so nothing about the user is collected and the user is not opted out.
namespace UnityEngine.Analytics
{
	public static class DataPrivacy
	{
		// No analytics service holds data here, so the page given is an empty local one, named as what it stands for.
		public const string PrivacyUrl = "about:blank#data-privacy";

		public static void FetchPrivacyUrl(System.Action<string> success, System.Action<string> failure) { if(success != null) success(PrivacyUrl); }
		public static void FetchOptOutStatus(System.Action<bool> optOutAction) { if(optOutAction != null) optOutAction(false); }
	}
}
