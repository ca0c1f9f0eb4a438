/*
 * Camera-facing unit badge that repaints about once a second once a unit is bound, and picks a new
 * scale and height whenever the camera zoom changes. Only the local player's units get the
 * background tint; the count badge and condition bar are updated for every unit.
 */
using System;
using UnityEngine;

[System.Serializable]public class UnitIcon_Floating : MonoBehaviour
{
	public Renderer		progress;
	public Renderer		counter;
	public Material[]	mat;
	
	Unit _unit;	
	Color color;
	float _time;
	
	/// <summary>
	/// _zoom starts at 1, so the layout block runs on the first frame only if the camera zoom
	/// differs from 1.
	/// </summary>
	float _zoom = 1;
	
	void Awake()
	{
		_time = Time.time + 1;
	}
	
	void Update()
	{
		// The _unit check keeps Print from running before SetUnit, because Print reads _unit.
		if(_time < Time.time && _unit)
		{
			_time = Time.time + 1;
			Print();
		}
			
		// Copying the camera rotation keeps the badge facing the view.
		transform.rotation = CameraMove.t.rotation;
		
		//обновление при изменении зума
		if(_zoom != CameraMove.zoom)
		{
			_zoom = CameraMove.zoom;
			
			// The Zoom_Hight setting overrides the zoom threshold and gives scale (2.2, 4.4, 2.2)
			// at height 0.5.
			if(MUI_data.Get(eCheck.Zoom_Hight))
			{
				transform.localScale = new Vector3(1, 2, 1);
				transform.localScale *= 2.2f;
				var localPos = transform.localPosition;
				localPos.y = 0.5f;
				transform.localPosition = localPos;
			}
			else if(_zoom < 0.7f)
			{
				// Zoom below 0.7 gives a smaller scale of (1.4, 2.8, 1.4) and lifts the badge to
				// height 2.
				transform.localScale = new Vector3(1, 2, 1);
				transform.localScale *= 1.4f;
				var localPos = transform.localPosition;
				localPos.y = 2;
				transform.localPosition = localPos;
			}
			else
			{
				transform.localScale = new Vector3(1, 2, 1);
				transform.localScale *= 2.5f;
				var localPos = transform.localPosition;
				localPos.y = 0.5f;
				transform.localPosition = localPos;
			}
			
			// Simple units are lowered to height 0 after whichever layout was picked.
			if(_unit && _unit.simple)
			{
				var localPos = transform.localPosition;
				localPos.y = 0;
				transform.localPosition = localPos;
			}
		}
	}
	
	public virtual void SetUnit(Unit u)
	{
		_unit = u;
		
		Print();
		_time = Time.time + 1;
	}
	
	public void Print()
	{
		//цвет иконки обновляется только для юнитов игрока
		if(Party.IsLocalPlayerParty(_unit))
		{
			color = Party.GetIconColor((int)_unit.party, _unit.hero);
			if(_unit.CanDoSomething())
				transform.GetComponent<Renderer>().material.SetColor("_Color1", color);
			else transform.GetComponent<Renderer>().material.SetColor("_Color1", new Color(0.6f,0.6f,0.6f));		
		}
		
		if(_unit.count < 2)
			counter.enabled = false;
		else
		{
			counter.enabled = true;
			// Same rule as the count badge elsewhere: count 2 uses mat[0].
			counter.material = mat[_unit.count - 2];
		}
		progress.material.SetFloat("_progress", _unit.GetCondition());
	}
}
