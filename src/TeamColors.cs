using UnityEngine;

/// <summary>
/// Put on a flag (or anything else drawn with the team-colour shader): its renderer shows the
/// current race's flag, the three colours as _Color1.._Color3 and the flag texture as _MainTex,
/// as UI_ColorConfig's preview does.
/// </summary>
[System.Serializable]
public class TeamColors : MonoBehaviour
{
	public virtual void Start()
	{
		Apply();
	}

	public virtual void Apply()
	{
		Renderer r = GetComponent<Renderer>();
		if (!r)
			return;
		Player.Init();
		FlagSetup f = TeamColorManager.GetColors(Player.currentRace);
		r.material.SetColor("_Color1", f.color1);
		r.material.SetColor("_Color2", f.color2);
		r.material.SetColor("_Color3", f.color3);
		r.material.SetTexture("_MainTex", TeamColorManager.GetTexture(f.textureNum));
	}

	/// <summary>
	/// Reapplies the team colours to every TeamColors shown in the scene (after the flag editor's
	/// Accept).
	/// </summary>
	public static void UpdateColors()
	{
		foreach (TeamColors t in (TeamColors[])FindObjectsOfType(typeof(TeamColors)))
			t.Apply();
	}
}
