/*
 * Shows the ad banner while this object is enabled and hides it again on disable; with hide set,
 * the roles swap. Each location has its own config flag, and nothing happens while that flag is
 * off.
 */
using UnityEngine;

public class AdsShowBanner : MonoBehaviour
{
    public eShowBannerLocation location = eShowBannerLocation.mainMenu;
    public bool hide = false;

    public virtual void Start()
    {
    }

    public virtual void OnEnable()
    {
        if (!IsEnabledInConfig()) return;
        if (!hide) AdsManager.OnShowBanner();
        else       AdsManager.OnHideBanner();
    }

    public virtual void OnDisable()
    {
        if (!IsEnabledInConfig()) return;
        if (!hide) AdsManager.OnHideBanner();
        else       AdsManager.OnShowBanner();
    }

    public virtual bool IsEnabledInConfig()
    {
        switch (location)
        {
        case eShowBannerLocation.mainMenu         : return GameConfig.GetConfigValueAsBool("ShowBannerInMainMenu");
        case eShowBannerLocation.@base            : return GameConfig.GetConfigValueAsBool("ShowBannerInBase");
        // Mission banners are also suppressed while the tutorial runs.
        case eShowBannerLocation.mission          : return (!Tutorial.tutorial && GameConfig.GetConfigValueAsBool("ShowBannerInMission"));
        }
        // Any other location counts as disabled.
        return false;
    }
}
