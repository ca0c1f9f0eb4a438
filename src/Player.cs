using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using Random=UnityEngine.Random;

using JSON;

using CodeStage.AntiCheat.ObscuredTypes;

using CloudSave = CloudSave_GameInterface;
using B64 = CloudSave_Utils;


///////////////////////////////////////////////////////////////// Player class

[System.Serializable]
public class Player
{
  //when adding a new value what must be saved, simply add it here and in the serializer
  //version of current save algorithm
  static public int saveVersion = 5;

  //name of file where player progress will be stored  
  static public string savePlayerName = "player";
  
  //is class initialized
  static private bool initialized = false;
  
  //parameters getter
  [System.NonSerialized] static EncodedInt gems;
  [System.NonSerialized] static public string currentMission = String.Empty;
  [System.NonSerialized] static public int currentRace = 0; // default eRace.human
  [System.NonSerialized] static EncodedInt gold;
  [System.NonSerialized] static Scrolls scrolls;
  [System.NonSerialized] static int tutorialFinished; //saves which tutorial was finished
  [System.NonSerialized] static public eRace raceAfterTutorial = eRace.num;
  [System.NonSerialized] static int changesCounter = 1;
  [System.NonSerialized] static int overwrittenDifficulty = -1;
  [System.NonSerialized] static List<int> usedFreeBonusItems = new List<int>();
//in App purchases(Not making Interaction-mastery is excluded)
  [System.NonSerialized] static List<string> inAppPurchasesLog = new List<string>();

//cloud save

//unique saved game ID to distinguish user saves
  [System.NonSerialized] static public uint saveUID = 0;
  [System.NonSerialized] static public int startGameSaveVersion = 0;
  [System.NonSerialized] static public string startGameAppVersion = String.Empty;
  [System.NonSerialized] static public string startGameDate = String.Empty;
  [System.NonSerialized] static public uint startGameCloudSaveUserID = 0; //user_id used by cloud save at the moment of starting a new game

//net banned players. If too often play dies in multiplayer.
//at this moment there are no mechanisms that allow to unlock these players except Clear ALL Progress option
  [System.NonSerialized] static public uint[] netBannedPlayersIDs = null;
  [System.NonSerialized] static public string[] netBannedPlayersNames = null; //same size array as IDs, every id has corresponding playerName
  [System.NonSerialized] static public bool netBannedPlayersChanged = false;

//the rating of current player is stored in this var. The lower it is, the less likley it will be 
//to join a game with a player that has a different rating. 
//Generally the rating increases or decreases by 1 for every game played. 
//If a player has a low rating, MultiplayerFairnessRatingMult can increase his rating faster.
  [System.NonSerialized] static public int netFairnessRatingVal = 0;//initial 0
  [System.NonSerialized] static public DateTime netFairnessRatingUpdateTime; //DateTime of last rating update
  [System.NonSerialized] static public bool netFairnessRatingStartedGame = false; //true if local player has started a multiplayer game
  [System.NonSerialized] static public bool netFairnessRatingChanged = false;
  // """""""""""""""""""""""""""""""""""""""""" end cloudsave vars

  //return cloud save conent. Bool emptySaveUID is used only for creation of new cloudsave
  static public string GetSaveString() { return GetSaveString( false ); }
  static public string GetSaveString( bool emptySaveUID )
  {
    var i = 0;
    uint empty_uid = 0;

    JSONObject g = new JSONObject(JSONObject.Type.OBJECT);

    // A game started while logged out gets the current account filled in on its first save. After
    // that it stays fixed.
    if( startGameCloudSaveUserID == (uint)0 ) startGameCloudSaveUserID = CloudSave_UserSession.logged_account_id;

    // A uid of 0 marks a save with no identity yet. CompareSave treats it as always older than a
    // real save.
    g.AddField("uid", emptySaveUID ? empty_uid : saveUID );
    g.AddField("startVer", startGameSaveVersion );
    g.AddField("startApp", startGameAppVersion );
    g.AddField("startDate", startGameDate );
    g.AddField("startUserID", startGameCloudSaveUserID );
    
    //general variables
    g.AddField("ver", saveVersion);
    g.AddField("app", GameConfig.GetApplicationVersion());
    g.AddField("userID", CloudSave_UserSession.logged_account_id );
    g.AddField("changesCounter", changesCounter);
    
    //get rest of game variables
    g.AddField("currentMission", currentMission);
    g.AddField("race", currentRace);

    g.AddField("gems", GetGems());
    g.AddField("gold" , GetGold());

    //subclasses save the data
    g.AddField("upgrade", Upgrades.GetSave());
    g.AddField("missions", MissionManager.GetSave());
    g.AddField("scrolls", scrolls.GetSave());
    g.AddField("tutorial", tutorialFinished);
    g.AddField("colors", TeamColorManager.GetSave());
    
    {
      JSONObject g1 = new JSONObject(JSONObject.Type.ARRAY);

      for( i=0; i<usedFreeBonusItems.Count; i++)
        g1.Add( usedFreeBonusItems[i] );

      g.AddField("usedFreeBonusItems", g1);
    }

    {
      JSONObject g1 = new JSONObject(JSONObject.Type.ARRAY);

      for( i=0; i<inAppPurchasesLog.Count; i++)
        g1.Add( inAppPurchasesLog[i] );

      g.AddField("inAppPurchasesLog", g1);
    }

    {
      JSONObject g1 = new JSONObject(JSONObject.Type.ARRAY);
      // The array is always written, and it is empty when there are no banned players. On load an
      // empty array leaves the field null.
      if( netBannedPlayersIDs != null && netBannedPlayersIDs.Length > 0 )
      {
        for( i=0; i<netBannedPlayersIDs.Length; i++)
          g1.Add( netBannedPlayersIDs[i] );
      }
      g.AddField("netBannedPlayersIDs", g1);
    }

    {
      JSONObject g1 = new JSONObject(JSONObject.Type.ARRAY);
      if( netBannedPlayersNames != null && netBannedPlayersNames.Length > 0 )
      {
        for( i=0; i<netBannedPlayersNames.Length; i++)
        {
          // Names are Base64-encoded only when written to the save. In memory they stay plain, and
          // LoadFromString decodes them again.
          string encodedString = B64.EncodeBase64( netBannedPlayersNames[i] );
          g1.Add( encodedString );
        }
      }
      g.AddField("netBannedPlayersNames", g1);
    }

    // Banned players are now part of the save string, so the pending-change flag is cleared.
    netBannedPlayersChanged = false;

    g.AddField("fairnessVal", netFairnessRatingVal );
    g.AddField("fairnessTime", netFairnessRatingUpdateTime.ToString("s") );

    netFairnessRatingChanged = false;
    // The rating is now part of the returned save string, so the prefs copy is dropped.
    // ReadFairnessRatingFromPrefs would otherwise let it override a later load.
    ResetFairnessRatingFromPrefs();

     return g.Print();
  }


