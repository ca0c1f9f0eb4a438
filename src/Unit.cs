/*
 * Runs one squad of up to nine soldiers on the hex map: it holds the squad's stats and its state
 * for the current turn, and drives movement, attacks, healing, incoming hits, death and its list
 * of scrolls (timed effects). The Start coroutine either replaces the unit with a higher-upgrade
 * prefab or spawns the AnimatedCharacter soldiers, scales HP by soldier count and applies
 * difficulty, saved and upgrade values. After that, game code calls NewTurn, then Move, Attack or
 * HealOther, then EndTurn; each action sets moveRange to the -100 sentinel and stores the earlier
 * value in moveRangeBeforeAction. Hits go through Hit, GetTakenDamage and ResolveDeath, which
 * lowers the soldier count to match remaining HP. In multiplayer each local change is sent through
 * MultiplayerGame, and the OnRemote methods apply the values received without sending them again.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class Unit : MonoBehaviour
{
    // ==== Mission Settings ====
    [Header("==== Mission Settings ====")]
    public int    missionID       = -1;    // -1 means not assigned, -2 means summoner 
    /// <summary>
    /// Start raises this to at least attackRange, Hit resets it to 8 or 99 depending on AIsetting,
    /// and it is stored as save field 10.
    /// </summary>
    public int    viewRange       = 20;
    /// <summary>
    /// eParty.delayed deactivates the GameObject at the end of Start, and SetParty reactivates it
    /// once a real party is assigned.
    /// </summary>
    public eParty party;

    /// <summary>
    /// Lets a non-player unit receive the player's upgrade replacement in Start and the greenskin
    /// and dwarf armor bonuses, as if it belonged to a player party.
    /// </summary>
    public bool      usePlayerUpgrade;
    public eAIType   AIsetting     = eAIType.standard;


    // ==== General Settings ====
    [Header("==== General Settings ====")]
    public eRace        race;
    public eUpgrade     upgrade;
    /// <summary>
    /// Level of this prefab for its upgrade. If the player owns a higher level of the same upgrade,
    /// Start swaps this unit for that prefab.
    /// </summary>
    public int          upgradeVal       = 100;
    /// <summary>
    /// An empty name becomes "tUpgrade_" plus the upgrade number, and Start then passes it through
    /// Trl.Get, so after Start this holds the translated text.
    /// </summary>
    public string       uName            = "Infantry";
    public string       info = string.Empty;
    public int          iconIndex;
    public Material     portrait;

    public eUnitType    type;
    /// <summary>
    /// Set per soldier in the inspector. Start multiplies it by count, so afterwards it is the
    /// whole squad's HP, e.g. 100 with 9 soldiers gives 900.
    /// </summary>
    public float        HP              = 100;
    /// <summary>
    /// Indexed by Player.GetDifficulty(), only outside multiplayer, and only when the array has an
    /// entry for that index; difficultyAttack works the same way.
    /// </summary>
    public float[]      difficultyHP;
    public float        attack          = 30;
    public float[]      difficultyAttack;
    /// <summary>
    /// Start caps this at 9 and, for player parties on non-premium units, at the team size; it
    /// falls as HP drops and rises through Join.
    /// </summary>
    public int          count           = 9;
    
    /// <summary>
    /// Given in the inspector as hexes. Start multiplies it by 3, so 4 becomes 12 internal points,
    /// and Map.GetMoveCost values are subtracted from it. The value -100 marks a unit that has
    /// already attacked, healed or stopped next to an armed enemy.
    /// </summary>
    public int          moveRange       = 4;
    int                 maxMoveRange    = 4;
    /// <summary>
    /// Holds moveRange as it was just before the -100 sentinel was written, so
    /// CanCastOffensiveScrollMP can still tell whether the unit moved.
    /// </summary>
    int                 moveRangeBeforeAction;

    /// <summary>
    /// Both attack ranges are inclusive hex distances (see IsInRange). A value above 1 makes
    /// GetTakenDamage treat the attacker as ranged.
    /// </summary>
    public int          attackRange     = 1;
    public int          attackRangeMin  = 1;
    /// <summary>
    /// Built up by Move while charging in a straight line, and reset to 1 by NewTurn and after an
    /// attack.
    /// </summary>
    float               chargeMul       = 1;
    /// <summary>
    /// Horizontal unit vector of the last step taken. A charge bonus counts only while the unit
    /// still faces, or attacks, along it.
    /// </summary>
    Vector3             chargeDir       = Vector3.zero;

    /// <summary>
    /// Percentages. armor lowers melee damage and shield lowers ranged damage, see GetArmorMul and
    /// GetShieldMul.
    /// </summary>
    public float        armor;
    public int          shield;

    /// <summary>
    /// Hex position in cube coordinates; transform.position is derived from it through
    /// Map.Cube2World.
    /// </summary>
    public Vector3      pos;
    public GameObject   prefab;

    public bool         allowMissileSelfExplosion = true;

    bool         initialized;
    float        maxHP           = 100;
    /// <summary>
    /// HP of one soldier after difficulty is applied, kept before Start multiplies HP by count.
    /// </summary>
    float        individualHP;
    /// <summary>
    /// Soldier count at full health. ResolveDeath uses it to turn remaining HP back into a count.
    /// </summary>
    int          maxCount        = 9;
    /// <summary>
    /// Start allocates nine slots. Slots 0..count-1 hold live soldiers, and slots from count up to
    /// maxCount-1 hold dead ones (shown by ShowBodies); Join appends into the free slots.
    /// </summary>
    AnimatedCharacter[] soldier  = null;
    
    GameObject   floatingIcon;
    /// <summary>
    /// Shared by every unit and loaded from Resources on the first Start that finds it empty.
    /// </summary>
    [NonSerialized]
    static GameObject iconPrefab;

    bool         didAttackThisTurn = false;
    bool         didHealThisTurn   = false;
    bool         endTurn           = false;
    /// <summary>
    /// -1 means no saved state. LoadFromString sets it and Start applies it only when it is above
    /// 0; countFromLoad works alongside it as an upper limit on count.
    /// </summary>
    float        HPfromLoad        = -1;
    float        countFromLoad     = -1;
    /// <summary>
    /// Becomes true only near the end of Start, after the soldiers exist and the two frames of
    /// visibility setup have passed.
    /// </summary>
    bool         ready             = false;
    /// <summary>
    /// Set with InitMultiUID and copied to the clone when Start swaps in an upgraded prefab.
    /// </summary>
    int          multiUID          = -1; // unique unit UID for multiplayer
    eUnitCreateType createType     = eUnitCreateType.other;
    
    /// <summary>
    /// Indexed by the elf_Hero2HealAbility level in GetHeal; e.g. level 2 with attack 40 heals
    /// round(40 * 0.55) = 22. Slot 0 is never read because GetHeal needs a level above 0.
    /// </summary>
    [NonSerialized]
    static float[] druidHealMultiplier = { 0, 0.40f, 0.55f, 0.70f, 0.85f, 1.0f };

    /// <summary>
    /// Each action flag pairs with a break flag. TeleportTo, UndoMove, FinishAttack and
    /// FinishHealOther set the break flag so the running coroutine's ConditionalWaitForSeconds
    /// calls end early.
    /// </summary>
    bool         moving            = false;
    bool         breakMoving       = false;
    bool         attacking         = false;
    bool         breakAttacking    = false;
    bool         healingOther      = false;
    bool         breakHealingOther = false;

    // ==== Scrolls ====
    [HideInInspector]
    public  int          castCount = 1;
    /// <summary>
    /// When true, IsObstacle returns false even for a living unit; HideGate and ShowGate also
    /// switch the MeshCollider.
    /// </summary>
    [HideInInspector]
    public bool          hideGate;
    /// <summary>
    /// Slots can become null after RemoveScroll, and AddScroll reuses such slots before it grows
    /// the array, so every loop over this array checks each entry.
    /// </summary>
    private Scroll[]     scrolls;                        // null when no scrolls
    /// <summary>
    /// Compared with Mission.turn when limited-scroll multiplayer rules apply. With -2, turns 0 and
    /// 1 already differ by more than 1, so the first cast is never blocked.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public  int          lastAttackScrollTurn = -2;      // feature usefull only in multiplayer games

    // ==== Voices ====
    public  int          voiceProfileNum = 1;


    // ==== Attack Scroll ====
    public  eScroll      attackScroll = eScroll.none;    // what scroll unit use, eScroll.none = default attack used
    /// <summary>
    /// Looked up from attackScroll in Start and in ChangeAttackScroll; it stays null when
    /// ScrollsParam has no entry, which is logged.
    /// </summary>
    private ScrollParam  attackScrollParam;
    /// <summary>
    /// Turns and param1 handed to AddScroll when this unit's attack or heal applies attackScroll to
    /// a target.
    /// </summary>
    public  int          scrollDuration;
    public  int          scrollParam1;

    // ==== Defends by Scroll ====
    public eScroll       defendScroll = eScroll.none;  // what scroll units get when defend
    public int           defendScrollDuration;         // duration in turns of the scroll when unit defend

    // ==== Specials ====
    [Header("==== Specials ====")]
    public int           _none = 1;
    public bool          hero;
    public bool          mortar;
    public bool          ignoreArmor;
    public bool          ignoreArmorMulti;
    /// <summary>
    /// Share of the target's armor or shield ignored, in percent. CountIgnoreArmorPercent adds 10
    /// per level of some hero upgrades.
    /// </summary>
    public int           ignoreArmorPercent = 100;
    public bool          lifesteal;
    public bool          simple;
    public bool          inanimate;
    public bool          charge;
    public bool          pikes;
    public bool          immuneToMagic;
    public bool          immuneToMagicMulti;
    public bool          untargetableByScrolls;
    public bool          canUseScrolls;
    /// <summary>
    /// Makes CanMoveAndAttack false, so CanAttack refuses once the unit has spent any move points.
    /// </summary>
    public bool          cantShootIfMoved = false;
    public bool          multiattack      = false;
    /// <summary>
    /// Chosen in OnDeath's switch after any burn has spread.
    /// </summary>
    public eDeathAction  deathAction      = eDeathAction.none;
    /// <summary>
    /// Only these units may stay active after one action. EndTurn keeps their turn open until they
    /// have both attacked and healed, or until a stance, double hit or spirit rule decides
    /// otherwise.
    /// </summary>
    public bool          canHealAndAttack = false;
    public bool          execute          = false;
    public bool          electrify        = false;
    public int           recruitPrice     = 50;
    /// <summary>
    /// TeleportCost halves this with integer division when the player has cheapTeleport, e.g. 15
    /// becomes 7.
    /// </summary>
    public int           teleportCost     = 10;

    bool                 visible          = true;
    /// <summary>
    /// Set through SetHidden; while true, CheckVisibility hides both the icon and the soldiers.
    /// </summary>
    bool                 hidden;
    /// <summary>
    /// Taken from the GameObject in Start and set back to null there when MissionRules says goblin
    /// spirits are not handled in this mission.
    /// </summary>
    GoblinSpirit         goblinSpirit;
    DoubleHit            doubleHit = null;
    Scroll               stanceScroll = null;

    float                lastZoom;

    /// <summary>
    /// ResolveDeath keeps non-killable units alive, either at HP 1 on the neutral side or, for the
    /// necromancer antihero, unchanged.
    /// </summary>
    public bool          killable         = true;
    public string        prefabPath       = string.Empty;
    public eUnitIdentifier uIdentifier    = eUnitIdentifier.none;

    public bool          preventHealingWhenNeutral = false;
    /// <summary>
    /// Set in Attack when the charge multiplier against the target is above 1. The target reads it
    /// through IgnoreArmorFromParamsOrCharge, and NewTurn clears it.
    /// </summary>
    bool                 ignoreArmorFromCharge     = false;
    /// <summary>
    /// Tracks whether the soldier objects are active, so Show and HideSoldiers run only on a
    /// change.
    /// </summary>
    bool                 soldiersVisible           = true;
    /// <summary>
    /// Snapshot taken by PrepareUndoMove and read back through the GetUndo accessors for UndoMove.
    /// </summary>
    Vector3              undoPos;
    float                undoDir;
    int                  undoMoveRange;

    
    void OnEnable()
    {
        if (floatingIcon)
            floatingIcon.SetActive(true);
    }

    /// <summary>
    /// Soldiers sit under their own parent object, not under this unit, so disabling the unit does
    /// not disable them; they are hidden here by hand.
    /// </summary>
    void OnDisable()
    {
        if (floatingIcon)
            floatingIcon.SetActive(false);

        if (soldiersVisible)
            HideSoldiers();
    }

    public bool IsReady()
    {
        return ready;
    }

    public void SetImmuneToMagic(bool isImmune) { immuneToMagic = isImmune; }
    /// <summary>
    /// Applies the stance stored in the scroll's param1 immediately.
    /// </summary>
    public void SetStanceScroll(Scroll stanceScroll)
    {
        this.stanceScroll = stanceScroll;
        ChangeStance(stanceScroll.GetParam1());
    }
    public bool HasStance()
    {
        return stanceScroll != null;
    }
    public void ChangeStance()
    {
        ChangeStance(-1);
    }
    /// <summary>
    /// -1 flips the stance stored in the scroll. Ranged stance (1) sets range 1-5, turns off
    /// execute and makes heroMaim the attack scroll. The integer halving sets its param1 to 3 +
    /// level/2 and its duration to 2 + (level+1)/2; e.g. level 3 gives 4 and 4. Melee stance (0)
    /// sets range 1, turns execute on and clears the attack scroll.
    /// </summary>
    public void ChangeStance(int newStance) // stances are defined by its number, param1 of the Stance scroll
    {
        if (newStance == -1) // It means that change a stance to opposite
        {
            if (stanceScroll.GetParam1() == 0) // It means from melee to ranged
                newStance = 1;
            else
                newStance = 0;
        }
        TutorialDwarfStance.NotifyStanceChanged();

        // Melee icon by default; the ranged branch overrides it.
        iconIndex = 20;   // Main Hero Melee in unit icons.
        if (newStance == 1)
        {
            stanceScroll.SetParam1(1);

            int engineeringLevel = Player.GetUpgrade(party, eUpgrade.dwarf_MainHeroRanged);
            float upgradeDamage = 3 + Mathf.Floor((float)(engineeringLevel / 2));
            float upgradeShots = 2 + Mathf.Floor((float)((engineeringLevel + 1) / 2));
            iconIndex = 37;             // Main hero Ranged
            info = "tUnitInfoDwarfMainHeroRanged";
            attackRangeMin = 1;
            attackRange = 5;

            execute = false;
            ChangeAttackScroll(eScroll.heroMaim, (int)upgradeDamage, (int)upgradeShots);
            if (soldier != null)
            {
                foreach (AnimatedCharacter sold in soldier)
                    if (sold) sold.ShowMissilePrefab();
            }
        }
        else
        {
            stanceScroll.SetParam1(0);

            info = "tUnitInfoDwarfMainHeroMelee";
            attackRangeMin = 1;
            attackRange = 1;

            execute = true;
            // This overload keeps scrollDuration, so the previous duration remains stored after
            // going back to melee.
            ChangeAttackScroll(eScroll.none, 0);
            if (soldier != null)
            {
                foreach (AnimatedCharacter sold in soldier)
                    if (sold) sold.HideMissilePrefab();
            }
        }
        TutorialDwarfStance.NotifyStanceChanged();
        // The floating icon redraws so it shows the new icon and ranges.
        if (floatingIcon)
            floatingIcon.SendMessage("BuildMesh", SendMessageOptions.DontRequireReceiver);
    }

    public void RebuildFloatingIcon()
    {
        if (floatingIcon)
            floatingIcon.SendMessage("BuildMesh", SendMessageOptions.DontRequireReceiver);
    }

    public void SetMissionId(int id)
    {
        missionID = id;
    }

    public void SetVisible(bool b)
    {
        visible = b;
        if (soldier != null) {
            foreach (AnimatedCharacter sold in soldier) {
                if (sold) sold.SetVisible(b);
            }
        }
    }

    public bool ControlFieldsAround()
    {
        return attack > 0;
    }

    /// <summary>
    /// The wyvern boss counts as visible even when SetVisible(false) was called.
    /// </summary>
    public bool IsVisible()
    {
        return visible || uIdentifier == eUnitIdentifier.WyvernBoss;
    }

    /// <summary>
    /// Unity runs Awake inside Instantiate, before CreateUnitFromString calls LoadFromString and
    /// before Start. Resetting the load markers here means a value loaded afterwards survives until
    /// Start uses it.
    /// </summary>
    public void Awake()
    {
        HPfromLoad   = -1;
        countFromLoad = -1;
        GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Single-player non-hero units with difficulty arrays show a level based on difficulty, e.g.
    /// difficulty 2 shows 5; all other units show upgradeVal.
    /// </summary>
    public int GetDisplayUpgradeVal()
    {
        bool hasCustomizedDifficultyAttack = difficultyAttack != null && difficultyAttack.Length > 0;
        bool hasCustomizedDifficultyHP = difficultyHP != null && difficultyHP.Length > 0;
        bool isUpgradedUnit = MultiplayerGame.instance == null && !hero && (hasCustomizedDifficultyAttack || hasCustomizedDifficultyHP);

        return isUpgradedUnit ? 1 + 2 * Player.GetDifficulty() : upgradeVal;
    }

    public void SetAIsetting(eAIType type)
    {
        AIsetting = type;
    }

    public void SetUsePlayerUpgrade(bool useUpgrade)
    {
        usePlayerUpgrade = useUpgrade;
    }

    public void SetViewRange(int i)
    {
        viewRange = i;
    }

    public void SetHero(bool b)
    {
        hero = b;
    }

    public void InitMultiUID(int uid)   // notice: only use for multiplayer games
    {
        multiUID = uid;
    }

    public int GetMultiUID()
    {
        return multiUID;
    }

    public void SetCreatedBy(eUnitCreateType t)
    {
        createType = t;
    }

    public eUnitCreateType GetCreatedBy()
    {
        return createType;
    }

    /// <summary>
    /// CheckVisibility runs only when the value really changes.
    /// </summary>
    public void SetHidden(bool b)
    {
        if (b != hidden)
        {
            hidden = b;
            CheckVisibility();
        }
    }

    public bool IsHidden()
    {
        return hidden;
    }

    /// <summary>
    /// A coroutine. It may replace the unit and stop, or wait some frames, before it builds the
    /// soldiers, so other code must check IsReady before relying on the soldiers or on scaled HP.
    /// </summary>
    public IEnumerator Start()
    {    
        // Royale multiplayer turns flying units into infantry, which changes pathing and IsFlying.
        if ((type == eUnitType.flying || type == eUnitType.flying2) && MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
            type = eUnitType.infantry;

        // In multiplayer the separate multiplayer immunity flag replaces the single-player one.
        if (MultiplayerGame.instance)
            immuneToMagic = immuneToMagicMulti;

        if (upgrade != eUpgrade.none)
            prefabPath = UnitLoader.GetPathByUpgrade(upgrade, upgradeVal);

        // The Team component, if any, is copied to the upgrade clone and to every soldier.
        Team team = GetComponent(typeof(Team)) as Team;

        if (Party.IsPlayerParty(party) || usePlayerUpgrade) {
            // A unit that a scroll took from a non-player party (partyBeforeScroll) does not get
            // the player's upgrades.
            if (partyBeforeScroll < 0 || Party.IsPlayerParty((eParty)partyBeforeScroll)) {
                if (upgrade != eUpgrade.none) {
                    int maxLevel = Player.GetUpgrade(party, upgrade);
                    if (maxLevel > upgradeVal) {
                        Unit unit = UnitLoader.FindUnitByUpgrade(upgrade, maxLevel);
                        if (unit) {
                            // The clone is an upgraded copy that runs its own Start. Everything
                            // set on this unit before Start (party, hidden state, UID, creation
                            // type, mission id, view range, AI) is copied, then this object is
                            // destroyed.
                            GameObject clone = (GameObject)Instantiate(unit.gameObject, transform.position, transform.rotation);
                            if (clone.GetComponent(typeof(Team)) && team)
                                (clone.GetComponent(typeof(Team)) as Team).team = team.team;
                            Unit u = (clone.GetComponent(typeof(Unit)) as Unit);
                            u.party = party;
                            u.hidden = hidden;
                            u.InitMultiUID(GetMultiUID());
                            u.createType    = createType;
                            (clone.GetComponent(typeof(Unit)) as Unit).missionID = missionID;
                            (clone.GetComponent(typeof(Unit)) as Unit).viewRange = viewRange;
                            (clone.GetComponent(typeof(Unit)) as Unit).AIsetting = AIsetting;
                            FightManager.OnDestroyingUnit(this);
                            Destroy(this.gameObject);
                            yield break;
                        }
                    }
                }
            }
        }

        // Registered only if no upgrade replacement happened; a replaced unit never reaches this
        // line.
        UnitManager.Register(this);

        if (!iconPrefab)
            iconPrefab = Resources.Load("Units/Unit_Icon") as GameObject;  
        floatingIcon = (GameObject)Instantiate(iconPrefab);
        floatingIcon.transform.position = transform.position;
        // SendMessage requires a receiver here, while later calls use DontRequireReceiver.
        floatingIcon.SendMessage("InitUnit", this);
        floatingIcon.SetActive(false);

        // Units made by teleport or by a scroll set up at once; all others wait five frames first.
        if (createType != eUnitCreateType.teleport && createType != eUnitCreateType.scroll)
        {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }

        if (uName == string.Empty)
            uName = "tUpgrade_" + (int)upgrade;
        uName = Trl.Get(uName);        

        GetComponent<Renderer>().enabled = false;
        // Converts hexes to internal move points (4 becomes 12) and makes this the per-turn
        // maximum.
        moveRange *= 3;
        maxMoveRange = moveRange;
        moveRangeBeforeAction = moveRange;
        
        viewRange = Mathf.Max(viewRange, attackRange);
        // Snaps the world position to the centre of its hex and stores the cube coordinate.
        pos = Map.World2Cube(transform.position);
        transform.position = Map.Cube2World(GetPos());

        if (count<1 && !inanimate)      Debug.LogError("Unit: count<1 " + gameObject.name);

        bool premium = false;
        UParam uPar = Upgrades.GetParam((int)upgrade);
        if (uPar != null) premium = uPar.premium;

        // Hero and premium units are not limited by the player's team size.
        if (Party.IsPlayerParty(party) && !premium) count = Mathf.Min(count, Player.GetTeamSize(party)); // do not limit hero units and premium units
        count = Mathf.Min(count, 9); // no more than 9 soldiers
        maxCount = count;

        if (MultiplayerGame.instance == null) {
            if (difficultyAttack != null && difficultyAttack.Length >= Player.GetDifficulty()+1)     attack = difficultyAttack[Player.GetDifficulty()];
            if (difficultyHP     != null && difficultyHP    .Length >= Player.GetDifficulty()+1)     HP     = difficultyHP[Player.GetDifficulty()];
        }
        // Worked example: HP 100 and count 9 give individualHP 100 and HP and maxHP 900.
        individualHP = HP;
        HP *= count;
        maxHP = HP;


        // if gets setup from save file
        if (GetComponent(typeof(ChangeHealthOnStart)))
            ((ChangeHealthOnStart)GetComponent(typeof(ChangeHealthOnStart))).OnUnitInitialized(this);
        // From a save, HP is clamped to maxHP and count is rebuilt from the HP ratio, then capped
        // by the saved count; e.g. 450 of 900 with maxCount 9 gives ceil(4.5) = 5. Without a save,
        // the standard AI is replaced by the mission default.
        if (HPfromLoad > 0)
        {
            HP    = Mathf.Min(HPfromLoad, maxHP);
            count = (int)Mathf.Ceil(GetCondition() * maxCount);
            if (countFromLoad > -1)
                count = (int)Mathf.Min(count, countFromLoad);
        } else if (AIsetting == eAIType.standard)
            AIsetting = MissionRules.GetDefaultAI();


        // spawn soldiers/pieces
        transform.position = Map.Cube2World(Map.World2Cube(transform.position));
        // Units stand 1 above the terrain height; the same offset is used in SetPos, TeleportTo,
        // Move and UndoMove.
        float terrainHeight = Map.GetH(transform.position) + 1;
        Vector3 _terrainPosition = transform.position;
        _terrainPosition.y = terrainHeight;
        transform.position = _terrainPosition;
        // Must run before the soldiers are spawned, because they copy the snapped rotation.
        FixAngle();
        float spread = Map.Spread(transform.position);
        // Always nine slots, whatever the count, so Join can later append soldiers.
        soldier    = new AnimatedCharacter[9];
        // Soldiers sit under a separate object, which is why OnDisable and Remove handle them by
        // hand.
        GameObject soldierParent = new GameObject();
        soldierParent.name = gameObject.name + " Soldiers";
        for (int i = 0; i < count; i++)
        {
            GameObject clone = (GameObject)Instantiate(prefab, transform.position + spread * Offset(i), transform.rotation);
            clone.transform.parent = soldierParent.transform;
            soldier[i] = clone.GetComponent(typeof(AnimatedCharacter)) as AnimatedCharacter;
            soldier[i].InitUnit(this);
            // Only the first soldier plays footstep sounds.
            if (i>0) soldier[i].MuteSteps();
            if (team)
                (clone.AddComponent(typeof(Team)) as Team).team = team.team;
        }
        // Simple and inanimate units keep their soldiers hidden; ShowSoldiers also refuses to show
        // them.
        if (simple || inanimate)
            HideSoldiers();

        initialized = true;
        UI_UnitsWindow.UpdateButtons();
        CameraMove.UpdateBoundaries();
        
        // The icon is activated and bound to the unit; visibility is checked again two frames
        // later.
        floatingIcon.SetActive(true);
        floatingIcon.SendMessage("SetUnit", this);
        CheckVisibility();

        yield return null;
        yield return null;

        CheckVisibility();

        // Simple units keep the serialized castCount; the others take the party maximum, as in
        // NewTurn.
        if (!simple) castCount = ScrollManager.GetMaxCastCount(party);
        
        ready = true;

        // FightManager is told only after ready is set.
        if (createType == eUnitCreateType.teleport)
            FightManager.OnTeleportedUnit(this);
        
        if (attackScroll != eScroll.none) {
            attackScrollParam = ScrollsParam.Get(attackScroll);
            if (attackScrollParam == null)
                Debug.LogError("ScrollParam not found for:" + attackScroll);
        }

        // When the mission does not handle goblin spirits, the unit loses its spirit identity and
        // the component is disabled, so that spirit rules in EndTurn and in targeting no longer
        // apply.
        goblinSpirit = GetComponent(typeof(GoblinSpirit)) as GoblinSpirit;
        if (goblinSpirit && !MissionRules.ShouldHandleGoblinSpirit())
        {
            uIdentifier = eUnitIdentifier.none;
            goblinSpirit.enabled = false;  // unit should be treated as a normal unit
            goblinSpirit = null;
        }

        // Runs the double-hit turn setup once at spawn; NewTurn triggers it later through
        // SendMessage.
        doubleHit = GetComponent(typeof(DoubleHit)) as DoubleHit;
        if (doubleHit)
            doubleHit.NewTurnActivities();

        // Greenskin units get +1 armor and +1 shield percentage point per upgrade level, e.g.
        // level 3 adds 3 to each. Units converted by a scroll from a non-player party are
        // excluded, as in the upgrade swap.
        int upgradeLevel = Player.GetUpgrade(party, eUpgrade.greenskin_DefenceBonus);
        if (Party.IsPlayerParty(party) || usePlayerUpgrade) {
            if (upgradeLevel > 0 && race == eRace.greenskin) {
                if (partyBeforeScroll < 0 || Party.IsPlayerParty((eParty)partyBeforeScroll)) {
                    armor += upgradeLevel * 1;
                    shield += upgradeLevel * 1;
                }
            }
        }

        // Dwarf vehicles get the same +1 per level from the engineering upgrade.
        int engineeringLevel = Player.GetUpgrade(party, eUpgrade.dwarf_Engineering);
        if (type == eUnitType.vehicle) {
            if (Party.IsPlayerParty(party) || usePlayerUpgrade) {
                if (engineeringLevel > 0 && race == eRace.dwarf) {
                    if (partyBeforeScroll < 0 || Party.IsPlayerParty((eParty)partyBeforeScroll)) {
                        armor += engineeringLevel * 1;
                        shield += engineeringLevel * 1;
                    }
                }
            }
        }

        // The selected unit's panel is refreshed when a goblin spirit appears while a goblin hero
        // is selected.
        FightManager.ConditionalRefreshClickedUnit((Unit selectedUnit, Unit summonedUnit) => summonedUnit.uIdentifier == eUnitIdentifier.GoblinSpirit && selectedUnit.upgrade == eUpgrade.greenskin_GoblinHero, this);

        // Delayed units stay inactive until SetParty gives them a real party.
        if (party == eParty.delayed)
            gameObject.SetActive(false);
        EnemyInfoWindow.UpdateNow();
    }

    /// <summary>
    /// Truncates the float HP, e.g. 12.9 gives 12.
    /// </summary>
    public int GetHP()
    {
        return (int)HP;
    }

    public int GetViewRange()
    {
        return viewRange;
    }

    public eParty GetParty()
    {
        return party;
    }

    public bool IsMultiattack()
    {
        return multiattack;
    }

    public void SetMultiattack(bool multiattack)
    {
        this.multiattack = multiattack;
    }

    public bool IsFlying()
    {
        return type == eUnitType.flying || type == eUnitType.flying2;
    }

    public bool IgnoreArmorFromParamsOrCharge()
    {
        return ignoreArmorFromCharge || IgnoreArmorFromParams();
    }

    public bool IgnoreArmorFromParams()
    {
        return ignoreArmor || (MultiplayerGame.instance != null && ignoreArmorMulti);
    }

    /// <summary>
    /// Adds 10 points per level of the matching hero piercing upgrade to the base percentage; e.g.
    /// base 50 at level 2 gives 70, so only 30% of the target's armor or shield remains. Only the
    /// first matching upgrade is used.
    /// </summary>
    public int CountIgnoreArmorPercent()
    { 
        int level, addedPercent;
        if (this.upgrade == eUpgrade.elf_Hero1 && Player.HasUpgrade(party, eUpgrade.elf_Hero1IgnoreArmor))
        {
            level = Player.GetUpgrade(party, eUpgrade.elf_Hero1IgnoreArmor);
            addedPercent = ignoreArmorPercent + 10 * level;
        }
        else if (this.upgrade == eUpgrade.greenskin_GoblinHero && Player.HasUpgrade(party, eUpgrade.greenskin_GoblinHeroPiercing))
        {
            level = Player.GetUpgrade(party, eUpgrade.greenskin_GoblinHeroPiercing);
            addedPercent = ignoreArmorPercent + 10 * level;
        }
        else if (this.upgrade == eUpgrade.greenskin_OrcHero && Player.HasUpgrade(party, eUpgrade.greenskin_OrcHeroPiercing))
        {
            level = Player.GetUpgrade(party, eUpgrade.greenskin_OrcHeroPiercing);
            addedPercent = ignoreArmorPercent + 10 * level;
        }
        else
        {
            addedPercent = ignoreArmorPercent;
        }
        return addedPercent;
    }

    /// <summary>
    /// Builds '@'-separated fields with a trailing '@': 0 HP, 1 missionID, 2 party, 3-5 position
    /// x/y/z times 10, 6 yaw, 7 prefabPath, 8 scrolls, 9 team, 10 viewRange, 11 count, 12
    /// partyBeforeScroll, 13 AIsetting. Numbers are truncated, so x = 12.34 is saved as 123 and
    /// loads as 12.3.
    /// </summary>
    public string GetSaveString()
    {
        int i = (int)HP;
        string s = string.Empty + i + "@";
        s += missionID + "@";
        i = (int)party;
        s += i + "@";
        i = (int)(transform.position.x * 10);
        s += i + "@";
        i = (int)(transform.position.y * 10);
        s += i + "@";
        i = (int)(transform.position.z * 10);
        s += i + "@";
        i = (int)transform.eulerAngles.y;
        s += i + "@";
        s += prefabPath + "@";
        s += GetScrollsSave() + "@";

        Team team = (GetComponent(typeof(Team)) as Team);
        if (team)
            i = (int)team.team;
        else
            i = 0;
        s += i + "@";

        s += viewRange + "@";
        s += count + "@";
        s += partyBeforeScroll + "@";
        int tempAIsetting = (int)AIsetting;
        s += tempAIsetting + "@";

        return s;
    }

    /// <summary>
    /// Reads fields 0-2 with TryParse and the optional fields 8-13 only when the string is long
    /// enough, so a shorter string leaves the later values as they were. Fields 3-7 are read by
    /// CreateUnitFromString. Simple units ignore the whole string.
    /// </summary>
    public void LoadFromString(string str)
    {
        if (simple) return;
        string[] fields = str.Split("@"[0]);
        int i;
        if (int.TryParse(fields[0], out i))
            HPfromLoad   = i;
        if (int.TryParse(fields[1], out i))
            missionID = i;
        // SetParty is used, not a plain assignment, so a delayed unit is reactivated.
        if (int.TryParse(fields[2], out i))
            SetParty((eParty)i);

        // fields[3]+fields[4]+fields[5] - pos + fields[6] rotation is set in "CreateUnitFromString()" because its required for all types of units
        // 7 - path
        if (fields.Length > 8)
            LoadScrollsFromSave(fields[8]);
        if (fields.Length > 9)
        {
            Team team = (GetComponent(typeof(Team)) as Team);
            if (team)
                team.team = (eTeam)int.Parse(fields[9]);
        }
        if (fields.Length > 10) viewRange = int.Parse(fields[10]);
        // Kept only as an upper limit for the count Start rebuilds from HP.
        if (fields.Length > 11) countFromLoad    = int.Parse(fields[11]);
        if (fields.Length > 12) partyBeforeScroll = int.Parse(fields[12]);
        if (fields.Length > 13) AIsetting        = (eAIType)int.Parse(fields[13]);
    }

    /// <summary>
    /// Instantiates the prefab from Resources at path field 7, at the decoded position and yaw,
    /// then loads the rest before Start runs. Its AddScrollOnStart component is destroyed, so the
    /// unit's scrolls come from field 8.
    /// </summary>
    static public void CreateUnitFromString(string str)
    {
        string[] fields = str.Split("@"[0]);
        
        int i;
        Vector3 position;
        position.x = int.Parse(fields[3]) * 0.1f;
        position.y = int.Parse(fields[4]) * 0.1f;
        position.z = int.Parse(fields[5]) * 0.1f;

        GameObject unitObject = (GameObject)Instantiate(Resources.Load(fields[7]) as GameObject, position, Quaternion.identity);
        i = int.Parse(fields[6]);
        Vector3 _angle = unitObject.transform.eulerAngles;
        _angle.y = i;
        unitObject.transform.eulerAngles = _angle;

        (unitObject.GetComponent(typeof(Unit)) as Unit).LoadFromString(str);

        AddScrollOnStart p = (AddScrollOnStart)unitObject.GetComponent(typeof(AddScrollOnStart));
        if (p != null)
            Destroy(p);
    }

    /// <summary>
    /// Checks in order: the testing helper's hidden icons force the soldiers on; hidden units show
    /// nothing. With icons enabled, the icon and the soldiers switch at the same zoom of 0.3, so
    /// exactly one of them shows. Otherwise the icon appears above 0.3 but the soldiers hide only
    /// from 0.7, so at zoom 0.5 both show.
    /// </summary>
    public void CheckVisibility()
    {
        if (TestingHelper.instance && TestingHelper.instance.AreUnitIconsHidden()) {
            if (floatingIcon) floatingIcon.SetActive(false);
            if (!soldiersVisible) ShowSoldiers();
        } else if (hidden) {
            if (floatingIcon) floatingIcon.SetActive(false);
            if (soldiersVisible) HideSoldiers();
        } else if (MUI_data.Get(eCheck.enableIcons)) {
            if (floatingIcon) floatingIcon.SetActive(CameraMove.zoom > 0.3f);
            if (CameraMove.zoom > 0.3f) {
                if (soldiersVisible) HideSoldiers();
            } else {
                if (!soldiersVisible) ShowSoldiers();
            }
        } else {
            if (floatingIcon) floatingIcon.SetActive(CameraMove.zoom > 0.3f);
            if (CameraMove.zoom >= 0.7f) {
                if (soldiersVisible) HideSoldiers();
            } else {
                if (!soldiersVisible) ShowSoldiers();
            }
        }
    }

    /// <summary>
    /// The forceNoWait option is cleared while the soldiers are moved to their formation slots,
    /// then restored to whatever value it had.
    /// </summary>
    public void ShowSoldiers()
    {
        if (soldier == null || simple || inanimate) return;
        soldiersVisible = true;
        float spread = Map.Spread(transform.position);
        bool b = MUI_data.Get(eCheck.forceNoWait);
        MUI_data.Set((int)eCheck.forceNoWait, false);
        for (int i = 0; i < count; i++) {
            if (soldier[i]) {
                soldier[i].MoveTo(transform.position + spread * Offset(i));
                StartCoroutine(soldier[i].TurnToDirection(transform.forward));
                soldier[i].gameObject.SetActive(true);
            }
        }
        MUI_data.Set((int)eCheck.forceNoWait, b);
    }

    public void HideSoldiers()
    {
        if (soldier == null) return;
        soldiersVisible = false;
        for (int i = 0; i < count; i++) {
            if (soldier[i])
                soldier[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// CheckVisibility runs only on frames where the camera zoom changed.
    /// </summary>
    public void Update()
    {
        if (CameraMove.zoom != lastZoom) {
            lastZoom = CameraMove.zoom;
            CheckVisibility();
        }
    }

    public Vector3 GetDirection()
    {
        return transform.forward;
    }

    public void ResetMoveRange() {
        moveRange = maxMoveRange;
        moveRangeBeforeAction = moveRange;
    }

    /// <summary>
    /// Like NewTurn, but only clears endTurn and restores move points, leaving the attack, heal and
    /// charge state alone.
    /// </summary>
    public void PreventEndTurnForCutscene() // prevent the unit from ending its turn during campaign cutscenes
    {
        endTurn = false;
        moveRange = maxMoveRange;
        moveRangeBeforeAction = moveRange;

        (floatingIcon.GetComponent(typeof(UnitIcon_Floating_New)) as UnitIcon_Floating_New).BuildMesh();
    }

    /// <summary>
    /// Clears the per-turn flags and restores move points for every unit. Simple and inanimate
    /// units return before the charge reset, icon rebuild and SendMessage. When newTurn is true,
    /// NewTurnActivities is sent to every component on the GameObject, including DoubleHit.
    /// </summary>
    public void NewTurn(bool newTurn)
    {
        allowMissileSelfExplosion = true;

        didAttackThisTurn = false;
        didHealThisTurn   = false;
        endTurn           = false;

        if (!simple) castCount = ScrollManager.GetMaxCastCount(party);

        moveRange = maxMoveRange;
        moveRangeBeforeAction = moveRange;

        if (simple || inanimate) return;

        ignoreArmorFromCharge = false;
        chargeMul   = 1;
        chargeDir   = Vector3.zero;

        if (Party.IsLocalPlayerParty(this))
            (floatingIcon.GetComponent(typeof(UnitIcon_Floating_New)) as UnitIcon_Floating_New).BuildMesh();

        // another unit activities
        if (newTurn)
            gameObject.SendMessage("NewTurnActivities", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Later assignments override earlier ones. A heal-and-attack unit with actions left normally
    /// needs both an attack and a heal; a spirit-less goblin hero ends after attacking; a
    /// double-hit unit ends when it cannot hit again; a stance unit ends on its attack alone. Every
    /// other unit ends straight away.
    /// </summary>
    public void EndTurn()
    {
        if (canHealAndAttack && (TutorialDwarfStance.IsDwarfFirstMission() == false || TutorialDwarfStance.IsChangeStanceEnabled())) {
            if (HasSomethingToDo()) {
                endTurn = didAttackThisTurn && didHealThisTurn;
                if (goblinSpirit && !goblinSpirit.SpiritExists() && didAttackThisTurn)
                    endTurn = true;
                if (doubleHit)
                    endTurn = !doubleHit.CanAttack();

                if (HasStance()) endTurn = didAttackThisTurn;
            } else {
                endTurn = true;         
            }
        } else {
            endTurn = true;            
        }
        if (Party.IsLocalPlayerParty(this))
            (floatingIcon.GetComponent(typeof(UnitIcon_Floating_New)) as UnitIcon_Floating_New).BuildMesh();
    }

    /// <summary>
    /// Ticks every scroll, then checks for death without sounds; scroll damage or healing is sent
    /// in multiplayer only when HP actually changed.
    /// </summary>
    public void StepScrollsTurn()
    {
        if (scrolls == null) return;
        float prevHP = HP;
        foreach (Scroll sc in scrolls) { if (sc) sc.StepScrollTurn(); }
        ResolveDeath(false);
        if (HP!=prevHP && MultiplayerGame.instance) MultiplayerGame.instance.SendHealHP(this, HP, true);
    }

    public Vector3 GetPos()
    {
        return pos;
    }

    public void SetPos(Vector3 p)
    {
        pos = p;
        transform.position = Map.Cube2World(pos);
        float terrainHeight = Map.GetH(transform.position) + 1;
        Vector3 _terrainPosition = transform.position;
        _terrainPosition.y = terrainHeight;
        transform.position = _terrainPosition;
    }

    /// <summary>
    /// Unity's float Random.Range, giving a value from 0 to a.
    /// </summary>
    public float R(float a)
    { // random function
        return UnityEngine.Random.Range(0, a);
    }

    /// <summary>
    /// -1 until a scroll first changes the party. Only that first change stores the original party,
    /// so repeated conversions keep the true origin; it is saved as field 12.
    /// </summary>
    int partyBeforeScroll = -1;
    public void SetPartyByScroll(eParty p)
    {
        if (partyBeforeScroll < 0)
            partyBeforeScroll = (int)party;
        SetParty(p);
    }

    public void SetParty(eParty p)
    {
        if (party == eParty.delayed)
            gameObject.SetActive(true);
        party = p;
        EnemyInfoWindow.UpdateNow();
    }

    public void SetKillable(bool killable)
    {
        this.killable = killable;
    }

    /// <summary>
    /// Both units must use the same soldier prefab, and the total must fit this unit's maxCount;
    /// e.g. 4 + 5 fits 9, but 5 + 5 does not.
    /// </summary>
    public bool CanJoin(Unit u)
    {
        if (prefab != u.prefab) return false;
        return (count + u.count <= maxCount);
    }

    // ================================================
    //   Join Units
    // ================================================
    public void Join(Unit u)
    {
        // add soldiers to unit
        float p = Map.Spread(transform.position);
        // count is raised first, so Offset uses the formation for the new size while u's soldiers
        // move into slots a..a+u.count-1. Each donor slot is nulled, so u.Remove() destroys the
        // donor object without destroying the soldiers that moved over.
        int a = count;
        count += u.count;
        for (int i = 0; i < u.count; i++)
        {
            u.soldier[i].InitUnit(this);
            u.soldier[i].MuteSteps();
            soldier[a + i] = u.soldier[i];
            u.soldier[i].MoveTo(transform.position + p * Offset(a + i));
            u.soldier[i] = null;
        }

        // HP and join
        HP += u.HP;
        maxCount = Mathf.Max(maxCount, count);
        maxHP = Mathf.Max(maxHP, HP);
        u.Remove();

        if (MultiplayerGame.instance) 
            MultiplayerGame.instance.SendJoin(this, u, count, maxCount, HP, maxHP);
    }

    /// <summary>
    /// Same hand-over of soldiers as Join, but count, HP and their maximums come from the message
    /// instead of being computed.
    /// </summary>
    public void OnRemoteJoin(Unit u, int _count, int _maxCount, float _HP, float _maxHP)
    {
        // add soldiers to unit
        float p = Map.Spread(transform.position);
        int a = count;
        count = _count;
        for (int i =0; i<u.count; i++)
        {
            u.soldier[i].InitUnit(this);
            u.soldier[i].MuteSteps();
            soldier[a + i] = u.soldier[i];
            u.soldier[i].MoveTo(transform.position + p * Offset(a + i));
            u.soldier[i] = null;
        }
        HP       = _HP;
        maxCount = _maxCount;
        maxHP    = _maxHP;
        u.Remove();
    }

    // ================================================
    //   Charge Multiplayer
    // ================================================

    public float GetChargeMul()
    {
        // The charge counts only while the unit still faces the last step direction within about
        // 11.5 degrees (dot above 0.98).
        if (charge)
        {
            if (Vector3.Dot(chargeDir, transform.forward) <= 0.98f) 
                return 1;  // turned front, charge removed
            else
                return chargeMul;
        }
        return 1;
    }

    /// <summary>
    /// Pikes cut a charge to 0.30. A blockCharge tile under the target cancels it. Otherwise the
    /// target must lie along the last step direction.
    /// </summary>
    public float GetChargeMul(Unit u)
    {
        if (charge)
        {
           if (u.pikes)
               return 0.30f; // pikes
           if (Map.blockCharge[(int)Map.Get(u.pos)]>0)
               return 1;
           Vector3 v = u.transform.position - transform.position;
           v.y = 0;
           if (Vector3.Dot(chargeDir, v.normalized) <= 0.98f) 
               return 1; // turned front, charge removed
           else
               return chargeMul;
        }
        return 1;
    }

    public float GetPikemanMul(Unit u)
    {
        if (pikes && u.charge)
            return 2;
        else
            return 1;
    }

    public float GetExecuteMul(Unit u)
    {
        // u - target of executor

        if (execute)
        {
            // +20% per dwarf_MainHeroMelee level, times (2 - target condition); e.g. a target at
            // 25% HP with level 1 gives 1.75 * 1.2 = 2.1.
            float upgrade = 0.20f * Player.GetUpgrade(party, eUpgrade.dwarf_MainHeroMelee);

            return (2 - u.GetCondition()) * (upgrade + 1);
        }

        return 1f;
    }

    public float GetElectrifyMul(Unit target)
    {
        float elactrifyDaamge;

        if (this.electrify == true)
        {
            float dmg = 0;

            // The null attacker means no armor is ignored. Electrify adds the larger of the
            // target's armor and shield reductions; e.g. multipliers 0.7 and 0.5 give 1.5.
            dmg = Mathf.Max(dmg, 1.0f - target.GetArmorMul(null));
            dmg = Mathf.Max(dmg, 1.0f - target.GetShieldMul(null));

            elactrifyDaamge = 1 + dmg;
        }
        else
            elactrifyDaamge = 1;

        return elactrifyDaamge;
    }

    /// <summary>
    /// Vehicles, crossbows and cantShootIfMoved units must attack before moving; CanAttack blocks
    /// them once moveRange has dropped.
    /// </summary>
    public bool CanMoveAndAttack()
    {
        return !cantShootIfMoved && type != eUnitType.vehicle && type != eUnitType.crossbow;
    }

    public void TeleportTo(Vector3 newPos)
    {
        TeleportTo(newPos, transform.eulerAngles.y);
    }

    /// <summary>
    /// Places the unit without a path, spreads the soldiers over the new formation, ends any
    /// running Move through breakMoving, and runs the chest and reveal check.
    /// </summary>
    public void TeleportTo(Vector3 newPos, float dir)
    {
        bool forceNoWait = MUI_data.Get(eCheck.forceNoWait);
        MUI_data.Set((int)eCheck.forceNoWait, false);
        pos = newPos;
        transform.position = Map.Cube2World(pos);
        float terrainHeight = Map.GetH(transform.position) + 1;
        Vector3 _terrainPosition = transform.position;
        _terrainPosition.y = terrainHeight;
        transform.position = _terrainPosition;
        Vector3 _angle = transform.eulerAngles;
        _angle.y = dir;
        transform.eulerAngles = _angle;

        float spread = Map.Spread(transform.position);
        for (int i = 0; i < count; i++) {
            if (soldier[i]) soldier[i].MoveTo(transform.position + spread * Offset(i));
        }
        MUI_data.Set((int)eCheck.forceNoWait, forceNoWait);

        if (moving) breakMoving = true;
        CheckChestOnNewPosition();
    }

    public bool IsNotBreakMoving()
    {
        return !breakMoving;
    }

    public void MoveTo(Vector3 worldPos)
    {
        MoveTo(worldPos, false);
    }

    /// <summary>
    /// Does nothing when Map.GetPath finds no route; otherwise it starts Move as a coroutine and
    /// returns at once.
    /// </summary>
    public void MoveTo(Vector3 worldPos, bool restoreMoveRangePoints)
    {
        Vector3[] path = Map.GetPath(GetPos(), Map.World2Cube(worldPos), type, party, this);
        if (path == null)
            return;
        StartCoroutine(Move(path, restoreMoveRangePoints));
    }

    /// <summary>
    /// Waits up to t seconds, checking cond once per frame, and ends early as soon as cond returns
    /// false; the break flags use this to cut waits short.
    /// </summary>
    public IEnumerator ConditionalWaitForSeconds(float t, Func<bool> cond)
    {
        float startTime = Time.time;
        while (Time.time - startTime < t)
        {
            if (!cond())
            {
                break;
            }
            yield return null;
        }
    }

    public IEnumerator Move(Vector3[] path)
    {
        return Move(path, false);
    }

    /// <summary>
    /// Runs only for the local player's units, and in multiplayer only during that player's turn.
    /// </summary>
    void CheckChestOnNewPosition()
    {
        if (Party.IsLocalPlayerParty(party))
        {
            if (!MultiplayerGame.instance || MultiplayerMission.IsCurrentTurnOfLocalPlayer())
            {
                CameraMove.UpdateBoundaries();    // reveal map
                Chest.Check(transform.position, hero, this);
                if (MultiplayerGame.instance)
                    MultiplayerMission.OnUnitMoved(this);
            }
        }
    }

    /// <summary>
    /// Spends move points step by step and may stop early at an occupied hex, when points run out,
    /// next to an armed enemy, or on breakMoving. When restoreMoveRangePoints is set, the points
    /// held at the start are given back at the end.
    /// </summary>
    public IEnumerator Move(Vector3[] path, bool restoreMoveRangePoints)
    {
        if (goblinSpirit)
            goblinSpirit.OnMove();

        int a = moveRange; // save moveRange for restore option

        moving = true;
        // variables for wait time
        bool fastMovesMode = FightManager.IsFastMovesMode();
        // Pause per step in seconds: 85% of a cell width divided by the first soldier's run speed,
        // shortened by 0.05 per soldier; fast-move mode uses 0.01.
        float slowStep     = Map.cellSizeX * 0.85f / soldier[0].runSpeed;
        slowStep          -= count * 0.05f;
        if (fastMovesMode)
            slowStep = 0.01f;

        // special actions
        chargeMul = 1;
        // chargeCount lets the first step add charge whatever its direction.
        int chargeCount = 0;
        chargeDir = Vector3.zero;
        VoiceManager.Play(this, eVO.move);
        if (!MUI_data.Get(eCheck.forceNoWait) && visible && !fastMovesMode) soldier[0].PlayOneMoveSound(path.Length * 0.3f);

        // flying units shorten the path to the last valid termination point
        if (IsFlying())
        {
            // Flying units first simulate the walk with the same stop rules and keep the path only
            // up to the last hex that is neither noMove nor water. If no hex qualifies,
            // ignorePosIndex stays -1 and the path becomes empty.
            int ignorePosIndex = -1;
            int posIndex = 0;
            int moveRanges = MoveRange();
            foreach (Vector3 p in path)
            {
                if (UnitManager.GetUnitAt(p))
                {
                    moveRanges = 0;
                    break;
                }

                moveRanges -= Map.GetMoveCost(p, this);

                if (moveRanges < 0)
                    break;
                if (UnitManager.IsEnemyArmedUnitAround(this, p, party))
                    moveRanges = -100;

                // noMove and water tiles are not valid termination points
                if (Map.Get(p) != eMapObject.noMove && Map.Get(p) != eMapObject.water)
                    ignorePosIndex = posIndex;
                ++posIndex;
            }
            Vector3[] old_path = path;
            path = new Vector3[ignorePosIndex + 1];

            for (int i = 0; i < (ignorePosIndex + 1); ++i)
                path[i] = old_path[i];
        }

        foreach (Vector3 p in path) {
            if (breakMoving) break;
            // Walking into an occupied hex stops before the step and uses up all remaining points.
            if (UnitManager.GetUnitAt(p)) {
                moveRange = 0;
                break;
            }
            moveRange -= Map.GetMoveCost(p, this);
            if (MoveRange() < 0) break;
            // Stopping next to an armed enemy keeps the current step, stores the points left and
            // sets -100, so the next step fails the MoveRange() check unless bonuses outweigh it.
            if (UnitManager.IsEnemyArmedUnitAround(this, p, party)) {
                moveRangeBeforeAction = moveRange;
                moveRange = -100;
            }

            // lift
            Lift lift = null;
            // A lift on the next hex is sent to the height of the hex being left (position y minus
            // the 1 offset); when leaving a lift, it moves to the next hex's height.
            if (Map.Get(p) == eMapObject.lift) {
                lift = Lift.GetLift(Map.Cube2World(p));
                if (lift)
                    StartCoroutine(lift.Move(transform.position.y - 1, fastMovesMode));
            } else if (Map.Get(pos) == eMapObject.lift) {
                lift = Lift.GetLift(transform.position);
                if (lift)
                    StartCoroutine(lift.Move(Map.GetH(Map.Cube2World(p)), fastMovesMode));
            }

            Vector3 oldPos = transform.position;
            transform.position = Map.Cube2World(p);
            float terrainHeight = Map.GetH(transform.position) + 1;
            Vector3 _terrainPosition = transform.position;
            _terrainPosition.y = terrainHeight;
            transform.position = _terrainPosition;

            // special actions for charge
            if (charge)
            {
                // A straight-line step adds 0.8 to a multiplier still at 1 and 0.4 after that,
                // e.g. 1, 1.8, 2.2, 2.6 over three straight steps; a turn adds nothing but sets
                // the new direction.
                Vector3 v = transform.position - oldPos;
                v.y = 0;
                v = v.normalized;
                if (chargeCount == 0 || Vector3.Dot(chargeDir, v) > 0.98f)
                    chargeMul += (chargeMul<=1) ? 0.8f : 0.4f;
                chargeDir = v;
                chargeCount++;
            }

            float spread = Map.Spread(transform.position);
            Vector3 d = transform.position - oldPos;
            d.y = 0;

            pos = p;
            transform.LookAt(transform.position + d);

            for (int i=0; i<count; i++)
            {
                if (soldier[i])
                {
                    // Soldiers are given different movement arguments while a lift is involved.
                    soldier[i].MoveTo(transform.position + spread * Offset(i), (lift == null) ? 1 : 3, (lift == null) ? 0 : 0.5f);
                    // wait between steps so that the character moves visibly
                    if (MUI_data.Get(eCheck.forceNoWait) && visible && !fastMovesMode)
                        yield
                            return StartCoroutine(ConditionalWaitForSeconds(0.05f, IsNotBreakMoving));
                }
            }

            if (breakMoving)
                break;

            // Flying over noMove hexes adds 0.25 s to the pause.
            float flyingMoveRangeIgnore = 0;
            if (IsFlying() && Map.Get(p) == eMapObject.noMove)
                flyingMoveRangeIgnore = 0.25f;

            if (MUI_data.Get(eCheck.forceNoWait) && visible && !fastMovesMode)
                yield
                   return StartCoroutine(ConditionalWaitForSeconds(slowStep + flyingMoveRangeIgnore, IsNotBreakMoving));   // let units move for some time after a step
            else if (visible && !fastMovesMode)
                yield
                    return StartCoroutine(ConditionalWaitForSeconds(0.3f, IsNotBreakMoving));
        }

        // A final half-second pause unless the move was broken.
        if (MUI_data.Get(eCheck.forceNoWait) && visible && !fastMovesMode && !breakMoving)
        {
            yield
                return StartCoroutine(ConditionalWaitForSeconds(0.5f, IsNotBreakMoving));
        }

        if (fastMovesMode)
        {
            if (visible)
                yield
                    return null; // without one frame wait 0-time waiting freezes the game animation
        }

        // post move actions
        if (!HasSomethingToDo()) EndTurn();
        // The turn may end here when nothing is left to do, before the chest check and before the
        // moving flags are cleared.
        CheckChestOnNewPosition();

        moving = false;
        breakMoving = false;
        // `a` was captured before any points were spent, so the whole path becomes free.
        if (restoreMoveRangePoints)
        {
            moveRange = a;
            moveRangeBeforeAction = moveRange;
        }
    }

    /// <summary>
    /// Player parties count as having something to do when a move hex is available, or when they
    /// can attack and an ally needing healing or an enemy is in range. Mortars pass !mortar to the
    /// enemy search. Other parties only check CanMoveAndAttack.
    /// </summary>
    public bool HasSomethingToDo()
    {
        if (Party.IsPlayerParty(party))
        {
            if (Map.HexesToMove(GetPos(), type, MoveRange(), party, this) != null)
                return true;
            if (!CanAttack())
                return false;
            Unit[] enemies;
            if (CanAttackTargetAllies())
            {
                enemies = UnitManager.GetUnitsForHealing(pos, attackRange, this);
                if (enemies != null)
                    return true;
            }
            if (CanAttackTargetEnemies())
            {
                enemies = UnitManager.GetUnitsInRange(pos, attackRangeMin, attackRange, party, !mortar, true, this);
                if (enemies != null)
                    return true;
            }
            return false;
        }
        else // for ai civil, animal, creature, enemies
        {
            if (!CanMoveAndAttack())
                return false;
            return true;
        }
    }

    /// <summary>
    /// Scroll bonuses minus heroMaim's param1, with the sum capped at 9, then the multiplayer
    /// first-round minimum; e.g. 12 + (6 - 2) = 16. Never below -1, so the -100 sentinel reads as
    /// -1 here.
    /// </summary>
    public int MoveRange()
    {
        int mr = moveRange;
        int sum = 0;
        if (scrolls != null) foreach (Scroll sc in scrolls) { if (sc) sum += sc.AddMoveRange(); }
        Scroll maim = GetScroll(eScroll.heroMaim);
        if (maim)
            sum -= maim.GetParam1();
        if (sum > 9) sum = 9;
        mr += sum;

        // In multiplayer rounds 0 and 1, a unit slower than the configured minimum gets the
        // difference, e.g. a minimum of 12 points and maxMoveRange 9 adds 3.
        if (MultiplayerGame.instance && Mission.turn <= 1 && maxMoveRange < MultiplayerConfig.firstRoundMinMoveRange * 3) mr += (MultiplayerConfig.firstRoundMinMoveRange * 3 - maxMoveRange);

        return Mathf.Max(-1, mr);
    }

    public float GetCondition()
    {
        // Fraction of full squad HP, 0 to 1 in normal play; used for count reduction, execute and
        // transferHealth targeting.
        return HP / maxHP;
    }
    public float GetCountCondition()
    {
        return count != 0 ? count * 1.0f / maxCount : 0;
    }

    public ScrollParam GetAttackScrollParam()
    {
        return attackScrollParam;
    }

    /// <summary>
    /// Melee squads of 4 or more attack with 3 soldiers, matching Attack's choice of the three
    /// closest; ranged squads attack with all of them, e.g. 9 melee gives 3 and 9 ranged gives 9.
    /// </summary>
    public int GetAttackCount()
    {
        return count != 0 ? (attackRange <= 1 && count >= 4) ? 3 : count : 0;
    }
    public float GetAttack()
    {
        if (scrolls == null)
            return attack;
        // Each scroll adds its bonus based on the base attack truncated to an int.
        float a = attack; foreach (Scroll sc in scrolls) { if (sc) a += sc.AddDamage((int)attack); }
        return a;
    }

    /// <summary>
    /// A negative attack marks a healer whose heal is its absolute value; only elf_Hero2 with the
    /// heal upgrade heals otherwise.
    /// </summary>
    public float GetHeal()
    {
        if (attack < 0)
            return Mathf.Abs(attack);
        if (upgrade != eUpgrade.elf_Hero2)
            return 0;
        int level = Player.GetUpgrade(party, eUpgrade.elf_Hero2HealAbility);
        if (level > 0)
            return Mathf.Round(attack * druidHealMultiplier[level]);
        return 0;
    }

    /// <summary>
    /// Ignores the target; it is per-soldier attack times the number of attacking soldiers.
    /// </summary>
    public float GetUnitDamage(Unit u)
    {
        return GetAttack() * GetAttackCount();
    }

    public float GetMaxHP()
    {
        return maxHP;
    }

    public int GetMaxCount()
    {
        return maxCount;
    }

    public bool IsFrozen()
    {
        if (scrolls != null)
            foreach (Scroll sc in scrolls) { if (sc && sc.IsFreeze()) return true; }
        return false;
    }

    public bool IsFrozenOrRooted()
    {
        if (scrolls != null)
            foreach (Scroll sc in scrolls) { if (sc && sc.IsFreezeOrRoot()) return true; }
        return false;
    }

    /// <summary>
    /// Outside single player and Royale, a unit that has not attacked may cast only if it has not
    /// moved. Under the -100 sentinel the value saved before the action is compared with the
    /// maximum instead of moveRange.
    /// </summary>
    public bool CanCastOffensiveScrollMP() // multiplayer check whether the unit can still cast an offensive scroll this turn
    {
        if (MultiplayerGame.instance == null)
            return true;
        if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
            return true;

        if (!didAttackThisTurn)
            if (moveRange == -100)
            {
                if (moveRangeBeforeAction < maxMoveRange) return false;
            }
            else
            {
                if (moveRange < maxMoveRange) return false;
            }

        return !IsFrozen();
    }

    /// <summary>
    /// A unit that must attack before moving is refused once moveRange has dropped below its
    /// maximum.
    /// </summary>
    public bool CanAttack()
    {
        if (moveRange < maxMoveRange && !CanMoveAndAttack()) // unit has moved and cant attack after move
            return false;
        return !IsFrozen() && !endTurn;
    }

    public bool CanDoSomething()
    {
        return !IsFrozen() && !endTurn;
    }

    public void Select()
    {
        if (Party.IsLocalPlayerParty(this))
            VoiceManager.Play(this, eVO.select);
        else
            VoiceManager.Play(this, eVO.selectEnemy);
    }

    /// <summary>
    /// Marks the heal and asks EndTurn first, so a heal-and-attack unit keeps its turn while an
    /// attack is still missing. Targeting itself with a stance only toggles the stance. Otherwise
    /// it heals, may apply a positive attack scroll, then plays each soldier's animation 0.2 s
    /// apart.
    /// </summary>
    public IEnumerator HealOther(Unit u, bool remote)
    {
        didHealThisTurn = true;
        if (!endTurn)
        {
            EndTurn();
            if (count < 1)
                yield break;

            bool fastAttackMode = FightManager.IsFastAttackMode();
            if (this == u && HasStance())
            {
                ChangeStance();
                FightManager.ConditionalRefreshClickedUnit((Unit selectedUnit, Unit summonedUnit) => true, this);
                yield break;
            }
            healingOther = true;

            // The -100 sentinel blocks further movement; the old value is kept for
            // CanCastOffensiveScrollMP.
            moveRangeBeforeAction = moveRange;
            moveRange = -100;
            Vector3 d = u.transform.position - transform.position;
            d.y = 0;
            d = Vector3.Normalize(d);
         
            int healValue = 0;
            if (attackScroll == eScroll.transferHealth)
            {
                // transferHealth gives all but 1 whole HP, limited by what the target is missing;
                // e.g. HP 50.7 and a target missing 30 give 30, leaving 20.7.
                float missingHitPoints = Mathf.Floor(HP) - 1;
                missingHitPoints = Mathf.Max(missingHitPoints, 0);
                int maxHeal = u.GetMaxHeal();
                healValue = (int)Mathf.Min(missingHitPoints, maxHeal);
                HP -= healValue;
            }
            else
                healValue = (int)GetHeal();

            // With remote set, Heal returns at once; the remote side's HP comes through
            // OnRemoteHealHP.
            u.Heal(healValue, remote);

            if (!remote && attackScroll != eScroll.none && attackScrollParam.IsPositiveOrNeutral())
                if (u.immuneToMagic == false || attackScroll == eScroll.arandur_dispel) {
                    // Under limited multiplayer scrolls, an offensive scroll is skipped when one
                    // was applied in this or the previous turn.
                    if (!(MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().useScrollsAndPotions != eMultiUseScrolls.unlimited && ScrollManager.IsOffensiveScroll((int)attackScroll) && Mission.turn - lastAttackScrollTurn <= 1))
                    {
                        u.AddScroll((int)attackScroll, scrollDuration, scrollParam1, party, false, remote);
                        lastAttackScrollTurn = Mission.turn;
                    }
                }
            for (int i = 0; i < count; i++)
            {
                if (breakHealingOther)
                    break;
                if (soldier[i])
                {
                    StartCoroutine(soldier[i].Attack(this, u, 0.0f, true, remote));
                    // wait between attacks so that effects do not overlap                   
                    if (fastAttackMode)
                        continue;
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(0.2f, IsNotBreakHealingOther));
                }
            }
            chargeMul = 1;
            chargeDir = Vector3.zero;  
            
            if (breakHealingOther || fastAttackMode)
            {
            }
            else
            {
                if (visible)
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(1.2f, IsNotBreakHealingOther));   // let animation play        
                else
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(0.6f, IsNotBreakHealingOther));
            }

            if (fastAttackMode)
            {
                yield
                    return null; // without one frame wait 0-time waiting freezes the game animation
            }

            // Turns the unit to face the healed target once the animation wait is over.
            TurnTo(transform.position + d);
            healingOther       = false;
            breakHealingOther  = false;
        }
    }

    public bool IsNotBreakHealingOther()
    {
        return !breakHealingOther;
    }

    /// <summary>
    /// Sets the soldiers idle, and while a heal coroutine runs, makes its waits end early.
    /// </summary>
    public void FinishHealOther()
    {
        for (int i = 0; i < count; i++) if (soldier[i]) soldier[i].SetIdle();
        if (healingOther) breakHealingOther = true;
    }

    /// <summary>
    /// Single-target attack. The double-hit hook runs before EndTurn because EndTurn reads
    /// doubleHit.CanAttack(). Each soldier's attack gets the same damage value and is started 0.2 s
    /// apart unless fast mode is on.
    /// </summary>
    public IEnumerator Attack(Unit u, bool remote)
    {
        didAttackThisTurn = true;

        if (!endTurn)
        {
            if (doubleHit)
                doubleHit.OnAfterAttack();
            EndTurn();
            if (count < 1)
                yield break;

            attacking = true;
        
            VoiceManager.Play(this, eVO.attack);
            moveRangeBeforeAction = moveRange;
            moveRange = -100;
            Vector3 d = u.transform.position - transform.position;
            d.y = 0;
            d = Vector3.Normalize(d);
            bool fastAttackMode = FightManager.IsFastAttackMode();
            
            // Recorded before dealing damage so the target's armor check sees it.
            ignoreArmorFromCharge = GetChargeMul(u) > 1f; 
            float dmg;
            // Ranged squads and squads below 4 attack with every soldier, and only this branch
            // applies the execute and electrify multipliers.
            if (attackRange > 1 || count < 4)
            {
                dmg = GetAttack() * GetChargeMul(u) * GetPikemanMul(u) * GetExecuteMul(u) * GetElectrifyMul(u);
                for (int i = 0; i < count; i++) 
                {
                    if (breakAttacking)
                        break;
                    if (soldier[i])
                    {
                        StartCoroutine(soldier[i].Attack(this, u, dmg, false, remote));
                        // wait between attacks so that effects do not overlap                       
                        if (fastAttackMode)
                            continue;

                        yield
                            return StartCoroutine(ConditionalWaitForSeconds(0.2f, IsNotBreakAttacking));
                    }
                }
            }
            else
            {
                dmg = GetAttack() * GetChargeMul(u) * GetPikemanMul(u);
                // Melee squads of 4 or more sort the first three places by squared distance to the
                // target. Missing soldiers get a huge distance so they come last. E.g. distances
                // [9,1,4,16] give the order 1, 2, 0.
                float[] dist = new float[count];
                int[] orderIndex = new int[count];
                for (int i = 0; i < count; i++)
                {
                    orderIndex[i] = i;
                    if (soldier[i])
                        dist[i] = (soldier[i].transform.position - u.transform.position).sqrMagnitude;
                    else
                        dist[i] = 10000000;     // will be last in bubble sort below
                }

                for (int z = 0; z < 3; z++)
                {
                    for (int x = z + 1; x < count; x++)
                    {
                        if (dist[x] < dist[z])
                        {
                            float a = dist[x];
                            dist[x] = dist[z];
                            dist[z] = a;
                            int tmpIndex = orderIndex[x];
                            orderIndex[x] = orderIndex[z];
                            orderIndex[z] = tmpIndex;
                        }
                    }
                }

                for (int z = 0; z < 3; z++)
                {
                    if (breakAttacking)
                        break;
                    int i = orderIndex[z];
                    // A soldier is skipped if the unit was deactivated during the attack.
                    if (soldier[i] && gameObject.activeSelf)
                    {
                        StartCoroutine(soldier[i].Attack(this, u, dmg, false, remote));
                        // wait between attacks so that effects do not overlap                       
                        if (fastAttackMode)
                            continue;

                        yield
                            return StartCoroutine(ConditionalWaitForSeconds(0.2f, IsNotBreakAttacking));
                    }
                }
            }

            // Lifesteal heals by the per-soldier damage value, limited by missing HP; e.g. dmg 30
            // with 20 missing heals 20.
            if (lifesteal && dmg > 0)
                HP = Mathf.Min(maxHP, HP + Mathf.Min(dmg, GetMaxHeal()));

            // wait for animation            
            chargeMul = 1; // charge disappears after attack
            // Waits 1.2 s for a visible unit or 0.6 s for an unseen one, unless broken or in fast
            // mode.
            if (breakAttacking || fastAttackMode)
            {
            }
            else
            {
                if (visible)
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(1.2f, IsNotBreakAttacking));   // let animation play                               
                else
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(0.6f, IsNotBreakAttacking));   // let animation play listening to sounds
            }

            if (fastAttackMode)
            {
                yield
                    return null; // without one frame wait 0-time waiting freezes the game animation
            }

            TurnTo(transform.position + d);
            attacking         = false;
            breakAttacking    = false;
        }        
    }

    public bool IsNotBreakAttacking()
    {
        return !breakAttacking;
    }

    public void FinishAttack()
    {
        for (int i=0; i<count; i++) if (soldier[i]) soldier[i].SetIdle();       
        if (attacking) breakAttacking = true;        
    }

    /// <summary>
    /// Multi-target attack. Only the first soldier animates and every defender gets plain
    /// GetAttack() damage, with no charge, pike, execute or electrify multipliers. Unlike the
    /// single-target attack, it does not turn the unit afterwards.
    /// </summary>
    public IEnumerator Attack(Unit[] defenders, bool remote)
    {
        didAttackThisTurn = true;

        if (!endTurn)
        {
            if (doubleHit)
                doubleHit.OnAfterAttack();
            EndTurn();
            if (count < 1)
                yield break;

            attacking = true;
            
            VoiceManager.Play(this, eVO.attack);
            moveRangeBeforeAction = moveRange;
            moveRange = -100;
            bool fastAttackMode = FightManager.IsFastAttackMode();
            float[] dmg = new float[defenders.Length];
            float attk = GetAttack();
            for (int i = 0; i < defenders.Length; i++) dmg[i] = attk;
            
            if (soldier[0])
                StartCoroutine(soldier[0].Attack(this, defenders, dmg, false, remote));
            
            if (!fastAttackMode)
                yield
                    return StartCoroutine(ConditionalWaitForSeconds(0.2f, IsNotBreakAttacking));           
            
            if (breakAttacking || fastAttackMode)
            {

            }
            else
            {
                if (visible)
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(1.2f, IsNotBreakAttacking));   // let animation play           
                else
                    yield
                        return StartCoroutine(ConditionalWaitForSeconds(0.6f, IsNotBreakAttacking));   // let animation play listening to sounds
            }

            if (fastAttackMode)
            {
                yield
                    return null; // without one frame wait 0-time waiting freezes the game animation
            }

            attacking         = false;
            breakAttacking    = false;            
        }        
    }
   
   /// <summary>
   /// Sums the armor bonuses of all scrolls; used for both armor and shield.
   /// </summary>
   public float GetScrollsArmor()
   {
       int a = 0;
       if (scrolls != null) foreach (Scroll sc in scrolls) { if (sc) a += sc.AddArmor(); }
       return (float)a;
   }
   
   /// <summary>
   /// The attacker's ignore percentage scales armor first. Scroll armor is capped at 100, and in
   /// multiplayer it only fills that share of the gap to 100; e.g. armor 20 and scroll 30 give 50
   /// in single player but 20 + 80*0.3 = 44 in multiplayer. trollSpecial forces -100, which doubles
   /// the damage. The terrain armor of the hex multiplies the result.
   /// </summary>
   public float GetArmorMul(Unit u)
   {
       float a;
       if (u && u.IgnoreArmorFromParamsOrCharge())
           a = armor * (1f - u.CountIgnoreArmorPercent() / 100f);
       else
           a = armor;

       float scrollArmor = Mathf.Min(GetScrollsArmor(), 100);
       if (MultiplayerGame.instance)
            scrollArmor = Mathf.Max(100 - a, 0) * scrollArmor / 100;
       a = Mathf.Min(a + scrollArmor, 100);
        Scroll trollSpecial = GetScroll(eScroll.trollSpecial);
        if (trollSpecial) a = -100;
       // E.g. a total of 44 on terrain armor 10 gives 0.56 * 0.9 = 0.504.
       return (1f - a * 0.01f) * (1 - Map.GetArmor(pos) * 0.01f);
   }
   
   /// <summary>
   /// Same calculation as GetArmorMul, but from shield; GetTakenDamage uses it for ranged
   /// attackers.
   /// </summary>
   public float GetShieldMul(Unit u)
   {
       float a;
       if (u && u.IgnoreArmorFromParamsOrCharge())
           a = shield * (1f - u.CountIgnoreArmorPercent() / 100f);
       else 
           a = shield;

       float scrollArmor = Mathf.Min(GetScrollsArmor(), 100);
       if (MultiplayerGame.instance)
           scrollArmor = Mathf.Max(100 - a, 0) * scrollArmor / 100;
       a = Mathf.Min(a + scrollArmor, 100);
       Scroll trollSpecial = GetScroll(eScroll.trollSpecial);
       if (trollSpecial) a = -100;
       return (1f - a * 0.01f) * (1 - Map.GetArmor(pos) * 0.01f);
   }

   /// <summary>
   /// Melee (range 1) is unaffected. Ranged damage changes by 5% per unit of height difference,
   /// clamped to 0.5-1.5. Non-hero elves with the upgrade lose 1 point less per level when shooting
   /// upward; e.g. 4 below gives 0.8, or 0.88 at level 2.
   /// </summary>
   public float GetHeigthMul(Unit attacker)
   {
       float mul;
       if (attacker.attackRange == 1)
           mul = 1;
       else
       {
           float d = attacker.transform.position.y - transform.position.y;
           if (d < 0 && !attacker.hero && attacker.race == eRace.elf && Player.HasUpgrade(attacker.party, eUpgrade.elf_Hero1HMul))
           {
               int level = Player.GetUpgrade(attacker.party, eUpgrade.elf_Hero1HMul);
               d *= 0.05f - 0.01f * level;
           }
           else
               d *= 0.05f;
           mul = Mathf.Clamp(1 + d, 0.5f, 1.5f);
       }
       return mul;
   }

   /// <summary>
   /// Without an attacker the damage passes unchanged; this is how Hit treats spell damage.
   /// </summary>
   public float GetTakenDamage(float damage, Unit attacker)
   {
        if (!attacker)
            return damage;
        if (attacker.attackRange > 1)
        {
            damage *= GetShieldMul(attacker);
            damage *= GetHeigthMul(attacker);
        }
        else
        {
            damage *= GetArmorMul(attacker);
        }
        return damage;
   }

   public int GetMaxHeal()
   {
       return (int)Mathf.Round(maxHP - HP);
   }

   public void Heal(int h, bool remote)
   {
       Heal(h, remote, true);
   }

   /// <summary>
   /// Remote calls and zero do nothing. A negative h is damage: Min keeps it negative, HP is
   /// clamped at 0 and death is checked. The new HP is sent in multiplayer with resolveDeath set
   /// for damage.
   /// </summary>
   public void Heal(int h, bool remote, bool multiSend)
   {
        if (remote) return;
        if (h == 0) return;

        HP = Mathf.Clamp(HP + Mathf.Min(h, GetMaxHeal()), 0, maxHP);
        if (h < 0) ResolveDeath();
        if (MultiplayerGame.instance) {
            if (multiSend) MultiplayerGame.instance.SendHealHP(this, HP, h < 0);
        }
   }

   public void OnRemoteHealHP(float _HP, bool resolveDeath)
   {
       HP = _HP;
       if (resolveDeath)
           ResolveDeath(false);
   }

    /// <summary>
    /// Called once before damage (earlyPhase) and once after it. The attack scroll's
    /// IsApplicableEarly picks which call applies it, so each hit adds the scroll at most once. Ice
    /// armor turns into a one-turn freeze instead.
    /// </summary>
    void HitScroll(Unit attacker, Unit shooter, bool earlyPhase, bool remote)
    {
        if (!remote && attacker && attacker.attackScroll != eScroll.none && attacker.attackScrollParam.isNegativeOrNeutral())
            if (!immuneToMagic || attacker.attackScroll == eScroll.arandur_dispel)
                if (Party.AreEnemies((int)party, (int)attacker.party))
                {
                    if (attacker.attackScroll == eScroll.iceArmor && Party.AreEnemies((int)party, (int)attacker.party))
                        AddScroll((int)eScroll.freeze, 1, 0, attacker.party, false, remote); 
                    else
                    {
                        if (attacker.attackScrollParam.IsApplicableEarly() && !earlyPhase)
                            return;
                        if (!attacker.attackScrollParam.IsApplicableEarly() && earlyPhase)
                            return;

                        if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().useScrollsAndPotions != eMultiUseScrolls.unlimited && ScrollManager.IsOffensiveScroll((int)attacker.attackScroll) && Mission.turn - attacker.lastAttackScrollTurn <= 1)
                            return;
                        // In single player heroes cannot be rooted; in multiplayer the root lasts
                        // 1 turn on heroes and 2 on others.
                        if (attacker.attackScroll == eScroll.root && hero && MultiplayerGame.instance == null)
                            return;
                        int dur = attacker.scrollDuration;
                        if (attacker.attackScroll == eScroll.root && MultiplayerGame.instance)
                            dur = hero ? 1 : 2;
                        AddScroll((int)attacker.attackScroll, dur, attacker.scrollParam1, attacker.party, false, remote);
                        attacker.lastAttackScrollTurn = Mission.turn;
                    }
                }
    }

    /// <summary>
    /// Order: early scroll, spirit teleport, immunity, damage absorption, armor, HP loss, late
    /// scroll, counter-scrolls, group alert, view range, death, multiplayer send. Dead, neutral and
    /// remote calls do nothing.
    /// </summary>
    public void Hit(float damage, Unit attacker, Unit shooter, bool remote)
    {
        if (HP<1 || remote || party == eParty.neutral) return;


        HitScroll(attacker, shooter, true, remote);

        // A spirit-teleport attack on a friendly unit moves the attacker onto this hex and removes
        // this unit silently.
        if (attacker && attacker.attackScroll == eScroll.spiritTeleport && !Party.AreEnemies((int)party, (int)attacker.party))
        {
            ScrollParam sp = ScrollsParam.Get(attacker.attackScroll);
            if (sp && sp.castSound != eSoundFX.none)
                SoundManager.Play(sp.castSound, gameObject);
            attacker.TeleportTo(GetPos());
            HideSoldiers();
            Die(false);
            VoiceManager.Play(this, eVO.special);
        }

        // With C# precedence this reads: no attacker and immune to magic, or delayed, or the
        // necromancer antihero under smallForceField.
        if (!attacker && immuneToMagic || party == eParty.delayed || uIdentifier == eUnitIdentifier.NecromancerAntihero && HasScroll(eScroll.smallForceField)) return;

        // no damage
        if (scrolls != null) foreach (Scroll sc in scrolls) {
                // Absorbing scrolls take damage in turn, each passing on what it could not absorb,
                // and end when their param1 reaches 0 or below.
                int res = 0;
                if (sc && sc.CanAbsorb() && damage > 0) {
                    res = sc.AbsorbDamage((int)damage);
                    if (sc.GetParam1()<=0) sc.End(false);
                    damage = res;
                }
            }
        
        // The shown and subtracted value is after armor, shield and height.
        float dam = GetTakenDamage(damage, attacker);
        if (type != eUnitType.spirit) FlyingNumber.Show(dam, transform.position + Vector3.up * 2);
        HP -= dam;
        // Late-phase scroll application, after HP has dropped.
        HitScroll(attacker, shooter, false, remote);

        // hit back
        if (attacker && defendScroll != eScroll.none)
            attacker.AddScroll((int)defendScroll, defendScrollDuration);
        // Ice armor on this unit freezes an enemy attacker for 2 turns.
        if (attacker && Party.AreEnemies((int)party, (int)attacker.party))
        {
            var iceArmor = GetScroll(eScroll.iceArmor);

            if (iceArmor)
                attacker.AddScroll((int)eScroll.freeze, 2, 0, party, false, remote);
        }

        // update on hit
        if (missionID < -1)
            UnitManager.GroupExtendViewRange(party, missionID); // call allies
        // A hit on an unprovoked creature provokes its whole mission group.
        if (party == eParty.creatureUnprovoked)
            UnitManager.ProvokeCreatureGroup(missionID); // call allies
        // Any hit widens view range: 8 for lane and civil AI, 99 otherwise.
        if (AIsetting == eAIType.lane)
            viewRange = 8;  // lane AI
        else if (AIsetting == eAIType.civil)
            viewRange = 8;
        else
            viewRange = 99; // straight to the fight - standard AI

        // Sounds play only when the attacker is an enemy; a missing attacker counts as enemy.
        if (attacker != null)
            ResolveDeath(attacker, Party.AreEnemies((int)attacker.party, (int)party));
        else
            ResolveDeath(attacker, true);


        if (MultiplayerGame.instance)
            MultiplayerGame.instance.SendHitHP(this, attacker, shooter, dam, HP);
    }

    public void OnRemoteHitHP(Unit attacker, Unit shooter, float _dam, float _HP)
    {
        FlyingNumber.Show(_dam, transform.position + Vector3.up * 2);
        HP = _HP;
        if (attacker != null)
            ResolveDeath(attacker, Party.AreEnemies((int)attacker.party, (int)party));
        else
            ResolveDeath(attacker, true);
    }

    public void ResolveDeath()
    {
        ResolveDeath(null, true);
    }

    public void ResolveDeath(bool playSound)
    {
        ResolveDeath(null, playSound);
    }

    public void Die(bool playSound)
    {
        HP = 0;
        ResolveDeath(null, playSound);
    }

    /// <summary>
    /// Below 1 HP the unit dies unless it is unkillable. Otherwise count drops to ceil(condition *
    /// maxCount) and never rises, e.g. 350 of 900 with maxCount 9 gives 4. Soldiers from count up
    /// to maxCount then play their death.
    /// </summary>
    public void ResolveDeath(Unit attacker, bool playSound)
    {
        // count left
        if (HP < 1)
        {
            FightManager.ClearHexAttackNearUnit(this);

            // StartCoroutine runs OnDeath up to its first yield right here, so a death action that
            // changes HP or killable, as NecromancerDeath does, acts before the checks below.
            StartCoroutine(OnDeath(attacker));

            if (!killable && uIdentifier == eUnitIdentifier.NecromancerAntihero)
            {
                if (playSound)
                    VoiceManager.PlayDelayed(this, eVO.hitWeak, 0.6f);
                return;
            }

            // Unkillable units survive at 1 HP and become neutral.
            if (HP <= 1 && !killable)
            {
                HP = 1;
                party = eParty.neutral;
                if (playSound)
                    VoiceManager.PlayDelayed(this, eVO.hitWeak, 0.6f);
                return;
            }

            HP    = 0;
            count = 0;
            if (floatingIcon) Destroy(floatingIcon);
            ((MeshCollider)GetComponent(typeof(MeshCollider))).enabled = false;
            UI_UnitsWindow.UpdateButtons();
            ClearScrolls();
            if (playSound)
                VoiceManager.PlayDelayed(this, eVO.dead, 0.6f);
            EnemyInfoWindow.UpdateNow();
            // A multiplayer hero's death also kills every living scroll-created unit of its party;
            // the reverse loop copes with list changes during Die.
            if (MultiplayerGame.instance && hero) // in multiplayer games remove the units created by scrolls when the hero dies
            {
                Unit[] units = UnitManager.GetAllUnits();
                for (int i = units.Length - 1; i >= 0; i--) {
                    Unit u = units[i];
                    if (u && u.IsAlive() && u.party == this.party && u.GetCreatedBy() == eUnitCreateType.scroll)
                        u.Die(true);
                }
            }

            if (MultiplayerGame.instance)
                MultiplayerMission.OnUnitKilled(this);
        }
        // count reduction
        else
        {
            count = (int)Mathf.Min(count, Mathf.Ceil(GetCondition() * maxCount));            
            if (attacker) {
                if (HP < maxHP/2) {
                    if (playSound) VoiceManager.PlayDelayed(this, eVO.hitWeak, 0.6f);
                } else {
                    if (playSound) VoiceManager.PlayDelayed(this, eVO.hit, 0.6f);
                }
            } else {
                if (HP < maxHP/2) {
                    if (playSound) VoiceManager.PlayDelayed(this, eVO.hitWeak, 0.6f);
                } else {
                    if (playSound) VoiceManager.PlayDelayed(this, eVO.hit, 0.6f);
                }
            }
            if (attacker) TurnTo(attacker.transform.position);
        }

        // hide dead soldiers
        if (!simple && !inanimate) for (int i = count; i < maxCount; i++)
            if (soldier[i])
                StartCoroutine(soldier[i].Die());
    }

    /// <summary>
    /// Starts the range-spell coroutine on this unit, so it lives as long as this object.
    /// </summary>
    public void TempleOfFireScript(Unit caster, ScrollParam param, Vector3 pos, int damage, int rseed, bool remote)
    {
        StartCoroutine((TempleOfFireScript2(caster, param, pos, damage, rseed, remote))); 
    }

    public IEnumerator TempleOfFireScript2(Unit caster, ScrollParam param, Vector3 pos, int damage, int rseed, bool remote)
    {
        if (!ScrollManager.instance)
        {
            Debug.LogError("No ScrollManager instance.");
            yield break;
        }
        yield
            return StartCoroutine(ScrollManager.GetInstance().DeployRangeSpell(caster, param, pos, damage, rseed, remote));
    }

    public void CastDirectSpellOnTarget(Unit target, eScroll spell) {
        if (!ScrollManager.instance) Debug.LogError("No ScrollManager instance.");
        else StartCoroutine(ScrollManager.GetInstance().DeployDirectSpell(this, ScrollsParam.Get(spell), target.transform.position, 200, 20, false));
    }

    /// <summary>
    /// Burning units spread burn first, then the deathAction runs.
    /// </summary>
    IEnumerator OnDeath(Unit attacker)
    {
        // unit might explode
        Scroll burnScroll = GetScroll(eScroll.burn);
        Unit[] targets;
        if (burnScroll) // Make the nearby units burn too.
        {
            targets = UnitManager.GetUnitsInRange(GetPos(), 1, 1, party, false, false, null);
            // The upgrade level is read for the party stored on the burn scroll, not for this
            // unit's party.
            int upgradeLevel = Player.GetUpgrade(burnScroll.GetCreatedAtRoundOfParty(), eUpgrade.greenskin_DragonHeroBurn);
            Debug.Log(burnScroll.GetCreatedAtRoundOfParty());
            // Burn reaches 1 + upgrade level neighbours within range 1, skipping neutral and
            // inanimate units. A burning neighbour adds this scroll's param1 to its own and
            // restarts at 4 turns.
            int maxTargetCount = 1 + upgradeLevel;

            if (targets != null)
            {
                int spreadCount = 0;

                foreach (Unit a in targets)
                {
                    if (a.GetParty() != eParty.neutral && !a.inanimate)
                    {
                        Scroll uScroll = a.GetScroll(eScroll.burn); // burn each near unit if its not already burning.
                        if (uScroll)
                        {
                            uScroll.SetParam1(uScroll.GetParam1() + burnScroll.GetParam1());
                            uScroll.SetTurns(4);
                        }
                        else
                            a.AddScroll((int)eScroll.burn, 4, burnScroll.GetParam1());
                        spreadCount++;
                        if (spreadCount >= maxTargetCount)
                        {
                            break;
                        }
                    }
                }
            }
        }



        if (deathAction == eDeathAction.none)
            yield break;

        switch (deathAction)
        {
            case eDeathAction.VivricStorm:

                // Every unit whose translated name matches turns enemy, loses magic immunity and
                // becomes killable before the storm spell hits them.
                targets = UnitManager.GetUnitsByUnitName(Trl.Get("tFrostGolem"));

                if (targets != null)
                {
                    foreach (Unit u in targets)
                    {
                        u.SetParty(eParty.enemy);
                    }

                    foreach (Unit u in targets)
                    {
                        u.SetImmuneToMagic(false);
                    }

                    foreach (Unit u in targets)
                    {
                        u.SetKillable(true);
                    }

                    yield
                        return
                            StartCoroutine(ScrollManager.GetInstance().DeployDirectSpellOnUnits(this, ScrollsParam.Get(eScroll.storm), targets, 200, 20, false));
                }

                break;

            case eDeathAction.Brazier:

                Chest.Check(transform.position, hero);
                break;


            // When none of the units with IDs 21, 22 and 23 remains, unit 30 loses its
            // smallForceField and the special wave starts.
            case eDeathAction.NecromancerHeal:

                Unit wolf = null;
                Unit ogres = null;
                Unit trolls = null;

                wolf = UnitManager.GetUnitByID(21);
                ogres = UnitManager.GetUnitByID(22);
                trolls = UnitManager.GetUnitByID(23);

                int minionCount = 0;

                if (wolf)
                    minionCount++;
                if (ogres)
                    minionCount++;
                if (trolls)
                    minionCount++;

                if (minionCount == 0)
                {
                    wolf = UnitManager.GetUnitByID(30);

                    if (wolf)
                    {
                        wolf.RemoveScroll(eScroll.smallForceField);
                        BlockableSpawnerManager.ActivateSpecialWave();
                        SoundManager.Play(eSoundFX.necromancer_boss2, gameObject);
                    }
                }

                break;

            case eDeathAction.NecromancerDeath:

                // Killed by anything other than a summoner (-2) while summoners exist: each
                // summoner heals this unit and dies, and its HP adds to a new total capped at
                // maxHP. Otherwise the unit becomes killable with HP 0.
                if (attacker && attacker.missionID != -2)
                {
                    Unit[] healers = UnitManager.GetUnitsByMissionId(-2);
                    if (healers != null)
                    {
                        HP = 0;
                        foreach (Unit u in healers)
                        {
                            StartCoroutine(u.HealOther(this, false));
                            HP += u.HP;
                            u.Die(false);
                        }
                        HP = Mathf.Min(maxHP, HP);

                        SoundManager.Play(eSoundFX.necromancer_boss3, gameObject);
                        break;
                    }
                }

                SetKillable(true);
                HP = 0;

                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Destroys the soldiers still held in slots; soldiers moved away by Join were nulled and
    /// survive.
    /// </summary>
    public void Remove()
    {
        ((MeshCollider)GetComponent(typeof(MeshCollider))).enabled = false;
        HP                = 0;
        UI_UnitsWindow.UpdateButtons();

        if (soldier != null)
        {
            foreach (AnimatedCharacter sold in soldier)
            {
                if (sold)
                {
                    Destroy(sold.gameObject);
                }
            }
        }
            
        FightManager.OnDestroyingUnit(this);
        Destroy(gameObject);
    }

    public int TeleportCost()
    {
        return Player.GetUpgrade(party, eUpgrade.cheapTeleport) <= 0 ? teleportCost : teleportCost / 2;
    }

    public string GetTextForUpgrades()
    {
        bool premium = false;
        UParam uPar = Upgrades.GetParam((int)upgrade);
        if (uPar != null) premium = uPar.premium;

        int c = count;
        if (!premium) c = Mathf.Min(c, Player.GetTeamSize(Party.GetLocalPlayerParty())); // do not limit hero units and premium units
        int l = c;
        if (attackRange > 1) l = c;
        else l = Mathf.Min(3, c);

        // Lines: count, total HP, armor %, shield %, damage (melee counts at most 3 soldiers),
        // range, move, price, teleport cost. E.g. 9 melee soldiers with attack 30 show 90.
        string s = string.Empty + c + "\n" + (HP * c) + "\n" + armor + "%\n" + shield + "%\n" + Mathf.Max(0, attack) * l + "\n";
        if (attackRangeMin > 1)
            s += attackRangeMin + " - " + attackRange;
        else
            s += attackRange;
        s += "\n" + moveRange;
        s += "\n" + RecruitPrice();
        s += "\n" + TeleportCost();
        return s;
    }

    public int RecruitPrice()
    {
        UParam p = Upgrades.GetParam((int)upgrade);
        if (!p) return recruitPrice;
        
        // Each unit of this upgrade already owned adds 50%; e.g. price 50 with 2 owned gives 100.
        return (int)(recruitPrice * (1 + 0.5f * p.GetUnitsCount()));
    }

    /// <summary>
    /// Same layout as GetTextForUpgrades without the recruit price line.
    /// </summary>
    public string GetTextForUnitSlot()
    {
        bool premium = false;
        UParam uPar = Upgrades.GetParam((int)upgrade);
        if (uPar != null) premium = uPar.premium;


        int c = count;
        if (!premium) c = Mathf.Min(c, Player.GetTeamSize(Party.GetLocalPlayerParty())); // do not limit hero units and premium units
        int l = c;
        if (attackRange == 1) l = Mathf.Min(c, 3);
        string s = string.Empty + c + "\n" + (HP * c) + "\n" + armor + "%\n" + shield + "%\n" + l * Mathf.Max(0, attack) + "\n";
        if (attackRangeMin > 1)
            s += attackRangeMin + " - " + attackRange;
        else
            s += attackRange;
        s += "\n" + moveRange;
        s += "\n" + TeleportCost();
        return s;
    }

    public bool IsAlive()
    {
        return HP > 0;
    }

    public bool IsObstacle()
    {
        return IsAlive() && !hideGate;       
    }

    public void HideGate()
    {
        hideGate = true;
        ((MeshCollider)GetComponent(typeof(MeshCollider))).enabled = false;
    }

    public void ShowGate()
    {
        hideGate = false;
        ((MeshCollider)GetComponent(typeof(MeshCollider))).enabled = true;
    }

    /// <summary>
    /// Only dead slots (from count on) are affected, and only soldiers marked leaveBody are shown.
    /// </summary>
    public void ShowBodies(bool show)
    {
        if (soldier == null || simple) return;
        for (int i=count; i<soldier.Length; i++)
            if (soldier[i])
                soldier[i].gameObject.SetActive(show && soldier[i].leaveBody);
    }

    public void ChangeMissilePrefab(GameObject missilePrefab, eSoundFX fireSound)
    {
        if (soldier == null) return;
        foreach (AnimatedCharacter c in soldier)
            if (c)
                c.ChangeMissilePrefab(missilePrefab, fireSound);
    }

    /// <summary>
    /// Changes the attack scroll and param1, but not scrollDuration.
    /// </summary>
    public void ChangeAttackScroll(eScroll newScroll, int newParam1)
    {
        attackScroll = newScroll;
        if (this.attackScroll != eScroll.none)
        {
            this.attackScrollParam = ScrollsParam.Get(attackScroll);
            if (this.attackScrollParam == null)
                Debug.LogError("ScrollParam not found for:" + attackScroll);
        }
        scrollParam1 = newParam1;
    }

    public void ChangeAttackScroll(eScroll newScroll, int newParam1, int duration)
    {
        attackScroll = newScroll;
        if (attackScroll != eScroll.none)
        {
            attackScrollParam = ScrollsParam.Get(attackScroll);
            if (attackScrollParam == null)
                Debug.LogError("ScrollParam not found for:" + attackScroll);
        }
        scrollParam1 = newParam1;
        scrollDuration = duration;
    }

    /// <summary>
    /// Seconds before the hit lands: staggered soldier attacks (0.2 s each, or a flat 0.6 for
    /// bigger melee squads), plus the first soldier's attack time when forceNoWait is set, plus
    /// missile travel time over the distance.
    /// </summary>
    public float GetAttackTime(Unit u)
    {
        if (this == u && HasStance())
            return 0;
        if (this.attack == 0 && !this.CanAttackTargetEnemies())
            return 0.25f;
        float t = 0;
        if (FightManager.IsFastAttackMode())
        {
            t = 0;
        }
        else if (MUI_data.Get(eCheck.forceNoWait) && visible)
        {
            if (attackRange > 1 || count < 3)
                t = count * 0.2f + soldier[0].GetAttackTime();
            else
                t = 0.6f + soldier[0].GetAttackTime();
        }
        else if (visible)
        {
            if (attackRange > 1 || count < 3)
                t = count * 0.2f;
            else
                t = 0.6f;
        }
        return t + soldier[0].GetMissileTime((u.transform.position - transform.position).magnitude);
    }

    /// <summary>
    /// Snaps yaw to the nearest 60-degree sector centre (30, 90, ..., 330), e.g. 100 gives 90 and
    /// 350 gives 330, then turns active soldiers to match.
    /// </summary>
    public void FixAngle()
    {
        float a = transform.eulerAngles.y;
        if (a < 60)
            a = 30;
        else if (a < 120)
            a = 90;
        else if (a < 180)
            a = 150;
        else if (a < 240)
            a = 210;
        else if (a < 300)
            a = 270;
        else
            a = 330;
        int i;
        Vector3 _angle = transform.eulerAngles;
        _angle.y = a;
        transform.eulerAngles = _angle;
        if (soldier == null || !gameObject.activeSelf) return;
        for (i=0; i<count; i++)
            if (soldier[i])
                StartCoroutine(soldier[i].TurnToDirection(transform.forward));
    }

    public void TurnTo(Vector3 pos)
    {
        pos.y = transform.position.y;
        transform.LookAt(pos);
        FixAngle();
    }

    public void TurnBy(float angle)
    {
        float eulerAngleY = transform.localEulerAngles.y;
        eulerAngleY += angle;
        Vector3 _angle = transform.localEulerAngles;
        _angle.y = eulerAngleY;
        transform.localEulerAngles = _angle;
        FixAngle();
    }

    /// <summary>
    /// Inclusive hex distance; with range 2-5, a target at distance 1 is out of range.
    /// </summary>
    public bool IsInRange(Unit u)
    {
        int d = Map.Distance(pos, u.GetPos());
        return (d>=attackRangeMin && d <= attackRange);
    }

    public bool HasScroll(eScroll scrollID)
    {
        if (scrolls == null) return false;
        foreach (Scroll sc in scrolls) { if (sc && sc.GetID() == scrollID) return true; }
        return false;
    }
    
    public bool HasScrollFromGroup(eScroll scrollID)
    {
        if (scrolls == null) return false;
        foreach (Scroll sc in scrolls) { if (sc && Scroll.AreScrollsFromOneGroup(sc.GetID(), scrollID)) return true; }
        return false;
    }

    private void ClearScrolls()
    {
        if (scrolls == null)
            return;
        foreach (Scroll sc in scrolls) { if (sc) Destroy(sc.gameObject); }
        scrolls = null;
    }

    /// <summary>
    /// Each live scroll is written as "id;turns_party_param1;". The string keeps its final ';'
    /// because the loader skips the empty last piece. It returns "0" when nothing is written. It
    /// contains no '@', so it fits inside one save field.
    /// </summary>
    public string GetScrollsSave()
    {
        if (scrolls == null)
            return "0";
        string ret = string.Empty;
        int a = 0;
        eScroll _eScroll;
        foreach (Scroll sc in scrolls)
        {
            if (sc && sc.GetTurns() > 0)
            {
                a++;
                _eScroll = sc.GetID();
                ret += (int)_eScroll + ";" + sc.GetTurns() + "_" + (int)sc.GetCreatedAtRoundOfParty() + "_" + sc.GetParam1() + ";"; // important! last character must be ;
            }
        }
        return a < 1 ? "0" : ret;
    }

    /// <summary>
    /// "0" splits into one piece and loads nothing. "5;3_1_0;" splits into three pieces, and only
    /// the pair at index 0 is read. A missing party defaults to player and a missing param1 to 0.
    /// </summary>
    public void LoadScrollsFromSave(string s)
    {
        string[] a = s.Split(";"[0]);
        if (a.Length < 2) return; // no scroll
        for (int i = 0; i < a.Length - 1; i += 2) // last string is not scroll so "- 1" is set
        {
            eScroll _eScroll = (eScroll)int.Parse(a[i]);
            int turns, param1 = 0;
            eParty party = eParty.player;
            string[] par = a[i + 1].Split("_"[0]);
            turns = int.Parse(par[0]);
            if (par.Length >= 2)
                party = (eParty)int.Parse(par[1]);
            if (par.Length >= 3)
                param1 = int.Parse(par[2]);
            AddScroll((int)_eScroll, turns, param1, party, true, false);
        }
    }

    /// <summary>
    /// Ended scrolls do not count.
    /// </summary>
    public bool HasScrollsOfType(eBuffType type)
    {
        if (scrolls == null) return false;
        foreach (Scroll sc in scrolls) if (sc && !sc.HasEnded() && ScrollsParam.Get(sc.GetID()).type == type)
        return true;
        return false;
    }

    /// <summary>
    /// Ends and nulls each matching slot without shrinking the array; AddScroll reuses the holes.
    /// </summary>
    public void RemoveScroll(eScroll removeScrollId)
    {
        if (scrolls == null)
            return;
        for (int i = 0; i < scrolls.Length; i++)
        {
            if (scrolls[i] && ScrollsParam.Get(scrolls[i].GetID()).id == removeScrollId)
            {
                scrolls[i].End(false);
                scrolls[i] = null;
            }
        }
    }

    /// <summary>
    /// Builds a new array without the matching scrolls, which are ended with End(true); null slots
    /// are kept.
    /// </summary>
    public void RemoveScrollsByType(eBuffType removeType)
    {
        if (scrolls == null)
            return;
        int c = scrolls.Length;
        foreach (Scroll sc in scrolls)
        {
            if (sc != null && ScrollsParam.Get(sc.GetID()).type == removeType)
                c--;
        }
        Scroll[] tmp = scrolls;
        scrolls = new Scroll[c];
        int j = 0;
        foreach (Scroll sc in tmp)
        {
            if (sc != null && ScrollsParam.Get(sc.GetID()).type == removeType)
                sc.End(true);
            else
            {
                scrolls[j] = sc;
                j++;
            }
        }
    }
    
    public bool IsImmuneToDebuffs()
    {
        if (scrolls != null)
            foreach (Scroll sc in scrolls) { if (sc && ScrollParam.GetDebuffImmunity(sc.GetID())) return true; }
        return false;
    }

    public Scroll GetScroll(eScroll id)
    {
        if (scrolls != null)
            foreach (Scroll sc in scrolls) { if (sc && sc.GetID() == id) return sc; }
        return null;
    }

    public void AddScroll(int id)
    {
        AddScroll(id, 0, 0, Mission.turnOfParty, false, false);
    }
    
    public void AddScroll(int id, int turns)
    {
        AddScroll(id, turns, 0, Mission.turnOfParty, false, false);
    }

    public void AddScroll(int id, int turns, int param1)
    {
        AddScroll(id, turns, param1, Mission.turnOfParty, false, false);
    }
    
    /// <summary>
    /// Debuffs are refused by units immune to debuffs unless loading. A turns value of 0 means the
    /// scroll's default, except from a save or a remote message. The multiplayer message goes out
    /// before BeforeApply, so each side runs its own check. An accepted scroll replaces one with
    /// the same ID, else fills a null slot, else grows the array by one.
    /// </summary>
    public void AddScroll(int id, int turns, int param1, eParty currTurnOfParty, bool fromSave, bool remote)
    {
        ScrollParam p = ScrollsParam.Get((eScroll)id);

        if (!fromSave && p.IsNegative() && IsImmuneToDebuffs())
            return;

        if (turns == 0 && !fromSave && !remote)
            turns = p.turns;

        // The scroll object is a child of the unit and is destroyed if BeforeApply refuses it.
        GameObject inst = (GameObject)Instantiate(p.Prefab(), transform.position, Quaternion.identity);
        inst.transform.parent = transform;
        Scroll sc = (Scroll)inst.GetComponent(typeof(Scroll));
        if (!sc) sc = (Scroll)inst.AddComponent(typeof(Scroll));
        sc.SetData(this, p.id, turns, param1, currTurnOfParty, fromSave);

        if (!remote && MultiplayerGame.instance) MultiplayerGame.instance.SendAddScroll(this, id, turns, param1, currTurnOfParty);

        if (!sc.BeforeApply(this)) Destroy(inst);
        else if (scrolls == null)
        {
            scrolls = new Scroll[1] { sc };
        }
        else
        {
            for (int i = 0; i < scrolls.Length; i++) if (scrolls[i] && scrolls[i].GetID() == sc.GetID())
            {
                Destroy(scrolls[i].gameObject);
                scrolls[i] = sc;
                return;
            }
            for (int i = 0; i < scrolls.Length; i++) if (!scrolls[i])
            {
                scrolls[i] = sc;
                return;
            }
            Scroll[] tmp = scrolls;
            scrolls = new Scroll[tmp.Length + 1];
            scrolls[tmp.Length] = sc;
            for (int i = 0; i < tmp.Length; i++)
                scrolls[i] = tmp[i];
        }
    }

    public void OnRemoteAddScroll(int id, int turns, int param1, eParty currTurnOfParty)
    {
        AddScroll(id, turns, param1, currTurnOfParty, false, true);
    }

    /// <summary>
    /// Stance units may target allies (to switch stance) outside the first dwarf mission, or inside
    /// it once stance change is enabled. Otherwise one heal per turn, for healers, the listed
    /// support scrolls, spirit teleport, goblin spirits, or elf_Hero2 with its heal upgrade.
    /// </summary>
    public bool CanAttackTargetAllies()
    {
        if (GetScroll(eScroll.stance) && TutorialDwarfStance.IsDwarfFirstMission() == false || (GetScroll(eScroll.stance) && TutorialDwarfStance.IsDwarfFirstMission() && TutorialDwarfStance.IsChangeStanceEnabled()))
            return true;

        if (didHealThisTurn) // just one action at turn for healing
            return false;
        if (attack < 0 || attackScroll == eScroll.arandur_dispel || attackScroll == eScroll.absorb || attackScroll == eScroll.iceArmor || attackScroll == eScroll.transferHealth)
            return true;
        if (attackScroll == eScroll.spiritTeleport || uIdentifier == eUnitIdentifier.GoblinSpirit)
            return true;

        if (upgrade == eUpgrade.elf_Hero2) {
            int upgradeLevel = Player.GetUpgrade(party, eUpgrade.elf_Hero2HealAbility);
            if (upgradeLevel>0 && !didHealThisTurn) return true;
        }

        return false;
    }

    public bool DidAttackThisTurn()
    {
        return didAttackThisTurn;
    }

    /// <summary>
    /// A double-hit unit asks its component instead of the attacked-this-turn flag. Dispel counts
    /// as an attack even without positive attack.
    /// </summary>
    public bool CanAttackTargetEnemies()
    {
        if (doubleHit)
        {
            if (!doubleHit.CanAttack()) return false;
        }
        else if (didAttackThisTurn) {
            return false;
        }


        return (attack > 0) || (attackScroll == eScroll.arandur_dispel);
    }

    /// <summary>
    /// Narrows the targets that the Can methods allow: self for stance, goblin pairs for spirit
    /// teleport (never from or onto water), units not at full health for transferHealth, buffed
    /// enemies or non-neutral allies for dispel, allies for the elf_Hero2 heal only with the
    /// upgrade.
    /// </summary>
    public bool CanAttackTargetFilter(Unit defender) // filter for contextual actions, e.g. spirit teleport or eScroll.arandur_dispel
    {
        if (GetScroll(eScroll.stance) && this == defender)
            return true;

        if (attackScroll == eScroll.spiritTeleport && !Party.AreEnemies((int)party, (int)defender.party))
        {
            if (defender.uIdentifier == eUnitIdentifier.GoblinSpirit && Map.Get(defender.GetPos()) == eMapObject.water)
                return false;
            if (uIdentifier == eUnitIdentifier.GoblinSpirit && Map.Get(GetPos()) == eMapObject.water)
                return false;

            return this != defender && (defender.uIdentifier == eUnitIdentifier.GoblinSpirit || defender.upgrade == eUpgrade.greenskin_GoblinHero);
        }

        if (attackScroll == eScroll.transferHealth)
            if (defender.attackScroll == eScroll.transferHealth || defender.GetCondition() == 1) return false;      // units at full health can't accept HP

        if (attackScroll == eScroll.arandur_dispel)
        {
            if (Party.AreEnemies((int)party, (int)defender.party))
                return defender.HasScrollsOfType(eBuffType.positive);
            else
                return defender != this && defender.party != eParty.neutral;

        }

        if (upgrade == eUpgrade.elf_Hero2 && !Party.AreEnemies((int)party, (int)defender.party)) // healing allies requires the upgrade
        {
            int upgradeLevel = Player.GetUpgrade(party, eUpgrade.elf_Hero2HealAbility);
            if (upgradeLevel <= 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Picks a formation table by count and scales it, e.g. 4 soldiers use the first four slots of
    /// offset_5 at 0.7. i must stay below the table size, so count must be updated before this is
    /// called.
    /// </summary>
    public Vector3 Offset(int i) // returns offset of soldiers inside a unit
    {
        return count == 1 ? Vector3.zero :
               count == 2 ? offset_2[i] * 0.90f :
               count == 3 ? offset_3[i] * 0.90f :
               count == 4 ? offset_5[i] * 0.70f :
               count == 5 ? offset_5[i] * 0.90f :
               count == 6 ? offset_7[i] :
               count == 7 ? offset_7[i] * 1.15f :
                            offset_9[i];
    }
    
    
    [NonSerialized]
    public static Vector3[] offset_2 = new Vector3[] // used if count == 2
{
        new Vector3(-2, 0, 0), new Vector3(2, 0, 0)
};
    [NonSerialized]
    public static Vector3[] offset_3 = new Vector3[] // used if count == 3
{
new Vector3(0.79f, 0, 1.22f), new Vector3(0.79f, 0, -1.22f), new Vector3(-1.5f, 0, 0)
};
    [NonSerialized]
    public static Vector3[] offset_5 = new Vector3[] // used if count == 4 or count == 5
{
        new Vector3(-2, -1, 0), new Vector3(2, -1, 0), new Vector3(0, -1, -2), new Vector3(0, -1, 2), Vector3.zero
};
    [NonSerialized]
    public static Vector3[] offset_7 = new Vector3[] // used if count == 6 or count == 7
{
new Vector3(0.79f, 0, 1.22f), new Vector3(0.79f, 0, -1.22f), new Vector3(-1.5f, 0, 0), new Vector3(-0.79f, 0, -1.22f), new Vector3(-0.79f, 0, 1.22f), new Vector3(1.5f, 0, 0), Vector3.zero
};
    [NonSerialized]
    public static Vector3[] offset_9 = new Vector3[] // used if count == 8 or count == 9
    {
    Vector3.zero, new Vector3(-1.8f, 0, 0), new Vector3(1.5f, 0, 1.5f), new Vector3(1.5f, 0, -1.5f), new Vector3(-1.5f, 0, -1.5f), new Vector3(0, 0, 1.8f), new Vector3(1.8f, 0, 0), new Vector3(-1.5f, 0, 1.5f), new Vector3(0, 0, -1.8f)
    };

    public Vector3 GetUndoPos()
    {
        return undoPos;
    }

    public float GetUndoDir()
    {
        return undoDir;
    }

    public int GetUndoMoveRange()
    {
        return undoMoveRange;
    }

    /// <summary>
    /// Stores the position, yaw and move points before a move so UndoMove can restore them.
    /// </summary>
    public void PrepareUndoMove()
    {
        undoPos       = pos;
        undoDir       = transform.eulerAngles.y;
        undoMoveRange = moveRange;
    }

    /// <summary>
    /// Restores the saved position, yaw and points and reopens the turn. It ends any running Move,
    /// moves visible soldiers back, and refreshes the icon.
    /// </summary>
    public void UndoMove(Vector3 uPos, float uDir, int uRange)
    {
        pos = uPos;
        endTurn = false;
        transform.position = Map.Cube2World(pos);
        float terrainHeight = Map.GetH(transform.position) + 1;
        Vector3 _terrainPosition = transform.position;
        _terrainPosition.y = terrainHeight;
        transform.position = _terrainPosition;
        Vector3 _angle = transform.eulerAngles;
        _angle.y = uDir;
        transform.eulerAngles = _angle;
        moveRange = uRange;
        moveRangeBeforeAction = moveRange;
        if (soldiersVisible) ShowSoldiers(); // soldiers move like the real unit
        if (moving)
            breakMoving = true;
        FixAngle();
        if (floatingIcon && floatingIcon.activeSelf)
            floatingIcon.SendMessage("OnEnable");
        if (Party.IsLocalPlayerParty(this))
            (floatingIcon.GetComponent(typeof(UnitIcon_Floating_New)) as UnitIcon_Floating_New).BuildMesh();
    }
}
