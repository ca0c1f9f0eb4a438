using UnityEngine;
using JSON;

/// <summary>
/// Each race's flag: three team colours and the flag texture they tint, chosen in the base's flag
/// editor (UI_ColorConfig) and kept in the player's save under "colors". The flag textures are art
/// loaded from Resources under texturePath followed by 0, 1, 2 …; the count is how many follow one
/// another from 0.
/// </summary>
public static class TeamColorManager
{
	public static string texturePath = "FLAGS/flag_";

	// A new game's flag for every race: the colours of the player's side (Party's table).
	static readonly Color defaultColor1 = new Color(1f / 255f, 131f / 255f, 45f / 255f);
	static readonly Color defaultColor2 = new Color(58f / 255f, 83f / 255f, 17f / 255f);
	static readonly Color defaultColor3 = new Color(255f / 255f, 254f / 255f, 252f / 255f);

	// Indexed by race (eRace value).
	static FlagSetup[] flags;

	public static FlagSetup GetColors(int race)
	{
		Player.Init();
		if (flags == null)
			ClearAllMembers();
		return flags[race];
	}

	/// <summary>
	/// Null when there is no flag texture with that number.
	/// </summary>
	public static Texture GetTexture(int textureNum)
	{
		if (textureNum < 0)
			return null;
		return Resources.Load(texturePath + textureNum, typeof(Texture)) as Texture;
	}

	public static int GetMaxTextureNum()
	{
		int n = 0;
		while (GetTexture(n) != null)
			n++;
		return n;
	}

	public static void ChangeColor(int race, Color color1, Color color2, Color color3, int textureNum)
	{
		FlagSetup f = GetColors(race);
		f.color1 = color1;
		f.color2 = color2;
		f.color3 = color3;
		f.textureNum = textureNum;
		Player.RaiseChangesCounter();
	}

	/// <summary>
	/// An array indexed by race: {"c1":[r,g,b,a], "c2":…, "c3":…, "t":textureNum}.
	/// </summary>
	public static JSONObject GetSave()
	{
		if (flags == null)
			ClearAllMembers();
		JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < flags.Length; i++)
		{
			JSONObject f = new JSONObject(JSONObject.Type.OBJECT);
			f.AddField("c1", ColorToJSON(flags[i].color1));
			f.AddField("c2", ColorToJSON(flags[i].color2));
			f.AddField("c3", ColorToJSON(flags[i].color3));
			f.AddField("t", flags[i].textureNum);
			arr.Add(f);
		}
		return arr;
	}

	/// <summary>
	/// Races missing from the save keep what they have (a new game's flag after ClearAllMembers).
	/// </summary>
	public static void LoadSave(JSONObject save)
	{
		if (flags == null)
			ClearAllMembers();
		if (!save || save.type != JSONObject.Type.ARRAY)
			return;
		for (int i = 0; i < save.Count && i < flags.Length; i++)
		{
			JSONObject f = save[i];
			FlagSetup flag = flags[i];
			flag.color1 = ColorFromJSON(f.GetField("c1"), flag.color1);
			flag.color2 = ColorFromJSON(f.GetField("c2"), flag.color2);
			flag.color3 = ColorFromJSON(f.GetField("c3"), flag.color3);
			f.GetField(ref flag.textureNum, "t");
		}
	}

	public static void ClearAllMembers()
	{
		flags = new FlagSetup[(int)eRace.num];
		for (int i = 0; i < flags.Length; i++)
			flags[i] = new FlagSetup(defaultColor1, defaultColor2, defaultColor3, 0);
	}

	static JSONObject ColorToJSON(Color c)
	{
		JSONObject j = new JSONObject(JSONObject.Type.ARRAY);
		j.Add(c.r);
		j.Add(c.g);
		j.Add(c.b);
		j.Add(c.a);
		return j;
	}

	static Color ColorFromJSON(JSONObject j, Color fallback)
	{
		if (!j || j.type != JSONObject.Type.ARRAY || j.Count < 4)
			return fallback;
		return new Color(j[0].n, j[1].n, j[2].n, j[3].n);
	}
}
