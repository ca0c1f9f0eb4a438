using UnityEngine;

/** The interface layer's options: checks (on/off) and sliders (0..1), kept in PlayerPrefs under
 *  their numbers and written to disk by Save(). scale is the interface scale.
 */
public static class MUI_data {
	public static float scale = 1f;

	// Values before the player has set them, indexed by eCheck / eSlider.
	public static readonly bool[] defaultChecks = { true, true, true, true, true, true, false, false, false, false, false, false };
	public static readonly float[] defaultSliders = { 1f, 0f, 0f, 0f };

	static string CheckKey(int index){ return "MUI_check" + index; }
	static string SliderKey(int index){ return "MUI_slider" + index; }

	public static bool Get(eCheck check){
		int i = (int)check;
		return PlayerPrefs.GetInt(CheckKey(i), i < defaultChecks.Length && defaultChecks[i] ? 1 : 0) != 0;
	}

	public static void Set(int index, bool value){
		PlayerPrefs.SetInt(CheckKey(index), value ? 1 : 0);
	}

	public static float GetFloat(eSlider slider){
		int i = (int)slider;
		return PlayerPrefs.GetFloat(SliderKey(i), i < defaultSliders.Length ? defaultSliders[i] : 0f);
	}

	public static void SetFloat(eSlider slider, float value){
		PlayerPrefs.SetFloat(SliderKey((int)slider), value);
	}

	public static void Save(){
		PlayerPrefs.Save();
	}
}
