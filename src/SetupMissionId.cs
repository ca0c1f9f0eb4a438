/*
 * In Awake, stamps missionID onto every Unit among this object's children and, under children
 * without a Unit, onto Units among the grandchildren.
 */
using UnityEngine;

public class SetupMissionId : MonoBehaviour
{
		public int missionID = -1;

		public virtual void Awake ()
		{
				this.SetMissionID ();
		}

		public virtual void SetMissionID ()
		{
				// The default -1 is accepted; 0 or above only logs an error and sets nothing.
				if (missionID > -1)
						Debug.LogError ("MissionID must be negative in order to create a group.");
				else {
						foreach (Transform t in transform) {
								if (t.GetComponent (typeof(Unit))) {
										((Unit)t.GetComponent (typeof(Unit))).missionID = missionID;
								} else {
										foreach (Transform t2 in t) {
												if (t2.GetComponent (typeof(Unit))) {
														((Unit)t2.GetComponent (typeof(Unit))).missionID = missionID;
												}
										}
								}
				
						}
				}
		}
}
