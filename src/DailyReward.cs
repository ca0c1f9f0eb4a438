/*
 * Decides whether a once-per-calendar-day reward is available, using two "s"-format dates in
 * ObscuredPrefs: when the check first ran and when a reward was last claimed. No reward is offered
 * on the day of the first check, and the object hides itself then or when there is no game save.
 * HaveDailyReward recomputes state through InitializeDailyReward on each call, so answers follow
 * the current clock. Claiming stores the date and loads the "DailyReward" scene.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using Random = UnityEngine.Random;

public class DailyReward : MonoBehaviour
{
    /// <summary>
    /// Date of the last claim as read from prefs; after a check finds a reward available it holds
    /// the current time instead, and SetDailyRewardCurrent saves that.
    /// </summary>
    protected string dailyRewardPrev = string.Empty;

    protected bool haveDailyReward;
    /// <summary>
    /// Local midnight after the last claim; set only when no reward is available and used for the
    /// countdown.
    /// </summary>
    protected System.DateTime minAllowedDate;

    /// <summary>
    /// Set on the first day of checks; once true it is never cleared for this instance.
    /// </summary>
    protected bool firstCheckDateNotShow = false;

    public TextMesh rewardInfoText;

    // ================================================
    // INIT
    // ================================================
    public virtual void InitializeDailyReward() {
        System.DateTime currentDateAndTime = System.DateTime.Now;

        string firstCheckDateStored = GetFirstCheckDate();

        // An empty string means the key is absent, so this is the first check ever and its time is
        // stored.
        if (firstCheckDateStored.Length == 0) {
            //
            // first run
            //
            firstCheckDateNotShow = true;
            SetFirstCheckDate(currentDateAndTime.ToString("s"));
        }
        else {
            System.DateTime firstCheckDateTime = System.DateTime.Parse(firstCheckDateStored);

            System.TimeSpan diff = currentDateAndTime - firstCheckDateTime;
            // A first check at 23:00 followed by a run at 08:00 the next day gives diff.Days 0,
            // but the day of month differs, so the reward check below runs.
            if (diff.Days <= 0 && firstCheckDateTime.Day == currentDateAndTime.Day) {
                //
                // first run shoud be ignored (only first run and only on same day)
                //
                firstCheckDateNotShow = true;
            }
            else {
                //
                // check data for next daily reward
                //

                System.DateTime lastDailyReward;
                lastDailyReward = default(System.DateTime);

                dailyRewardPrev = GetDailyRewardPrev();
                if (dailyRewardPrev.Length > 0) {
                    lastDailyReward = System.DateTime.Parse(dailyRewardPrev);
                }
                else {
                    // With no claim stored, yesterday is assumed so a reward is available.
                    lastDailyReward = currentDateAndTime.AddDays(-1);
                }

                // Compares calendar dates, not elapsed time, so a claim at 23:59 allows another at
                // 00:00.
                if (lastDailyReward.Year != currentDateAndTime.Year || 
                    lastDailyReward.Month != currentDateAndTime.Month || 
                    lastDailyReward.Day != currentDateAndTime.Day) {
                    haveDailyReward = true;
                    dailyRewardPrev = currentDateAndTime.ToString("s");
                }
                else {
                    haveDailyReward = false;
                    minAllowedDate = currentDateAndTime.Date.AddDays(1);
                }
           }
        }
    }

    // ================================================
    // HAVE DAILY REWARD
    // ================================================
    public virtual bool HaveDailyReward() {
        InitializeDailyReward();
        return haveDailyReward;
    }

    // ================================================
    // SET DAILY REWARD 
    // ================================================
    public virtual void SetDailyRewardCurrent() {
        // Re-running the check makes dailyRewardPrev hold the current time before it is saved.
        if (!HaveDailyReward()) 
            return;
        haveDailyReward = false;
        SetDailyRewardPrev(dailyRewardPrev);
    }

    // ============================================================
    // GET / SET DATA
    // ============================================================
    private string GetDailyRewardPrev() {
        if (ObscuredPrefs.HasKey("DailyReward_Prev")) {
            return ObscuredPrefs.GetString("DailyReward_Prev");
        }
        else {
            return string.Empty;
        }
    }

    private void SetDailyRewardPrev(string val) {
        ObscuredPrefs.SetString("DailyReward_Prev", val);
    }

    private string GetFirstCheckDate() {
        if (ObscuredPrefs.HasKey("DailyReward_FirstTime")) {
            return ObscuredPrefs.GetString("DailyReward_FirstTime");
        }
        else {
            return string.Empty;
        }
    }

    private void SetFirstCheckDate(string val) {
        ObscuredPrefs.SetString("DailyReward_FirstTime", val);
    }

    // ================================================
    // UNITY FUNCTIONS
    // ================================================
    public virtual void Start()
    {
        InitializeDailyReward();

        if (!Player.HaveGameSave()) {
            gameObject.SetActive(false);
            return;
        }

        if (firstCheckDateNotShow) {
            gameObject.SetActive(false);
            return;
        }

        if (rewardInfoText) {
            if (HaveDailyReward()) {
                rewardInfoText.text = Trl.Get("tMMDailyReward");
            }
            else {
                // At 21:25 the countdown is 2 h 35 min. Minutes are padded to two digits ("05");
                // hours are not.
                System.TimeSpan timeLeft = minAllowedDate - System.DateTime.Now;
                rewardInfoText.text = Trl.GetFormat("tDailyRewardTimeLeftFormat", 
                    timeLeft.Hours.ToString(), 
                    timeLeft.Minutes >= 10 ? timeLeft.Minutes.ToString() : "0" + timeLeft.Minutes);
            }
        }
    }

    public virtual void OnClickDailyReward()
    {
        if (!HaveDailyReward()) return;
        SetDailyRewardCurrent();
        // The claim is stored before the scene loads, so returning to this screen shows no reward.
        LoadingLevel.LoadLevel("DailyReward", false);
    }
}
