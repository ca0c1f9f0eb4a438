using UnityEngine;

/// <summary>
/// The battle's enemy counter: how many enemy units are left. Units call UpdateNow when they
/// appear, change side or die.
/// </summary>
[System.Serializable]
public class EnemyInfoWindow : MonoBehaviour
{
	public TextMesh text;

	static EnemyInfoWindow instance;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public virtual void Start()
	{
		UpdateNow();
	}

	public static void UpdateNow()
	{
		if (instance && instance.text) instance.text.text = string.Empty + UnitManager.CountUnits(eParty.enemy);
	}
}
