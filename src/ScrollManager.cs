/*
 * Runs the in-battle flow for casting scrolls and drinking potions, from picking a scroll to
 * applying its effect, for local casts and for casts that arrive from other players. Phase1 checks
 * the selected hero and the multiplayer limits, then spawns highlight hexes on valid targets.
 * Update turns taps into PreparePhase2, which shows an area preview, or Phase2, which applies the
 * effect through ProcessHex, spends the scroll and resets through Cancel. The chosen scroll id,
 * its parameters, the caster and the cast range live in static fields shared by all these calls,
 * so only one scroll is in progress at a time. ProcessHex sends a random seed with each
 * multiplayer cast, and OnRemoteCastScroll uses that seed to replay the effect with the same
 * missile timing.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ScrollManager : MonoBehaviour
{
    /// <summary>
    /// Prefab for the centre hex of the area preview built by PreparePhase2; the other preview
    /// hexes use the scroll's own castHex prefab.
    /// </summary>
    public GameObject hex2red;
    /// <summary>
    /// Highlight objects spawned by BuildHexes or PreparePhase2; null when nothing is shown, and
    /// destroyed as a group by ClearHexes.
    /// </summary>
    private GameObject[] hexes;
    /// <summary>
    /// Singleton set in Awake; the static methods go through it, so they need a live ScrollManager
    /// in the scene.
    /// </summary>
    [NonSerialized]
    public static ScrollManager instance;
    /// <summary>
    /// Id of the scroll being cast, or -1 when none is selected; Phase1 also sets it back to -1
    /// when a rule blocks the cast.
    /// </summary>
    [NonSerialized]
    private static int scrollID;
    /// <summary>
    /// Parameters of the selected scroll, loaded in Phase1 and read by BuildHexes, PreparePhase2
    /// and ProcessHex.
    /// </summary>
    [NonSerialized]
    private static ScrollParam sParam;
    /// <summary>
    /// 0 when idle, 1 while the player picks a target hex, 2 while the area preview from
    /// PreparePhase2 waits for confirmation.
    /// </summary>
    private int phase;
    /// <summary>
    /// Turn of the last offensive and defensive cast; the starting value -2 keeps the same-turn and
    /// next-turn checks in Phase1 from firing before any scroll of that kind is cast, at least for
    /// non-negative turns.
    /// </summary>
    private int lastOffensiveScrollTurn = -2;
    private int lastDefensiveScrollTurn = -2;
    /// <summary>
    /// Offensive scroll ids cast this turn, mapped to how many times each was cast; EndTurn empties
    /// it.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, int> thisTurnOffensiveScrolls = new System.Collections.Generic.Dictionary<int, int>();
    /// <summary>
    /// Royale golem limits, indexed by player-count bracket: up to 4, up to 8, up to 12, more than
    /// 12 players.
    /// </summary>
    private int[] limitsMultiGolemsCount_Royale = new[] { 2, 4, 6, 8 };
    private int limitMultiGolemsCount_limited = 2;
    private int limitMultiGolemsCount_unlimited = 5;
    /// <summary>
    /// Golem limit in force for this match, chosen in Start from the Royale table or from the
    /// limited and unlimited values.
    /// </summary>
    private int limitMultiGolemsCount;
    /// <summary>
    /// Royale limits on total scroll casts and on healing casts, indexed by the same player-count
    /// brackets as the golem table.
    /// </summary>
    private int[] limitsRoyaleScrollsCount = new[] { 15, 20, 25, 30 };
    private int limitRoyaleScrollsCount;
    private int[] limitsRoyaleHealingCount = new[] { 5, 7, 10, 15 };
    private int limitRoyaleHealingCount;
    /// <summary>
    /// Counters that only ProcessHex raises, so they count casts by the local player; remote casts
    /// do not change them.
    /// </summary>
    private int castedScrollsCount;
    private int castedHealingCount;
    private int castedGolemsCount;
    /// <summary>
    /// Unit that started the current cast, saved in Phase1 and used by ProcessHex as the source of
    /// damage and as the owner of the cast count.
    /// </summary>
    [NonSerialized]
    private static Unit casterUnit;
    /// <summary>
    /// Targeting radius of the current scroll: the scroll's base range plus the race's range
    /// upgrade, set in Phase1.
    /// </summary>
    [NonSerialized]
    private static int castRange = 5;

    /// <summary>
    /// Input state from Update: the last tapped highlight hex, or a flag set when any other object
    /// was hit; either one is acted on when the press is released.
    /// </summary>
    private GameObject hitHex;
    private bool terrainHit = false;


    /// <summary>
    /// Sets every limit to its built-in default; without a multiplayer game the golem limit stays
    /// at the unlimited value, because Start changes nothing in that case.
    /// </summary>
    public ScrollManager()
    {
        limitsRoyaleScrollsCount            = new[] { 15, 20, 25, 30 };
        limitRoyaleScrollsCount             = limitsRoyaleScrollsCount[0];
        limitsRoyaleHealingCount            = new[] { 5, 7, 10, 15 };
        limitRoyaleHealingCount             = limitsRoyaleHealingCount[0];
        limitsMultiGolemsCount_Royale       = new[] { 2, 4, 6, 8 };
        limitMultiGolemsCount_limited       = 2;
        limitMultiGolemsCount_unlimited     = 5;
        limitMultiGolemsCount               = limitMultiGolemsCount_unlimited;
    }

    /// <summary>
    /// Registers the singleton and clears any scroll selection left in the static id.
    /// </summary>
    public virtual void Awake()
    {
        instance = this;
        scrollID = -1;
    }

    /// <summary>
    /// In multiplayer, replaces the built-in limit tables with config values and picks the entries
    /// for the current player count; for example, 6 players fall in the second bracket, which gives
    /// 4 golems in Royale, 20 scrolls and 7 healings with the defaults.
    /// </summary>
    public virtual void Start()
    {
        if (MultiplayerGame.instance)
        {
            int playerCount = MultiplayerGame.instance.GetPlayers().Count;

            int[] tmpLimit = null;
            if (GameConfig.HaveConfigValue("LimitMultiGolemsCountRoyale"))
            {
                // A config array is used only when it has the same length as the built-in table,
                // so the four-bracket indexing below cannot go out of range.
                tmpLimit = GameConfig.GetConfigValueAsIntArray("LimitMultiGolemsCountRoyale");
                if (tmpLimit.Length == limitsMultiGolemsCount_Royale.Length)
                    limitsMultiGolemsCount_Royale = tmpLimit;
            }
            if (GameConfig.HaveConfigValue("LimitMultiGolemsCountUnlimited"))
                limitMultiGolemsCount_unlimited = GameConfig.GetConfigValueAsInt("LimitMultiGolemsCountUnlimited");
            if (GameConfig.HaveConfigValue("LimitMultiGolemsCountLimited"))
                limitMultiGolemsCount_limited = GameConfig.GetConfigValueAsInt("LimitMultiGolemsCountLimited");

            // Royale sizes the golem limit by player count; other modes choose by whether scrolls
            // and potions are unlimited.
            if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
            {
                if (playerCount <= 4)
                    limitMultiGolemsCount = limitsMultiGolemsCount_Royale[0];
                else if (playerCount <= 8)
                    limitMultiGolemsCount = limitsMultiGolemsCount_Royale[1];
                else if (playerCount <= 12)
                    limitMultiGolemsCount = limitsMultiGolemsCount_Royale[2];
                else
                    limitMultiGolemsCount = limitsMultiGolemsCount_Royale[3];
            }
            else
            {
                if (MultiplayerGame.instance.GetGameConfig().useScrollsAndPotions == eMultiUseScrolls.unlimited)
                    limitMultiGolemsCount = limitMultiGolemsCount_unlimited;
                else
                    limitMultiGolemsCount = limitMultiGolemsCount_limited;
            }

            // The scroll and healing limits are worked out for every multiplayer mode, but Phase1
            // only checks them in Royale.
            if (GameConfig.HaveConfigValue("LimitRoyaleScrollsCount"))
            {
                tmpLimit = GameConfig.GetConfigValueAsIntArray("LimitRoyaleScrollsCount");
                if (tmpLimit.Length == limitsRoyaleScrollsCount.Length)
                    limitsRoyaleScrollsCount = tmpLimit;
            }
            if (playerCount <= 4)
                limitRoyaleScrollsCount     = limitsRoyaleScrollsCount[0];
            else if (playerCount <= 8)
                limitRoyaleScrollsCount     = limitsRoyaleScrollsCount[1];
            else if (playerCount <= 12)
                limitRoyaleScrollsCount     = limitsRoyaleScrollsCount[2];
            else
                limitRoyaleScrollsCount     = limitsRoyaleScrollsCount[3];

            if (GameConfig.HaveConfigValue("LimitRoyaleHealingCount"))
            {
                tmpLimit = GameConfig.GetConfigValueAsIntArray("LimitRoyaleHealingCount");
                if (tmpLimit.Length == limitsRoyaleHealingCount.Length)
                    limitsRoyaleHealingCount = tmpLimit;
            }
            if (playerCount <= 4)
                limitRoyaleHealingCount     = limitsRoyaleHealingCount[0];
            else if (playerCount <= 8)
                limitRoyaleHealingCount     = limitsRoyaleHealingCount[1];
            else if (playerCount <= 12)
                limitRoyaleHealingCount     = limitsRoyaleHealingCount[2];
            else
                limitRoyaleHealingCount     = limitsRoyaleHealingCount[3];
        }
    }

    /// <summary>
    /// Called at turn end to reset the one-cast-per-turn rule for each offensive scroll id; it does
    /// nothing when no instance exists.
    /// </summary>
    public static void EndTurn()
    {
        if (instance)
            instance.thisTurnOffensiveScrolls.Clear();
    }

    /// <summary>
    /// True while a target hex or an area preview is being chosen.
    /// </summary>
    public static bool Busy()
    {
        return instance.phase > 0;
    }

    /// <summary>
    /// Drops the current scroll, its hexes and any pending tap. It tells FightManager the scroll is
    /// over only when something was selected or shown and no targeting phase was running; callers
    /// that cancel during phase 1 or 2 report completion themselves, as Update and Phase2 do.
    /// </summary>
    public static void Cancel()
    {
        bool callOnCompletedScroll = false;
        if (scrollID > -1 || UnitWindow.IsVisibleScroll())
        {
            UnitWindow.Hide();
            if (instance.phase == 0)    // WARNING; Target/AoE selection check !!!
                callOnCompletedScroll = true;
        }

        scrollID = -1;

        instance.terrainHit = false;
        instance.hitHex = null;
        instance.phase = 0;
        instance.ClearHexes();

        UpdateScrollsWindow();

        if (callOnCompletedScroll)
            FightManager.OnCompletedScroll(false);
    }

    /// <summary>
    /// While a scroll is selected the scrolls window shows only that scroll's icon; with no
    /// selection it shows all icons again.
    /// </summary>
    public static void UpdateScrollsWindow()
    {
        if (UI_ScrollsWindow.IsVisible())
        {
            if (scrollID > -1)
                UI_ScrollsWindow.HideIconsExcpet((eScroll)scrollID);
            else
                UI_ScrollsWindow.ShowIcons();
        }
    }

    /// <summary>
    /// Reads the scroll-count upgrade that belongs to the party's race; an unknown race is logged
    /// and gives 0.
    /// </summary>
    public static int GetMaxCastCount(eParty party)
    {
        eRace playerRace = Party.GetPlayerRace(party);

        int count = 0;

        if (playerRace == eRace.human)
            count = Player.GetUpgrade(party, eUpgrade.human_ScrollCount);
        else if (playerRace == eRace.elf)
            count = Player.GetUpgrade(party, eUpgrade.elf_ScrollCount);
        else if (playerRace == eRace.greenskin)
            count = Player.GetUpgrade(party, eUpgrade.greenskin_ScrollCount);
        else if (playerRace == eRace.dwarf)
            count = Player.GetUpgrade(party, eUpgrade.dwarf_ScrollCount);
        else
            Debug.LogError("Unknown race");

        return count;
    }

    /// <summary>
    /// Starts or toggles a cast for scroll id. It needs a selected hero who is not frozen. Picking
    /// the scroll that is already selected cancels it, and picking another one first cancels the
    /// old one. After that the rules are checked in order, and the first one that fails clears
    /// scrollID and adds its reason to the text. If all pass, the remaining counts are added and
    /// target hexes are built. The description window is shown in every case.
    /// </summary>
    public static void Phase1(int id)
    {
        if (!FightManager.IsHeroSelected() || ( FightManager.selected && FightManager.selected.IsFrozen() ))
            return;

        // The caster and its position are read before FightManager.Cancel and ClearUndoMove run.
        casterUnit = FightManager.selected;

        Vector3 hPos = FightManager.selected.GetPos();

        FightManager.Cancel();
        FightManager.ClearUndoMove();

        if (scrollID == id)
        {
            Cancel();
        }
        else
        {
            if (scrollID > -1)
                Cancel();

            scrollID             = id;
            sParam            = ScrollsParam.Get((eScroll)scrollID);
            // Range is the base range plus the local player's race upgrade, and any race other
            // than elf, greenskin or dwarf uses the human upgrade; for example, a base range of 5
            // with an elf range upgrade of 2 gives 7.
            castRange            = sParam.castRange;

            eRace localPlayerRace = Party.GetLocalPlayerRace();
            if (localPlayerRace == eRace.elf)
                castRange += Player.GetUpgrade(eUpgrade.elf_ScrollRange);
            else if (localPlayerRace == eRace.greenskin)
                castRange += Player.GetUpgrade(eUpgrade.greenskin_ScrollRange);
            else if (localPlayerRace == eRace.dwarf)
                castRange += Player.GetUpgrade(eUpgrade.dwarf_ScrollRange);
            else
                castRange += Player.GetUpgrade(eUpgrade.human_ScrollRange);

            String descr = sParam.Name() + "\n" + sParam.Descr();
            // With no casts left the description is still shown, but scrollID is -1, so no hexes
            // are built and a tap cannot cast.
            if (casterUnit.castCount < 1)
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tCantCastInThisTurn");
            }
            else if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale && (Mission.turn <= 1))
            {
                scrollID = -1;
                // royale : can't cast in first turn
            }
            else if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale && (instance.castedScrollsCount >= instance.limitRoyaleScrollsCount))
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetReachedRoyaleScrollsLimit");
            }
            else if (MultiplayerGame.instance && (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale && (id == (int)eScroll.healing_royale ||
                                                                                                                                id == (int)eScroll.firstaid_royale ||
                                                                                                                                id == (int)eScroll.moraleBoost_royale) &&
                                                                                                                  instance.castedHealingCount >= instance.limitRoyaleHealingCount))
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetReachedRoyaleHealingLimit");
            }
            else if (MultiplayerGame.instance && (id == (int)eScroll.clay_golem_shield || id == (int)eScroll.clay_golem_spear) && instance.castedGolemsCount >= instance.limitMultiGolemsCount)
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetReachedGolemsLimit");
            }
            else if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale &&
                     (Mission.turn - (IsOffensiveScroll(id) ? instance.lastOffensiveScrollTurn : instance.lastDefensiveScrollTurn)) == 0)
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetOneDefensiveOffensiveScrollInRoyale");
            }
            else if (MultiplayerGame.instance && IsOffensiveScroll(id) && MultiplayerGame.instance.GetGameConfig().useScrollsAndPotions != eMultiUseScrolls.unlimited &&
                     (Mission.turn - instance.lastOffensiveScrollTurn) == 1)
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetCantCastOffensiveScrollCooldown");
            }
            else if (MultiplayerGame.instance && IsOffensiveScroll(id) && instance.thisTurnOffensiveScrolls.ContainsKey(id))
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetCantCastTheSameOffensiveScrollCooldown");
            }
            else if (MultiplayerGame.instance && IsOffensiveScroll(id) && !FightManager.selected.CanCastOffensiveScrollMP())
            {
                scrollID = -1;
                descr += "\n\n" + Trl.Get("tNetCastOffensiveAfterMoveAndAttack");
            }
            else
            {
                descr += "\n" + Trl.Get("tCastRemaining") + " " + casterUnit.castCount;

                if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
                    descr += "\n" + Trl.Get("tNetRoyaleScrollsRemaining") + " " + (instance.limitRoyaleScrollsCount - instance.castedScrollsCount);

                if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale && (id == (int)eScroll.healing_royale || id == (int)eScroll.firstaid_royale || id == (int)eScroll.moraleBoost_royale))
                    descr += "\n" + Trl.Get("tNetRoyaleHealingRemaining") + " " + Mathf.Min(instance.limitRoyaleHealingCount - instance.castedHealingCount, instance.limitRoyaleScrollsCount - instance.castedScrollsCount);

                if (MultiplayerGame.instance && (id == (int)eScroll.clay_golem_shield || id == (int)eScroll.clay_golem_spear))
                {
                    // Outside Royale golems are limited only by their own count; in Royale the
                    // general scroll limit can lower the number shown.
                    int remain = instance.limitMultiGolemsCount - instance.castedGolemsCount;
                    if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
                        remain = Mathf.Min(remain, instance.limitRoyaleScrollsCount - instance.castedScrollsCount);
                    descr += "\n" + Trl.Get("tNetGolemsRemaining") + " " + remain;
                }

                // BuildHexes reports success for any non-null target list, and the phase 1 prompt
                // depends on the kind of target: potions are the ids after the ___POTIONS___
                // marker, ground casts are anywhere and emptyGround, and the rest target units.
                if (instance.BuildHexes(hPos))
                {
                    instance.phase = 1;

                    if (sParam.id > eScroll.___POTIONS___)
                        descr += "\n\n" + Trl.Get("tTapUnitToDrink");
                    else if (sParam.castOn == eCastPlace.anywhere || sParam.castOn == eCastPlace.emptyGround)
                        descr += "\n\n" + Trl.Get("tTapGroundToCast");
                    else
                        descr += "\n\n" + Trl.Get("tTapUnitToCast");
                }
                else
                {
                    scrollID = -1;
                    descr += "\n\n" + Trl.GetFormat("tNoTargetInRange", String.Empty + castRange);
                }
            }

            InfoWindow.Hide();
            UnitWindow.ShowScroll(descr, sParam.icon);

            UpdateScrollsWindow();
        }

    }

    /// <summary>
    /// Reads taps on every frame. While an object is under the pointer it stores either the tapped
    /// highlight hex or a terrain hit. On release a terrain hit cancels the scroll, and a hex moves
    /// the cast to the area preview or to the effect. A drag clears both, so dragging the camera
    /// does not count as a tap.
    /// </summary>
    public virtual void Update()
    {
        if (MUI_Input.hitObject)
        {
            if (MUI_Input.hitObject.tag == "hexScroll")
                hitHex = MUI_Input.hitObject;
            else
                terrainHit = true;
        }
        else
        {
            if (MUI_Input.drag)
            {
                hitHex = null;
                terrainHit = false;
            }

            if (MUI_Input.bUp)
            {
                if (terrainHit)
                {
                    // Cancel only reports completion when the phase is 0, so a cancel during phase
                    // 1 or 2 is reported here; either way FightManager gets one
                    // OnCompletedScroll(false).
                    int oldPhase = phase;
                    Cancel();
                    if (oldPhase > 0)
                        FightManager.OnCompletedScroll(false);
                }
                else if (hitHex)
                {
                    // Scrolls with an area range get a confirmation step: the first tap shows the
                    // area, and because the phase is then 2, the next tap on a highlight hex goes
                    // to Phase2.
                    if (phase == 1 && sParam.range > 0)
                        PreparePhase2(hitHex);
                    else
                        Phase2(hitHex);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the target highlights with the area the scroll will hit: every hex within
    /// sParam.range of the tapped hex, with the tapped hex in the hex2red prefab. Because the old
    /// hexes are destroyed, any phase 2 tap lands on one of these preview hexes.
    /// </summary>
    public virtual void PreparePhase2(GameObject selectedHex)
    {
        phase = 2;

        GameObject centreHexPrefab = hex2red;

        Vector3[] hPos = null;
        Vector3 cPos = Map.World2Cube(selectedHex.transform.position);
        hPos = Map.HexesInRange(cPos, sParam.range);

        ClearHexes();
        hexes = new GameObject[hPos.Length];

        for (int i = 0; i < hPos.Length; i++)
        {
            if (cPos == hPos[i])
                hexes[i] = (GameObject)UnityEngine.Object.Instantiate(centreHexPrefab, Map.Cube2World(hPos[i]), centreHexPrefab.transform.rotation);
            else
            {
                hexes[i] = (GameObject)UnityEngine.Object.Instantiate(sParam.castHex, Map.Cube2World(hPos[i]), sParam.castHex.transform.rotation);
                // Only the outer preview hexes are moved to layer 0, which is Unity's Default
                // layer; the centre hex keeps its prefab's layer.
                hexes[i].layer = 0;
            }

            float h = Map.GetH(hexes[i].transform.position) + 1.2f;     // !!! Magick & needed
            Vector3 hP = hexes[i].transform.position;
            hP.y = h;
            hexes[i].transform.position = hP;

            hexes[i].SetActive(true);
        }
    }

    /// <summary>
    /// Applies the cast to the tapped hex, and only a successful ProcessHex uses up a scroll. The
    /// buttons are updated, the state is reset and the window is closed whether or not the cast
    /// worked. FightManager then gets OnCompletedScroll(true), and Cancel does not report a second
    /// time because the phase is above 0.
    /// </summary>
    public virtual void Phase2(GameObject selectedHex)
    {
        FightManager.ClearUndoMove();

        if (instance.ProcessHex(selectedHex))
        {
            if (MultiplayerGame.instance)
            {
                // In multiplayer the scroll comes from the player's stock and is only taken when
                // at least one is left; in single player it comes from the mission's stock.
                if(Player.GetScrolls().GetScrollAmount((eScroll)scrollID) > 0)
                    Player.GetScrolls().AddScroll((eScroll)scrollID, -1);
            }
            else
                Mission.AddScroll((eScroll)scrollID, -1);
        }

        UI_ScrollsWindow.UpdateButtons();
        Cancel();
        UI_ScrollsWindow.CloseNow();

        FightManager.OnCompletedScroll(true);
    }

    /// <summary>
    /// Destroys every spawned highlight and clears the array, so a second call does nothing.
    /// </summary>
    public virtual void ClearHexes()
    {
        if (hexes != null)
        {
            foreach (GameObject hex in hexes)
                UnityEngine.Object.Destroy(hex);
            hexes = null;
        }
    }

    /// <summary>
    /// A scroll counts as offensive unless it targets friend, armedFriend or woundedFriend, so
    /// ground casts such as summons count as offensive; an id with no parameters gives false.
    /// </summary>
    public static bool IsOffensiveScroll(int id)
    {
        ScrollParam param = ScrollsParam.Get((eScroll)id);

        return param && param.castOn != eCastPlace.armedFriend && param.castOn != eCastPlace.friend && param.castOn != eCastPlace.woundedFriend;
    }

    /// <summary>
    /// Lists the hexes where the current scroll may be cast, based on its castOn kind, and spawns a
    /// highlight on each. It returns true for any non-null list, even an empty one. Enemy targets
    /// on a forceField map cell are removed. Ground casts use the mission's summon rule when it
    /// applies.
    /// </summary>
    public virtual bool BuildHexes(Vector3 cPos)
    {
        Func<Vector3, bool> forceFieldFilter = (unitPos) => Map.Get(unitPos) != eMapObject.forceField;

        Vector3[] hPos = null;

        switch (sParam.castOn)
        {
            case eCastPlace.anywhere:
                {
                    hPos = Map.HexesInRange(cPos, castRange);
                    // In multiplayer a hex with a living hero on it cannot be picked for an
                    // anywhere cast. The hex is moved to (-100,-100,-100) rather than removed, so
                    // the list keeps its length and a highlight is still spawned there; break
                    // stops the unit search once the hex is replaced.
                    if (MultiplayerGame.instance)
                    {
                        // filter closely standing heroes
                        for (int i = 0; i < hPos.Length; ++i)
                            for (int j = 0; j < UnitManager.GetAllUnits().Length; ++j)
                            {
                                Unit unit = UnitManager.GetAllUnits()[j];
                                if (unit && unit.IsAlive() && unit.hero && Map.World2Cube(unit.transform.position) == hPos[i])
                                {
                                    hPos[i] = new Vector3(-100, -100, -100);
                                    break;
                                }
                            }
                    }
                }
                break;
            case eCastPlace.enemy:
                {
                    hPos = UnitManager.GetUnitsPos(Party.GetLocalPlayerParty(), true, cPos, castRange, true, false, false, (eScroll)scrollID);
                    hPos = UnitManager.LatePosFilter(forceFieldFilter, hPos);
                }
                break;
            case eCastPlace.enemyNoHero:
                {
                    hPos = UnitManager.GetUnitsPos(Party.GetLocalPlayerParty(), true, cPos, castRange, false, false, false, (eScroll)scrollID);
                    hPos = UnitManager.LatePosFilter(forceFieldFilter, hPos);
                }
                break;
            case eCastPlace.friend:
                {
                    hPos = UnitManager.GetUnitsPos(Party.GetLocalPlayerParty(), false, cPos, castRange, true, false, false, (eScroll)scrollID);
                }
                break;
            case eCastPlace.armedFriend:
                {
                    hPos = UnitManager.GetUnitsPos(Party.GetLocalPlayerParty(), false, cPos, castRange, true, false, true, (eScroll)scrollID);
                }
                break;
            case eCastPlace.emptyGround:
                {
                    bool checkUnit = true;
                    // Multiplayer summon scrolls turn off the unit-occupancy check passed to
                    // HexesEmpty.
                    if (MultiplayerGame.instance && Scroll.IsSpawnUnitScroll((eScroll)scrollID))
                        checkUnit = false;

                    // In single player greenskins place ground casts on spawnable hexes within a
                    // fixed radius of 5, not within castRange.
                    if (!MultiplayerGame.instance && Party.GetLocalPlayerRace() == eRace.greenskin)
                        hPos = Map.HexesSpawnable(cPos, 5);
                    else
                        hPos = Map.HexesEmpty(cPos, castRange, checkUnit);

                    // An empty array stands in for null, so an emptyGround scroll with no free hex
                    // still counts as built, with zero highlights.
                    if (hPos == null)
                        hPos = new Vector3[0];

                    // Hexes where the mission forbids summoning are moved to the same
                    // (-100,-100,-100) position as above.
                    if (MissionRules.HasInstance() && MissionRules.ShouldFilterSummonHexes())
                    {
                        for (int i = 0; i < hPos.Length; ++i)
                            if(!MissionRules.CanSummonAtPos(Map.Cube2World(hPos[i])))
                                hPos[i] = new Vector3(-100, -100, -100);
                    }
                }
                break;
            case eCastPlace.woundedFriend: // NOTE; added new scroll mode only for Royale mobile mission erata
                hPos = UnitManager.GetUnitsPos(Party.GetLocalPlayerParty(), false, cPos, castRange, true, true, false, (eScroll)scrollID);
                break;
        }

        if (hPos != null)
        {
            hexes = new GameObject[hPos.Length];

            for (int i = 0; i < hPos.Length; ++i)
            {
                hexes[i] = (GameObject)UnityEngine.Object.Instantiate(sParam.castHex, Map.Cube2World(hPos[i]), sParam.castHex.transform.rotation);

                float h = Map.GetH(hexes[i].transform.position) + 1.2f;     // !!! Magick & needed
                Vector3 hP = hexes[i].transform.position;
                hP.y = h;
                hexes[i].transform.position = hP;

                hexes[i].SetActive(true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the current scroll to the tapped hex and returns whether it was cast. Illusions
    /// refuse every scroll and dragon heroes refuse haste. It plays the effect and sound, runs the
    /// scroll's own logic and then updates the caster and the limit counters. In multiplayer it
    /// sends the cast with the seed and the summoned unit's id. A blocked summon returns false
    /// before any count changes.
    /// </summary>
    public virtual bool ProcessHex(GameObject selectedHex)
    {
        Message.Hide();

        ScrollParam param = sParam;
        if (param && selectedHex)
        {
            Vector3 cPos = Map.World2Cube(selectedHex.transform.position);
            Unit unit = UnitManager.GetUnitAt(cPos);
            if (unit)
            {
                if (unit.uIdentifier == eUnitIdentifier.GoblinSpirit)
                {
                    Dialogue.Show("tD_PreventCastIllusion");
                    return false;
                }
                else if (unit.upgrade == eUpgrade.greenskin_DragonHero)
                {
                    if (param.id == eScroll.haste_3 || param.id == eScroll.haste_5 || param.id == eScroll.haste_x)
                    {
                        Dialogue.Show("tD_PreventCastDragon");
                        return false;
                    }
                }
            }

            // Scrolls that last for some turns are recorded on the target unit.
            if (unit && param.turns > 0)
                unit.AddScroll(scrollID);

            if (param.castEffect)
                UnityEngine.Object.Instantiate(param.castEffect, selectedHex.transform.position, param.castEffect.transform.rotation);
            SoundManager.Play(param.castSound, selectedHex);

            // A fresh seed is picked and used to re-seed Unity's random generator; the same seed
            // goes to the missile coroutines and to other players, so their delays follow the same
            // sequence.
            int rseed = UnityEngine.Random.Range(0, int.MaxValue);
            UnityEngine.Random.InitState(rseed);

            Unit sUnit = null;
            bool remote = false;

            switch (scrollID)
            {
                case (int)eScroll.iron_golem_list:
                    unit.Hit(param.damage, null, casterUnit, remote);
                    break;
                case (int)eScroll.healing_royale:
                case (int)eScroll.firstaid_royale:
                case (int)eScroll.moraleBoost_royale:
                    unit.Heal(ScrollParam.GetHealing((eScroll)scrollID), remote);
                    castedHealingCount++;
                    break;
                case (int)eScroll.clay_golem_shield:
                case (int)eScroll.clay_golem_spear:
                case (int)eScroll.goblin_golem_2:
                case (int)eScroll.goblin_golem_3:
                    // A summon on a hex the mission forbids shows a dialogue and returns false, so
                    // the caster keeps the cast and no scroll is used.
                    if (!MissionRules.CanSummonAtPos(selectedHex.transform.position))
                    {
                        MissionRules.ShowPreventSummonDialogue();
                        return false;
                    }

                    var newObject = (GameObject)Instantiate(param.Prefab(), selectedHex.transform.position, Quaternion.identity);
                    Unit newUnit = (Unit)newObject.GetComponent(typeof(Unit));
                    if (newUnit)
                    {
                        if (MultiplayerGame.instance)
                        {
                            newUnit.party = Party.GetLocalPlayerParty();
                            MultiplayerMission.InitUnitUID(newUnit);
                            MultiplayerMission.UpdateUnitHidden(newUnit);
                            // Only a multiplayer summon is kept in sUnit, so its id goes into the
                            // cast message; in single player 0 is sent.
                            sUnit = newUnit;
                        }
                        else
                            newUnit.party = Party.GetLocalPlayerParty();

                        // Only clay golems count toward the golem limit; goblin golems are
                        // summoned but not counted.
                        if (scrollID == (int)eScroll.clay_golem_shield || scrollID == (int)eScroll.clay_golem_spear)
                            castedGolemsCount++;
                    }

                    if (newUnit)
                        newUnit.SetCreatedBy(eUnitCreateType.scroll);

                    Chest.Check(selectedHex.transform.position, false);

                    if (MultiplayerGame.instance)
                        MultiplayerMission.OnUnitMoved(newUnit);
                    break;
                case (int)eScroll.mind_steal:
                    if (MultiplayerGame.instance)
                    {
                        unit.SetPartyByScroll(Party.GetLocalPlayerParty());
                        MultiplayerMission.OnUnitChangedParty(unit);
                    }
                    else
                    {
                        unit.SetPartyByScroll(eParty.rage);
                        unit.viewRange = 55;
                    }
                    break;
                case (int)eScroll.beggar_to_worker:
                    if (MultiplayerGame.instance)
                    {
                        unit.SetPartyByScroll(Party.GetLocalPlayerParty());
                        MultiplayerMission.OnUnitChangedParty(unit);
                    }
                    else
                    {
                        unit.SetPartyByScroll(Party.GetLocalPlayerParty());
                        Chest.Check(unit.transform.position, unit.hero);    // robber on beggar dead position gets a chest
                    }
                    break;
                case (int)eScroll.fireball:
                    StartCoroutine(DeployRangeSpell(casterUnit, param, selectedHex.transform.position, 100, rseed, remote));
                    break;
                case (int)eScroll.energy_wave:
                    StartCoroutine(DeployDirectSpell(casterUnit, param, selectedHex.transform.position, 40, rseed, remote));
                    break;
            }

            // Each successful cast costs the caster one cast and counts toward the Royale limit.
            // The offensive or defensive turn and the per-turn map are updated here, so the checks
            // in Phase1 see this cast.
            casterUnit.castCount--;
            castedScrollsCount++;
            if (IsOffensiveScroll(scrollID))
            {
                lastOffensiveScrollTurn = Mission.turn;
                if (thisTurnOffensiveScrolls.ContainsKey(scrollID))
                    thisTurnOffensiveScrolls[scrollID]++;
                else
                    thisTurnOffensiveScrolls.Add(scrollID, 1);
            }
            else
                lastDefensiveScrollTurn = Mission.turn;

            if(MultiplayerGame.instance)
            {
                MultiplayerMission.IncreseUsedScrollsCount();
                MultiplayerGame.instance.SendCastScroll(casterUnit, casterUnit.castCount, Party.GetLocalPlayerParty(), scrollID,
                    unit, cPos, rseed, sUnit ? sUnit.GetMultiUID() : 0);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Replays a cast sent by another player. It finds the scroll, plays the effect one unit above
    /// the cell and copies the caster's remaining cast count. Then it runs the same effect branches
    /// as ProcessHex with remote set to true. The local limit counters are not changed, and the
    /// summon branch only spawns a unit when the sender sent a non-zero id.
    /// </summary>
    public virtual void OnRemoteCastScroll(Unit caster, int castCount, eParty casterParty, int scroll_ID, Unit target, Vector3 pos, int rseed, int summonedUID)
    {
        ScrollParam param = ScrollsParam.Get((eScroll)scroll_ID);
        if (!param)
        {
            Debug.LogError("No scroll_ID " + scroll_ID);
            return;
        }

        Vector3 position = Map.Cube2World(pos) +new Vector3(0, 1, 0);

        if(param.castEffect)
            UnityEngine.Object.Instantiate(param.castEffect, position, param.castEffect.transform.rotation);
        SoundManager.Play(param.castSound, position);

        if (caster)
            caster.castCount = castCount;

        bool remote = true;

        switch (scroll_ID)
        {
            case (int)eScroll.iron_golem_list:
                target.Hit(param.damage, null, caster, remote);
                break;
            case (int)eScroll.healing_royale:
            case (int)eScroll.firstaid_royale:
            case (int)eScroll.moraleBoost_royale:
                target.Heal(ScrollParam.GetHealing((eScroll)scroll_ID), remote);
                break;
            case (int)eScroll.clay_golem_shield:
            case (int)eScroll.clay_golem_spear:
            case (int)eScroll.goblin_golem_2:
            case (int)eScroll.goblin_golem_3:
                if (summonedUID != 0)
                {
                    var newObject = (GameObject)Instantiate(param.Prefab(), position, Quaternion.identity);
                    Unit newUnit = (Unit)newObject.GetComponent(typeof(Unit));
                    if (newUnit && MultiplayerGame.instance)
                    {
                        newUnit.party = casterParty;
                        // The summoned unit takes the id chosen by the caster's side, so both
                        // sides refer to it by the same value.
                        newUnit.InitMultiUID(summonedUID);
                    }

                    if (newUnit)
                        newUnit.SetCreatedBy(eUnitCreateType.scroll);

                    MultiplayerMission.UpdateUnitHidden(newUnit);
                }
                break;
            case (int)eScroll.mind_steal:
                {
                    target.SetPartyByScroll(casterParty);
                    MultiplayerMission.OnUnitChangedParty(target);
                }
                break;
            case (int)eScroll.beggar_to_worker:
                {
                    target.SetPartyByScroll(casterParty);
                    MultiplayerMission.OnUnitChangedParty(target);
                }
                break;
            case (int)eScroll.fireball:
                StartCoroutine(DeployRangeSpell(caster, param, position, 100, rseed, remote));
                break;
            case (int)eScroll.energy_wave:
                StartCoroutine(DeployDirectSpell(caster, param, position, 40, rseed, remote));
                break;
        }

        MultiplayerMission.OnRemoteCastScroll(caster, pos);
    }

    /// <summary>
    /// Drops one falling missile on each hex within param.range of pos. Each one starts at an
    /// offset of (8, 20, 0) above its hex and is aimed at the hex itself. The delay after each
    /// missile is a random 0.5 to 4 seconds divided by the hex count, so the whole salvo takes
    /// between 0.5 and 4 seconds; for example, 7 hexes and a draw of 2.1 give a 0.3 second delay.
    /// </summary>
    public virtual IEnumerator DeployRangeSpell(Unit caster, ScrollParam param, Vector3 pos, int damage, int rseed, bool remote)
    {
        Vector3[] hPos = null;
        Vector3 cPos = Map.World2Cube(pos);

        hPos = Map.HexesInRange(cPos, param.range);

        for (int i = 0; i < hPos.Length; ++i)
        {
            Vector3 p = Map.Cube2World(hPos[i]);
            p.y = Map.GetH(p) + 1.2f;     // !!! Magick & needed

            GameObject missile = (GameObject)Instantiate(param.Prefab(), p + new Vector3(8, 20, 0), Quaternion.identity);
            MissileVertical mVert = (MissileVertical)missile.GetComponent(typeof(MissileVertical));
            if (mVert)
                mVert.SetData(caster, p, param.damage, remote);

            // In multiplayer the shared generator is saved, seeded from rseed for a single draw,
            // used to draw the next seed and then restored. This keeps each machine's delays on
            // the seed chain while the rest of the game's random use is left unchanged.
            UnityEngine.Random.State rs = default(UnityEngine.Random.State);
            if (MultiplayerGame.instance)
            {
                rs = UnityEngine.Random.state;
                UnityEngine.Random.InitState(rseed);
            }

            float waitTime = UnityEngine.Random.Range(0.5f, 4.0f) / (float)hPos.Length;

            if (MultiplayerGame.instance)
            {
                rseed = UnityEngine.Random.Range(0, int.MaxValue);
                UnityEngine.Random.state = rs;
            }

            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Works like DeployRangeSpell, but each missile appears on its hex and gets no target point,
    /// and the same seeded delay chain keeps the timing matched between players.
    /// </summary>
    public virtual IEnumerator DeployDirectSpell(Unit caster, ScrollParam param, Vector3 pos, int damage, int rseed, bool remote)
    {
        Vector3[] hPos = null;
        Vector3 cPos = Map.World2Cube(pos);

        hPos = Map.HexesInRange(cPos, param.range);

        for (int i = 0; i < hPos.Length; ++i)
        {
            Vector3 p = Map.Cube2World(hPos[i]);
            p.y = Map.GetH(p) + 1.2f;     // !!! Magick & needed

            GameObject missile = (GameObject)Instantiate(param.Prefab(), p, Quaternion.identity);
            MissileDirect mDir = (MissileDirect)missile.GetComponent(typeof(MissileDirect));
            if (mDir)
                mDir.SetData(caster, param.damage, remote);

            UnityEngine.Random.State rs = default(UnityEngine.Random.State);
            if (MultiplayerGame.instance)
            {
                rs = UnityEngine.Random.state;
                UnityEngine.Random.InitState(rseed);
            }

            float waitTime = UnityEngine.Random.Range(0.5f, 4.0f) / (float)hPos.Length;

            if (MultiplayerGame.instance)
            {
                rseed = UnityEngine.Random.Range(0, int.MaxValue);
                UnityEngine.Random.state = rs;
            }

            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Works like DeployDirectSpell, but it uses the given units' positions in place of a hex area,
    /// and the delays are divided by the number of targets; an empty array spawns nothing.
    /// </summary>
    public virtual IEnumerator DeployDirectSpellOnUnits(Unit caster, ScrollParam param, Unit[] targets, int damage, int rseed, bool remote)
    {
        for (int i = 0; i < targets.Length; ++i)
        {
            Vector3 p = targets[i].transform.position;
            p.y = Map.GetH(p) + 1.2f;     // !!! Magick & needed

            GameObject missile = (GameObject)Instantiate(param.Prefab(), p, Quaternion.identity);
            MissileDirect mDir = (MissileDirect)missile.GetComponent(typeof(MissileDirect));
            if (mDir)
                mDir.SetData(caster, param.damage, remote);

            UnityEngine.Random.State rs = default(UnityEngine.Random.State);
            if (MultiplayerGame.instance)
            {
                rs = UnityEngine.Random.state;
                UnityEngine.Random.InitState(rseed);
            }

            float waitTime = UnityEngine.Random.Range(0.5f, 4.0f) / (float)targets.Length;

            if (MultiplayerGame.instance)
            {
                rseed = UnityEngine.Random.Range(0, int.MaxValue);
                UnityEngine.Random.state = rs;
            }

            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Returns the singleton and logs an error when none exists; the result can then be null, so
    /// callers must check it.
    /// </summary>
    public static ScrollManager GetInstance()
    {
        if (!instance)
            Debug.LogError("No ScrollManager instance.");
        return instance;
    }
}
