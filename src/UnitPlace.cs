/*
 * Empty component: Start and Update are defined but do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitPlace : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
}
