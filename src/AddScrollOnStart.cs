using UnityEngine;

/// <summary>
/// Gives its unit scrolls (buffs, abilities, a stance) once the unit is set up. turns 0 takes each
/// scroll's own duration. A unit rebuilt from a save loses this component before it starts,
/// because the saved scrolls replace these (Unit.CreateUnitFromString).
/// </summary>
[System.Serializable]
public class AddScrollOnStart : MonoBehaviour
{
	public eScroll[] scrolls;
	public int turns;
	public int param1;
	bool added;

	public virtual void Update()
	{
		// Unit sets itself up over several frames; the scrolls wait until it is ready.
		if (added)
			return;
		Unit unit = (Unit)GetComponent(typeof(Unit));
		if (!unit || !unit.IsReady())
			return;
		added = true;
		if (scrolls == null)
			return;
		foreach (eScroll s in scrolls)
			if (s != eScroll.none)
				unit.AddScroll((int)s, turns, param1);
	}
}
