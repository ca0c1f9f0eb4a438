using UnityEngine;

/** The interface's screen size in pixels. */
public static class MUI_Screen {
	public static int width { get { return Screen.width; } }
	public static int height { get { return Screen.height; } }
}
