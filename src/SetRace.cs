/*
 * Click stores the inspector race as the player's current race.
 */
using UnityEngine;

public class SetRace : MonoBehaviour
{
		public eRace race;

		public virtual void Click ()
		{
				Player.SetCurrentRace (this.race);
		}
}
