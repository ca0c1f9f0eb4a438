using UnityEngine;

/** The interface layer's pointer. A scene holds one, on the interface camera's object. Each frame
 *  it reads the left button and asks the engine what the pointer hits: an object on a layer added
 *  with AddLayer is in the world (hitObject, hitObjectUp), anything else hit is interface
 *  (MUIObject), which gets "Down" on the press and "Click" on a release over it without a drag.
 *  The state stays until its next Update, so every script sees each press and release once.
 */
[System.Serializable]
public class MUI_Input : MonoBehaviour {
	public Camera cam;//interface camera
	public float dragDistance = 10f;//pixels the pointer moves while held before it counts as a drag

	public static GameObject hitObject;//world object under the press, on the press frame
	public static GameObject hitObjectUp;//world object under the release, on the release frame (press not on interface)
	public static GameObject MUIObject;//interface object under the press, until the frame after release
	public static bool bUp;//released this frame
	public static bool drag;//moved while held, until the frame after release
	public static float camera2ResolutionMul = 1f;//world camera resolution / screen (ColorSetup)

	static MUI_Input instance;
	static int worldLayers;
	static bool clickDown;
	static bool released;
	static bool pressedInterface;
	static Vector3 downPosition;

	public virtual void Awake(){
		instance = this;
		if(!cam) cam = GetComponent<Camera>();
		if(!cam) cam = gameObject.AddComponent<Camera>();
		worldLayers = 0;
		hitObject = null;
		hitObjectUp = null;
		MUIObject = null;
		bUp = false;
		drag = false;
		clickDown = false;
		released = false;
		pressedInterface = false;
	}

	public virtual void OnDestroy(){
		if(instance == this) instance = null;
	}

	public static void AddLayer(string layerName){
		worldLayers |= 1 << LayerMask.NameToLayer(layerName);
	}

	public static Camera GetCamera(){
		return instance ? instance.cam : null;
	}

	public static bool WasNowClickDown(){
		return clickDown;
	}

	GameObject HitInterface(){
		return Hit(cam, Input.mousePosition, ~worldLayers);
	}

	GameObject HitWorld(){
		Camera worldCam = Camera.main ? Camera.main : cam;
		return Hit(worldCam, Input.mousePosition * camera2ResolutionMul, worldLayers);
	}

	static GameObject Hit(Camera c, Vector3 screenPos, int layers){
		RaycastHit hit;
		if(c && Physics.Raycast(c.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, layers))
			return hit.transform.gameObject;
		return null;
	}

	public virtual void Update(){
		hitObject = null;
		hitObjectUp = null;
		bUp = false;
		clickDown = false;
		if(released){
			released = false;
			drag = false;
			MUIObject = null;
		}

		if(Input.GetMouseButtonDown(0)){
			clickDown = true;
			downPosition = Input.mousePosition;
			MUIObject = HitInterface();
			pressedInterface = MUIObject;
			if(pressedInterface) MUIObject.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
			else hitObject = HitWorld();
		}
		else if(Input.GetMouseButton(0)){
			if((Input.mousePosition - downPosition).magnitude > dragDistance) drag = true;
		}
		else if(Input.GetMouseButtonUp(0)){
			bUp = true;
			released = true;
			GameObject up = HitInterface();
			if(pressedInterface){
				// A click needs press and release on the same interface object and no drag between.
				if(!drag && MUIObject && up == MUIObject) MUIObject.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
			}
			else if(!up) hitObjectUp = HitWorld();
		}
	}
}
