using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using JSON;

/// <summary>
/// Saves of the mission being played, kept in the SaveWrapper store beside the player's profile,
/// and the base the player was last in. A mission is saved at the start of each round (two slots
/// used in turn, so the save from before the last round is still there when that round ends in a
/// defeat) and continued from the main menu; being back in a base ends it. A mission save holds
/// the scene, the mission and race it was played with, Mission's turn, step and scroll stock, the
/// living units (Unit.GetSaveString) and which MissionLogic nodes were active.
/// </summary>
public static class SaveLoadManager
{
	static readonly string[] slots = { "mission_save_1", "mission_save_2" };
	const string currentKey = "mission_save_current";
	const string lastBaseRaceKey = "last_base_race";

	// The mission save to apply when its scene has loaded.
	static JSONObject pendingRestore;
	static string pendingScene;

	/// <summary>
	/// The name of the mission save to continue, "" when there is none.
	/// </summary>
	public static string GetCurrentSavedMissionSave()
	{
		string name = SaveWrapper.GetString(currentKey);
		return name.Length > 0 && SaveWrapper.HasKey(name) ? name : string.Empty;
	}

	/// <summary>
	/// Saves the mission as it stands into the slot not in use and makes it the one to continue. A
	/// multiplayer match cannot be continued alone and is not saved.
	/// </summary>
	public static void SaveMission()
	{
		if (MultiplayerGame.instance)
			return;

		string slot = GetCurrentSavedMissionSave() == slots[0] ? slots[1] : slots[0];

		JSONObject g = new JSONObject(JSONObject.Type.OBJECT);
		g.AddField("scene", SceneManager.GetActiveScene().name);
		g.AddField("mission", Player.currentMission);
		g.AddField("race", Player.currentRace);
		g.AddField("raceAfterTutorial", (int)Player.raceAfterTutorial);
		g.AddField("skirmish", Skirmish.skirmish);
		g.AddField("difficulty", Player.GetDifficulty());
		// The mission's stars when saved: once they change, the mission was won after this save.
		g.AddField("stars", MissionManager.GetStars(Player.currentMission));

		g.AddField("turn", Mission.turn);
		g.AddField("turnOfParty", (int)Mission.turnOfParty);
		g.AddField("step", Mission.step);
		JSONObject scrolls = new JSONObject(JSONObject.Type.ARRAY);
		ScrollData[] sa = Mission.GetScrollsArray(true);
		if (sa != null)
		{
			// Amounts below zero are kept: they are the player's scrolls used in this mission.
			foreach (ScrollData sd in sa)
			{
				JSONObject s = new JSONObject(JSONObject.Type.OBJECT);
				s.AddField("e", sd.id.ToString());
				s.AddField("v", sd.amount);
				scrolls.Add(s);
			}
		}
		g.AddField("scrolls", scrolls);

		JSONObject units = new JSONObject(JSONObject.Type.ARRAY);
		Unit[] all = UnitManager.GetAllUnits();
		if (all != null)
		{
			foreach (Unit u in all)
			{
				if (u && u.IsAlive() && !string.IsNullOrEmpty(u.prefabPath))
					units.Add(u.GetSaveString());
			}
		}
		g.AddField("units", units);

		JSONObject nodes = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<string, MissionLogic> node in FindNodes())
		{
			if (node.Value.IsNodeActive())
				nodes.Add(node.Key);
		}
		g.AddField("activeNodes", nodes);

