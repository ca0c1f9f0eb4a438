using UnityEngine;

/// <summary>
/// The team a unit and its soldiers belong to. Unit copies it to every soldier it spawns, to the
/// higher-level clone that replaces it and into its save.
/// </summary>
[System.Serializable]
public class Team : MonoBehaviour
{
	public eTeam team;
}
