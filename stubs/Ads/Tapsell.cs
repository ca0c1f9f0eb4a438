// Stand-in for the Tapsell ad SDK (namespace TapsellSDK). Nothing is shown: an ad or banner asked
// for is filled at once (the "available"/"filled" callback), and an ad shown closes at once and
// reports to the reward listener that it was watched to the end, and rewarded only if its zone is a
// rewarded zone (kept on the ad server: the host registers it, RegisterRewardedZone). An ad is shown
// at most once.
using System.Collections.Generic;

namespace TapsellSDK
{
	public class TapsellAd
	{
		public string adId;
		public string zoneId;
		internal bool shown;
		public override string ToString() { return "TapsellAd " + adId + " zone " + zoneId; }
	}

	public class TapsellError
	{
		public string zoneId;
		public string message;
		public override string ToString() { return message + " (zone " + zoneId + ")"; }
	}

	public class TapsellAdFinishedResult
	{
		public string adId;
		public string zoneId;
		public bool completed;
		public bool rewarded;
	}

	public class TapsellShowOptions
	{
		public const int ROTATION_LOCKED_LANDSCAPE = 2;
		public bool backDisabled;
		public bool immersiveMode;
		public int rotationMode;
		public bool showDialog;
	}

	public static class BannerType { public const int BANNER_320x50 = 1; }
	public static class Gravity { public const int BOTTOM = 2, CENTER = 5; }

	public static class Tapsell
	{
		static System.Action<TapsellAdFinishedResult> rewardListener;
		static int nextAdId = 1;
		static readonly Dictionary<string, System.Action<string>> bannerHide = new Dictionary<string, System.Action<string>>();
		static readonly HashSet<string> bannersShown = new HashSet<string>();
		static readonly HashSet<string> rewardedZones = new HashSet<string>();

		// Not the SDK's: the host's new start of the program (EngineHost.Reset).
		internal static void Reset() { rewardListener = null; bannerHide.Clear(); bannersShown.Clear(); rewardedZones.Clear(); }
		// Not the SDK's: the host registers a zone that the ad server pays a reward for.
		public static void RegisterRewardedZone(string zoneId) { rewardedZones.Add(zoneId); }

		public static void initialize(string key) { }
		public static string getVersion() { return "stand-in"; }
		public static void setDebugMode(bool debug) { }
		public static void setPermissionHandlerConfig(int config) { }
		public static void setRewardListener(System.Action<TapsellAdFinishedResult> listener) { rewardListener = listener; }

		public static void requestAd(string zoneId, bool cached, System.Action<TapsellAd> onAdAvailable, System.Action<string> onNoAdAvailable,
			System.Action<TapsellError> onError, System.Action<string> onNoNetwork, System.Action<TapsellAd> onExpiring)
		{
			TapsellAd ad = new TapsellAd { adId = "ad" + nextAdId++, zoneId = zoneId };
			if(onAdAvailable != null) onAdAvailable(ad);
		}

		public static void showAd(TapsellAd ad, TapsellShowOptions options)
		{
			if(ad == null || ad.shown) return;
			ad.shown = true;
			if(rewardListener != null) rewardListener(new TapsellAdFinishedResult { adId = ad.adId, zoneId = ad.zoneId, completed = true, rewarded = rewardedZones.Contains(ad.zoneId) });
		}

		// A banner asked for is filled and shown at once; hiding it reports through its hide callback.
		public static void requestBannerAd(string zoneId, int bannerType, int horizontalGravity, int verticalGravity, System.Action<string> onRequestFilled,
			System.Action<string> onNoAdAvailable, System.Action<TapsellError> onError, System.Action<string> onNoNetwork, System.Action<string> onHideBanner)
		{
			bannerHide[zoneId] = onHideBanner;
			bannersShown.Add(zoneId);
			if(onRequestFilled != null) onRequestFilled(zoneId);
		}
		public static void showBannerAd(string zoneId) { if(bannerHide.ContainsKey(zoneId)) bannersShown.Add(zoneId); }
		public static void hideBannerAd(string zoneId)
		{
			System.Action<string> hide;
			if(!bannersShown.Remove(zoneId)) return;
			if(bannerHide.TryGetValue(zoneId, out hide) && hide != null) hide(zoneId);
		}
	}
}