		SaveWrapper.SetString(slot, g.Print());
		SaveWrapper.SetString(currentKey, slot);
		SaveWrapper.Save();
	}

	/// <summary>
	/// Makes an earlier mission save the one to continue again (FightManager, when a new round
	/// opens with a defeat). A save of another scene or none is not this mission's: then there is
	/// nothing to continue.
	/// </summary>
	public static void RestoreCurrentSavedMissionSave(string saveName)
	{
		JSONObject save = saveName.Length > 0 && SaveWrapper.HasKey(saveName) ? new JSONObject(SaveWrapper.GetString(saveName)) : null;
		string scene = string.Empty;
		if (save != null && save.GetField(ref scene, "scene") && scene == SceneManager.GetActiveScene().name)
			SaveWrapper.SetString(currentKey, saveName);
		else
			SaveWrapper.DeleteKey(currentKey);
		SaveWrapper.Save();
	}

	/// <summary>
	/// Starts loading the mission to continue and returns true; false when there is none (or it
	/// was won since it was saved).
	/// </summary>
	public static bool LoadLastMissionFromMainMenu()
	{
		string name = GetCurrentSavedMissionSave();
		if (name.Length == 0)
			return false;

		JSONObject save = new JSONObject(SaveWrapper.GetString(name));
		string scene = string.Empty;
		string mission = string.Empty;
		int race = 0, raceAfterTutorial = (int)eRace.num, difficulty = 0, stars = 0;
		bool skirmish = false;
		if (!save.GetField(ref scene, "scene") || scene.Length == 0)
			return false;
		save.GetField(ref mission, "mission");
		save.GetField(ref race, "race");
		save.GetField(ref raceAfterTutorial, "raceAfterTutorial");
		save.GetField(ref skirmish, "skirmish");
		save.GetField(ref difficulty, "difficulty");
		save.GetField(ref stars, "stars");

		if (MissionManager.GetStars(mission) != stars)
		{
			SaveWrapper.DeleteKey(currentKey);
			SaveWrapper.Save();
			return false;
		}

		Player.SetCurrentRace((eRace)race);
		Player.SetCurrentMission(mission);
		Player.SetRaceAfterTutorial((eRace)raceAfterTutorial);
		Skirmish.skirmish = skirmish;
		if (difficulty != Player.GetDifficultyWithoutOverwrite(mission))
			Player.OverwriteDifficulty(difficulty);

		pendingRestore = save;
		pendingScene = scene;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
		LoadingLevel.LoadLevel(scene, false);
		return true;
	}

	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (pendingRestore == null)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			return;
		}
		if (scene.name != pendingScene)
			return;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		JSONObject save = pendingRestore;
		pendingRestore = null;
		pendingScene = null;
		RestoreMission(save);
	}

	// Runs when the saved scene has loaded, before its objects start: the scene's units give way
	// to the saved ones.
	static void RestoreMission(JSONObject save)
	{
		int i = 0;
		save.GetField(ref i, "turn");
		Mission.turn = i;
		i = 0;
		save.GetField(ref i, "turnOfParty");
		Mission.turnOfParty = (eParty)i;
		i = 0;
		save.GetField(ref i, "step");
		Mission.step = i;
		JSONObject scrolls = save.GetField("scrolls");
		if (scrolls && scrolls.type == JSONObject.Type.ARRAY)
		{
			foreach (JSONObject s in scrolls.list)
			{
				string id = null;
				int amount = 0;
				s.GetField(ref id, "e");
				s.GetField(ref amount, "v");
				if (id != null && Enum.IsDefined(typeof(eScroll), id))
					Mission.AddScroll((eScroll)Enum.Parse(typeof(eScroll), id), amount);
			}
		}

		foreach (Unit u in (Unit[])UnityEngine.Object.FindObjectsOfType(typeof(Unit)))
		{
			u.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(u.gameObject);
		}
		JSONObject units = save.GetField("units");
		if (units && units.type == JSONObject.Type.ARRAY)
		{
			foreach (JSONObject u in units.list)
				Unit.CreateUnitFromString(u.str);
		}

		List<string> active = new List<string>();
		JSONObject nodes = save.GetField("activeNodes");
		if (nodes && nodes.type == JSONObject.Type.ARRAY)
		{
			foreach (JSONObject n in nodes.list)
				active.Add(n.str);
		}
		foreach (KeyValuePair<string, MissionLogic> node in FindNodes())
		{
			bool wasActive = active.Contains(node.Key);
			if (wasActive != node.Value.IsNodeActive())
				node.Value.gameObject.SendMessage(wasActive ? "ActiveNode" : "DeactiveNode");
		}
	}

	// The scene's MissionLogic nodes by their place in the hierarchy ("parent/child", with "#n"
	// telling apart nodes of the same place).
	static List<KeyValuePair<string, MissionLogic>> FindNodes()
	{
		List<KeyValuePair<string, MissionLogic>> found = new List<KeyValuePair<string, MissionLogic>>();
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (MissionLogic node in (MissionLogic[])UnityEngine.Object.FindObjectsOfType(typeof(MissionLogic)))
		{
			string path = node.gameObject.name;
			for (Transform t = node.transform.parent; t != null; t = t.parent)
				path = t.gameObject.name + "/" + path;
			int n;
			seen.TryGetValue(path, out n);
			seen[path] = n + 1;
			found.Add(new KeyValuePair<string, MissionLogic>(path + "#" + n, node));
		}
		return found;
	}

	public static bool HaveLastBaseRace()
	{
		return SaveWrapper.HasKey(lastBaseRaceKey);
	}

	public static eRace GetLastBaseRace()
	{
		int race;
		return int.TryParse(SaveWrapper.GetString(lastBaseRaceKey), out race) ? (eRace)race : eRace.human;
	}

	/// <summary>
	/// Called by the base screen: the player is in the base of the current race, and a mission
	/// being played is over.
	/// </summary>
	public static void StoreLastRaceBase()
	{
		Player.Init();
		SaveWrapper.SetInt(lastBaseRaceKey, Player.currentRace);
		SaveWrapper.DeleteKey(currentKey);
		SaveWrapper.Save();
	}

	/// <summary>
	/// Deletes everything in the save store: the mission saves, the last base and the missions'
	/// own flags (a new game, or another cloud account's saves).
	/// </summary>
	public static void DeleteAllSaves()
	{
		SaveWrapper.DeleteAll();
	}

	/// <summary>
	/// The mission saves for the cloud save: {"current": name, "saves": {name: save, …}}, or ""
	/// when there is no mission to continue.
	/// </summary>
	public static string ExportMissionsToCloudSave()
	{
		string current = GetCurrentSavedMissionSave();
		if (current.Length == 0)
			return string.Empty;
		JSONObject g = new JSONObject(JSONObject.Type.OBJECT);
		g.AddField("current", current);
		JSONObject saves = new JSONObject(JSONObject.Type.OBJECT);
		foreach (string slot in slots)
		{
			if (SaveWrapper.HasKey(slot))
				saves.AddField(slot, SaveWrapper.GetString(slot));
		}
		g.AddField("saves", saves);
		return g.Print();
	}

	/// <summary>
	/// Takes the mission saves of a cloud save ("" brings none).
	/// </summary>
	public static void ImportMissionsFromCloudSave(string missions)
	{
		if (string.IsNullOrEmpty(missions))
			return;
		JSONObject g = new JSONObject(missions);
		JSONObject saves = g.GetField("saves");
		string current = string.Empty;
		g.GetField(ref current, "current");
		if (!saves || saves.type != JSONObject.Type.OBJECT || current.Length == 0)
			return;
		foreach (string slot in slots)
		{
			string save = null;
			if (saves.GetField(ref save, slot))
				SaveWrapper.SetString(slot, save);
			else
				SaveWrapper.DeleteKey(slot);
		}
		SaveWrapper.SetString(currentKey, current);
		SaveWrapper.Save();
	}
}
