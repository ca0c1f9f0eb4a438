/*
 * Only holds an inspector zoom value, limited to 0 through 1.
 */
using UnityEngine;

public class SetupCamera : MonoBehaviour
{
		[Range(0.0f,1.0f)]
		public float initialZoom = 0.3f;
}
