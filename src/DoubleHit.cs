using UnityEngine;

/// <summary>
/// Lets a unit attack more than once a turn. Unit counts each attack with OnAfterAttack, asks
/// CanAttack whether another is left, and refills the count on a new turn (the
/// NewTurnActivities message, also called once when the unit is set up). The unit needs
/// canHealAndAttack so that its turn does not end after the first attack.
/// </summary>
[System.Serializable]
public class DoubleHit : MonoBehaviour
{
	public int attacksPerTurn = 2;
	int attacksLeft;

	public virtual void Awake()
	{
		attacksLeft = attacksPerTurn;
	}

	public virtual void NewTurnActivities()
	{
		attacksLeft = attacksPerTurn;
	}

	public virtual bool CanAttack()
	{
		return attacksLeft > 0;
	}

	public virtual void OnAfterAttack()
	{
		if (attacksLeft > 0)
			attacksLeft--;
	}
}
