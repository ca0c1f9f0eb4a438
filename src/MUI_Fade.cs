using UnityEngine;

/** The screen fade: a scene starts dark and clears in fadeInTime; Out darkens it over the given
 *  seconds (before a scene load), with the text set by SetText over it. The overlay is a
 *  full-screen renderer whose colour alpha follows the fade.
 */
[System.Serializable]
public class MUI_Fade : MonoBehaviour {
	public Renderer overlay;
	public TextMesh text;
	public float fadeInTime = 0.5f;

	static MUI_Fade instance;
	static float fadeStart, fadeEnd, fromAlpha, toAlpha;

	public virtual void Awake(){
		instance = this;
		if(text) text.text = string.Empty;
	}

	public virtual void OnDestroy(){
		if(instance == this) instance = null;
	}

	public virtual void Start(){
		Fade(1f, 0f, fadeInTime);
	}

	public virtual void Update(){
		Apply();
	}

	public static bool IsFading(){
		return Time.time >= fadeStart && Time.time < fadeEnd;
	}

	public static void Out(float seconds){
		Fade(Alpha(), 1f, seconds);
	}

	public static void SetText(string t){
		if(instance && instance.text) instance.text.text = t;
	}

	static void Fade(float from, float to, float seconds){
		fromAlpha = from;
		toAlpha = to;
		fadeStart = Time.time;
		fadeEnd = Time.time + seconds;
		if(instance) instance.Apply();
	}

	static float Alpha(){
		if(!IsFading()) return toAlpha;
		return Mathf.Lerp(fromAlpha, toAlpha, (Time.time - fadeStart) / (fadeEnd - fadeStart));
	}

	void Apply(){
		if(!overlay) return;
		float a = Alpha();
		overlay.enabled = a > 0f;
		Color c = overlay.material.color;
		c.a = a;
		overlay.material.color = c;
	}
}