  //load all data from saveString containing all player data
  static public bool LoadFromString(string saveString)
  {
    //clear all variables
    ClearAllMembers();

    //get subobjects of JSNONObject file and send it to all objects what need to read it
    var i = 0;
    int var_int = 0;
    string var_str = null;
    uint var_uint = 0;
    DateTime var_datetime = new DateTime();
    JSONObject g = new JSONObject(saveString);

    g.GetField(ref saveUID, "uid");
    g.GetField(ref startGameSaveVersion, "startVer");
    g.GetField(ref startGameAppVersion, "startApp");
    g.GetField(ref startGameDate, "startDate");
    g.GetField(ref startGameCloudSaveUserID, "startUserID");

    g.GetField(ref var_int, "ver");
    g.GetField(ref var_str, "app");
    g.GetField(ref var_uint, "userID");
    g.GetField(ref changesCounter, "changesCounter");

    //do not allow to load diffrent version of save format. Instead improve it
    if (var_int != saveVersion) 
    {
      // On a version mismatch, the header fields read above stay set from the save, while
      // everything else keeps its ClearAllMembers defaults.
      D.Log("Wrong Save version =" + var_int);
      return false;
    }
    else
    {

      //get data from save for all classes

      g.GetField( ref var_int, "gems");
      // fromSave=true keeps loading from raising the changes counter.
      SetGems( var_int, true);
      
      g.GetField( ref var_int, "gold");
      SetGold( var_int, true );
      
      Upgrades.LoadSave(g.GetField("upgrade"));
      MissionManager.LoadSave(g.GetField("missions"));
      scrolls.LoadSave(g.GetField("scrolls"));
      g.GetField(ref tutorialFinished, "tutorial");
      TeamColorManager.LoadSave(g.GetField("colors"));

      {
        JSONObject g1 = g.GetField("usedFreeBonusItems");
        if( g1 && g1.type == JSONObject.Type.ARRAY && g1.Count > 0 )
        {
          for( i=0; i<g1.Count; i++)
            usedFreeBonusItems.Add( (int)g1[i].i );
        }
      }

      {
        JSONObject g1 = g.GetField("inAppPurchasesLog");
        if( g1 && g1.type == JSONObject.Type.ARRAY && g1.Count > 0 )
        {
          for( i=0; i<g1.Count; i++)
            inAppPurchasesLog.Add( g1[i].str );
        }
      }

      {
        JSONObject g1 = g.GetField("netBannedPlayersIDs");
        if( g1 && g1.type == JSONObject.Type.ARRAY && g1.Count > 0 )
        {
          netBannedPlayersIDs = new uint[ g1.Count ];
          for( i=0; i<g1.Count; i++)
            netBannedPlayersIDs[ i ] = (uint) g1[i].i;
        }
      }

      {
        JSONObject g1 = g.GetField("netBannedPlayersNames");
        if( g1 && g1.type == JSONObject.Type.ARRAY && g1.Count > 0 )
        {
          netBannedPlayersNames = new string[ g1.Count ];
          for( i=0; i<g1.Count; i++)
            netBannedPlayersNames[ i ] = B64.DecodeBase64( g1[i].str );
        }
      }
      netBannedPlayersChanged = false;

      g.GetField(ref netFairnessRatingVal, "fairnessVal");
      // Reset to empty so a missing fairnessTime field leaves the update time at its default
      // instead of parsing leftover text.
      var_str = String.Empty;
      g.GetField(ref var_str, "fairnessTime");
      if( var_str.Length > 0 )
        DateTime.TryParse( var_str, out netFairnessRatingUpdateTime );

      netFairnessRatingStartedGame = false;
      netFairnessRatingChanged = false;
      // Read after the save fields on purpose, so a value still in prefs from an unfinished match
      // wins over the one in the save.
      ReadFairnessRatingFromPrefs();

      // A freshly loaded state counts as already saved, so IsChangesCounterRaisedSinceSave is
      // false until the next change.
      savedChangesCounter = changesCounter;

    }

    return true;

  }


//returns CompareSaveResult for the player saves save1 and save2. If the saves are conflicted, gives more information
  static public CloudSave.CompareSaveResult CompareSave( string save1, string save2 )
  {
    int var_int = 0;
    uint uid1 = 0;
    int gems1 = 0, gold1 = 0, stars1 = 0, upgrades1 = 0, changes1 = 0;
    uint uid2 = 0;
    int gems2 = 0, gold2 = 0, stars2 = 0, upgrades2 = 0, changes2 = 0;

    //player 1

    JSONObject g = new JSONObject( save1 );

    g.GetField(ref uid1, "uid");

    g.GetField( ref gems1, "gems");
    g.GetField( ref gold1, "gold");
    stars1 = MissionManager.GetStarsFromSave( g.GetField("missions"), true ); // no need to check if v0.0 here
    upgrades1 = Upgrades.GetNumOfUpgradesWithoutStartValInSave( g.GetField("upgrade"), true ); // no need to check if v0.0 here
    if( g.GetField("changesCounter") ) // v0.1 does not have that field
      g.GetField(ref changes1, "changesCounter");
    else
      changes1 = -1; // this is to make local save considered as old even if some content counters are same, because b
                   //  before a save was corrupted, that could lead to a local save which has different content but same counters
////////////////////////

    //player 2

    g = new JSONObject( save2 );

    g.GetField(ref uid2, "uid");

    g.GetField( ref gems2, "gems");
    g.GetField( ref gold2, "gold");
    stars2 = MissionManager.GetStarsFromSave( g.GetField("missions"), true ); // no need to check if v0.0 here
    upgrades2 = Upgrades.GetNumOfUpgradesWithoutStartValInSave( g.GetField("upgrade"), true ); // ^
    if( g.GetField("changesCounter") ) // v0.1 does not have that field
      g.GetField(ref changes2, "changesCounter");
    else
      changes2 = -1; // ^

////////////////////////
    if( uid1 != uid2 )
    {
      // A uid of 0 comes only from GetSaveString(true), an empty save made for a new cloud save.
      // An empty local save loses to any real remote save, and a real local save beats an empty
      // remote one. Two different non-zero uids come from separate games and cannot be ordered.
      if( uid1 == 0 )
        return CloudSave.CompareSaveResult.OldLocalSave;

      if( uid2 == 0 )
        return CloudSave.CompareSaveResult.NewLocalSave;

      return CloudSave.CompareSaveResult.Incompatible;
    }

    // With equal uids the saves are ranked by changes counter, then stars, then upgrades, then
    // gems, then gold, and the first difference decides. For example, counters 10 and 10 with
    // stars 12 and 15 give OldLocalSave before upgrades are ever looked at.
    if( changes1 < changes2 )
      return CloudSave.CompareSaveResult.OldLocalSave;

    if( changes1 > changes2 )
      return CloudSave.CompareSaveResult.NewLocalSave;

    if( stars1 < stars2 )
      return CloudSave.CompareSaveResult.OldLocalSave;

    if( stars1 > stars2 )
      return CloudSave.CompareSaveResult.NewLocalSave;

    if( upgrades1 < upgrades2 )
      return CloudSave.CompareSaveResult.OldLocalSave;

    if( upgrades1 > upgrades2 )
      return CloudSave.CompareSaveResult.NewLocalSave;

    if( gems1 < gems2 )
      return CloudSave.CompareSaveResult.OldLocalSave;

    if( gems1 > gems2 )
      return CloudSave.CompareSaveResult.NewLocalSave;

    if( gold1 < gold2 )
      return CloudSave.CompareSaveResult.OldLocalSave;

    if( gold1 > gold2 )
      return CloudSave.CompareSaveResult.NewLocalSave;


    return CloudSave.CompareSaveResult.EqualsSave;
  }


