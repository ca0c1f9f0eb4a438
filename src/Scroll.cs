using UnityEngine;
using System;
using JSON;

[System.Serializable]
public class ScrollData
{
	// eScroll
	public eScroll id;
	public int amount;

	public virtual void CloneFrom (ScrollData sd)
	{
		this.id = sd.id;
		this.amount = sd.amount;
	}	
}
	
/// <summary>
/// Scroll stock with at most one entry per id, kept in a plain array that grows by one per new id.
/// </summary>
[System.Serializable]
public class Scrolls
{
	protected ScrollData[] aSD;

	public Scrolls ()
	{
			this.aSD = new ScrollData[0];
	}

	public virtual int GetScrollAmount (eScroll id)
	{
		for (int i=0; i<aSD.Length; i++) {
			if (aSD [i].id == id)
				return aSD [i].amount;
		}
		return 0; 
	}

	public virtual void PrintDebug ()
	{
	}

	public virtual void AddScroll (eScroll id, int val)
	{
		AddScroll (id, val, false);
	}

	/// <summary>
	/// fromSave skips the change counter so loading a save does not count as a player change.
	/// </summary>
	public virtual void AddScroll (eScroll id, int val, bool fromSave)
	{
		int i;
		for (i=0; i<aSD.Length; i++) {
			if (aSD [i].id == id) {
				aSD [i].amount += val;
				if (!fromSave)
						Player.RaiseChangesCounter ();
				PrintDebug ();
				return;
			}
		}
		ScrollData[] tmp = aSD;
		aSD = new ScrollData[tmp.Length + 1];
		for (i=0; i<tmp.Length; i++)
			aSD [i] = tmp [i];
		// After the copy loop i equals the old length, the new last slot.
		aSD [i] = new ScrollData ();
		aSD [i].id = id;
		aSD [i].amount = val;
		if (!fromSave)
			Player.RaiseChangesCounter ();
		PrintDebug ();
	}

	public virtual bool RemoveOneScroll (eScroll id)
	{
		for (int i=0; i<aSD.Length; i++) {
			// Only decrements a positive amount; returns false when the scroll is absent or used
			// up.
			if ((aSD [i].id == id) && (aSD [i].amount > 0)) {
				aSD [i].amount--;
							Player.RaiseChangesCounter ();
				return true;
			}
		}
		return false;
	}

	public virtual JSONObject GetSave ()
	{
		JSONObject j = new JSONObject (JSONObject.Type.OBJECT);
		JSONObject arr = new JSONObject (JSONObject.Type.ARRAY);
		for (int i=0; i<aSD.Length; i++) {
			// Entries at zero or below are left out of the save.
			if (aSD [i].amount > 0) {
				JSONObject sd = new JSONObject (JSONObject.Type.OBJECT);
				sd.AddField ("e", aSD [i].id.ToString ());
				sd.AddField ("v", aSD [i].amount);
				arr.Add (sd);
			}
		}
		j.AddField ("aSD", arr);
		return j;
	}

	public virtual void LoadSave (JSONObject jsonSave)
	{
		if (!jsonSave)
			return;

		JSONObject arr = jsonSave.GetField ("aSD");
		if (arr) {
			if (arr.type == JSONObject.Type.ARRAY) {
				foreach (JSONObject sd in arr.list) {
					string id = null;
					int val = 0;
					// Ids are saved as enum names, so renaming an eScroll member drops that entry
					// on load.
					sd.GetField (ref id, "e");
					sd.GetField (ref val, "v");
									
					// Unknown names are skipped.
					if (Enum.IsDefined (typeof(eScroll), id)) {
						this.AddScroll ((eScroll)Enum.Parse (typeof(eScroll), id), val, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns clones, so callers cannot alter this stock, and null instead of an empty array.
	/// </summary>
	public virtual ScrollData[] GetScrollsArray (bool includeNotAvailable)
	{
		int i;
		int count = 0;
		foreach (ScrollData sd in aSD) {
			if (includeNotAvailable || ScrollsParam.Get (sd.id).IsAvailable ())
				count++;
		}

		if (count < 1)
			return null;
		ScrollData[] sa = new ScrollData[count];

		i = 0;
		foreach (ScrollData sd in aSD) {
			if (includeNotAvailable || ScrollsParam.Get (sd.id).IsAvailable ()) {
				sa [i] = new ScrollData ();
				sa [i].CloneFrom (sd);
				i++;
			}
					
		}
		return sa;
	}

	public virtual void CopyScrollsFrom (Scrolls s, bool includeNotAvailable)
	{
		if (s == null)
			return;
		ScrollData[] sa = s.GetScrollsArray (includeNotAvailable);
		if (sa != null) {
			// Amounts add onto what is already held.
			foreach (ScrollData sd in sa)
				this.AddScroll (sd.id, sd.amount);
		}
	}

	/**
	 * Needed to remove scrolls like: poison (that were apply as "undead" / debuff mode) from Hero that was updated to
	 * the last season - he has no longer undead status - no spell in summonery.
	 **/

	public virtual void RemoveNegativeScrolls ()
	{
		if (aSD == null)
			return;
		foreach (ScrollData sd in aSD) {
			if (sd.amount < 0)
				sd.amount = 0;
		}
	}
}
