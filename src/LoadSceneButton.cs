using UnityEngine;

/// <summary>
/// A button that loads a scene on Click. The setup scripts on its object name the scene
/// (SetSceneToLoad) and the race to switch to first (SetRaceToSwitch; -1 keeps the current race).
/// </summary>
[System.Serializable]
public class LoadSceneButton : MonoBehaviour
{
	public string sceneToLoad = string.Empty;
	public int raceToSwitch = -1;

	public virtual void SetSceneToLoad(string scene)
	{
		sceneToLoad = scene;
	}

	public virtual void SetRaceToSwitch(int race)
	{
		raceToSwitch = race;
	}

	public virtual void Click()
	{
		if (raceToSwitch >= 0) Player.SetCurrentRace((eRace)raceToSwitch);
		LoadingLevel.LoadLevel(sceneToLoad, false);
	}
}
