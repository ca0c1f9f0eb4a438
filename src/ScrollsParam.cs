using UnityEngine;

/// <summary>
/// Lazily created holder for all ScrollParam children, shared across scene loads.
/// </summary>
[System.Serializable]
public class ScrollsParam : MonoBehaviour
{
		#region local members
		ScrollParam[] s;
		#endregion

		#region static
		private static ScrollsParam instance;

		/// <summary>
		/// Linear search; returns null for an id with no child.
		/// </summary>
		public static ScrollParam Get (eScroll id)
		{
				if (!instance)
						Init ();

				foreach (ScrollParam p in instance.s) {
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
				// Blocks creating a second instance once destroyed is set.
				if (IsDestroyed ()) {
						Debug.LogError ("ScrollsParam.Init called after destroyed");
						return;
				}
				GameObject obj = GameObject.Instantiate (Resources.Load ("_PARAMETERS/ScrollsParam")as GameObject)as GameObject;

				// DontDestroyOnLoad is only applied while playing.
				if (Application.isPlaying)
						GameObject.DontDestroyOnLoad (obj);
				instance = (ScrollsParam)obj.GetComponent (typeof(ScrollsParam));

				instance.InitLocal ();
		}

		void InitLocal ()
		{
				int count = 0;

				// First pass counts children with ScrollParam to size the array; the second fills
				// it in the same order.
				foreach (Transform t in transform) {
						if (t.GetComponent (typeof(ScrollParam)))
								count++;
				}
				if (count == 0)
						Debug.LogError ("Missing ScrollParam children in ScrollsParam object");

				s = new ScrollParam[count];
				count = 0;
				foreach (Transform t in transform) {
						ScrollParam ss = (ScrollParam)t.GetComponent (typeof(ScrollParam));
						if (ss) {
								s [count] = ss;
								count++;
						}


				}
		}
		#endregion
}
