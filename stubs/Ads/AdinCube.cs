// Stand-in for the AdinCube ad SDK and its event managers. Nothing is shown: an ad asked for is
// ready at once (its cached/fetched event fires), and one shown closes at once, firing the events
// the game listens for in the order the SDK sends them (shown, then completed for a rewarded ad,
// then hidden). The consent dialog is never shown, so it never answers.
#pragma warning disable CS0067 // events the game subscribes to that nothing here raises (clicks, consent answers)
public static class AdinCube
{
	// Not the SDK's: the host's new start of the program (EngineHost.Reset), where the SDK holds no banner and no ad.
	internal static void Reset() { Banner.Hide(); Interstitial.Reset(); Rewarded.Reset(); }

	public static void SetAndroidAppKey(string key) { }
	public static void SetIOSAppKey(string key) { }

	public static class UserConsent
	{
		public static void Ask() { }
	}

	public static class Banner
	{
		public enum Size { Adaptive }
		public enum Position { Top, Bottom }
		public static bool IsVisible { get; private set; }

		public static void Load(Size size, Position position) { }
		public static void Show(Size size, Position position)
		{
			IsVisible = true;
			AdinCubeBannerEventManager.RaiseOnAdShown();
		}
		public static void Hide() { IsVisible = false; }
	}

	public static class Interstitial
	{
		static bool ready;
		public static void Init()
		{
			ready = true;
			AdinCubeInterstitialEventManager.RaiseOnAdCached();
		}
		public static bool IsReady() { return ready; }
		internal static void Reset() { ready = false; }
		public static void Show()
		{
			if(!ready) { AdinCubeInterstitialEventManager.RaiseOnError("NO_AD_AVAILABLE"); return; }
			ready = false;
			AdinCubeInterstitialEventManager.RaiseOnAdShown();
			AdinCubeInterstitialEventManager.RaiseOnAdHidden();
		}
	}

	public static class Rewarded
	{
		static bool ready;
		public static void Fetch()
		{
			ready = true;
			AdinCubeRewardedEventManager.RaiseOnAdFetched();
		}
		public static bool IsReady() { return ready; }
		internal static void Reset() { ready = false; }
		public static void Show()
		{
			if(!ready) { AdinCubeRewardedEventManager.RaiseOnError("NO_AD_AVAILABLE"); return; }
			ready = false;
			AdinCubeRewardedEventManager.RaiseOnAdShown();
			AdinCubeRewardedEventManager.RaiseOnAdCompleted();
			AdinCubeRewardedEventManager.RaiseOnAdHidden();
		}
	}
}

public static class AdinCubeInterstitialEventManager
{
	public static event System.Action OnAdCached, OnAdShown, OnAdClicked, OnAdHidden;
	public static event System.Action<string> OnError;
	internal static void RaiseOnAdCached() { if(OnAdCached != null) OnAdCached(); }
	internal static void RaiseOnAdShown() { if(OnAdShown != null) OnAdShown(); }
	internal static void RaiseOnAdHidden() { if(OnAdHidden != null) OnAdHidden(); }
	internal static void RaiseOnError(string error) { if(OnError != null) OnError(error); }
}

public static class AdinCubeBannerEventManager
{
	public static event System.Action OnAdShown, OnAdClicked;
	public static event System.Action<string> OnError;
	internal static void RaiseOnAdShown() { if(OnAdShown != null) OnAdShown(); }
}

public static class AdinCubeRewardedEventManager
{
	public static event System.Action OnAdCompleted, OnAdFetched, OnAdShown, OnAdClicked, OnAdHidden;
	public static event System.Action<string> OnError;
	internal static void RaiseOnAdFetched() { if(OnAdFetched != null) OnAdFetched(); }
	internal static void RaiseOnAdShown() { if(OnAdShown != null) OnAdShown(); }
	internal static void RaiseOnAdCompleted() { if(OnAdCompleted != null) OnAdCompleted(); }
	internal static void RaiseOnAdHidden() { if(OnAdHidden != null) OnAdHidden(); }
	internal static void RaiseOnError(string error) { if(OnError != null) OnError(error); }
}

public static class AdinCubeUserConsentEventManager
{
	public static event System.Action OnAccepted, OnDeclined;
	public static event System.Action<string> OnError;
}
