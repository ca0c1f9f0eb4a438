/*
 * In Awake, sets the party and a matching hex material on Units up to three levels under this
 * object, descending only through children that have no Unit.
 */
using UnityEngine;

public class SetupUnits : MonoBehaviour
{
		public eParty setParty = eParty.enemy;
		/// <summary>
		/// Shared by all instances, so Init loads the materials once and later calls return at
		/// once.
		/// </summary>
		public static Material[] mat;

		public virtual void Awake ()
		{
				this.SetParty ();
		}

		public virtual void Init ()
		{
				if (mat != null)
						return;
				// Indexed by the party's int value: player, enemy, neutral, friend and rage, then
				// creature unprovoked, creature aggressive and delayed in slots 6 to 8; slot 5
				// holds null.
				mat = new Material[9];
				mat [0] = Resources.Load ("Party/hexPlayer") as Material;
				mat [1] = Resources.Load ("Party/hexEnemy") as Material;
				mat [2] = Resources.Load ("Party/hexNeutral") as Material;
				mat [3] = Resources.Load ("Party/hexFriend") as Material;
				mat [4] = Resources.Load ("Party/hexRage") as Material;
				mat [5] = null;
				mat [6] = Resources.Load ("Party/hexCreatureUnprovoked") as Material;
				mat [7] = Resources.Load ("Party/hexCreatureAggressive") as Material;
				mat [8] = Resources.Load ("Party/hexDelayed") as Material;
		}

		public virtual void SetParty ()
		{
				Init ();
				foreach (Transform t in transform) {
						if (t.GetComponent (typeof(Unit))) {
								((Unit)t.GetComponent (typeof(Unit))).party = this.setParty;
								t.GetComponent<Renderer> ().material = mat [(int)this.setParty];
						} else {
								foreach (Transform t2 in t) {
										if (t2.GetComponent (typeof(Unit))) {
												((Unit)t2.GetComponent (typeof(Unit))).party = this.setParty;
												t2.GetComponent<Renderer> ().material = mat [(int)this.setParty];
										} else {
												foreach (Transform t3 in t2) {
														if (t3.GetComponent (typeof(Unit))) {
																((Unit)t3.GetComponent (typeof(Unit))).party = this.setParty;
																t3.GetComponent<Renderer> ().material = mat [(int)this.setParty];
														}
												}
										}
								}
						}
				}
		}
}