  //returns names of labels in format: 'Missions|Upgrades|Gems|Gold'
  static public string GetSavePreviewLabels()
  {
    // The lines are joined with "\n", in the same order as the values from GetSavePreview.
    return Trl.Get("tCloudLabelMissions") + "\n" + Trl.Get("tCloudLabelUpgrades") + "\n" + Trl.Get("tCloudLabelGems") + "\n" + Trl.Get("tCloudLabelGold");
  }


//returns main player save properties split to lines: 'missions | upgrades | gems | gold'
  static public string GetSavePreview( string save )
  {
    int gold1 = 0, gems1 = 0, stars1 = 0, upgrades1 = 0;
    JSONObject g = new JSONObject( save );

    g.GetField( ref gems1, "gems");
    g.GetField( ref gold1, "gold");

    stars1 = MissionManager.GetStarsFromSave( g.GetField("missions"), false );
    upgrades1 = Upgrades.GetNumOfUpgradesWithoutStartValInSave( g.GetField("upgrade"), false );

    return stars1 + "\n" + upgrades1 + "\n" + gems1 + "\n" + gold1;
  }

  //reads local save and returns cloudSaveUserId
  static public uint GetSaveCloudUserId()
  {
    // Returns 0 when there is no local save.
    return ( HaveGameSave() ? GetSaveCloudUserId( LoadGameSave() ) : 0 );
  }

  //reads given string and returns startGameCloudSaveUserID
  static public uint GetSaveCloudUserId( string playerSave )
  {
    uint uid = 0;
    JSONObject g = new JSONObject( playerSave );
    g.GetField(ref uid, "startUserID");
    return uid;
  }

  //return true if there is save on disk
  static public bool HaveGameSave()
  {
    return SaveWrapper.HasKey( savePlayerName );
  }
  
  //read player save from disk
  static public string LoadGameSave()
  {
    return SaveWrapper.GetString( savePlayerName ); // SaveWrapper.HasKey is done on LoadFromDisk. Empty string if no save
  }

  //save serialized save string into player save
  static public void StoreGameSave( string gameSave )
  {
    SaveWrapper.SetString( savePlayerName, gameSave);
    SaveWrapper.Save(); // will be called again on exit, no problem
    // Marks the current counter as saved for IsChangesCounterRaisedSinceSave.
    savedChangesCounter = changesCounter;
  }
  
  //delete save from disk. On deleteOnCloud will also try to send the deleted save to Cloud server
  static protected void DeleteGameSave( bool deleteOnCloud )
  {
    SaveWrapper.DeleteKey( savePlayerName );
    SaveLoadManager.DeleteAllSaves(); //clear saved mission data
    SaveWrapper.Save();

    // Resets the send timer before a deleted save is sent, so the send is not held back by the
    // last send time.
    CloudSave_Controller.ResetLastSendTime();
    if( deleteOnCloud )
      CloudSave_Controller.Instance.TrySendDeletedSave();
  }

//do a local save
  static public void SaveToDisk()
  {
    Init(); // because DontDestroyOnLoad is used for cloudsave and it requires Init before all
    StoreGameSave( GetSaveString() );
  }


  //do local save and try to send the changed save to server
  static public void SaveImmediatelyAfterImportantChange()
  {
    SaveToDisk();
    CloudSave_Controller.ResetLastSendTime();

    CloudSave_Controller.Instance.TrySendChangedLocalSave();
  }


  //generate unique id for this save
  static public uint GenerateSaveUID()
  {
    // The result is always at least 1, because the random part, seconds/60 and milliseconds/1000
    // are never negative. So a generated uid never equals 0, the value written for an empty cloud
    // save. The sum is at most about 1 + 0.983 + 0.999 = 2.982, so the uid stays below roughly
    // 29,823,334.
    return (uint)( 1 + ( Random.Range( 0f, 1f ) + (float)DateTime.Now.Second / 60f + (float)DateTime.Now.Millisecond / 1000f ) * 10000000 );
  }

//clears trace of current game and start new save
  static public void ClearSave( bool deleteOnCloud ) 
  {
    Init();
    ClearAllMembers();// clear local vars
    DeleteGameSave( deleteOnCloud );//detele save from disk
  }

//clears the trace of current game, but does not delete current cloud save on CloudSave server
  static public void DeleteSaveOnRegisterNewCloudAccount()
  {
    ClearSave( false );
  }

  //fill player vars with data from save on disk
  static public bool LoadFromDisk()
  {
    if (!HaveGameSave()) return false;
    string save = LoadGameSave();
    // An existing but empty stored string counts as no save.
    if (save.Length == 0) return false;

    bool ret = LoadFromString(save);
    return ret;
  }

