using UnityEngine;

/// <summary>
/// The battle's forecast window (what an attack or heal would do).
/// </summary>
[System.Serializable]
public class InfoWindow : MonoBehaviour
{
	public GameObject window;
	public TextMesh text;

	static InfoWindow instance;

	public virtual void Awake()
	{
		instance = this;
		if (!window) window = gameObject;
		window.SetActive(false);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public static void Show(string t)
	{
		if (!instance) return;
		if (instance.text) instance.text.text = t;
		instance.window.SetActive(true);
	}

	public static void Hide()
	{
		if (instance) instance.window.SetActive(false);
	}
}
