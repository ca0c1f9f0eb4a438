/*
 * On first use, loads one prefab whose children carry ScrollParam components and then serves
 * lookups by scroll id: Get calls Init, which instantiates the prefab and lets InitLocal collect
 * those children.
 */
using UnityEngine;

[System.Serializable]
public class ScrollsParam : MonoBehaviour
{
		#region local members
		ScrollParam[] scrollParams;
		#endregion

		#region static
		private static ScrollsParam instance;

		public static ScrollParam Get (eScroll id)
		{
				if (!instance)
						Init ();

				// Linear search that returns the first match, or null for an id with no
				// ScrollParam child.
				foreach (ScrollParam p in instance.scrollParams) {
						if (p.id == id) {
								return p;
						}
				}
				return null;
		}
    	#endregion
		#region monobehaviour

		public virtual void  OnDestroy ()
		{
		}

		private static bool destroyed;

		public static bool IsDestroyed ()
		{
				return destroyed;
		}

		public static void Init ()
		{
				if (instance)
						return;
				if (IsDestroyed ()) {
						Debug.LogError ("ScrollsParam.Init called after destroyed");
						return;
				}
				GameObject paramsObject = GameObject.Instantiate (Resources.Load ("_PARAMETERS/ScrollsParam")as GameObject)as GameObject;

				// DontDestroyOnLoad works only in play mode, so the call is skipped in the editor.
				if (Application.isPlaying)
						GameObject.DontDestroyOnLoad (paramsObject);
				instance = (ScrollsParam)paramsObject.GetComponent (typeof(ScrollsParam));

				instance.InitLocal ();
		}

		void InitLocal ()
		{
				int count = 0;

				// Counting first sizes the array exactly; only direct children are scanned.
				foreach (Transform t in transform) {
						if (t.GetComponent (typeof(ScrollParam)))
								count++;
				}
				if (count == 0)
						Debug.LogError ("Missing ScrollParam children in ScrollsParam object");

				scrollParams = new ScrollParam[count];
				count = 0;
				foreach (Transform t in transform) {
						ScrollParam param = (ScrollParam)t.GetComponent (typeof(ScrollParam));
						if (param) {
								scrollParams [count] = param;
								count++;
						}


				}
		}
		#endregion
}