  //this function returns the save to be exported to cloud game save server
  // if it is empty, will create new player save and fech unmodified save which only has empty UID 
  static public string ExportCloudSave()
  {
    string ret = String.Empty;
    string missionsCSString = String.Empty;

    if( HaveGameSave() )
    {
      ret = LoadGameSave();

      // this 'if' is important, because export is called more than once after mig of old save format to CS
      if( GetSaveCloudUserId( ret ) == 0 )
      {
        // An older local save with no startUserID is re-saved once so GetSaveString fills it in.
        // Later exports then take the stored copy directly.
        SaveToDisk();
        ret = LoadGameSave();
      }

      // Mission data is attached only to the exported copy under "SaveLoadManager". The local
      // player save is left unchanged.
      missionsCSString = SaveLoadManager.ExportMissionsToCloudSave();

      if( missionsCSString.Length > 0 )
      {
        JSONObject retJSON = new JSONObject( ret );
        retJSON.AddField( "SaveLoadManager", missionsCSString );
        ret = retJSON.Print();
      }

    }
    else
    {
      Init();

      ret = GetSaveString( true );

    }

    return ret;
  }

//applies input save ( from Cloud server ) to current save
  static public void ImportCloudSave( string save )
  {
    string missionsCSString = String.Empty;
    uint csUid = 0;
    JSONObject retJSON = new JSONObject( save );
    retJSON.GetField( ref missionsCSString, "SaveLoadManager" );
    retJSON.GetField( ref csUid, "startUserID" );

//delete all missions saves if there is another cloudUser
    if( csUid != 0 && startGameCloudSaveUserID != 0 && csUid != startGameCloudSaveUserID )
      SaveLoadManager.DeleteAllSaves();

    SaveLoadManager.ImportMissionsFromCloudSave( missionsCSString );
                
    // The whole cloud string, including its "SaveLoadManager" field, becomes the local save.
    StoreGameSave( save );

    // If the class is already loaded, the reset forces Init to reload from the save just stored.
    // Otherwise the next Init picks it up anyway.
    if( initialized ) 
    { 
      initialized = false; 
      Init(); 
    } 

  }


  //initialize all class data with 0 and load player data from disk
  static public void Init()
  {
    // Every call after the first returns at once, so Init is cheap enough to call at the top of
    // accessors.
    if (initialized) return;
    initialized = true;

    AntiCheat.Initialize();

    Debug.Log("Player.Init");
    ClearAllMembers();
    LoadFromDisk();
  }

  //clear all member variables
  static public void ClearAllMembers()
  {
    //reload all members data to be 0
    currentMission = String.Empty;
    currentRace = 0;
    // A new game starts with 1 gem, not 0.
    gems = 1;
    scrolls = new Scrolls();
    gold = 0;
    tutorialFinished = 0;
    changesCounter = 1;
    // A fresh game starts with a counter of 1 and a saved counter of 0. It therefore counts as
    // unsaved until it is stored.
    savedChangesCounter = 0;
    Upgrades.ClearAllMembers();
    MissionManager.ClearAllMembers();
    TeamColorManager.ClearAllMembers();
    usedFreeBonusItems.Clear();
    inAppPurchasesLog.Clear();

    // Every clear starts a new game identity. LoadFromString overwrites these fields when the save
    // has them.
    saveUID = GenerateSaveUID();
    startGameSaveVersion = saveVersion;
    startGameAppVersion = GameConfig.GetApplicationVersion();
    startGameDate = DateTime.Now.ToString("s");
    startGameCloudSaveUserID = CloudSave_UserSession.logged_account_id;

    netBannedPlayersIDs = null;
    netBannedPlayersNames = null;
    netBannedPlayersChanged = false;

    netFairnessRatingVal = 0 ;
    netFairnessRatingUpdateTime = new DateTime();
    netFairnessRatingStartedGame = false;
    netFairnessRatingChanged = false;
  }

//does player have removeAds upgrade
  static public bool HasRemovedAds()
  {
    Init();
    return ( GetUpgrade( eUpgrade.removeAds ) > 0 );
  }


  //return current number of units taken by player
  static public int GetUnitsCount( eUpgrade u )
  {
    Init();
    return Upgrades.GetParam((int)u).GetUnitsCount();
  }

  //set current number of units taken by player
//don't use this for multiplayer game. Use for exporting save to CS
  static public void AddUnitsCount(eUpgrade u, int amount)
  {
    Init();
    var param = Upgrades.GetParam((int)u);
    // The amount is added to the count without multiplayer limits, not to the limited count.
    param.SetUnitsCount(param.GetUnitsCountWithoutMultiplayerLimits() + amount);
  }

  //gets prefix of race e.g. 'human_'
  static public string GetCurrentRacePrefix()
  {
    return GetRacePrefix((eRace)currentRace);
  }

  /// gets prefix of race e.g. 'human_'
  static public string GetRacePrefix(eRace race)
  {
    if( race == eRace.num ) race = eRace.human;
    // Returns the enum name itself, for example "elf" for eRace.elf. eRace.num, which also means
    // "no race" for raceAfterTutorial, maps to human.
    return race.ToString();
  }

  //add gems to current number
  static public void AddGems(int a)
  {
    SetGems( GetGems() + a );
    SaveToDisk();
  }
  
  static public void SetGems(int a) { SetGems( a, false ); }

  // set amount of player gems. Should not be called from meaningfull in game code - saves too often 
  static public void SetGems(int a, bool fromSave)
  {
    gems.setValue(a);
    if( !fromSave ) RaiseChangesCounter();

  }

  //return current player gems
  static public int GetGems()
  {
    return gems.getValue();
  }

  //set race that will be after tutorial
  static public void SetRaceAfterTutorial(eRace r)
  {
    raceAfterTutorial = r;
  }
  
  //set current mission (this is used before load mission level)
  static public void SetCurrentMission(string m)
  {
    // Choosing a mission or race directly drops any pending after-tutorial race.
    raceAfterTutorial = eRace.num;
    currentMission = m;
    RaiseChangesCounter();
  }

