/*
 * Serializable pair of a string identifier and an AudioClip.
 */
using UnityEngine;

[System.Serializable()]
public class ClipData
{
	public string id;
	public AudioClip clip;
}
