using UnityEngine;
using System;
using System.Collections.Generic;
using JSON;

/// <summary>
/// The campaign's missions and the stars won in them. The mission ids (a mission's id is the name
/// its scene is loaded by, as Player.currentMission holds it) are set on the parameters prefab
/// _PARAMETERS/MissionManager, which is instantiated once and kept across scenes; a MissionManager
/// placed in a scene serves when there is none yet. The stars are the "missions" part of the
/// player's save: 0 = not done, each won mission adds one up to maxStars; they also set the
/// difficulty the mission is played at (Player.GetDifficulty).
/// </summary>
[System.Serializable]
public class MissionManager : MonoBehaviour
{
	public static string prefabPath = "_PARAMETERS/MissionManager";
	public static int maxStars = 3;
	/// <summary>
	/// The tutorial scenes (Tutorial reloads them on defeat).
	/// </summary>
	public static string tutorialMission = "Tutorial";
	public static string tutorialDwarfMission = "TutorialDwarf";

	// The first mission of each race's campaign: once won, the race has its base.
	public string humanFirstMission = string.Empty;
	public string greenskinFirstMission = string.Empty;
	public string elfFirstMission = string.Empty;
	public string dwarfFirstMission = string.Empty;
	// Missions that unlock a hero.
	public string elfHero2Mission = string.Empty;
	public string greenskinOrcHeroMission = string.Empty;
	public string dwarfCrossbowHeroMission = string.Empty;

	class Stars
	{
		public string mission;
		public int stars;
		public eRace race; // the race the mission was played with
	}

	[System.NonSerialized] static List<Stars> stars = new List<Stars>();
	[System.NonSerialized] static MissionManager loaded;

	public static MissionManager instance
	{
		get
		{
			if (!loaded)
				Init();
			return loaded;
		}
	}

	public virtual void Awake()
	{
		if (!loaded)
			loaded = this;
	}

	static void Init()
	{
		GameObject prefab = Resources.Load(prefabPath) as GameObject;
		if (!prefab)
			return;
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		if (Application.isPlaying)
			GameObject.DontDestroyOnLoad(obj);
		loaded = (MissionManager)obj.GetComponent(typeof(MissionManager));
	}

	static Stars Find(string mission)
	{
		foreach (Stars s in stars)
			if (s.mission == mission)
				return s;
		return null;
	}

	public static int GetStars(string mission)
	{
		Player.Init();
		Stars s = Find(mission);
		return s != null ? s.stars : 0;
	}

	public static void SetStars(string mission, int n)
	{
		Player.Init();
		Set(mission, n, (eRace)Player.currentRace);
	}

	static void Set(string mission, int n, eRace race)
	{
		Stars s = Find(mission);
		if (s == null)
		{
			s = new Stars();
			s.mission = mission;
			stars.Add(s);
		}
		s.stars = n;
		s.race = race;
	}

	public static void AddStar(string mission)
	{
		SetStars(mission, Mathf.Min(GetStars(mission) + 1, maxStars));
	}

	public static int GetOwnedStarsOfRace(eRace race)
	{
		Player.Init();
		int sum = 0;
		foreach (Stars s in stars)
			if (s.race == race)
				sum += s.stars;
		return sum;
	}

	public static int GetAllStars()
	{
		Player.Init();
		int sum = 0;
		foreach (Stars s in stars)
			sum += s.stars;
		return sum;
	}

	/// <summary>
	/// An array with one entry per mission played: {"m": mission, "s": stars, "r": race}.
	/// </summary>
	public static JSONObject GetSave()
	{
		JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
		foreach (Stars s in stars)
		{
			JSONObject m = new JSONObject(JSONObject.Type.OBJECT);
			m.AddField("m", s.mission);
			m.AddField("s", s.stars);
			m.AddField("r", (int)s.race);
			arr.Add(m);
		}
		return arr;
	}

	public static void LoadSave(JSONObject save)
	{
		if (!save || save.type != JSONObject.Type.ARRAY)
			return;
		foreach (JSONObject m in save.list)
		{
			string mission = null;
			int n = 0;
			int race = 0;
			if (!m.GetField(ref mission, "m"))
				continue;
			m.GetField(ref n, "s");
			m.GetField(ref race, "r");
			Set(mission, n, (eRace)race);
		}
	}

	/// <summary>
	/// All the stars in a save. The flag tells that the caller needs no check for the first (v0.0)
	/// save format; this build reads only the current format, so both answer from it.
	/// </summary>
	public static int GetStarsFromSave(JSONObject save, bool noOldFormatCheck)
	{
		if (!save || save.type != JSONObject.Type.ARRAY)
			return 0;
		int sum = 0;
		foreach (JSONObject m in save.list)
		{
			int n = 0;
			m.GetField(ref n, "s");
			sum += n;
		}
		return sum;
	}

	public static void ClearAllMembers()
	{
		stars.Clear();
	}

	/// <summary>
	/// The tutorial scene a race's new game starts with: the dwarves have their own.
	/// </summary>
	public static string GetTutorialMission(eRace race)
	{
		return race == eRace.dwarf ? tutorialDwarfMission : tutorialMission;
	}

	/// <summary>
	/// The race the tutorial scene is played with, which it records as finished (Tutorial): the
	/// dwarf tutorial teaches the dwarves, the other one the elves.
	/// </summary>
	public static eRace GetTutorialMissionRace(eRace race)
	{
		return race == eRace.dwarf ? eRace.dwarf : eRace.elf;
	}

	/// <summary>
	/// String.Empty when the race has none or no MissionManager is there.
	/// </summary>
	public static string GetFirstRaceMission(eRace race)
	{
		MissionManager m = instance;
		if (!m)
			return String.Empty;
		string ret = String.Empty;
		if (race == eRace.human)
			ret = m.humanFirstMission;
		else if (race == eRace.greenskin)
			ret = m.greenskinFirstMission;
		else if (race == eRace.elf)
			ret = m.elfFirstMission;
		else if (race == eRace.dwarf)
			ret = m.dwarfFirstMission;
		return ret == null ? String.Empty : ret;
	}
}
