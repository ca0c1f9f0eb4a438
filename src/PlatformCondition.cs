/*
 * On Awake, decides whether its GameObject should exist on the current build from the Platform
 * flags. Each showIf toggle covers one platform or store combination. The object stays active if
 * any enabled toggle matches. Otherwise it is deactivated and, when destroyIfNotShow is set, also
 * destroyed.
 */
using UnityEngine;

[System.Serializable()]
public class PlatformCondition : MonoBehaviour
{
	public bool showIfGoogle = true;
	public bool showIfAmazonUnderground = true;
	public bool showIfAmazonAppstore = true;
	public bool showIfAndroidCafeBazaar = true;
	public bool showIfAndroidOnet = true;
	public bool showIfWindowsPhone = true;
	public bool showIfWindowsStore = true;
	public bool showIfWindowsSteam = true;
	public bool showIfWindowsFacebook = true;
	public bool showIfWindowsOther = true;
	public bool showIfIOS = true;
	public bool showIfMacOsAppStore = true;
	public bool showIfMacOsSteam = true;
	public bool showIfLinuxSteam = true;
	public bool showIfWebGLOnet = true;
	public bool showIfWebGLFacebook = true;
	public bool destroyIfNotShow;

	public virtual void  Awake()
	{
		// Starts false, so with every toggle cleared the object is hidden on all platforms.
		var show = false;

		if(showIfGoogle && Platform.google)
			show = true;
		if(showIfAmazonUnderground && Platform.amazonUnderground)
			show = true;
		if(showIfAmazonAppstore && Platform.amazonAppstore)
			show = true;
		if(showIfAndroidCafeBazaar && Platform.cafeBazaar)
			show = true;
		if(showIfWindowsPhone && Platform.winPhone)
			show = true;
		if(showIfWindowsStore && Platform.winStore)
			show = true;
		if(showIfWindowsSteam && Platform.winStandalone && Platform.steam)
			show = true;
		// A Windows standalone build that is neither Steam nor Facebook falls under "other".
		if(showIfWindowsOther && Platform.winStandalone && !Platform.steam && !Platform.facebook)
			show = true;
		if(showIfIOS && Platform.iOS)
			show = true;
		// A macOS standalone build without Steam or Facebook is taken as the App Store build.
		if(showIfMacOsAppStore && Platform.macOsStandalone && !Platform.steam && !Platform.facebook)
			show = true;
		if(showIfMacOsSteam && Platform.macOsStandalone && Platform.steam)
			show = true;
		if(showIfLinuxSteam && Platform.linuxStandalone && Platform.steam)
			show = true;

		if(showIfAndroidOnet && Platform.android && Platform.onet)
			show = true;
		if(showIfWebGLOnet && Platform.webGL && Platform.onet)
			show = true;

		if(showIfWindowsFacebook && Platform.winStandalone && Platform.facebook)
			show = true;
		if(showIfWebGLFacebook && Platform.webGL && Platform.facebook)
			show = true;
			
			// showIfWebGLFacebook also shows the object on WebGL builds that are neither Facebook
			// nor Onet.
			if(showIfWebGLFacebook && Platform.webGL && !Platform.facebook && !Platform.onet)
				show = true;

		gameObject.SetActive(show);

		// activeSelf reflects the SetActive call just made, so only hidden objects are destroyed.
		if(!gameObject.activeSelf && destroyIfNotShow)
			Destroy(gameObject);
	}
}
