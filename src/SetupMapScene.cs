/*
 * On Start, sends the map scene name for race, or for the current race when race is num, to
 * SetSceneToLoad.
 */
using UnityEngine;

public class SetupMapScene : MonoBehaviour
{
		[Tooltip ("race=num -> currentRace")]
		public eRace race = eRace.num;

		public virtual void Start ()
		{
				gameObject.SendMessage ("SetSceneToLoad", Player.GetMapSceneName (race == eRace.num ? (eRace)Player.currentRace : race));
		}
}
