/*
 * Offers the player a reward for watching a video ad. Every half second it asks
 * AdsManager.CanShowNextVideoReward whether a video can play and shows or hides the button to
 * match. When no reward is pending it draws one from the space-separated "WatchRewardVideoParams"
 * config. The pending reward is static, so every instance shares it and it is kept until a
 * finished video grants it. Click asks for confirmation through AdsManager, and
 * CallbackOnFinishedVideoAdReward pays out gold, one gem or a scroll/potion, then clears the
 * reward so the next check draws a new one.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using Random = UnityEngine.Random;

public class AdsRewardVideoButton : MonoBehaviour
{
    /// <summary>
    /// Sources of the item lists for scroll and potion rewards; if either is unset, that reward
    /// type falls back to gold.
    /// </summary>
    public ShopBuilding shopScrolls, shopPotions;
    /// <summary>
    /// Materials put on this object's renderer when the pending reward is gold or a gem.
    /// </summary>
    public Material goldIcon, gemIcon;

    /// <summary>
    /// Unscaled time of the last availability check, used by Update to throttle checks.
    /// </summary>
    protected float lastCheckTime;
    /// <summary>
    /// disabled starts false, so the first failed check hides the button. updateReward starts true,
    /// so the first available check refreshes the label even when another instance already drew the
    /// shared reward.
    /// </summary>
    protected bool disabled, updateReward = true;

    /// <summary>
    /// Pending reward type; num means none is pending. Being static, it is shared by all instances.
    /// </summary>
    [System.NonSerialized]
    protected static eVideoRewardType currType = eVideoRewardType.num;
    /// <summary>
    /// Meaning depends on currType: the gold amount, 1 for a gem, or an eScroll value cast to int
    /// for scroll and potion.
    /// </summary>
    [System.NonSerialized]
    protected static int currValue;

    public virtual void Start()
    {
        CheckAvailable();
    }

    public virtual void Update()
    {
        // Unscaled time keeps the check running while Time.timeScale is 0.
        if (Time.unscaledTime - lastCheckTime > 0.5f) {
            lastCheckTime = Time.unscaledTime;
            CheckAvailable();
        }
    }

    protected virtual void CheckAvailable()
    {
        if (AdsManager.CanShowNextVideoReward()) {
            // A new reward is drawn only when none is pending, so the offer stays the same until
            // it is claimed.
            if (currType == eVideoRewardType.num) {
                SelectReward();
                updateReward = true;
            }
            if (updateReward) {
                updateReward = false;
                UpdateRewardInfo();
            }
            // disabled changes only on a transition, so logging and SetButtonEnabled run once per
            // change, not on every check.
            if (disabled) {
                DevConsole.Log("Ads: AdsRewardVideoButton -> enabled");
                disabled = false;
                SetButtonEnabled(true);
            }
        } else {
            if (!disabled) {
                DevConsole.Log("Ads: AdsRewardVideoButton -> disabled");
                disabled = true;
                SetButtonEnabled(false);
            }
        }
    }

    /// <summary>
    /// Toggles the Renderer and BoxCollider on this object and on its direct children, and sends
    /// "Enable" or "Disable" to this object's components. Colliders of other types are left alone.
    /// </summary>
    public virtual void SetButtonEnabled(bool enable)
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend) {
            rend.enabled = enable;
        }
        Collider coll = GetComponent<BoxCollider>();
        if (coll) {
             coll.enabled = enable;
        }
        gameObject.SendMessage(enable == false ? "Disable" : "Enable", SendMessageOptions.DontRequireReceiver);

        // Enumerating a Transform visits direct children only, not grandchildren.
        foreach (Transform child in transform)
        {
            rend = child.gameObject.GetComponent<Renderer>();
            if (rend) rend.enabled = enable;
            coll = child.gameObject.GetComponent<BoxCollider>();
            if (coll) coll.enabled = enable;
        }
    }

    public virtual void SelectReward()
    {
        // Expects at least seven fields: four weights for enum values 0 to 3 in enum order, then
        // the gold min, max and curve power. A field that does not parse makes int.Parse or
        // float.Parse throw.
        string[] param = GameConfig.GetConfigValue("WatchRewardVideoParams").Split(' ');
        if (param.Length < 7) {
            currType = eVideoRewardType.gold;
            currValue = 50;
            Debug.LogError("WatchRewardVideoParams - invalid params");
            return;
        }
        int[] rates = new int[4];
        int ratesSum = 0;
        // Stores running totals. Weights 60 20 10 10 give rates 60, 80, 90, 100.
        for (int i = 0; i < 4; i++) {
            ratesSum += int.Parse(param[i]);
            rates[i] = ratesSum;
        }

        currType = eVideoRewardType.gold;
        // The integer Random.Range excludes its upper bound, so with total 100 rput is 0 to 99,
        // and 75 picks index 1. If all weights are 0, the range returns 0, no rate exceeds it, and
        // gold remains.
        int rput = Random.Range(0, ratesSum);
        for (int i = 0; i < 4; i++) {
            if (rput < rates[i]) {
                currType = (eVideoRewardType)i;
                break;
            }
        }

        if (currType == eVideoRewardType.gem) {
            // The date was written by CallbackOnFinishedVideoAdReward. A gem already claimed on
            // today's local date turns this draw into gold.
            if (ObscuredPrefs.HasKey("VideoRewardGem")) {
                System.DateTime lastGemTime = System.DateTime.Parse(ObscuredPrefs.GetString("VideoRewardGem"));
                if (lastGemTime.Date == System.DateTime.Now.Date) currType = eVideoRewardType.gold;
            }
        }

        if (currType == eVideoRewardType.scroll && !shopScrolls) currType = eVideoRewardType.gold;
        if (currType == eVideoRewardType.potion && !shopPotions) currType = eVideoRewardType.gold;

        switch (currType)
        {
        case eVideoRewardType.gold:
            int min = int.Parse(param[4]);
            int max = int.Parse(param[5]);
            float power = float.Parse(param[6], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            // The result is min + (max-min)*random^power. With min 50, max 250, power 2 and random
            // 0.7: 0.49*200 = 98, so 148, then 140 after rounding down to tens. A power above 1
            // skews results toward min.
            float random = UnityEngine.Random.Range(0.001f, 1.0f);
            currValue = (int)(min + (max - min) * Mathf.Pow(random, power));
            // Integer division truncates, so the value rounds down to a multiple of ten.
            currValue = (currValue / 10) * 10;
            break;
        case eVideoRewardType.gem:
            currValue = 1;
            break;
        case eVideoRewardType.scroll:
        case eVideoRewardType.potion:
            ShopBuilding shop;
            if (currType == eVideoRewardType.scroll) shop = shopScrolls;
            else shop = shopPotions;
            UParam tierUpgrade = Upgrades.GetParam((int)shop.upgrade);
            // Each upgrade tier adds its list on top of the lower ones; tier 3 offers scrolls1 to
            // scrolls3. An item listed more than once is more likely to be drawn.
            int tier = tierUpgrade.GetVal();
            System.Collections.Generic.List<eScroll> scrollsList = new System.Collections.Generic.List<eScroll>();
            scrollsList.AddRange(shop.scrolls1);
            if (tier >= 2) scrollsList.AddRange(shop.scrolls2);
            if (tier >= 3) scrollsList.AddRange(shop.scrolls3);
            if (tier >= 4) scrollsList.AddRange(shop.scrolls4);
            if (tier >= 5) scrollsList.AddRange(shop.scrolls5);
            // With no items unlocked, the reward falls back to 50 gold.
            if (scrollsList.Count > 0) {
                currValue = (int)scrollsList[Random.Range(0, scrollsList.Count)];
            } else {
                currType = eVideoRewardType.gold;
                currValue = 50;
            }
            break;
        }

        Debug.Log("Next video reward: " + currType + " " + currValue);
    }

    public virtual void UpdateRewardInfo()
    {
        // GetComponentInChildren also searches this object itself, so the label may sit on the
        // button or on any descendant.
        TextMesh textHolder = (TextMesh)gameObject.GetComponentInChildren(typeof(TextMesh));

        switch (currType)
        {
        case eVideoRewardType.gold:
            if (textHolder) textHolder.text = Trl.Get("tVideoRewardFreeGoldLabel");
            if (GetComponent<Renderer>()) GetComponent<Renderer>().material = goldIcon;
            break;
        case eVideoRewardType.gem:
            if (textHolder) textHolder.text = Trl.Get("tVideoRewardFreeGemLabel");
            if (GetComponent<Renderer>()) GetComponent<Renderer>().material = gemIcon;
            break;
        case eVideoRewardType.scroll:
        case eVideoRewardType.potion:
            if (textHolder) textHolder.text = Trl.Get(currType == eVideoRewardType.scroll ? "tVideoRewardFreeScrollLabel" : "tVideoRewardFreePotionLabel");
            ScrollParam scroll = ScrollsParam.Get((eScroll)currValue);
            // The icon changes only when the scroll lookup succeeds; otherwise the previous
            // material stays.
            if (GetComponent<Renderer>() && scroll) GetComponent<Renderer>().material = scroll.icon;
            break;
        }
    }

    /// <summary>
    /// Builds the reward description used in the confirmation and received messages. It is empty
    /// when no reward is pending or the scroll lookup fails.
    /// </summary>
    public virtual string GetCurrTypeName()
    {
        string ret = string.Empty;
        switch (currType)
        {
        case eVideoRewardType.gold:
            ret = Trl.GetFormat("tVideoRewardGoldFormat", currValue.ToString());
            break;
        case eVideoRewardType.gem:
            ret = Trl.Get("tVideoRewardOneGem");
            break;
        case eVideoRewardType.scroll:
        case eVideoRewardType.potion:
            ScrollParam scroll = ScrollsParam.Get((eScroll)currValue);
            if (scroll) ret = scroll.Name();
            break;
        }
        return ret;
    }

    public virtual void Click()
    {
        // Ignored until a reward has been drawn, e.g. right after one was granted and before the
        // next check.
        if (currType == eVideoRewardType.num) return;
        if (!AdsManager.CanShowNextVideoReward()) return;

        string txt = Trl.GetFormat("tMessageRewardTypeForViewVideoAds", GetCurrTypeName());
        // Passes CallbackOnFinishedVideoAdReward, which grants the pending reward when AdsManager
        // invokes it.
        AdsManager.ShowVideoRewardViewQuestion(txt, CallbackOnFinishedVideoAdReward);
    }

    public virtual void CallbackOnFinishedVideoAdReward()
    {
        // The message is built before the reset below, because GetCurrTypeName reads currType and
        // currValue.
        string txt = Trl.GetFormat("tMessageRewardTypeForViewVideoAdsReceived", GetCurrTypeName());
        AdsManager.ShowVideoRewardedMessage(txt);

        switch (currType)
        {
        case eVideoRewardType.gold:
            Player.AddGold(currValue);
            break;
        case eVideoRewardType.gem:
            // Stores the claim time in sortable "s" format, which SelectReward parses to block a
            // second gem on the same local day.
            ObscuredPrefs.SetString("VideoRewardGem", System.DateTime.Now.ToString("s"));
            Player.AddGems(1);
            break;
        case eVideoRewardType.scroll:
        case eVideoRewardType.potion:
            Player.GetScrolls().AddScroll((eScroll)currValue, 1);
            break;
        }

        // Back to num, so the next CheckAvailable draws a new reward and refreshes the label.
        currType = eVideoRewardType.num;
        currValue = 0;
    }
}
