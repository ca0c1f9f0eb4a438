/*
 * Renders a camera into a screen-sized render texture and shows it on a full-screen quad through a
 * color style material loaded from Resources. The texture is rebuilt whenever the style settings
 * or screen size change. Awake publishes the component as a static instance, and OnEnable and
 * Update call UpdateTexture. The chosen resolution scale is shared with MUI_Input through
 * camera2ResolutionMul.
 */
#pragma warning disable 618

using System;
using UnityEngine;

[Serializable]
public class ColorSetup : MonoBehaviour {

	public GameObject quad;
	public Camera cam;

	/// <summary>
	/// Scale of the render texture against the screen. It is -1 until UpdateTexture first runs,
	/// then between 0.4 and 1.
	/// </summary>
	float resolution=-1;
	RenderTexture renderTexture;

	bool updateTexture;

	Light mapLight;

	public virtual void Awake(){
		instance = this;
	}

	public virtual void OnEnable () {
		UpdateTexture ();
	}

	string currentMaterialName=string.Empty;
	int currentSettingsChecksum;


	[NonSerialized]
	public static ColorSetup instance;
	[NonSerialized]
	public static string noneSetupMaterial = "[none]";
	[NonSerialized]
	public static string[] colorSetupMaterials = new string[] {noneSetupMaterial, "COLOR_STYLE_1", "COLOR_STYLE_2", "COLOR_STYLE_3", "COLOR_STYLE_4", "COLOR_STYLE_5", "COLOR_STYLE_6", "COLOR_STYLE_7", "COLOR_STYLE_8", "COLOR_STYLE_9", "COLOR_STYLE_10", "COLOR_STYLE_11", "COLOR_STYLE_12", "COLOR_STYLE_13", "COLOR_STYLE_14", "COLOR_STYLE_15"};

	/// <summary>
	/// Adds flag and screen-size terms so that a change in any of them changes the sum. For
	/// example, both flags on at 1920x1080 gives 3000 + 1920000 + 10800000 = 12723000.
	/// </summary>
	public virtual int GetChangedSettingsChecksum(){
		int checksum = 0;
		checksum += MUI_data.Get(eCheck.ColorSetup) ? 1000 : 0;
		checksum += MUI_data.Get(eCheck.ColorSetupSkipLowResolution) ? 2000 : 0;
		checksum += Screen.width * 1000 + Screen.height * 10000;
		return checksum;
	}

	public virtual void Update(){

		// Compares against the value stored by UpdateTexture. updateTexture also stays set while
		// Map.instance is missing, so the rebuild is retried every frame.
		if(currentSettingsChecksum!=GetChangedSettingsChecksum()) updateTexture=true;

		if(updateTexture){
			updateTexture=false;
			UpdateTexture();
		}
	
		if(CameraMove.t && Map.instance && mapLight && quad && quad.activeSelf) {
			Vector3 forward = mapLight.transform.forward;
		}
	}


	public virtual bool UpdateTexture(){

		if(!Map.instance) {
			updateTexture=true;
			return false;
		}

 		if(!mapLight) mapLight=(Light)Map.instance.GetComponentInChildren(typeof(Light));
		currentMaterialName=Map.instance.colorSetupMaterial;
		currentSettingsChecksum=GetChangedSettingsChecksum();

		string colorSetupMaterialName = colorSetupMaterials[0];
		// Matches the map's style name ignoring case. An unmatched name falls back to "[none]",
		// which turns the effect off.
		for(int i=0;i<colorSetupMaterials.Length;i++) if (string.Equals(Map.instance.colorSetupMaterial,colorSetupMaterials[i],StringComparison.OrdinalIgnoreCase)) {colorSetupMaterialName=colorSetupMaterials[i];break;}

		bool res1080Up = MUI_data.Get(eCheck.ColorSetupSkipLowResolution);
		// Downscales only when the skip flag is on, the height is above 768 and the dpi is known.
		// For example, 400 dpi gives 300/400 = 0.75, and 200 dpi gives 1.5, which is clamped to 1.
		if(!res1080Up) resolution=1;
		else if(MUI_Screen.height<=768 || Screen.dpi==0 ) resolution=1;
		else resolution=Mathf.Clamp(300f/Screen.dpi,0.5f,1);

		bool active = MUI_data.Get(eCheck.ColorSetup);
		if(colorSetupMaterialName==string.Empty || string.Equals(colorSetupMaterialName,noneSetupMaterial,StringComparison.OrdinalIgnoreCase)) active=false;



		// When the effect is off but a downscale is wanted, this config value forces the "none"
		// material so the texture still does the scaling.
		if(!active && resolution<1f && GameConfig.GetConfigValueAsInt("ColorSetupUseNoneTextureForScaling")!=0) {
			active=true;
			colorSetupMaterialName="none";
		}

		RenderTexture newRT=null;
		if(active){

			Material mat = Resources.Load("COLOR_STYLE/"+colorSetupMaterialName) as Material;

			if(renderTexture){
				renderTexture.Release();
				Destroy(renderTexture);
				renderTexture=null;
			}

			float resMul=resolution;
			newRT = new RenderTexture( (int)(MUI_Screen.width*resMul), (int)(MUI_Screen.height*resMul), 24);
			// The retry derives the scale from the height instead. For example, a height of 1440
			// gives 768/1440 ≈ 0.53.
			if( newRT == null ) {
				resolution = Mathf.Clamp(768f/MUI_Screen.height,0.4f,1);
				resMul=resolution;
				newRT = new RenderTexture( (int)(MUI_Screen.width*resMul), (int)(MUI_Screen.height*resMul), 24);
			}

			if(newRT!=null){
				renderTexture=newRT;
				renderTexture.filterMode=FilterMode.Bilinear;
				mat.SetTexture("_MainTex", renderTexture);
				cam.targetTexture=renderTexture;
				cam.clearFlags=CameraClearFlags.SolidColor;

				quad.SetActive(true);
				Renderer r = quad.GetComponent<Renderer>();
				r.material = mat;
				r.material.SetFloat("_gain",3);
				// Keeps the quad 10 units high and stretches it to the screen aspect, so 1920x1080
				// gives a width of about 17.78.
				quad.transform.localScale=new Vector3(10f*MUI_Screen.width/MUI_Screen.height,10,quad.transform.localScale.z);
			}

		}
		// Reached when the effect is inactive. The camera then draws directly to the screen, the
		// texture is freed and the scale resets to 1.
		if(newRT==null) {
			cam.targetTexture=null;
			cam.clearFlags=CameraClearFlags.Depth;
			quad.SetActive(false);
			if(renderTexture){
				renderTexture.Release();
				Destroy(renderTexture);
				renderTexture=null;
			}
			resolution=1;
		}
		MUI_Input.camera2ResolutionMul=resolution;
		return true;
	}

	/// <summary>
	/// Reports the scaled size only when downscaled. For example, 1920x1080 at 0.75 gives "1440x810
	/// x0.75 ON".
	/// </summary>
	public virtual string GetResolutionText(){
		int width = MUI_Screen.width;
		int height = MUI_Screen.height;
		if(resolution<1) {
			float m=resolution;
			width=(int)(width*m);
			height=(int)(height*m);
		}
		return width + "x" + height + " x" + resolution.ToString("0.00") + (!quad.activeSelf ? " OFF" : " ON");
	}

}
