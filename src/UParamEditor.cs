/*
 * Empty MonoBehaviour component; its single Main method does nothing when called.
 */
using UnityEngine;

[System.Serializable]
public class UParamEditor : MonoBehaviour
{
	public virtual void Main ()
	{
		
	}
}
