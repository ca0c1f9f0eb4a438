/*
 * Settings panel that shows the newsletter option to logged-in users, deletes the save after two
 * confirmations, and opens Unity's data privacy page. A fetched privacy URL is opened right away.
 * The opt-out status is then fetched on the next Update through a flag.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

[Serializable]
public class UI_Settings : MonoBehaviour
{
    public CloudSave_Checkbox newsletterCheckbox;
    public GameObject newsletterInfo;
    private bool clickedManageUnityPrivacy;
    private bool fetchPrivacyStatus;

    /// <summary>
    /// Adapts an Action&lt;bool&gt; to the Boo callable that MessageBox.Show accepts. The first
    /// argument is cast to bool, the confirmation answer.
    /// </summary>
    private class ConfirmCallback : Boo.Lang.ICallable
    {
        private readonly Action<bool> action;

        public ConfirmCallback(Action<bool> action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action((bool) args[0]);
            return null;
        }
    }

    public new virtual void OnEnable()
    {
        clickedManageUnityPrivacy = false;

        // The newsletter checkbox and its info are shown only for a logged-in cloud session.
        if (CloudSave_UserSession.IsLoggedIn())
        {
            newsletterCheckbox.gameObject.SetActive(true);
            newsletterCheckbox.isChecked = CloudSave_UserSession.newsletter_agree;
            newsletterInfo.SetActive(true);
        }
        else
        {
            newsletterCheckbox.gameObject.SetActive(false);
            newsletterInfo.SetActive(false);
        }
    }

    public new virtual void Update()
    {
        if (fetchPrivacyStatus)
        {
            // The flag is cleared before fetching, so each opened privacy URL triggers one status
            // fetch.
            fetchPrivacyStatus = false;
            DataPrivacy.FetchOptOutStatus(OnUnityPrivaceOptOutResult);
        }
    }

    public virtual void OnChangedSignToNewsletterCheckbox(bool signed)
    {
        // Stores the choice in the session and sends it to the server.
        CloudSave_UserSession.newsletter_agree = signed;
        MultiplayerWWW.SetNewsletterSetting(signed);
    }

    public virtual void OnDeleteSave()
    {
        MessageBox.Show(Trl.Get("tDeleteSaveWarningInfo1"), true, false, new ConfirmCallback(OnDeleteSaveConfirm1));
    }

    public virtual void OnDeleteSaveConfirm1(bool yes)
    {
        if (yes)
            MessageBox.Show(Trl.Get("tDeleteSaveWarningInfo2"), true, true, new ConfirmCallback(OnDeleteSaveConfirm2));
    }

    public virtual void OnDeleteSaveConfirm2(bool yes)
    {
        if (yes)
        {
            // The scene load is only requested here and takes effect after this frame, so the save
            // is cleared before the main menu appears.
            SceneManager.LoadScene(LoadingLevel.levelMainMenu);
            Player.ClearSave(true);
        }
    }

    public virtual void OnManageUnityPrivacy()
    {
        DataPrivacy.FetchPrivacyUrl(OnUnityPrivacyURLReceived, OnUnityPrivacyFailure);
    }

    public virtual void OnUnityPrivacyFailure(string reason)
    {
        Debug.Log("OnUnityPrivacyFailure " + reason);
    }

    public virtual void OnUnityPrivacyURLReceived(string url)
    {
        Debug.Log("OnUnityPrivacyURLReceived " + url);
        OpenUrl.Open(url);
        // Defers the opt-out status fetch to the next Update.
        fetchPrivacyStatus = true;
    }

    public virtual void OnUnityPrivaceOptOutResult(bool ret)
    {
        Debug.Log("OnUnityPrivaceOptOutResult " + ret);
    }
}