  //set current race (it is used before load mission level)
  static public void SetCurrentRace(eRace r)
  {
    raceAfterTutorial = eRace.num;
    currentRace = (int)r;
    RaiseChangesCounter();
  }

//set difficulty that overwrites actual difficulty in missions loading
//the overwriting diff is set once
//this function exists becouse there is button in MessageBoxEnterScroll that shows info about difficulty
//and calls a message box window with a message about how difficulty was overwriten to another (some function should execut after message box closed)
//and overwriting need to be done only once even after back and re-entering
  static public void OverwriteDifficulty(int diff)
  {
    overwrittenDifficulty = diff;
  }

  //returns difficulty, that is set in mission level
  static public int GetDifficulty()
  {
    Init();
    // -1 means no overwrite. Any value of 0 or more replaces the mission's own difficulty.
    return ( overwrittenDifficulty < 0 ) ? GetDifficultyWithoutOverwrite() : overwrittenDifficulty;
  }

  //returns difficulty that was set while playing  actual mission level, without overwriting it
  static public int GetDifficultyWithoutOverwrite()
  {
    Init();
    return GetDifficultyWithoutOverwrite( currentMission );
  }

  //returns difficulty that was set playing mission with that ID. May be other than actual mission being played.
  static public int GetDifficultyWithoutOverwrite( string missionID )
  {
    Init();
    // Stars above 2 read as difficulty 2.
    return Mathf.Min( MissionManager.GetStars( missionID ), 2 );
  }


//set difficulty for the current mission
  static public void SetDifficulty(int a)
  {
    Init();
    MissionManager.SetStars( currentMission, a );
    RaiseChangesCounter();
  }


  //raises number of important changes done to save, e.g. not the coin is picked, but a full gem is bought etc
  static public void RaiseChangesCounter()
  {
    Init(); // to avoid sequential calls of RaiseChangesCounter after external instantiaiting, for example like in cloudsave unit test. One of the calls load the save with raises coutner which could lead to unit test fail, because of 1 step diffs(cloudsave treats more than 1 step diff as incompatible)
    ++changesCounter;
  }

  static private int savedChangesCounter = 0;
  static public bool IsChangesCounterRaisedSinceSave()
  {
    return savedChangesCounter != changesCounter;
  }

  //size of team of player
  static public int GetTeamSize(eParty p)
  {
    eRace race = Party.GetPlayerRace(p);
    // Human teams grow with the human_TeamSize upgrade, starting at 6. Every other race has a
    // fixed team of 9.
    return race == eRace.human ? GetUpgrade(p, eUpgrade.human_TeamSize) + 6 : 9;
  }


  //get value of upgrade a
  static public int GetUpgrade(eUpgrade a)
  {
    return GetUpgrade(Party.GetLocalPlayerParty(), a);
  }

  static public int GetUpgrade(eParty p, eUpgrade a)
  {
    Init();

    // During a multiplayer game the upgrade values come from the match for each party, not from
    // the local save.
    if (MultiplayerGame.instance)
      return MultiplayerGame.instance.GetPlayerUpgrade(p, a);

    UParam u = Upgrades.GetParam((int)a);
    return u ? u.GetVal() : 0;
  }

  static public bool HasUpgrade(eUpgrade a)
  {
    return HasUpgrade(Party.GetLocalPlayerParty(), a);
  }

  static public bool HasUpgrade(eParty p, eUpgrade a)
  {
    UParam u = Upgrades.GetParam((int)a);
    // "Has" means raised above the upgrade's start value, not just non-zero. An unknown upgrade
    // gives false.
    return u ? (GetUpgrade(p, a) > u.startVal) : false;
  }

  //increase value of upgrade a by 1
  static public void AddUpgrade(eUpgrade a)
  {
    var u = Upgrades.GetParam((int)a);
    u.AddVal( 1 );
    
    if( a == eUpgrade.removeAds )
      AdsManager.UpdateRemovedAds();

    SaveToDisk();
  }

  //price of upgrade i
  static public int UpgradePrice(int a)
  {
    return Upgrades.GetParam(a).UpgradePriceGem();
  }



  //returns true if player can upgrade upgrade a
  static public bool CanUpgrade(eUpgrade a)
  {
    return Upgrades.GetParam((int)a).CanUpgrade();
  }

  static public void ClearAllUpgrades()
  {
    Upgrades.ClearAll();
    SaveToDisk();
  }
  
  //return current race hero available upgrades
  static public eUpgrade[] GetAvailableHeroes()
  {
    return GetAvailableHeroes((eRace)currentRace);
  }
  
  //return the heroes of the race r
  static public eUpgrade[] GetAvailableHeroes(eRace r)
  {
    if (r == eRace.human)
      return new eUpgrade[] { eUpgrade.human_Hero1 };
    else if (r == eRace.elf)
      return HasMission(MissionManager.instance.elfHero2Mission) ? new eUpgrade[] { eUpgrade.elf_Hero1, eUpgrade.elf_Hero2 }
                                                                 : new eUpgrade[] { eUpgrade.elf_Hero1 };
    else if (r == eRace.greenskin)
      return HasMission(MissionManager.instance.greenskinOrcHeroMission) ? new eUpgrade[] { eUpgrade.greenskin_GoblinHero, eUpgrade.greenskin_DragonHero, eUpgrade.greenskin_OrcHero }
                                                                         : new eUpgrade[] { eUpgrade.greenskin_GoblinHero, eUpgrade.greenskin_DragonHero };
    else if (r == eRace.dwarf)
      return HasMission(MissionManager.instance.dwarfCrossbowHeroMission) ? new eUpgrade[] { eUpgrade.dwarf_MainHero, eUpgrade.dwarf_TankHero, eUpgrade.dwarf_CrossbowHero }
                                                                          : new eUpgrade[] { eUpgrade.dwarf_MainHero, eUpgrade.dwarf_TankHero };
    else
    {
      Debug.LogError ("Not defined race");
      return new eUpgrade[] { eUpgrade.human_Hero1 };
    }
  }

