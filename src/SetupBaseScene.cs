/*
 * On Start, passes the base or map scene name and its race index to the SetSceneToLoad and
 * SetRaceToSwitch handlers on this object, using Player.currentRace when race is num.
 */
using UnityEngine;

public class SetupBaseScene : MonoBehaviour
{
		[Tooltip ("race=num -> currentRace")]
		public eRace race = eRace.num;
		public bool fromMap = false;

		public virtual void Start ()
		{
				gameObject.SendMessage ("SetSceneToLoad", Player.GetLoadBaseOrMapSceneName (race == eRace.num ? (eRace)Player.currentRace : race, fromMap));
				int newRaceIndex = (int)Player.GetLoadBaseOrMapSceneRace (race == eRace.num ? (eRace)Player.currentRace : race, fromMap);
				gameObject.SendMessage ("SetRaceToSwitch", newRaceIndex);
		}
}
