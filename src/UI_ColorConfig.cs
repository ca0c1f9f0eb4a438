/*
 * Edits the current race's flag, made of three colors and a texture. Each color is picked by a
 * slider along the middle row of colorTexture, and the texture comes from a paged grid of buttons.
 * OnEnable loads the saved setup and moves the sliders to the nearest texture positions. Update
 * then recolors the preview when a slider changes, and Accept saves the result for the race and
 * refreshes the team colors.
 */
using UnityEngine;

[System.Serializable]
public class UI_ColorConfig : MonoBehaviour{

	public Texture2D colorTexture;
	public GameObject textureButton;
	public GameObject buttonNext;
	public GameObject buttonPrev;
	public Renderer flag;
	Renderer[] flags;
	Color color1;
	Color color2;
	Color color3;
	int textureNum;
	int firstFlagIndex;
	static int flagsPerPage = 10;
	static int flagsInRow = 5;
	/// <summary>
	/// These hold the last slider values that were applied, and Update compares the sliders against
	/// them to detect a change.
	/// </summary>
	float slider1;
	float slider2;
	float slider3;


	public void Awake (){
		CreateButtons();
	}

	public void OnEnable (){
		Debug.Log("Race: " + Player.currentRace);
		FlagSetup flagSetup = TeamColorManager.GetColors(Player.currentRace);
		color1 = flagSetup.color1;
		color2 = flagSetup.color2;
		color3 = flagSetup.color3;
		textureNum = flagSetup.textureNum;
		UpdateFlag();
		MUI_data.SetFloat( eSlider.Red, FindColorOnTexture(color1));
		MUI_data.SetFloat(eSlider.Green, FindColorOnTexture(color2));
		MUI_data.SetFloat(eSlider.Blue, FindColorOnTexture(color3));

	}

	public void UpdateFlag (){
		flag.material.SetColor("_Color1", color1);
		flag.material.SetColor("_Color2", color2);
		flag.material.SetColor("_Color3", color3);
		flag.material.SetTexture("_MainTex", TeamColorManager.GetTexture(textureNum));
	}

	public void ChooseTexture ( int i  ){
		textureNum = i;
		UpdateFlag();
	}

	public void Update (){
		if(MUI_data.GetFloat(eSlider.Red) != slider1)
			UpdateColor(0, MUI_data.GetFloat(eSlider.Red));
		if(MUI_data.GetFloat(eSlider.Green) != slider2)
			UpdateColor(1, MUI_data.GetFloat(eSlider.Green));
		if(MUI_data.GetFloat(eSlider.Blue) != slider3)
			UpdateColor(2, MUI_data.GetFloat(eSlider.Blue));
	}

	public void UpdateColor ( int type ,  float val  ){
		if(type == 0){
			color1 = GetColorFromTexture(val);
			slider1 = val;
		}
		if(type == 1){
			color2 = GetColorFromTexture(val);
			slider2 = val;
		}
		if(type == 2){
			color3 = GetColorFromTexture(val);
			slider3 = val;
		}
		UpdateFlag();
	}
		
	
	public Color GetColorFromTexture ( float val  ){
		// Maps 0..1 to a column, clamped so that 1 stays in range: with a width of 256, a value of
		// 0.5 gives column 128 and 1 gives 255 instead of 256.
		return colorTexture.GetPixel(Mathf.Min((int)(val * colorTexture.width), colorTexture.width - 1), colorTexture.height / 2);
	}

	public float FindColorOnTexture ( Color c  ){
		int bestIndex = 0;
		float minDist = 10000000f;
		// Scans the middle row for the smallest squared RGBA distance, and ties keep the leftmost
		// pixel. The column is returned as a fraction, so column 128 of 256 gives 0.5, which
		// GetColorFromTexture maps back to column 128.
		for(int i = 0; i < colorTexture.width; i++){
			Color c2 = colorTexture.GetPixel(i, colorTexture.height / 2);
			Vector4 v = c2 - c;
			float dist = v.sqrMagnitude;
			if(dist < minDist){
				bestIndex = i;
				minDist = dist;
			}
		}
		return ((float)bestIndex * 1f / colorTexture.width);
	}

	public void CreateButtons (){
		if(flags == null){
			float scale = textureButton.transform.localScale.x;
			textureButton.SetActive(true);
			flags = new Renderer[flagsPerPage];
			for(int i = 0; i < flagsPerPage; i++){
				// Slots form rows of flagsInRow and are spaced by the template's x scale, so slot
				// 7 sits 2 steps along x and 1 step along y.
				GameObject newButton = Instantiate(textureButton , textureButton.transform.position + new Vector3((i % flagsInRow) * scale , (i / flagsInRow) * scale ,  0), textureButton.transform.rotation );
				newButton.transform.parent = transform;
				flags[i] = newButton.GetComponent<Renderer>();
			}
			textureButton.SetActive(false);
		}
				
		for(int i = 0; i < flagsPerPage; i++){
			// Slots past the last texture are hidden: with 23 textures and firstFlagIndex 20,
			// slots 0 to 2 show textures 20 to 22 and the rest are hidden.
			if(firstFlagIndex + i >= TeamColorManager.GetMaxTextureNum()){
				flags[i].gameObject.SetActive(false);
				continue;
			}
			flags[i].gameObject.SetActive(true);
			flags[i].material.SetTexture("_MainTex", TeamColorManager.GetTexture(firstFlagIndex + i));
			flags[i].gameObject.SendMessage("MUI_SetParam", firstFlagIndex + i);
		}
		// Prev is enabled on any page after the first, and next only while textures remain beyond
		// this page.
		buttonPrev.SendMessage("SetEnabled", firstFlagIndex > 0);
		buttonNext.SendMessage("SetEnabled", firstFlagIndex + flagsPerPage < TeamColorManager.GetMaxTextureNum());
	}

	public void OnScrollFlagsNext (){
		firstFlagIndex += flagsPerPage;
		CreateButtons();
	}

	public void OnScrollFlagsPrev (){
		firstFlagIndex = Mathf.Max(firstFlagIndex - flagsPerPage, 0);
		CreateButtons();
	}

	public void Accept (){
		Debug.Log("Race: " + Player.currentRace);
		TeamColorManager.ChangeColor(Player.currentRace, color1, color2, color3, textureNum);
		Player.SaveToDisk();

		TeamColors.UpdateColors();
	}
}
