/*
 * Runs the game's advertising through one of two ad SDKs: Tapsell when Platform.cafeBazaar is set,
 * AdinCube otherwise. Static entry points forward to the single instance registered in Awake.
 * Start turns GameConfig minutes into second delays, restores the rewarded-video cooldown from
 * ObscuredPrefs, works out noAds and calls Initialize, which sets adsInitialized and the flag of
 * the chosen SDK. Each Update then requests interstitials and rewarded videos shortly before they
 * are due, shows or hides the banner from a show/hide counter, and delivers a finished reward to a
 * one-shot callback. SDK event handlers mostly just set the shared flags, times and ad references
 * that these per-frame steps and the Show methods read.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Every public static method logs and does nothing, or returns false, while no instance is
/// registered.
/// </summary>
[global::System.Serializable]
public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// ShowRewardWindow does nothing while this is null; once it is set, the text and the three
    /// button fields below are used too, so they must be assigned as well.
    /// </summary>
    public GameObject rewardWindow;

    public TextMesh rewardWindowText;

    /// <summary>
    /// The Yes and No buttons are shown for a question window and the Close button for a plain
    /// message.
    /// </summary>
    public GameObject rewardWindowButtonYes;

    public GameObject rewardWindowButtonNo;

    public GameObject rewardWindowButtonClose;

    [NonSerialized]
    private static string appKeyAndroid = "YOUR_ADINCUBE_ANDROID_APP_KEY";

    [NonSerialized]
    private static string appKeyIOS = "YOUR_ADINCUBE_IOS_APP_KEY";

    [NonSerialized]
    private static AdsManager instance;

    [NonSerialized]
    private static string tapsellKey = "YOUR_TAPSELL_KEY";

    [NonSerialized]
    private static string tapsellZoneId_rewarded = "YOUR_TAPSELL_REWARDED_ZONE_ID";

    [NonSerialized]
    private static string tapsellZoneId_interstitial = "YOUR_TAPSELL_INTERSTITIAL_ZONE_ID";

    [NonSerialized]
    private static string tapsellZoneId_banner = "YOUR_TAPSELL_BANNER_ZONE_ID";

    /// <summary>
    /// When true, Start uses fixed 60-second delays instead of reading GameConfig.
    /// </summary>
    private bool testing = false;

    /// <summary>
    /// When true, a purchased ad removal is ignored, so noAds stays false unless Platform.noAds is
    /// set.
    /// </summary>
    private bool testSkipRemovedAds = false;

    /// <summary>
    /// Seconds from Start to the first interstitial; zero or less turns interstitials off, because
    /// StepLoadAds and CanShowNextFullScreenAd both require it to be positive.
    /// </summary>
    private int firstInterstitialDelay = 120;

    /// <summary>
    /// Seconds added to the current time after each interstitial that is started.
    /// </summary>
    private int nextInterstitialDelay = 900;

    /// <summary>
    /// Rewarded-video cooldown in seconds; a third of it is the retry delay after an AdinCube
    /// rewarded error.
    /// </summary>
    private int nextVideoRewardDelay = 900;

    /// <summary>
    /// True once either SDK was initialized; every load, show and can-show check requires it.
    /// </summary>
    private bool adsInitialized;

    private bool adinCubeInitialized;

    private bool noAds;

    /// <summary>
    /// OnShowBanner adds one and OnHideBanner subtracts one; the banner is wanted while the count
    /// is above zero, so nested callers keep it up until each has hidden it.
    /// </summary>
    private int showBannerCounter;

    /// <summary>
    /// Latched on the first show so the banner is shown only once while the counter stays positive;
    /// cleared by the hide path.
    /// </summary>
    private bool setShowBanner;

    private bool bannerVisible;

    /// <summary>
    /// Set after an AdinCube banner is hidden so that the next StepLoadAds reloads it after a
    /// one-second wait.
    /// </summary>
    private bool cacheNextBanner;

    /// <summary>
    /// Also set while an AdinCube rewarded video is on screen; the banner is not shown while it is
    /// true.
    /// </summary>
    private bool interstitialVisible;

    private DateTime nextShowInterstitialTime;

    /// <summary>
    /// Keeps StepLoadAds from requesting another interstitial until the pending one is shown or,
    /// for Tapsell, shown or expired.
    /// </summary>
    private bool interstitialRequested;

    /// <summary>
    /// Makes the "can show" message log once per interstitial cycle; it is reset when an
    /// interstitial is started.
    /// </summary>
    private bool interstitialCanShowLogged;

    private DateTime nextShowVideoRewardTime;

    private bool videRewardRequested;

    /// <summary>
    /// Set by the AdinCube completion event and consumed in Update, so the reward callback runs
    /// from the frame loop rather than from inside the SDK event.
    /// </summary>
    private bool finishedReward;

    /// <summary>
    /// One-shot callback stored by ShowVideoRewardViewQuestion and cleared after it runs.
    /// </summary>
    private System.Action finishedRewardCallback;

    private bool tapsellInitialized;

    /// <summary>
    /// The first Tapsell banner show sends a request, which fills the banner; later shows only call
    /// showBannerAd.
    /// </summary>
    private bool tapsellBannerRequested;

    /// <summary>
    /// Tapsell readiness is tracked here because, unlike AdinCube, there is no IsReady call; set by
    /// the available callback together with the ad object.
    /// </summary>
    private bool tapsellInterstitialAvailable;

    private TapsellSDK.TapsellAd tapsellInterstitialAd;

    private bool tapsellRewardedAvailable;

    private TapsellSDK.TapsellAd tapsellRewardedAd;

    public static void OnShowBanner()
    {
        Log("Ads: AdsManager.OnShowBanner");
        if (instance == null)
        {
            Log("Ads: AdsManager.OnShowBanner -> !instance");
        }
        else
        {
            instance.showBannerCounter++;
        }
    }

    public static void OnHideBanner()
    {
        Log("Ads: AdsManager.OnHideBanner");
        if (instance == null)
        {
            Log("Ads: AdsManager.OnHideBanner -> !instance");
        }
        else
        {
            instance.showBannerCounter--;
        }
    }

    /// <summary>
    /// Returns true only when an interstitial show was actually started, which also pushes the next
    /// allowed time forward.
    /// </summary>
    public static bool ShowFullScreen()
    {
        Log("Ads: AdsManager.ShowFullScreen");
        if (instance == null)
        {
            Log("Ads: AdsManager.ShowFullScreen -> !instance");
            return false;
        }
        return instance.ShowFullScreenInternal();
    }

    public static bool CanShowNextVideoReward()
    {
        if (instance == null)
        {
            return false;
        }
        // Rewarded videos are offered only once the player has a game save.
        return (!Player.HaveGameSave()) ? false : instance.CanShowNextVideoRewardInternal();
    }

    public static bool ShowVideoReward()
    {
        Log("Ads: AdsManager.ShowVideoReward");
        if (instance == null)
        {
            Log("Ads: AdsManager.ShowVideoReward -> !instance");
            return false;
        }
        return instance.ShowVideoRewardInternal();
    }

    public static void UpdateRemovedAds()
    {
        Log("Ads: AdsManager.UpdateRemovedAds");
        if (instance == null)
        {
            Log("Ads: AdsManager.UpdateRemovedAds -> !instance");
        }
        else
        {
            instance.UpdateRemovedAdsInternal();
        }
    }

    /// <summary>
    /// Forces noAds without consulting Player; this stops interstitials and the banner, while
    /// rewarded videos stay available because they only check Platform.noRewardAds.
    /// </summary>
    public static void SetRemovedAds()
    {
        Log("Ads: AdsManager.UpdateRemovedAds");
        if (instance == null)
        {
            Log("Ads: AdsManager.UpdateRemovedAds -> !instance");
        }
        else
        {
            instance.SetRemovedAdsInternal();
        }
    }

    /// <summary>
    /// Stores the callback before opening the question window, and a later call replaces a callback
    /// that has not fired yet; the Yes button leads to OnRewardViewQuestionYes.
    /// </summary>
    public static void ShowVideoRewardViewQuestion(string msg, System.Action finishedCallback)
    {
        Log("Ads: AdsManager.ShowVideoRewardViewQuestion");
        if (instance == null)
        {
            Log("Ads: AdsManager.ShowVideoRewardViewQuestion -> !instance");
            return;
        }
        instance.finishedRewardCallback = finishedCallback;
        instance.ShowRewardWindow(msg, true);
    }

    /// <summary>
    /// Opens the window with only the Close button and leaves any stored callback untouched.
    /// </summary>
    public static void ShowVideoRewardedMessage(string msg)
    {
        Log("Ads: AdsManager.ShowVideoRewardedMessage");
        if (instance == null)
        {
            Log("Ads: AdsManager.ShowVideoRewardedMessage -> !instance");
        }
        else
        {
            instance.ShowRewardWindow(msg, false);
        }
    }

    public static bool IsInterstitialVisible()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.interstitialVisible;
    }

    public virtual void Awake()
    {
        // Keeps this object across scene loads so its timers and SDK subscriptions persist.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        instance = this;
    }

    public virtual void Start()
    {
        float testingDelay = 60f;
        Log("Ads: Start");
        if (!testing)
        {
            // Config values are in minutes, so a value of 2 becomes 120 seconds; a separate key is
            // read when Platform.cafeBazaar is set.
            firstInterstitialDelay = GameConfig.GetConfigValueAsInt((!Platform.cafeBazaar) ? "FirstInterstitialDelayTimeInMin" : "FirstInterstitialDelayTimeInMin_CafeBazaar") * 60;
            nextInterstitialDelay = GameConfig.GetConfigValueAsInt((!Platform.cafeBazaar) ? "NextInterstitialDelayTimeInMin" : "NextInterstitialDelayTimeInMin_CafeBazaar") * 60;
            nextVideoRewardDelay = GameConfig.GetConfigValueAsInt("WatchRewardVideoAdDelayInMin") * 60;
        }
        else
        {
            firstInterstitialDelay = (int)testingDelay;
            nextInterstitialDelay = (int)testingDelay;
            nextVideoRewardDelay = (int)testingDelay;
        }
        // The first interstitial is timed from Start; with a 120-second delay and a start at
        // 10:00:00 it becomes due at 10:02:00.
        nextShowInterstitialTime = DateTime.Now.AddSeconds(firstInterstitialDelay);
        Log("Ads: firstInterstitialDelay=" + firstInterstitialDelay + " nextInterstitialDelay=" + nextInterstitialDelay + " nextVideoRewardDelay=" + nextVideoRewardDelay + " nextShowInterstitialTime=" + nextShowInterstitialTime.ToString("s"));
        // The time of the last rewarded video is stored in the sortable "s" format by
        // ShowVideoRewardInternal, so the cooldown survives restarts; a stored 10:00:00 with a
        // 900-second delay gives 10:15:00, and with no stored value a video is allowed at once.
        if (ObscuredPrefs.HasKey("LastVideoReward"))
        {
            nextShowVideoRewardTime = DateTime.Parse(ObscuredPrefs.GetString("LastVideoReward")).AddSeconds(nextVideoRewardDelay);
        }
        else
        {
            nextShowVideoRewardTime = DateTime.Now;
        }
        Log("Ads: next reward time: " + nextShowVideoRewardTime.ToString("s"));
        // noAds must be worked out before the check below decides whether to initialize.
        UpdateRemovedAdsInternal();
        // Initialization is skipped only when ads are removed and rewarded ads are also disabled
        // for the platform.
        if (!noAds || !Platform.noRewardAds)
        {
            Initialize();
        }
    }

    public virtual void OnDestroy()
    {
        // Removes the AdinCube event handlers so the SDK does not call into a destroyed component.
        Uninitialize();
        instance = null;
    }

    public virtual void Update()
    {
        // A new coroutine starts every frame, and each one runs one pass of StepLoadAds; the
        // banner reload waits a second inside its own coroutine while the passes of later frames
        // go on.
        StartCoroutine(StepLoadAds());
        StepShowBanner();
        if (finishedReward)
        {
            finishedReward = false;
            OnFinishedVideoAdReward();
        }
    }

    protected static void Log(string msg)
    {
        Debug.Log(msg);
    }

    protected virtual void Initialize()
    {
        Log("Ads: Initialize");
        // With a version below 11 nothing is set up, adsInitialized stays false, and every show
        // and can-show check returns false.
        if (Platform.GetAndroidVersion() < 11)
        {
            Log("Ads: Initialize - AndroidVersion<11 - not initialized");
        }
        else if (Platform.cafeBazaar)
        {
            TapsellSDK.Tapsell.initialize(tapsellKey);
            Log("Ads: Initialize Tapsell Version: " + TapsellSDK.Tapsell.getVersion());
            TapsellSDK.Tapsell.setDebugMode(true);
            TapsellSDK.Tapsell.setPermissionHandlerConfig(1);
            // Tapsell finish results arrive in OnTapsellAdFinished, which runs the reward callback
            // directly.
            TapsellSDK.Tapsell.setRewardListener(OnTapsellAdFinished);
            tapsellInitialized = true;
            adsInitialized = true;
        }
        else
        {
            Log("Ads: Initialize Adincube");
            AdinCube.SetAndroidAppKey(appKeyAndroid);
            AdinCube.SetIOSAppKey(appKeyIOS);
            // Subscriptions are matched by Uninitialize for the interstitial, banner and rewarded
            // events.
            AdinCubeInterstitialEventManager.OnAdCached += OnAdinCubeInterstitialCached;
            AdinCubeInterstitialEventManager.OnAdShown += OnAdinCubeInterstitialShown;
            AdinCubeInterstitialEventManager.OnError += OnAdinCubeInterstitialError;
            AdinCubeInterstitialEventManager.OnAdClicked += OnAdinCubeInterstitialClicked;
            AdinCubeInterstitialEventManager.OnAdHidden += OnAdinCubeInterstitialHidden;
            AdinCubeBannerEventManager.OnAdShown += OnAdinCubeBannerShown;
            AdinCubeBannerEventManager.OnError += OnAdinCubeBannerError;
            AdinCubeBannerEventManager.OnAdClicked += OnAdinCubeBannerClicked;
            AdinCubeRewardedEventManager.OnAdCompleted += OnAdinCubeRewardCompleted;
            AdinCubeRewardedEventManager.OnAdFetched += OnAdinCubeRewardFetched;
            AdinCubeRewardedEventManager.OnAdShown += OnAdinCubeRewardShown;
            AdinCubeRewardedEventManager.OnError += OnAdinCubeRewardError;
            AdinCubeRewardedEventManager.OnAdClicked += OnAdinCubeRewardClicked;
            AdinCubeRewardedEventManager.OnAdHidden += OnAdinCubeRewardHidden;
            AdinCubeUserConsentEventManager.OnAccepted += OnAdincubeConsentAccepted;
            AdinCubeUserConsentEventManager.OnDeclined += OnAdincubeConsentDeclined;
            AdinCubeUserConsentEventManager.OnError += OnAdincubeConsentError;
            // The consent dialog is asked for unless the config flag turns it off.
            if (!GameConfig.GetConfigValueAsBool("AdsDontShowAdincubeConsentAsk"))
            {
                AdinCube.UserConsent.Ask();
            }
            adinCubeInitialized = true;
            adsInitialized = true;
            // Loads the banner right away so there is content for the first show.
            AdinCube.Banner.Load(AdinCube.Banner.Size.Adaptive, AdinCube.Banner.Position.Bottom);
        }
    }

    protected virtual void Uninitialize()
    {
        if (adinCubeInitialized)
        {
            adinCubeInitialized = false;
            AdinCubeInterstitialEventManager.OnAdCached -= OnAdinCubeInterstitialCached;
            AdinCubeInterstitialEventManager.OnAdShown -= OnAdinCubeInterstitialShown;
            AdinCubeInterstitialEventManager.OnError -= OnAdinCubeInterstitialError;
            AdinCubeInterstitialEventManager.OnAdClicked -= OnAdinCubeInterstitialClicked;
            AdinCubeInterstitialEventManager.OnAdHidden -= OnAdinCubeInterstitialHidden;
            AdinCubeBannerEventManager.OnAdShown -= OnAdinCubeBannerShown;
            AdinCubeBannerEventManager.OnError -= OnAdinCubeBannerError;
            AdinCubeBannerEventManager.OnAdClicked -= OnAdinCubeBannerClicked;
            AdinCubeRewardedEventManager.OnAdCompleted -= OnAdinCubeRewardCompleted;
            AdinCubeRewardedEventManager.OnAdFetched -= OnAdinCubeRewardFetched;
            AdinCubeRewardedEventManager.OnAdShown -= OnAdinCubeRewardShown;
            AdinCubeRewardedEventManager.OnError -= OnAdinCubeRewardError;
            AdinCubeRewardedEventManager.OnAdClicked -= OnAdinCubeRewardClicked;
            AdinCubeRewardedEventManager.OnAdHidden -= OnAdinCubeRewardHidden;
        }
        if (tapsellInitialized)
        {
            tapsellInitialized = false;
        }
    }

    private void OnAdinCubeInterstitialCached()
    {
        Log("Ads: OnAdinCubeInterstitialCached");
    }

    private void OnAdinCubeInterstitialShown()
    {
        Log("Ads: OnAdinCubeInterstitialShown");
        // Marks a full-screen ad as visible, which holds back the banner, and clears the request
        // flag so StepLoadAds can fetch the next one when it becomes due.
        OnShowInterstitial(true);
        interstitialRequested = false;
    }

    private void OnAdinCubeInterstitialError(string errorCode)
    {
        Log("Ads: OnAdinCubeInterstitialError: " + errorCode);
    }

    private void OnAdinCubeInterstitialClicked()
    {
        Log("Ads: OnAdinCubeInterstitialClicked");
    }

    private void OnAdinCubeInterstitialHidden()
    {
        Log("Ads: OnAdinCubeInterstitialAdHidden");
        OnShowInterstitial(false);
    }

    private void OnAdinCubeBannerShown()
    {
        Log("Ads: OnAdinCubeBannerShown");
    }

    /// <summary>
    /// Only hides the banner; setShowBanner stays set, so it is not shown again until the counter
    /// drops to zero and rises again.
    /// </summary>
    private void OnAdinCubeBannerError(string errorCode)
    {
        Log("Ads: OnAdinCubeBannerError: " + errorCode);
        if (bannerVisible)
        {
            Log("Ads: AdinCube.Banner.Hide");
            AdinCube.Banner.Hide();
            bannerVisible = false;
        }
    }

    private void OnAdinCubeBannerClicked()
    {
        Log("Ads: OnAdinCubeBannerClicked");
    }

    private void OnAdinCubeRewardCompleted()
    {
        Log("Ads: OnAdinCubeRewardCompleted");
        // Only sets flags here; Update delivers the reward on the next frame.
        videRewardRequested = false;
        finishedReward = true;
    }

    private void OnAdinCubeRewardFetched()
    {
        Log("Ads: OnAdinCubeRewardFetched");
    }

    private void OnAdinCubeRewardShown()
    {
        Log("Ads: OnAdinCubeRewardShown");
        // Reuses the interstitial visibility flag so the banner is not shown over the rewarded
        // video.
        OnShowInterstitial(true);
    }

    private void OnAdinCubeRewardError(string errorCode)
    {
        Log("Ads: OnAdinCubeRewardError: " + errorCode);
        videRewardRequested = false;
        // Retries sooner: with a 900-second cooldown the next time is 300 seconds away, and since
        // StepLoadAds fetches within 60 seconds of it, a new fetch starts after about 240 seconds.
        nextShowVideoRewardTime = DateTime.Now.AddSeconds(nextVideoRewardDelay / 3f);
    }

    private void OnAdinCubeRewardClicked()
    {
        Log("Ads: OnAdinCubeRewardClicked");
        // A click counts as leaving the ad, so the visibility flag is cleared here as well as on
        // hide.
        OnShowInterstitial(false);
    }

    private void OnAdinCubeRewardHidden()
    {
        Log("Ads: OnAdinCubeRewardHidden");
        OnShowInterstitial(false);
        videRewardRequested = false;
    }

    public virtual void OnAdincubeConsentAccepted()
    {
        Log("Ads: OnAdincubeConsentAccepted");
    }

    public virtual void OnAdincubeConsentDeclined()
    {
        Log("Ads: OnAdincubeConsentDeclined");
    }

    public virtual void OnAdincubeConsentError(string errorCode)
    {
        Log("Ads: OnAdincubeConsentError " + errorCode);
    }

    public virtual void OnShowInterstitial(bool show)
    {
        Log("Ads: OnShowInterstitial " + show);
        interstitialVisible = show;
    }

    protected virtual void UpdateRemovedAdsInternal()
    {
        if (Platform.noAds)
        {
            noAds = true;
        }
        else
        {
            // Platform.noAds always wins; otherwise ads are off when the player removed them,
            // unless testSkipRemovedAds is set.
            noAds = ((!Player.HasRemovedAds()) ? false : (!testSkipRemovedAds));
        }
        Log("Ads: AdManager.UpdateRemovedAds noAds=" + noAds);
    }

    protected virtual void SetRemovedAdsInternal()
    {
        noAds = true;
        Log("Ads: AdManager.SetRemovedAdsInternal noAds=" + noAds);
    }

    protected virtual IEnumerator StepLoadAds()
    {
        if (cacheNextBanner)
        {
            // Cleared before the wait so the coroutines of later frames do not reload the banner
            // again.
            cacheNextBanner = false;
            yield return new WaitForSeconds(1f);
            if (adinCubeInitialized)
            {
                Log("Ads: AdinCube.Banner.Load");
                AdinCube.Banner.Load(AdinCube.Banner.Size.Adaptive, AdinCube.Banner.Position.Bottom);
            }
            else if (tapsellInitialized)
            {
                Log("Ads: TapsellSDK.Tapsell.requestBannerAd");
                TapsellSDK.Tapsell.requestBannerAd(tapsellZoneId_banner, TapsellSDK.BannerType.BANNER_320x50, TapsellSDK.Gravity.BOTTOM, TapsellSDK.Gravity.CENTER, OnTapsellBannerRequestFilled, OnTapsellBannerNoAdAvailable, OnTapsellBannerError, OnTapsellBannerNoNetwork, OnTapsellHideBanner);
            }
        }
        // Requests an interstitial once its due time is less than 60 seconds away, or already
        // past, so it can load before it is needed; due at 10:02:00, the request goes out at about
        // 10:01:00.
        if (adsInitialized && !noAds && firstInterstitialDelay > 0 && !((nextShowInterstitialTime - DateTime.Now).TotalSeconds >= 60.0) && !interstitialRequested)
        {
            interstitialRequested = true;
            if (adinCubeInitialized)
            {
                Log("Ads: AdinCube.Interstitial.Init()");
                AdinCube.Interstitial.Init();
            }
            else if (tapsellInitialized)
            {
                Log("Ads: TapsellSDK.Tapsell.requestAd interstitial");
                TapsellSDK.Tapsell.requestAd(tapsellZoneId_interstitial, false, OnTapsellInterstitialAdAvailable, OnTapsellInterstitialNoAdAvailable, OnTapsellInterstitialError, OnTapsellInterstitialNoNetwork, OnTapsellInterstitialExpiring);
            }
        }
        // Rewarded videos are requested even when noAds is set; only Platform.noRewardAds stops
        // them.
        if (adsInitialized && !Platform.noRewardAds && !((nextShowVideoRewardTime - DateTime.Now).TotalSeconds >= 60.0) && !videRewardRequested)
        {
            videRewardRequested = true;
            if (adinCubeInitialized)
            {
                Log("Ads: AdinCube.Rewarded.Fetch()");
                AdinCube.Rewarded.Fetch();
            }
            else if (tapsellInitialized)
            {
                Log("Ads: TapsellSDK.Tapsell.requestAd rewarded");
                TapsellSDK.Tapsell.requestAd(tapsellZoneId_rewarded, false, OnTapsellRewardedAdAvailable, OnTapsellRewardedNoAdAvailable, OnTapsellRewardedError, OnTapsellRewardedNoNetwork, OnTapsellRewardedExpiring);
            }
        }
        // Checks the full show conditions only to log readiness once per cycle.
        if (adsInitialized && !noAds && !interstitialCanShowLogged && CanShowNextFullScreenAd())
        {
            interstitialCanShowLogged = true;
            Log("Ads: CanShowNextFullScreenAd");
        }
        yield return null;
    }

    /// <summary>
    /// Returns false on every path; the result carries no information.
    /// </summary>
    protected virtual bool StepShowBanner()
    {
        if (adsInitialized && !noAds && showBannerCounter > 0)
        {
            // On version 26 or higher the method leaves before both the show and the hide path
            // while the banner is wanted.
            if (Platform.GetAndroidVersion() >= 26)
            {
                return false;
            }
            // The show is held back while a full-screen ad is visible and retried on later frames.
            if (!setShowBanner && !IsInterstitialVisible())
            {
                setShowBanner = true;
                bannerVisible = true;
                if (adinCubeInitialized)
                {
                    Log("Ads: AdinCube.Banner.Show");
                    AdinCube.Banner.Show(AdinCube.Banner.Size.Adaptive, AdinCube.Banner.Position.Bottom);
                }
                else if (tapsellInitialized)
                {
                    Log("Ads: Tapsell.showBannerAd");
                    if (!tapsellBannerRequested)
                    {
                        tapsellBannerRequested = true;
                        TapsellSDK.Tapsell.requestBannerAd(tapsellZoneId_banner, TapsellSDK.BannerType.BANNER_320x50, TapsellSDK.Gravity.BOTTOM, TapsellSDK.Gravity.CENTER, OnTapsellBannerRequestFilled, OnTapsellBannerNoAdAvailable, OnTapsellBannerError, OnTapsellBannerNoNetwork, OnTapsellHideBanner);
                    }
                    else
                    {
                        TapsellSDK.Tapsell.showBannerAd(tapsellZoneId_banner);
                    }
                }
            }
        }
        else if (setShowBanner || bannerVisible)
        {
            // Reached when the counter is zero or below, ads are removed or nothing is
            // initialized, and a show was latched or the banner is visible.
            setShowBanner = false;
            if (bannerVisible)
            {
                bannerVisible = false;
                if (adinCubeInitialized)
                {
                    Log("Ads: AdinCube.Banner.Hide");
                    AdinCube.Banner.Hide();
                    // Only the AdinCube path schedules a reload; Tapsell hides by zone and shows
                    // again with showBannerAd.
                    cacheNextBanner = true;
                }
                else if (tapsellInitialized)
                {
                    Log("Ads: Tapsell.hideBannerAd");
                    TapsellSDK.Tapsell.hideBannerAd(tapsellZoneId_banner);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the request check in StepLoadAds, this requires the due time to have passed and the
    /// SDK to have an ad ready.
    /// </summary>
    protected virtual bool CanShowNextFullScreenAd()
    {
        if (!adsInitialized || noAds)
        {
            return false;
        }
        if (!(firstInterstitialDelay > 0))
        {
            return false;
        }
        TimeSpan timeSpan = nextShowInterstitialTime - DateTime.Now;
        if (timeSpan.TotalSeconds > 0.0)
        {
            return false;
        }
        // Initialize sets at most one of the two SDK flags, so the order of these checks only
        // matters if both were set.
        if (adinCubeInitialized)
        {
            return AdinCube.Interstitial.IsReady();
        }
        if (tapsellInitialized)
        {
            return tapsellInterstitialAvailable;
        }
        return false;
    }

    protected virtual bool ShowFullScreenInternal()
    {
        Log("Ads: AdManager.ShowFullScreenInternal");
        if (!adsInitialized || noAds)
        {
            Log("Ads: AdManager.ShowFullScreenInternal -> noAds");
            return false;
        }
        if (CanShowNextFullScreenAd())
        {
            if (adinCubeInitialized)
            {
                Log("Ads: AdinCube.Interstitial.Show");
                AdinCube.Interstitial.Show();
            }
            else if (tapsellInitialized)
            {
                Log("Ads: TapsellSDK.Tapsell.showAd interstitial");
                // Both flags are cleared before showing so StepLoadAds can request the next
                // Tapsell interstitial when it is due.
                tapsellInterstitialAvailable = false;
                interstitialRequested = false;
                TapsellSDK.TapsellShowOptions tapsellShowOptions = new TapsellSDK.TapsellShowOptions();
                tapsellShowOptions.backDisabled = false;
                tapsellShowOptions.immersiveMode = false;
                tapsellShowOptions.rotationMode = TapsellSDK.TapsellShowOptions.ROTATION_LOCKED_LANDSCAPE;
                tapsellShowOptions.showDialog = true;
                TapsellSDK.Tapsell.showAd(tapsellInterstitialAd, tapsellShowOptions);
            }
            // The next interstitial is timed from this call, not from when the ad closes; with 900
            // seconds it is 15 minutes after the show starts.
            nextShowInterstitialTime = DateTime.Now.AddSeconds(nextInterstitialDelay);
            interstitialCanShowLogged = false;
            return true;
        }
        Log("Ads: AdManager.ShowFullScreenInternal -> !CanShowNextFullScreenAd");
        return false;
    }

    protected virtual bool CanShowNextVideoRewardInternal()
    {
        // noAds is not consulted, so rewarded videos stay possible after ads were removed.
        if (Platform.noRewardAds || !adsInitialized)
        {
            return false;
        }
        TimeSpan timeSpan = nextShowVideoRewardTime - DateTime.Now;
        if (timeSpan.TotalSeconds > 0.0)
        {
            return false;
        }
        if (adinCubeInitialized)
        {
            return AdinCube.Rewarded.IsReady();
        }
        if (tapsellInitialized)
        {
            return tapsellRewardedAvailable;
        }
        return false;
    }

    protected virtual bool ShowVideoRewardInternal()
    {
        Log("Ads: AdManager.ShowVideoRewardInternal");
        if (CanShowNextVideoRewardInternal())
        {
            // The timestamp and cooldown are set before the ad plays, so a video that fails or is
            // skipped still starts the cooldown.
            ObscuredPrefs.SetString("LastVideoReward", DateTime.Now.ToString("s"));
            nextShowVideoRewardTime = DateTime.Now.AddSeconds(nextVideoRewardDelay);
            if (adinCubeInitialized)
            {
                Log("Ads: AdinCube.Rewarded.Show()");
                AdinCube.Rewarded.Show();
            }
            else if (tapsellInitialized)
            {
                Log("Ads: TapsellSDK.Tapsell.showAd rewarded");
                tapsellRewardedAvailable = false;
                videRewardRequested = false;
                TapsellSDK.TapsellShowOptions tapsellShowOptions = new TapsellSDK.TapsellShowOptions();
                // The back button is disabled for rewarded videos but left enabled for
                // interstitials.
                tapsellShowOptions.backDisabled = true;
                tapsellShowOptions.immersiveMode = false;
                tapsellShowOptions.rotationMode = TapsellSDK.TapsellShowOptions.ROTATION_LOCKED_LANDSCAPE;
                tapsellShowOptions.showDialog = true;
                TapsellSDK.Tapsell.showAd(tapsellRewardedAd, tapsellShowOptions);
            }
            return true;
        }
        Log("Ads: AdManager.ShowVideoRewardInternal -> !CanShowNextVideoRewardInternal");
        return false;
    }

    /// <summary>
    /// Runs the stored callback at most once and then clears it, so a later completion without a
    /// new question gives nothing.
    /// </summary>
    protected virtual void OnFinishedVideoAdReward()
    {
        Log("Ads: AdsManager.OnFinishedVideoAdReward");
        if (finishedRewardCallback != null)
        {
            finishedRewardCallback();
            finishedRewardCallback = null;
        }
    }

    protected virtual void ShowRewardWindow(string text, bool yesno)
    {
        if (rewardWindow != null && MUI_Input.GetCamera() != null)
        {
            rewardWindowText.text = text;
            rewardWindow.SetActive(true);
            // Places the window at the camera's position and then moves it one unit further along
            // z so it sits in front of the camera.
            rewardWindow.gameObject.transform.position = MUI_Input.GetCamera().gameObject.transform.position;
            float frontZ = rewardWindow.gameObject.transform.position.z + 1f;
            Vector3 position = rewardWindow.gameObject.transform.position;
            position.z = frontZ;
            rewardWindow.gameObject.transform.position = position;
            rewardWindowButtonYes.SetActive(yesno);
            rewardWindowButtonNo.SetActive(yesno);
            rewardWindowButtonClose.SetActive(!yesno);
            // Tells whatever component is on the text object that the text changed; no receiver is
            // required.
            rewardWindowText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void OnRewardViewQuestionYes()
    {
        // If no video can be shown, this returns false and the stored callback stays until a later
        // completion.
        ShowVideoReward();
    }

    /// <summary>
    /// Leaves the stored callback in place; the next completed reward will still run it.
    /// </summary>
    public virtual void OnRewardViewQuestionNo()
    {
    }

    public virtual void OnRewardedInfoClose()
    {
    }

    public virtual void OnTapsellBannerRequestFilled(string zoneId)
    {
        Log("Ads: OnTapsellBannerRequestFilled zoneId=" + zoneId);
    }

    public virtual void OnTapsellBannerNoAdAvailable(string zoneId)
    {
        Log("Ads: OnTapsellBannerNoAdAvailable zoneId=" + zoneId);
    }

    public virtual void OnTapsellBannerError(TapsellSDK.TapsellError error)
    {
        Log("Ads: OnTapsellBannerError error=" + error);
    }

    public virtual void OnTapsellBannerNoNetwork(string zoneId)
    {
        Log("Ads: OnTapsellBannerNoNetwork zoneId=" + zoneId);
    }

    public virtual void OnTapsellHideBanner(string zoneId)
    {
        Log("Ads: OnTapsellHideBanner zoneId=" + zoneId);
    }

    public virtual void OnTapsellInterstitialAdAvailable(TapsellSDK.TapsellAd result)
    {
        Log("Ads: OnTapsellInterstitialAdAvailable");
        tapsellInterstitialAvailable = true;
        // The stored ad is what ShowFullScreenInternal later passes to showAd.
        tapsellInterstitialAd = result;
    }

    public virtual void OnTapsellInterstitialNoAdAvailable(string zoneId)
    {
        Log("Ads: OnTapsellInterstitialNoAdAvailable zoneId=" + zoneId);
    }

    public virtual void OnTapsellInterstitialError(TapsellSDK.TapsellError error)
    {
        Log("Ads: OnTapsellInterstitialError error=" + error);
    }

    public virtual void OnTapsellInterstitialNoNetwork(string zoneId)
    {
        Log("Ads: OnTapsellInterstitialNoNetwork zoneId=" + zoneId);
    }

    public virtual void OnTapsellInterstitialExpiring(TapsellSDK.TapsellAd result)
    {
        Log("Ads: OnTapsellInterstitialExpiring result=" + result);
        tapsellInterstitialAvailable = false;
        // Dropping the ad and the request flag lets StepLoadAds request a fresh interstitial.
        tapsellInterstitialAd = null;
        interstitialRequested = false;
    }

    public virtual void OnTapsellRewardedAdAvailable(TapsellSDK.TapsellAd result)
    {
        Log("Ads: OnTapsellRewardedAdAvailable");
        tapsellRewardedAvailable = true;
        tapsellRewardedAd = result;
    }

    public virtual void OnTapsellRewardedNoAdAvailable(string zoneId)
    {
        Log("Ads: OnTapsellRewardedNoAdAvailable zoneId=" + zoneId);
    }

    public virtual void OnTapsellRewardedError(TapsellSDK.TapsellError error)
    {
        Log("Ads: OnTapsellRewardedError error=" + error);
    }

    public virtual void OnTapsellRewardedNoNetwork(string zoneId)
    {
        Log("Ads: OnTapsellRewardedNoNetwork zoneId=" + zoneId);
    }

    public virtual void OnTapsellRewardedExpiring(TapsellSDK.TapsellAd result)
    {
        Log("Ads: OnTapsellRewardedExpiring result=" + result);
        tapsellRewardedAvailable = false;
        tapsellRewardedAd = null;
        // Clearing the request flag lets StepLoadAds fetch a new rewarded video once the cooldown
        // allows.
        videRewardRequested = false;
    }

    /// <summary>
    /// Called for every finished Tapsell ad; the callback runs directly here, not through
    /// finishedReward, and only when the ad was both completed and rewarded.
    /// </summary>
    public virtual void OnTapsellAdFinished(TapsellSDK.TapsellAdFinishedResult result)
    {
        Log("Ads: OnTapsellAdFinished, adId:" + result.adId + ", zoneId:" + result.zoneId + ", completed:" + result.completed + ", rewarded:" + result.rewarded);
        if (result.completed && result.rewarded)
        {
            if (finishedRewardCallback != null)
            {
                finishedRewardCallback();
                finishedRewardCallback = null;
            }
            videRewardRequested = false;
        }
    }
}
