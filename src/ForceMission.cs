/*
 * Holds inspector settings, namely an editor upgrade flag, a difficulty and a race override that
 * defaults to human.
 */
using System;
using UnityEngine;

[Serializable]
public class ForceMission : MonoBehaviour
{
    public bool maxUnitUpgradesInEditor;
    public eDifficulty difficulty;
    public eRace overwriteRace;

    public ForceMission()
    {
        overwriteRace = eRace.human;
    }

    public virtual void Awake()
    {
    }

    public virtual void Main()
    {
    }
}
