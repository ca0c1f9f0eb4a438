using UnityEngine;

/// <summary>
/// Starts a unit wounded. Unit calls OnUnitInitialized once its squad health is set up; the
/// health becomes healthPercent of the maximum and the soldier count follows it, rounded up, as
/// for a unit loaded from a save.
/// </summary>
[System.Serializable]
public class ChangeHealthOnStart : MonoBehaviour
{
	[Range(1, 100)]
	public int healthPercent = 50;

	public virtual void OnUnitInitialized(Unit u)
	{
		u.HP = Mathf.Max(1, Mathf.Round(u.GetMaxHP() * healthPercent / 100f));
		u.count = (int)Mathf.Min(u.count, Mathf.Ceil(u.GetCondition() * u.GetMaxCount()));
	}
}
