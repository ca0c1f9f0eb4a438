/*
 * Drives a unit's icon. SetUnit binds a Unit, shows the background and paints it at once. Update
 * repaints about once a second from the unit's party colour, action state, count and condition,
 * and destroys the icon once HP is zero or below. Click centres the camera on the unit and passes
 * it to the fight manager.
 */
using System;
using UnityEngine;

[System.Serializable]public class UnitIcon : MonoBehaviour
{
	public GameObject	bkg;
	public Renderer		progress;
	public Renderer		counter;
	public Material[]	mat;
	
	Unit unit;	
	Color color;
	float time;
	
	public virtual void SetUnit(Unit u)
	{
		unit = u;
		
		bkg.SetActive(true);
		Print();
		time = Time.time + 1;
	}
	
	public virtual void Print()
	{
		color = Party.GetIconColor((int)unit.party, unit.hero);
		if(unit.CanDoSomething())
			bkg.GetComponent<Renderer>().material.SetColor("_Color1", color);
		else bkg.GetComponent<Renderer>().material.SetColor("_Color1", new Color(0.6f,0.6f,0.6f));
			
		if(unit.count < 2)
			counter.enabled = false;
		else
		{
			counter.enabled = true;
			// Counts of 2 and up select mat[count - 2], so count 2 uses mat[0] and mat must reach
			// the largest count shown.
			counter.material = mat[unit.count - 2];
		}
			
		progress.material.SetFloat("_progress", unit.GetCondition());		
	}
	
	public virtual void Click()
	{
		CameraMove.LookAt(unit.transform.position);
		FightManager.instance.ProcessClickUnit(unit);
	}
	
	public virtual void Update()
	{
		if(time < Time.time)
		{
			time = Time.time + 1;	
			if(unit.HP <= 0)Destroy(gameObject);
			else Print();
		}
	}
}
