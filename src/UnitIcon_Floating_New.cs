/*
 * Builds a procedural quad mesh for a unit's floating badge: a race and hero background, an HP
 * bar, a move-counter digit, a level digit, a portrait from an 8x8 atlas, and one shield quad per
 * full 10 points of map armor. Update follows the unit, faces the camera, rescales on zoom changes
 * and destroys the badge once the unit is missing or dead. Once a second it rebuilds the mesh, but
 * only if the cached hp, counter, party or armor differs from the unit. SetUnit binds and builds
 * immediately; InitUnit only binds.
 */
using UnityEngine;

[System.Serializable]public class UnitIcon_Floating_New : MonoBehaviour
{
	Unit unit;
	float _time;
	/// <summary>
	/// Starting at -1 makes the first Update apply a zoom layout unless the camera zoom is exactly
	/// -1.
	/// </summary>
	float _zoom = -1; //масшатбирование камеры
	/// <summary>
	/// Height above the unit where the badge sits; set by the zoom layout and read by OnEnable and
	/// Update.
	/// </summary>
	float y = 0.5f;
	
	//вершины и цвета
	Vector3[] vertices;
	Color[] colors;
	Vector2[] uv; //uv для куска с текстурой
	Vector2[] uv2; //uv для механниы иконок (кол-во, уровень, расса)
	int[] triangles;
	
	public int index;
	public int race; //расса
	public int counter = 1; //оставшиеся очки хода
	public int level = 1; //уровень
	public float hp = 1; //хп
	/// <summary>
	/// Background tint used only when BuildMesh runs with no unit bound.
	/// </summary>
	public Color color;
	public eParty party;
	public bool hero;
	/// <summary>
	/// Map armor at the unit's tile at the last build; each full 10 adds one shield quad.
	/// </summary>
	public float armorMap;
	
	/// <summary>
	/// Null until the first UpdateMesh; afterwards the filter's shared mesh is cleared and
	/// refilled.
	/// </summary>
	Mesh mesh;

	void Awake()
	{
		// Delays the first timed check by one second after creation.
		_time = Time.time + 1;
	}
	
	void OnEnable()
	{
		//при активации обьекта - выставляем сразу же позицию
		if(unit)
			transform.position = unit.transform.position + Vector3.up * y;		
	}
	
	void Update()
	{
		// When the timer expires, a missing or dead unit destroys the badge, including a badge
		// that never had a unit bound.
		if(_time < Time.time)
		{
			//уничтожение иконки если юнит мертв
			if(!unit || (unit && !unit.IsAlive()))GameObject.Destroy(gameObject);
		}		
		
		if(_time < Time.time && unit)
		{
			// The timer resets only while a unit is bound; comparing cached values avoids
			// rebuilding every second when nothing changed.
			_time = Time.time + 1;
			//обновляем если только установлен юнит и текущее значение хп не равно фактическому значению хп юнита
			if(hp != unit.GetCondition() || counter != unit.count || party != unit.party || armorMap != Map.GetArmor(unit.pos))
				BuildMesh();
			
		}
		
		if(unit)
		{
			// In fast-moves mode the badge snaps to the unit; otherwise it eases toward it by
			// Time.deltaTime * 3 of the gap each frame.
			if(FightManager.IsFastMovesMode())
				transform.position = unit.transform.position + Vector3.up * y;
			else transform.position = Vector3.Lerp(transform.position, unit.transform.position + Vector3.up * y, Time.deltaTime * 3);
		}
			
		transform.rotation = CameraMove.t.rotation;
		
		//обновление позиции иконки при изменении зума
		if(_zoom != CameraMove.zoom)
		{
			_zoom = CameraMove.zoom;
			
			// The Zoom_Hight setting forces scale 2 and height 0.5 regardless of zoom.
			if(MUI_data.Get(eCheck.Zoom_Hight))
			{
				transform.localScale = new Vector3(1, 1, 1);
				transform.localScale *= 2;

				y = 0.5f;
			}
			else if(_zoom < 0.7f)
			{
				// Zoom below 0.7 shrinks the badge to scale 1.2 and lifts it to height 2.
				transform.localScale = new Vector3(1, 1, 1);
				transform.localScale *= 1.2f;
				y = 2;
			}
			else
			{
				transform.localScale = new Vector3(1, 1, 1);
				transform.localScale *= 2f;
				y = 0.5f;
			}
			
			// Simple units use height 0.4 whatever layout was chosen.
			if(unit && unit.simple)
			{
				y = 0.4f;
			}			
		}
	}

	/// <summary>
	/// Binds without building; the mesh is first built only when a timed check finds a cached value
	/// that differs from the unit.
	/// </summary>
	public virtual void InitUnit(Unit u)
	{
		unit = u;
	}	
	
	public virtual void SetUnit(Unit u)
	{
		unit = u;
		
		// Dummy units keep the badge object but hide its renderer; the mesh is still built.
		if((unit != null) && unit.uIdentifier == eUnitIdentifier.Dummy)
		{
			Renderer r =  (Renderer)this.GetComponent(typeof(Renderer));
			r.enabled = false;
		}
		
		BuildMesh();
		_time = Time.time + 1;
	}
	
	//инициализация построения меша
	public virtual void BuildMesh()
	{	
		Color _color;
		
		// With a unit bound, each displayed value is refreshed from it and cached in the fields
		// Update compares; without one, the public fields and color are drawn as set from outside.
		if(unit != null)
		{		
			armorMap = Map.GetArmor(unit.pos);
			race = (int)unit.race;
			counter = unit.count;
			// Stored zero-based, so a displayed upgrade value of 1 selects the first level cell.
			this.level = unit.GetDisplayUpgradeVal() - 1;
			hp = unit.GetCondition();
			index = unit.iconIndex;
			party = unit.party;
			hero = unit.hero;
			_color = Party.GetIconColor((int)unit.party, unit.hero);
			
			// Only the local player's units turn grey when they cannot act; other parties keep
			// their party colour.
			if(Party.IsLocalPlayerParty(unit))
			{
				if(!unit.CanDoSomething())
					_color = new Color(0.6f,0.6f,0.6f);
			}			
		}
		else _color = color;
		
		// Truncates toward zero: armor 25 gives 2 shields, armor 9 gives none.
		int armorCount = (int)(armorMap/10);
		
		// The five fixed quads use 20 vertices and 30 indices, and each shield adds 4 and 6; with
		// 2 shields that is 28 vertices and 42 indices.
		int verticesCount = 20 + armorCount * 4;
		int trrCount = 30 + armorCount * 6;

		vertices = new Vector3[verticesCount];
		colors = new Color[verticesCount];
		uv = new Vector2[verticesCount];
		uv2 = new Vector2[verticesCount];
		triangles = new int[trrCount];
		
		// Each rectangle is stored as (left, top, right, bottom) in badge space; the background
		// spans -1 to 1.
		Vector4 dices = new Vector4(-1, 1, 1, -1);
		// The bar's right edge moves with hp: hp 1 ends at x 0.7, hp 0.5 at x 0.
		Vector4 hpBar = new Vector4(-0.7f, 0.94f, -0.7f + hp * 1.4f, 0.77f);
		Vector4 count = new Vector4(-0.92f, 0.62f, -0.54f, 0.24f);
		Vector4 level = new Vector4(0.53f, 0.63f, 0.93f, 0.23f);
		Vector4 icon = new Vector4(-0.6f, 0.4f, 0.6f, -0.8f);
		float iconShield_size = 0.15f;
		float iconShield_width = (armorCount - 1) * iconShield_size;
		// Centres the shield row: each shield is 0.3 wide, so one shield spans -0.15 to 0.15 and
		// two span -0.3 to 0 and 0 to 0.3 after the loop offset.
		Vector4 iconShield = new Vector4(-iconShield_size - iconShield_width, 1.35f, iconShield_size - iconShield_width, 0.96f);
		// Puts overlay quads on a slightly different z plane from the background so they do not
		// share its depth.
		float d = -0.02f;
		
		// Index 10 gives column 2 and row 1, so the cell starts at u 0.25 with top v 0.875.
		float indexOffsetX = (index % 8) * 0.125f; // 8 -(колво уников в инике расы по ширине)
		float indexOffsetY = 1 - (index / 8) * 0.125f;
		
		var race_hero_factor = hero ? 0.5f : 0; //если герой тогда смещаем картинку на половину иконки
		                                        //при этом соблюдая формат 8/8
		
		
		vertices[0] = new Vector3(dices.x, dices.y, 0);
		// The background strip is a quarter wide and 0.125 tall per race row, shifted right by
		// half for heroes; a race 2 hero uses u 0.5 to 0.75, v 0.75 to 0.625.
		uv[0] = new Vector2(race_hero_factor, (1 - race * 0.125f));
		uv2[0] = new Vector2(0, 0.125f);
		
		vertices[1] = new Vector3(dices.z, dices.y, 0);
		uv[1] = new Vector2(0.25f + race_hero_factor, (1 - race * 0.125f));
		uv2[1] = new Vector2(0.0625f, 0.125f);
		
		vertices[2] = new Vector3(dices.x, dices.w, 0);
		uv[2] = new Vector2(race_hero_factor, (0.875f - race * 0.125f));
		uv2[2] = new Vector2(0, 0.0625f);
		
		vertices[3] = new Vector3(dices.z, dices.w, 0);
		uv[3] = new Vector2(0.25f + race_hero_factor, (0.875f - race * 0.125f));
		uv2[3] = new Vector2(0.0625f, 0.0625f);
		
		//hp
		vertices[4] = new Vector3(hpBar.x, hpBar.y, d);
		// Every overlay quad uses the same tiny 0 to 0.01 uv patch; the quads differ only in uv2
		// and vertex colour.
		uv[4] = new Vector2(0, 0.01f);
		uv2[4] = new Vector2(0.375f, 0.125f);
		
		vertices[5] = new Vector3(hpBar.z, hpBar.y, d);
		uv[5] = new Vector2(0.01f, 0.01f);
		uv2[5] = new Vector2(0.5f, 0.125f);
		
		vertices[6] = new Vector3(hpBar.x, hpBar.w, d);
		uv[6] = new Vector2(0, 0);
		uv2[6] = new Vector2(0.375f, 0.0625f);

		vertices[7] = new Vector3(hpBar.z, hpBar.w, d);
		uv[7] = new Vector2(0.01f, 0);
		uv2[7] = new Vector2(0.5f, 0.0625f);
		
		//counter
		vertices[8] = new Vector3(count.x, count.y, d);
		uv[8] = new Vector2(0, 0.01f);
		// Counter cells are 0.05 wide: counter 3 selects u 0.15 to 0.2.
		uv2[8] = new Vector2(counter * 0.05f, 0.0625f);
		
		vertices[9] = new Vector3(count.z, count.y, d);
		uv[9] = new Vector2(0.01f, 0.01f);
		uv2[9] = new Vector2((counter + 1) * 0.05f, 0.0625f);
		
		vertices[10] = new Vector3(count.x, count.w, d);
		uv[10] = new Vector2(0, 0);
		uv2[10] = new Vector2(counter * 0.05f, 0);

		vertices[11] = new Vector3(count.z, count.w, d);
		uv[11] = new Vector2(0.01f, 0);
		uv2[11] = new Vector2((counter + 1) * 0.05f, 0);
		
		//level
		vertices[12] = new Vector3(level.x, level.y, d);
		uv[12] = new Vector2(0, 0.01f);
		// Level cells are 1/16 wide: level 2 selects u 0.125 to 0.1875.
		uv2[12] = new Vector2(((float)this.level)/16f, 0.125f);
		
		vertices[13] = new Vector3(level.z, level.y, d);
		uv[13] = new Vector2(0.01f, 0.01f);
		uv2[13] = new Vector2(((float)this.level + 1)/16f, 0.125f);
		
		vertices[14] = new Vector3(level.x, level.w, d);
		uv[14] = new Vector2(0, 0);
		uv2[14] = new Vector2(((float)this.level)/16f, 0.0625f);

		vertices[15] = new Vector3(level.z, level.w, d);
		uv[15] = new Vector2(0.01f, 0);
		uv2[15] = new Vector2(((float)this.level + 1)/16f, 0.0625f);
		
		//unit icon (texture atlas 8/8)
		vertices[16] = new Vector3(icon.x, icon.y, d);
		uv[16] = new Vector2(0, 0.01f);
		uv2[16] = new Vector2(indexOffsetX, indexOffsetY);
		
		vertices[17] = new Vector3(icon.z, icon.y, d);
		uv[17] = new Vector2(0.01f, 0.01f);
		uv2[17] = new Vector2(indexOffsetX + 0.125f, indexOffsetY);
		
		vertices[18] = new Vector3(icon.x, icon.w, d);
		uv[18] = new Vector2(0, 0);
		uv2[18] = new Vector2(indexOffsetX, indexOffsetY - 0.125f);

		vertices[19] = new Vector3(icon.z, icon.w, d);
		uv[19] = new Vector2(0.01f, 0);
		uv2[19] = new Vector2(indexOffsetX + 0.125f, indexOffsetY - 0.125f);
		
		//icon shield
		int n = 0;
		for(int i = 0; i < armorCount; i++)
		{
			// Each shield takes the next four vertices after 20 and shares one uv2 cell.
			n = i * 4;
			
			// Shifts shield i right by i shield widths from the first shield's position.
			iconShield_width = i * 2 * iconShield_size;
			
			vertices[20 + n] = new Vector3(iconShield.x + iconShield_width, iconShield.y, d);
			uv[20 + n] = new Vector2(0, 0.01f); 
			uv2[20 + n] = new Vector2(0.3125f, 0.125f); 
			
			vertices[21 + n] = new Vector3(iconShield.z + iconShield_width, iconShield.y, d);
			uv[21 + n] = new Vector2(0.01f, 0.01f); 
			uv2[21 + n] = new Vector2(0.375f, 0.125f);
			
			vertices[22 + n] = new Vector3(iconShield.x + iconShield_width, iconShield.w, d);
			uv[22 + n] = new Vector2(0, 0); 
			uv2[22 + n] = new Vector2(0.3125f, 0.0625f); 
	
			vertices[23 + n]  = new Vector3(iconShield.z + iconShield_width, iconShield.w, d);
			uv[23 + n]  = new Vector2(0.01f, 0); 
			uv2[23 + n] = new Vector2(0.375f, 0.0625f);
		}
		
		Color _white = new Color(1,1,1,1);
		
		//icons not vix (index from 8)
		for(int i = 8; i < 20; i++) colors[i] = _white;
		
		//icon
		colors[0] = _color;
		colors[1] = _color;
		colors[2] = _color;
		colors[3] = _color;
		
		//hp icon
		if(hp > 0.7f)_color = new Color(90, 221, 0, 255)/255;
		else if(hp < 0.3f)_color = new Color(230, 0, 0, 255)/255;
		else _color = new Color(230, 180, 0, 255)/255;
		colors[4] = _color;
		colors[5] = _color;
		colors[6] = _color;
		colors[7] = _color;		
		
		_color = new Color(0.6f,1,0.4f,1);
		//armor icons
		for(int i = 20; i < verticesCount; i++) colors[i] = _color;
		
		//content
		int n2 = 0;
		// Two triangles per quad, vertices (0,1,2) and (2,1,3) offset by the quad's first vertex;
		// the loop fills exactly trrCount indices.
		for(int i = 0; i < (20 + armorCount * 4); i += 4)
		{
			//первый треугольник в quad
			triangles[(n2 + 0)] =  0 + i;
			triangles[(n2 + 1)] =  1 + i;
			triangles[(n2 + 2)] =  2 + i;

			////второй треугольник в quad
			triangles[(n2 + 3)] =  2 + i;
			triangles[(n2 + 4)] =  1 + i;
			triangles[(n2 + 5)] =  3 + i;
			
			n2 += 6;
		}		
		
		//update mash
		UpdateMesh();
	}
	
	private void UpdateMesh()
	{
        //get mesh componet (мэш на который отображается в данный момент этот скрипт)
        MeshFilter filter = (MeshFilter)this.GetComponent (typeof(MeshFilter));
        
        // Without a MeshFilter the arrays are built but nothing is shown.
        if (filter == null)
		{
			Debug.LogError("MeshFilter not found!");
        	return;
		}
		
        //set new mesh once; later builds clear and refill it
        if (mesh == null)
            filter.mesh = new Mesh();
        // Reading sharedMesh back picks up the mesh just assigned, so later builds reuse it
        // instead of allocating.
        mesh = filter.sharedMesh;
        mesh.Clear();
 
        // content
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uv;
		mesh.uv2 = uv2;
        mesh.triangles = triangles;
		
		// Bounds are set directly as a 2x2x2 box around the origin rather than computed from the
		// vertices.
		mesh.bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(2, 2, 2)); //инициализация bounds

		mesh.RecalculateNormals();
	}
}
