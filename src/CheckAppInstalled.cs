/*
 * Asks the Android package manager, through Unity's current activity, for a launch intent for
 * bundleID; a non-null intent counts as installed. The result goes to resultCallback during Start,
 * and the object then destroys itself, so the callback must be set before the first frame.
 */
using UnityEngine;

[System.Serializable]
public class CheckAppInstalled : MonoBehaviour
{
    public string bundleID = "";
    public string customParam = "";
    [System.NonSerialized]
    [HideInInspector]
    public bool isInstalled = false;

    [System.NonSerialized]
    [HideInInspector]
    public System.Action<CheckAppInstalled> resultCallback;

    public virtual void Start()
    {
        isInstalled = false;
        AndroidJavaObject launchIntent = null;
        // Any exception leaves launchIntent null, so the app is reported as not installed.
        try {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = cls.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage",bundleID);
        } catch (System.Exception) {
        }
        if (launchIntent != null) isInstalled = true;
        if (resultCallback != null) resultCallback(this);
        Destroy(gameObject);
    }

}
