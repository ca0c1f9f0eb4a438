/*
 * In Awake, passes usePlayerUpgrade to SetUsePlayerUpgrade on Units up to three levels below this
 * object.
 */
using UnityEngine;

public class SetupUsePlayerUpgrade : MonoBehaviour
{
		public bool usePlayerUpgrade = true;

		public virtual void Awake ()
		{	
				this.SetuUsePlayerUpgrade ();
		}

		void SetuUsePlayerUpgrade ()
		{
				// A child holding a Unit is not searched further; only children without one are
				// descended into, down to great-grandchildren.
				foreach (Transform t in transform) {
						if (t.GetComponent (typeof(Unit))) {
								((Unit)t.GetComponent (typeof(Unit))).SetUsePlayerUpgrade (usePlayerUpgrade);
						} else {
								foreach (Transform t2 in t) {
										if (t2.GetComponent (typeof(Unit))) {
												((Unit)t2.GetComponent (typeof(Unit))).SetUsePlayerUpgrade (usePlayerUpgrade);
										} else {
												foreach (Transform t3 in t2) {
														if (t3.GetComponent (typeof(Unit))) {
																((Unit)t3.GetComponent (typeof(Unit))).SetUsePlayerUpgrade (usePlayerUpgrade);
														}
												}
										}
								}
						}
				}
		}
}
