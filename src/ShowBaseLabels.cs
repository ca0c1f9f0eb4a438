/*
 * Shows or hides all direct children to follow the show_base_labels setting in MUI_data.
 */
using UnityEngine;

public class ShowBaseLabels : MonoBehaviour
{
		private bool show;

		public virtual void Start ()
		{
				this.show = MUI_data.Get (eCheck.show_base_labels);
				this.Show (this.show);
		}

		public virtual void Update ()
		{
				// Polled each frame; children are toggled only when the setting changes.
				if (this.show != MUI_data.Get (eCheck.show_base_labels)) { 
						this.show = MUI_data.Get (eCheck.show_base_labels);
						this.Show (this.show); 
				}
		}

		void Show (bool on)
		{
				foreach (Transform t in transform) {
						t.gameObject.SetActive (on);
				}
		}
}
