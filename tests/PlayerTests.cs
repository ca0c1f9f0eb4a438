using StandIn;
using UnityEngine;
using Xunit;
using CompareSaveResult = CloudSave_GameInterface.CompareSaveResult;

public class PlayerTests
{
	readonly string dir;

	public PlayerTests()
	{
		// The data folder is kept, so Restart can start again on the same files.
		dir = Fixture.NewStart();
		Parameters();
		Fixture.NewPlayer();
		Player.Init();
	}

	// The parameters prefabs the game's build holds: a few upgrades and the first missions.
	static void Parameters()
	{
		EngineHost.CreatePrefab(Upgrades.prefabPath, () =>
		{
			GameObject root = new GameObject("Upgrades");
			Param(root, eUpgrade.human_TeamSize, 0, 3);
			Param(root, eUpgrade.greenskin_Race, 0, 1);
			Param(root, eUpgrade.greenskin_ArmySize, 0, 5);
			return root;
		});
		EngineHost.CreatePrefab(MissionManager.prefabPath, () =>
		{
			MissionManager m = new GameObject("MissionManager").AddComponent<MissionManager>();
			m.humanFirstMission = "human_1";
			return m.gameObject;
		});
	}

	static void Param(GameObject root, eUpgrade id, int startVal, int maxVal)
	{
		UParam p = new GameObject(id.ToString()).AddComponent<UParam>();
		p.id = id;
		p.startVal = startVal;
		p.maxVal = maxVal;
		p.transform.parent = root.transform;
	}

	// The program ends and starts again on the same data folder.
	void Restart()
	{
		EngineHost.Reset(dir);
		Parameters();
		Fixture.NewPlayer();
		Player.Init();
	}

	[Fact]
	public void AProfileSavedToDiskIsLoadedBackAtTheNextStart()
	{
		Player.SetGems(12);
		Player.AddGold(345);
		Player.SetCurrentMission("human_1");
		Mission.AddScroll(eScroll.rage, 2);
		// A victory on human_1 gives that mission its one star.
		Player.Victory(true);
		Player.AddUpgrade(eUpgrade.human_TeamSize);
		Player.SaveToDisk();

		Restart();
		Assert.Equal(12, Player.GetGems());
		Assert.Equal(345, Player.GetGold());
		Assert.Equal(1, MissionManager.GetStars("human_1"));
		Assert.True(Player.HasBaseForCurrentRace());
		Assert.Equal(2, Player.GetScrolls().GetScrollAmount(eScroll.rage));
		Assert.Equal(1, Player.GetUpgrade(eUpgrade.human_TeamSize));
	}

	[Fact]
	public void ASaveOfAnotherVersionIsRefusedAndLeavesTheDefaults()
	{
		Player.SetGems(12);
		Player.AddUpgrade(eUpgrade.human_TeamSize);
		JSON.JSONObject save = new JSON.JSONObject(Player.LoadGameSave());
		// The save is marked as one version older than the game.
		save.AddField("ver", Player.saveVersion - 1);
		Player.StoreGameSave(save.Print());

		Restart();
		Assert.False(Player.LoadFromDisk());
		// 1 gem is the new profile's default, not the 12 saved before.
		Assert.Equal(1, Player.GetGems());
		Assert.Equal(0, Player.GetUpgrade(eUpgrade.human_TeamSize));
	}

	[Fact]
	public void ACloudSaveIsComparedWithTheChangedProfileAndImportedBack()
	{
		Player.SetGems(5);
		Player.SaveToDisk();
		string cloud = Player.ExportCloudSave();

		Player.AddGems(3);
		string local = Player.GetSaveString();
		// The cloud copy was taken at 5 gems and the local profile is now at 8, so the local save
		// is the newer one.
		Assert.Equal(CompareSaveResult.NewLocalSave, Player.CompareSave(local, cloud));
		Assert.Equal(CompareSaveResult.OldLocalSave, Player.CompareSave(cloud, local));
		Assert.Equal(CompareSaveResult.EqualsSave, Player.CompareSave(cloud, cloud));

		Player.ImportCloudSave(cloud);
		Assert.Equal(5, Player.GetGems());
		Restart();
		Assert.Equal(5, Player.GetGems());
	}

	[Fact]
	public void AnEmptyOrAnotherGamesSaveIsRankedByItsUid()
	{
		string local = Player.GetSaveString();
		string empty = Player.GetSaveString(true);
		// Starts a profile with another uid, so its save cannot be compared with the first.
		Player.ClearSave(false);
		string other = Player.GetSaveString();
		Assert.Equal(CompareSaveResult.OldLocalSave, Player.CompareSave(empty, local));
		Assert.Equal(CompareSaveResult.NewLocalSave, Player.CompareSave(local, empty));
		Assert.Equal(CompareSaveResult.Incompatible, Player.CompareSave(local, other));
	}

	[Fact]
	public void AnUpgradeBoughtAndARaceUnlockedHoldAfterSaveAndLoad()
	{
		Player.SetGems(10);
		Assert.Equal(6, Player.GetTeamSize(eParty.player));
		Assert.True(Player.CanUpgrade(eUpgrade.human_TeamSize));
		// 10 gems minus the first team-size level's price leaves the 9 seen after the restart.
		Player.AddGems(-Player.UpgradePrice((int)eUpgrade.human_TeamSize));
		Player.AddUpgrade(eUpgrade.human_TeamSize);

		Assert.False(Player.HasRaceUnlocked(eRace.greenskin));
		// Greenskin upgrades open only after the race is unlocked.
		Assert.False(Player.CanUpgrade(eUpgrade.greenskin_ArmySize));
		Player.UnlockRace(eRace.greenskin);

		Restart();
		Assert.Equal(9, Player.GetGems());
		Assert.True(Player.HasUpgrade(eUpgrade.human_TeamSize));
		Assert.Equal(7, Player.GetTeamSize(eParty.player));
		Assert.True(Player.HasRaceUnlocked(eRace.greenskin));
		Assert.True(Player.HasRaceUnlocked(eRace.human));
		Assert.True(Player.CanUpgrade(eUpgrade.greenskin_ArmySize));
	}
}
