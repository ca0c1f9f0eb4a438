using UnityEngine;

/// <summary>
/// The teleport (recruit) window of a battle; the battle hides it when a turn starts or ends.
/// </summary>
[System.Serializable]
public class UI_Teleport : MonoBehaviour
{
	public GameObject window;

	static UI_Teleport instance;

	public virtual void Awake()
	{
		instance = this;
		if (!window) window = gameObject;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static void Hide()
	{
		if (instance) instance.window.SetActive(false);
	}
}