  //returns path to a hero asset upgrade upgr
  static public string GetHeroUnitPrefabFromUpgrade(eParty p, eUpgrade upgr)
  {
    // The level is clamped to 1..5, so an upgrade value of 0 still loads the level 1 prefab, e.g.
    // "Units/elf/Unit_Hero2_1".
    var lvl = Mathf.Clamp(GetUpgrade(p, upgr), 1, 5);

    if( upgr == eUpgrade.human_Hero1 ) 
      return "Units/" + eRace.human.ToString() + "/" + "Unit_Hero1_" + lvl;
    else if( upgr == eUpgrade.elf_Hero1 ) 
      return "Units/" + eRace.elf.ToString() + "/" + "Unit_Hero1_" + lvl;
    else if( upgr == eUpgrade.elf_Hero2 ) 
      return "Units/" + eRace.elf.ToString() + "/" + "Unit_Hero2_" + lvl;
    else if( upgr == eUpgrade.greenskin_GoblinHero ) 
      return "Units/" + eRace.greenskin.ToString() + "/" + "Unit_GoblinHero_" + lvl;
    else if( upgr == eUpgrade.greenskin_DragonHero ) 
      return "Units/" + eRace.greenskin.ToString() + "/" + "Unit_DragonHero_" + lvl;
    else if( upgr == eUpgrade.greenskin_OrcHero ) 
      return "Units/" + eRace.greenskin.ToString() + "/" + "Unit_OrcHero_" + lvl;
    else if( upgr == eUpgrade.dwarf_MainHero ) 
      return "Units/" + eRace.dwarf.ToString() + "/" + "Unit_MainHero_" + lvl;
    else if( upgr == eUpgrade.dwarf_TankHero ) 
      return "Units/" + eRace.dwarf.ToString() + "/" + "Unit_TankHero_" + lvl;
    else if( upgr == eUpgrade.dwarf_CrossbowHero ) 
      return "Units/" + eRace.dwarf.ToString() + "/" + "Unit_CrossbowHero_" + lvl;
    else {
      Debug.LogError ("missing race");
      return "Units/" + eRace.human.ToString() + "/" + "Unit_Hero1_" + lvl;;
    }
  }
  
  static public bool HasMission( string a )
  {
    Init();
    return MissionManager.GetStars( a ) > 0;
  }

  static public void Victory( bool addStar )
  {
    // Skirmish wins keep scrolls but never add a star. Tutorial wins only save.
    if (Skirmish.skirmish)
    {
      scrolls.CopyScrollsFrom( Mission.GetScrolls(), true );
      scrolls.RemoveNegativeScrolls();
      RaiseChangesCounter();
    }
    else if( !Tutorial.tutorial )
    {
      if( addStar ) MissionManager.AddStar( currentMission );
      scrolls.CopyScrollsFrom( Mission.GetScrolls(), true );
      scrolls.RemoveNegativeScrolls();
      RaiseChangesCounter();
    }

    SaveToDisk();
  }
  
  //get scroll available in player campaing
  static public Scrolls GetScrolls()
  {    
    Init();
    return scrolls;    
  }
  
  //add gold to current amount
  static public void AddGold(int g)
  {
    // Does not save to disk. Callers that need persistence call SaveToDisk, as AddExtraGoldReward
    // does.
    SetGold( GetGold() + g );
  }
  
  static public void SetGold (int g) { SetGold( g, false ); }

  //set player gold amount. Should not be set by meaningfull game code ( saves too often )
  static public void SetGold (int g, bool fromSave)
  {
    gold.setValue(g);
    if( !fromSave ) RaiseChangesCounter();
  }

  //return amount of player gold
  static public int GetGold()
  {
    return gold.getValue();
  }
  
  static public void AddExtraGoldReward (int g)
  {
    Init();
    AddGold (g);
    SaveToDisk();
  }


  static public bool HaveUsedFreeBonusItem( int id )
  {
    var i = 0;
    for( i=0; i<usedFreeBonusItems.Count; i++ )
    {
      if( usedFreeBonusItems[i] == id ) return true;
    }
    return false;
  }


  static public void SetUsedFreeBonusItem( int id )
  {
    usedFreeBonusItems.Add( id );
    RaiseChangesCounter();
  }


  static public void AddInAppPurchaseLog( string inAppLog )
  {

    // The log entry is Base64-encoded once, when it is added, and saved as is. Unlike banned
    // names, it is never decoded on load.
    inAppPurchasesLog.Add( B64.EncodeBase64( inAppLog ) );
    RaiseChangesCounter();
  }

  static public List<string> GetInAppPurchaseLog()
  {
    return inAppPurchasesLog;
  }

  //set tutorial finished for race
  static public void SetTutorialFinished (eRace race)
  {
    Init();
    var r = (int)race;
    // One bit per race, taken from the enum value. For example, race value 2 sets the bit worth 4.
    tutorialFinished = tutorialFinished | (1 << r);
    RaiseChangesCounter();
  }
  
  // is any of the races finished
  static public bool IsAnyTutorialFinished ()
  {
      Init();
      return tutorialFinished > 0;
  }
  
  //is tutorial finished for race
  static public bool IsTutorialFinished(eRace race)
  {
      Init();

      var r = (int)race;
      return (tutorialFinished & (1 << r)) != 0;
  
  }
  
  static public eUpgrade GetUnlockRaceUpgrace(eRace race)
  {
    var ret = eUpgrade.none;
    
    if( race == eRace.human )
      ret = eUpgrade.none;
    else if( race == eRace.greenskin )
      ret = eUpgrade.greenskin_Race;
    else if( race == eRace.elf )
      ret = eUpgrade.elf_Race;
    else if( race == eRace.dwarf )
      ret = eUpgrade.dwarf_Race;
    else
      Debug.LogError ("Wrong race " + race);

    return ret;
  }
  
  //has race unlocked
  static public bool HasRaceUnlocked( eRace race )
  {
    Init();

    eUpgrade u = GetUnlockRaceUpgrace( race );
              
    return u != eUpgrade.none ? HasUpgrade( u ) : true;

  }

  //unlock race
  static public void UnlockRace( eRace race )
  {
    Init();

    eUpgrade u = GetUnlockRaceUpgrace( race );
              
    if( u == eUpgrade.none ) return;
    
    AddUpgrade( u );
    
    SaveToDisk();
  }

//return scene tutorial name for race
  static public string GetTutorialSceneName( eRace race )
  {
    if( !Race.IsAnyPlayableRace( race ) ) Debug.LogError ("Wrong race " + race);

    return MissionManager.GetTutorialMission( race );
  }


  //return race of tutorial scene
  static public eRace GetTutorialSceneRace( eRace race )
  {
    if( !Race.IsAnyPlayableRace( race ) ) Debug.LogError ("Wrong race " + race);

    return MissionManager.GetTutorialMissionRace( race );
  }

  //scene to go back to for the current race (base, map or main menu), from a mission or from the map
  static public string GetBaseSceneName() { return GetLoadBaseOrMapSceneName( (eRace)currentRace, false ); }
  static public string GetBaseSceneNameFromMap() { return GetLoadBaseOrMapSceneName( (eRace)currentRace, true ); }
  //the current race has its base once its first mission is won
  static public bool HasBaseForCurrentRace() { return IsFirstRaceMissionFinished( (eRace)currentRace ); }

//return scene base name for race
  static public string GetBaseSceneName( eRace race )
  {
    if( !Race.IsAnyPlayableRace( race ) ) Debug.LogError ("Wrong race " + race);

    return LoadingLevel.levelBasePrefix + race.ToString();
  }
  
  //returns scene map name of race
  static public string GetMapSceneName(eRace race)
  {
    if( !Race.IsAnyPlayableRace( race ) ) Debug.LogError ("Wrong race " + race);

    return LoadingLevel.levelMapPrefix + race.ToString();
  }

//returns true or false if the first mission of the race is complete
  static public bool IsFirstRaceMissionFinished(eRace race)
  {
    Init();

    string zeroMission = MissionManager.GetFirstRaceMission( race );
    // A race with no first mission counts as not finished.
    return zeroMission != String.Empty ? HasMission( zeroMission ) : false;
  }


  //return base/map level scene name for a race
  static public string GetLoadBaseOrMapSceneName(eRace race, bool fromMap)
  {
    // this function is called after return from mission.

    Init();

    bool beforeTutorialOrFirstMission = false;
    if( !fromMap )
    {

      if( currentMission == null || currentMission == String.Empty || Tutorial.tutorial )
        beforeTutorialOrFirstMission = true;

      // if comming from tutorial, the levelRace will have been changed to the one, after tutorial finished
      // goBack to the Before-Tutorial-Race
      if( beforeTutorialOrFirstMission )
        if( IsAnyTutorialFinished() && raceAfterTutorial != eRace.num )
          race = raceAfterTutorial;
    }

    // Human or dwarf with no tutorial finished goes to the main menu. If the race's first mission
    // is unfinished, the player goes to the main menu when coming from the map or before any
    // tutorial, and to the map scene otherwise. Any other case goes to the base scene.
    return ( ( race == eRace.human || race == eRace.dwarf ) && !IsAnyTutorialFinished() ) ? LoadingLevel.levelMainMenu :
           ( !IsFirstRaceMissionFinished(race) ) ? 
             ( fromMap || ( beforeTutorialOrFirstMission && !IsAnyTutorialFinished() ) ? // no need to check for any tutorial, because  Tutorial.GetTutorialRace is first in campaign ( unreachable anyway if no tutorial ), but check anyway
             LoadingLevel.levelMainMenu : GetMapSceneName( race ) ) :  
           GetBaseSceneName( race ); // the only case when race cannot be tutorial race - it is launching game loaded from save

  }


  //return base/map level scene name for a race
  static public eRace GetLoadBaseOrMapSceneRace(eRace race, bool fromMap)
  {
    // this function is called after return from mission.

    Init();

    // The race swap here must match GetLoadBaseOrMapSceneName, so the scene name and the race
    // chosen with it stay paired.
    bool beforeTutorialOrFirstMission = false;
    if( !fromMap )
    {

      if( currentMission == null || currentMission == String.Empty || Tutorial.tutorial )
        beforeTutorialOrFirstMission = true;

      // if comming from tutorial, the levelRace will have been changed to the one, after tutorial finished
      // goBack to the Before-Tutorial-Race
      if( beforeTutorialOrFirstMission )
        if( IsAnyTutorialFinished() && raceAfterTutorial != eRace.num )
          race = raceAfterTutorial;
    }

    return race;
  }


  static public float GetExtraMissionGoldMul( eParty party )
  {
    float ret = 1f;

    eRace race = Party.GetPlayerRace( party );

    // The bonuses stack by race order: human gets only its own bonus, dwarf gets dwarf and human,
    // and elf gets all four. For example, an elf with elf 2, greenskin 1, dwarf 0 and human 1 gets
    // 1 + 0.2 + 0.1 + 0 + 0.1 = 1.4.
    if( race == eRace.elf )
      ret += 0.1f * GetUpgrade( party, eUpgrade.elf_ExtraMissionGold );
    if( race == eRace.elf || race == eRace.greenskin )
      ret += 0.1f * GetUpgrade( party, eUpgrade.greenskin_ExtraMissionGold );
    if( race == eRace.elf || race == eRace.greenskin || race == eRace.dwarf )
      ret += 0.1f * GetUpgrade( party, eUpgrade.dwarf_ExtraMissionGold );

    ret += 0.1f * GetUpgrade( party, eUpgrade.human_ExtraMissionGold );

    return ret;
  }


  static public bool IsNetBannedPlayerID( uint uid )
  {
    var i = 0;
    // A null list means nobody is banned.
    for( i=0; netBannedPlayersIDs != null && i<netBannedPlayersIDs.Length; ++i )
    {
      if( netBannedPlayersIDs[i] == uid )
      {
        return true;
      }
    }

    return false;

  }

  /// <summary>
  /// Both arrays grow by one and keep the same index for an id and its name. An id already in the
  /// list is appended again.
  /// </summary>
  static public void AddNetBannedPlayerID( uint uid, string name )
  {
    var i = 0;

    uint[] oldArrayIds = netBannedPlayersIDs;
    string[] oldArrayNames = netBannedPlayersNames;

    if( oldArrayIds != null )
      netBannedPlayersIDs = new uint[ oldArrayIds.Length + 1 ];
    else
      netBannedPlayersIDs = new uint[ 1 ];

    if( oldArrayNames != null )
      netBannedPlayersNames = new string[ oldArrayNames.Length + 1 ];
    else
      netBannedPlayersNames = new string[ 1 ];

    if( oldArrayIds != null )
    {
      for( i = 0; i < oldArrayIds.Length; i++ )
      {
        netBannedPlayersIDs[ i ] = oldArrayIds[ i ];
      }
    }

    if( oldArrayNames != null )
    {
      for( i = 0; i < oldArrayNames.Length; i++ )
      {
        netBannedPlayersNames[ i ] = oldArrayNames[ i ];
      }
    }

    netBannedPlayersIDs[ netBannedPlayersIDs.Length - 1 ] = uid;
    netBannedPlayersNames[ netBannedPlayersNames.Length - 1 ] = name;

    RaiseChangesCounter();
    netBannedPlayersChanged = true;
  }


  static public void ClearNetBannedPlayersIDs( bool saveChanges )
  {
    // The changes counter is raised and the save written only when there was something to clear.
    if( netBannedPlayersIDs != null ||  netBannedPlayersNames != null )
    {
      netBannedPlayersIDs = null;
      netBannedPlayersNames = null;
      RaiseChangesCounter();
      netBannedPlayersChanged = true;
      if( saveChanges ) SaveToDisk();
    }
  }


  static public bool IsUsingMultiplayerFairnessRating()
  {
    // check for zero number is to make sure that terrorists will not be able to turn off maching maiking by hacking settings.txt of game
    var versionNumber = GameConfig.GetVersionNumber( GameConfig.GetApplicationVersion() );
    // The rating is used only when the version number is a multiple of 1000. For example, 12000
    // reads the config flag and 12003 always returns false.
    if( (versionNumber % 1000) == 0 )
      return ( GameConfig.GetConfigValueAsBool("MultiplayerUseFairnessRating") );
    return false;
  }

  static public void ResetFairnessRating()
  {
    netFairnessRatingVal = 0;
    SaveFairnessRatingToPrefs();
    SaveToDisk();
  }

  // rating param actions:
  //action2 : on game start
  static public void UpdateFairnessRatingOnStartMultiplayerGame()
  {
    if( !IsUsingMultiplayerFairnessRating() ) return;

    netFairnessRatingStartedGame = true;
    netFairnessRatingChanged = true;
    // The rating never drops below MultiplayerFairnessRatingMinVal. It is written to prefs right
    // away, so if the game is quit mid-match the lowered value is read back on the next load.
    netFairnessRatingVal = Mathf.Max( netFairnessRatingVal - 1, GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingMinVal") );
    netFairnessRatingUpdateTime = DateTime.Now;
    SaveFairnessRatingToPrefs();

    DevConsole.Log("Fairness Start -> " + netFairnessRatingVal);
  }

  //action action3 : on game end
  static public void UpdateFairnessRatingOnEndMultiplayerGame( bool disconnected  )
  {
    if( !IsUsingMultiplayerFairnessRating() ) return;

    // An end with no recorded start is ignored, so a game only changes the rating if the start was
    // seen first.
    if( !netFairnessRatingStartedGame ) return;

    netFairnessRatingStartedGame = false;
    netFairnessRatingChanged = true;
    if( !disconnected)
      netFairnessRatingVal = Mathf.Min( netFairnessRatingVal + 1 + 1, GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingMaxVal") );
    netFairnessRatingUpdateTime = DateTime.Now;
    // The prefs copy is only needed while a match is running. Once the game has ended, the value
    // lives in the save.
    ResetFairnessRatingFromPrefs();

    DevConsole.Log("Fairness End -> " + netFairnessRatingVal);
  }

//action  far filter. Lower filter val will bring matching between close-level players, higher - between far-level players.
  static public int GetMultiplayerFairnessRating()
  {
    return IsUsingMultiplayerFairnessRating() ? netFairnessRatingVal : 0;
  }

  static public bool IsLowLevelMultiplayerFairnessRating()
  {
    return ( IsUsingMultiplayerFairnessRating() ? ( netFairnessRatingVal <= GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingLowLimit") ) : false );
  }

  static public void SaveFairnessRatingToPrefs()
  {
    ObscuredPrefs.SetInt("FairnessRatingVal", netFairnessRatingVal );
    ObscuredPrefs.SetString("FairnessRatingUpdateTime", netFairnessRatingUpdateTime.ToString("s") ); 
    ObscuredPrefs.Save();
  }

  static public void ResetFairnessRatingFromPrefs()
  {
    ObscuredPrefs.DeleteKey("FairnessRatingVal");
    ObscuredPrefs.DeleteKey("FairnessRatingUpdateTime");
    ObscuredPrefs.Save();
  }

  static public void ReadFairnessRatingFromPrefs()
  {
    // fairness Rating saved to prefs
    if( ObscuredPrefs.HasKey("FairnessRatingVal") )
    {
      netFairnessRatingVal = ObscuredPrefs.GetInt("FairnessRatingVal");
      DevConsole.Log("Fairness read from prefs -> " + netFairnessRatingVal);
    }
    if( ObscuredPrefs.HasKey("FairnessRatingUpdateTime") )
      DateTime.TryParse( ObscuredPrefs.GetString("FairnessRatingUpdateTime"), out netFairnessRatingUpdateTime ); 
  }

  //action7 : done every  FairnessRatingRaiseLowLimitTimeMin
  static public void StepMultiplayerFairnessRating()
  {
    if( !IsUsingMultiplayerFairnessRating() ) return;
    
    if( IsLowLevelMultiplayerFairnessRating() )
    {
      var minutes = GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingRaiseLowLimitTimeMin");
      // A zero interval turns time-based raising off and keeps the division below from running
      // with zero.
      if( minutes == 0 ) return;
      var diffT = DateTime.Now - netFairnessRatingUpdateTime;
      var steps = (int)( diffT.TotalMinutes / minutes );
      if( steps <= 0 ) return;

      // The rating is capped at LowLimit+1, just above the low limit. After that
      // IsLowLevelMultiplayerFairnessRating is false and stepping stops. For example, a 30 minute
      // interval with 95 minutes elapsed gives 3 steps.
      netFairnessRatingVal = Mathf.Min( netFairnessRatingVal + steps, GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingLowLimit") + 1 );
      netFairnessRatingUpdateTime = DateTime.Now;
      netFairnessRatingChanged = true;

      DevConsole.Log("Fairness time low rise -> " + netFairnessRatingVal );
    }
  }


  static public bool CanCreateMultiplayerClan()
  {
    return true;
  }






  //------------------------------------ game events(not interactive) ------------------------

  //on back in multiplayer level
  //result is where player want to go back
  static public void BackFromMulti( eBackFromMulti result )
  {
  }

  //ends multiplayer mission
  static public void EndMultiMission()
  {
  }

  //Called after migration of host 
  static public void OnMultiplayerHostMigrated()
  {

  }

  static public string GemsText( int i )
  {
    // Counts 0 to 4 use their own translation key, such as "t3Gems". Any other count is written as
    // the number followed by "tGems", e.g. " 7 " plus the text.
    return (i >= 0 && i < 5) ? " " + Trl.Get("t" + i + "Gems") : " " + i + " " + Trl.Get("tGems");
  }
}
