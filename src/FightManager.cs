/*
 * Runs a turn-based battle on a hex map. Update turns a press and release on the same object into
 * a click, and a click selects a unit or aims at one of its markers. The selected unit gets pooled
 * move, attack, heal and range markers plus join markers; a second click on the same marker
 * carries out the move, attack, heal or join. Commands and the AI run as coroutines that set the
 * shared busy flag, which Update and EndTurn2 check so no new command starts mid-animation. In
 * multiplayer each local command is also sent over the network, and the OnRemote handlers replay
 * the other player's commands, holding back their finish events in StepDelayedRemoteFinish. Ending
 * a turn either passes play to the next multiplayer player or runs AITurn, which walks every AI
 * party one unit at a time through UnitTurn.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FightManager : MonoBehaviour
{
  [System.NonSerialized]
  public static Unit selected;
  public GameObject endTurnButton;
  public GameObject newTurnWindow;
  public GameObject undoMoveButton;
  public GameObject ingameUI;
  public TextMesh enemyTurnText;
  public GameObject endTurnConfirmMsg;
  public GameObject helpWindow;
  public GameObject hex;
  public GameObject hexAttack;
  public GameObject hexHeal;
  public GameObject hexJoin;
  public GameObject hexSelect;
  public GameObject hexRange;
  /// <summary>
  /// One arrow per path step. A path longer than this array shows arrows only for its first steps.
  /// </summary>
  public GameObject[] arrowMove;
  public GameObject arrowAttack;
  public GameObject arrowHeal;
  public GameObject arrowMoveEnd;
  /// <summary>
  /// Set by DisableNextUndo and consumed by PrepareUndoMove, which then leaves the undo button
  /// hidden after the next move only.
  /// </summary>
  private bool disableNextUndo;
  private bool arrowsShow = false;
  [System.NonSerialized]
  public static FightManager instance;
  /// <summary>
  /// Marker pools are filled once in Start: 256 move markers here, 32 attack markers, 32 heal
  /// markers and 256 range markers. No more than that many of each kind can show at once. Join
  /// markers are created and destroyed on each build instead.
  /// </summary>
  private GameObject[] hexes;
  private GameObject[] hexesAM;
  private GameObject[] hexesH;
  private GameObject[] hexesR;
  private GameObject[] hexesJ;
  /// <summary>
  /// True while a command animation, the AI turn or the end-turn wait runs. Update ignores input
  /// and EndTurn2 refuses to start while it is set.
  /// </summary>
  private bool busy;
  /// <summary>
  /// Marks a timed-out EndTurn2 that is waiting for busy to clear. Only one such waiter exists, and
  /// it also blocks ordinary end-turn requests.
  /// </summary>
  private bool busy2;
  /// <summary>
  /// Zero while the end-turn confirmation is hidden. Otherwise it counts up once per frame from 1.
  /// A release hides the message only once the count is past 2, so the release of the click that
  /// opened it does not close it at once.
  /// </summary>
  private int showEndTurnCounter;
  [System.NonSerialized]
  public static Color ambient;
  /// <summary>
  /// The object and unit under the last press. A release acts only if it lands on this same object,
  /// and a drag clears both.
  /// </summary>
  private GameObject downGO;
  private Unit downU;
  /// <summary>
  /// The marker clicked first. A second click on the same marker carries out the action, and a
  /// click on another marker aims again.
  /// </summary>
  private GameObject selectedHex;
  /// <summary>
  /// Cube-coordinate steps of the previewed move from Map.GetPath, without the start hex.
  /// CommandMove, CommandMoveAndAction and CalculateChargeMulFromPath read it, and UnitTurn
  /// overwrites it for runner units.
  /// </summary>
  private Vector3[] path;
  private Unit target;
  [System.NonSerialized]
  public static bool arrowsVisible;
  /// <summary>
  /// Pending finish events from the remote player, at most one of each kind: the final position and
  /// facing of a move, an attack to finish and a heal to finish. Each stores the unscaled time it
  /// arrived.
  /// </summary>
  private Unit delayedRemoteFinishMoveUnit;
  private Vector3 delayedRemoteFinishMovePos;
  private float delayedRemoteFinishMoveDir;
  private float delayedRemoteFinishMoveTime;
  private Unit delayedRemoteFinishAttackUnit;
  private float delayedRemoteFinishAttackTime;
  private Unit delayedRemoteFinishHealUnit;
  private float delayedRemoteFinishHealTime;
  /// <summary>
  /// The unit CenterOnNext last moved the camera to. It is the starting point for the next cycle.
  /// </summary>
  public Unit current;

  public void Awake()
  {
    // Set in Awake rather than Start, so that other objects' Start methods can already reach the
    // instance.
    instance = this;
  }

  public IEnumerator Start()
  {
    // Caches the scene's ambient light in the static field so that other code can read it.
    ambient = RenderSettings.ambientLight;
    undoMoveButton.SetActive(false);
    enemyTurnText.gameObject.SetActive(false);
    endTurnConfirmMsg.SetActive(false);
    InfoWindow.Hide();
    UnitWindow.Hide();
    HideArrows();
    hex.SetActive(false);
    // The template is tinted before it is cloned, so the pooled move markers are created with the
    // move colour. BuildHexes recolours them only when water hexes get their own colour.
    hex.GetComponent<Renderer>().material.SetColor("_TintColor", Map.GetMoveHexColor());
    hexSelect.SetActive(false);
    hexAttack.SetActive(false);
    arrowMoveEnd.SetActive(false);

    // Each template is deactivated before cloning, so every pooled marker starts hidden. The null
    // checks keep a pool from being rebuilt. All four pools are filled before the first yield, so
    // the Build methods, which index them, can run as soon as Start has been called.
    if (hexes == null)
    {
      hexes = new GameObject[256];
      hex.SetActive(false);
      for (int i = 0; i < hexes.Length; i++)
      {
        hexes[i] = (GameObject) Instantiate(hex, Vector3.zero, hex.transform.rotation);
      }
    }

    if (hexesAM == null)
    {
      hexesAM = new GameObject[32];
      hexAttack.SetActive(false);
      for (int i = 0; i < hexesAM.Length; i++)
      {
        hexesAM[i] = (GameObject) Instantiate(hexAttack, Vector3.zero, hex.transform.rotation);
      }
    }

    if (hexesH == null)
    {
      hexesH = new GameObject[32];
      hexHeal.SetActive(false);
      for (int i = 0; i < hexesH.Length; i++)
      {
        hexesH[i] = (GameObject) Instantiate(hexHeal, Vector3.zero, hexHeal.transform.rotation);
      }
    }

    if (hexesR == null)
    {
      hexesR = new GameObject[256];
      hexRange.SetActive(false);
      for (int i = 0; i < hexesR.Length; i++)
      {
        hexesR[i] = (GameObject) Instantiate(hexRange, Vector3.zero, hex.transform.rotation);
      }
    }

    yield return null;
    // Input layers are registered after one frame. The turn starts only after eight frames have
    // passed in all.
    MUI_Input.AddLayer("unit");
    MUI_Input.AddLayer("hex");
    MUI_Input.AddLayer("ground");
    yield return null;
    yield return null;
    yield return null;
    yield return null;
    yield return null;
    yield return null;
    yield return null;
    // Gate.StartTurn gets the party whose turn it is. In multiplayer that can be another player's
    // party, not the local one.
    if (MultiplayerGame.instance)
      Gate.StartTurn(MultiplayerMission.GetCurrentTurnPlayerParty());
    else
      Gate.StartTurn(Party.GetLocalPlayerParty());
    if (MultiplayerGame.instance)
    {
      Mission.StartTurn();
      // In multiplayer the first turn's setup waits, polling every half second, until the game has
      // started and no screen fade is running.
      while (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStarted())
      {
        yield return new WaitForSeconds(0.5f);
      }

      while (MUI_Fade.IsFading())
      {
        yield return new WaitForSeconds(0.5f);
      }

      MultiplayerMission.OnStartTurn();
    }
    else
    {
      // In single player the in-game UI is hidden and the new-turn window opens. On turn 0 of
      // either first mission, with no stars earned yet, the help window comes first, and the
      // coroutine waits each frame until it is closed.
      ingameUI.SetActive(false);
      UI_Ingame.HideWindowsOnShowAutoDialog();
      if (helpWindow != null && Mission.turn == 0 && MissionManager.instance)
      {
        if (string.Equals(Player.currentMission, MissionManager.instance.humanFirstMission,
              System.StringComparison.OrdinalIgnoreCase)
            || string.Equals(Player.currentMission, MissionManager.instance.elfFirstMission,
              System.StringComparison.OrdinalIgnoreCase))
        {
          if (MissionManager.GetStars(Player.currentMission) == 0)
          {
            helpWindow.SetActive(true);
            while (helpWindow.activeSelf)
            {
              yield return null;
            }
          }
        }
      }

      newTurnWindow.SetActive(true);
    }
  }

  public void EndTurn()
  {
    // End turn is ignored while a cutscene plays.
    if (CutsceneManager.IsPlaying())
      return;
    // When the confirm option is on, the first call only shows the confirmation message and
    // returns. The next call, with the message visible, hides it and ends the turn. In the
    // tutorial this applies only after step 1.
    if (MUI_data.Get(eCheck.confirmEndMove))
    {
      if (!Tutorial.tutorial || Tutorial.step > 1)
      {
        if (!endTurnConfirmMsg.activeSelf)
        {
          endTurnConfirmMsg.SetActive(true);
          showEndTurnCounter = 1;
          return;
        }
      }
    }

    if (endTurnConfirmMsg.activeSelf)
    {
      endTurnConfirmMsg.SetActive(false);
      showEndTurnCounter = 0;
    }

    StartCoroutine(EndTurn2(false));
  }

  /// <summary>
  /// Hides the confirmation one frame later, not at once, when a release lands after the message
  /// has been up for more than two frames.
  /// </summary>
  public IEnumerator HideEndTurnConfirmWithYield()
  {
    yield return null;
    endTurnConfirmMsg.SetActive(false);
    showEndTurnCounter = 0;
  }

  public IEnumerator EndTurn2(bool timeOut)
  {
    // A timed-out end turn always goes through eventually: it waits until busy clears. Busy2 stops
    // a second timed-out call from queuing behind it. An ordinary request instead gives up at once
    // if anything is busy or a timed-out end is waiting.
    if (timeOut)
    {
      if (busy2)
        yield break;
      busy2 = true;
      while (busy)
        yield return null;
      busy2 = false;
    }
    else
    {
      if (busy || busy2)
        yield break;
    }

    // Pending remote finish events are applied first, so all units stand at their final places
    // before the turn changes hands.
    StepDelayedRemoteFinish(true);
    ScrollManager.Cancel();
    ScrollManager.EndTurn();
    CommandUnselect();
    UI_Teleport.Hide();
    UI_Chest.Hide();
    // Busy stays set while the end-of-turn rules run and any missiles finish, so no input slips in
    // between.
    busy = true;
    OtherEndTurnActivities();
    yield return StartCoroutine(WaitFinishTurn());
    busy = false;
    var newTurn = true;
    if (MultiplayerGame.instance)
    {
      // A negative result stops here without ending the turn. A positive result marks a new turn
      // and zero continues the current one; that flag goes to the other players together with the
      // capture turn counts.
      var endTurnRet = MultiplayerMission.EndTurn();
      if (endTurnRet < 0)
        yield break;
      newTurn = endTurnRet > 0;
      MultiplayerGame.instance.SendEndTurn(MultiplayerMission.GetCurrentTurnPlayerParty(), newTurn,
        MultiplayerMission.GetCTFCapturedTurns());
    }
    else
    {
      // In single player the end-turn button is hidden and busy is held while every AI party acts.
      endTurnButton.SetActive(false);
      busy = true;
      yield return StartCoroutine(AITurn());
      busy = false;
      endTurnButton.SetActive(true);
    }

    // UnitManager.EndTurn runs after the AI in single player and after the network send in
    // multiplayer. In multiplayer a new turn is also saved and started here, through StartNewTurn,
    // before the next player's turn begins.
    UnitManager.EndTurn(newTurn);
    if (MultiplayerGame.instance)
    {
      if (newTurn)
        StartNewTurn();
      MultiplayerMission.OnStartTurn();
    }
    else
    {
      // In single player the next turn begins through the new-turn window, unless the victory
      // screen is already up.
      if (!UI_Victory.shown)
      {
        ingameUI.SetActive(false);
        UI_Ingame.HideWindowsOnShowAutoDialog();
        newTurnWindow.SetActive(true);
      }
    }
  }

  private void OtherEndTurnActivities()
  {
    // When the mission rule asks for it, the first GoblinSpirit found among the player's units has
    // its soldiers hidden and dies. Any others are left alone.
    if (MissionRules.ShouldHandleGoblinSpirit())
    {
      {
        Unit[] arr = UnitManager.GetUnits(eParty.player);
        if (arr != null)
        {
          int i = 0;
          for (; i < arr.Length; i++)
          {
            Unit u = arr[i];
            if (u.uIdentifier == eUnitIdentifier.GoblinSpirit)
            {
              u.HideSoldiers();
              u.Die(false);
              break;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Both entry points pass false, so a disconnect or pause ends the turn only when nothing is
  /// busy. A time-out waits for busy to clear instead.
  /// </summary>
  public static void EndDisconnectedPlayerTurn()
  {
    if (instance)
      instance.EndTurnFromStatic(false);
  }

  public static void EndPausedPlayerTurn()
  {
    if (instance)
      instance.EndTurnFromStatic(false);
  }

  public static void EndTimeOutTurn()
  {
    if (instance)
      instance.EndTurnFromStatic(true);
  }

  public void EndTurnFromStatic(bool timeOut)
  {
    StartCoroutine(EndTurn2(timeOut));
  }

  /// <summary>
  /// Mirrors the cleanup in EndTurn2 for a turn ended by another client, without waiting on busy.
  /// The turn number moves on only for a new turn: at turn 4, a true newTurn records turn 5, and a
  /// false one keeps 4.
  /// </summary>
  public void OnRemoteEndTurn(eParty currParty, bool newTurn, int[] ctfCapturedTurns)
  {
    StepDelayedRemoteFinish(true);
    ScrollManager.Cancel();
    CommandUnselect();
    UI_Teleport.Hide();
    UI_Chest.Hide();
    MultiplayerMission.SetTurnOfPlayer(currParty, !newTurn ? Mission.turn : Mission.turn + 1);
    UnitManager.EndTurn(newTurn);
    if (newTurn)
      StartNewTurn();
    MultiplayerMission.OnRemoteStartTurn(ctfCapturedTurns);
  }

  public void StartNewTurn()
  {
    // The current save name is read before SaveMission. If the defeat screen is showing once the
    // turn has started, the save recorded before is put back, so a save made at defeat does not
    // replace it.
    var tmpSaveName = SaveLoadManager.GetCurrentSavedMissionSave();
    SaveLoadManager.SaveMission();
    Mission.StartTurn();
    Message.Hide();
    if (UI_Victory.IsDefeatVisible() && tmpSaveName.Length > 0)
      SaveLoadManager.RestoreCurrentSavedMissionSave(tmpSaveName);
  }

  public static bool IsFastMovesMode()
  {
    // In single player the local options decide; in multiplayer the shared game config does. Fast
    // attacks always follow the same setting.
    return !MultiplayerGame.instance
      ? MUI_data.Get(eCheck.fMove)
      : MultiplayerGame.instance.GetGameConfig().fastMoves;
  }

  public static bool IsFastAttackMode()
  {
    return IsFastMovesMode();
  }

  public static bool IsHeroSelected()
  {
    // True only when a hero of the local player's party is selected.
    return instance && selected && selected.hero && Party.IsLocalPlayerParty(selected);
  }

  public static bool Busy()
  {
    return instance ? instance.busy : false;
  }

  public void Update()
  {
    // In multiplayer nothing runs until the game has started and no fade is running. That includes
    // applying pending remote finishes.
    if (MultiplayerGame.instance)
    {
      if (!MultiplayerGame.instance.IsGameStarted() || MUI_Fade.IsFading())
        return;
    }

    // Pending remote finish events older than 1.5 seconds are applied here, once per frame.
    StepDelayedRemoteFinish(false);
    if (MUI_Input.bUp)
    {
      if (showEndTurnCounter > 2 && endTurnConfirmMsg.activeSelf)
        StartCoroutine(HideEndTurnConfirmWithYield());
    }

    if (showEndTurnCounter > 0)
      showEndTurnCounter++;
    // Press and release handling stops while a command or the AI is busy or a scroll is in
    // progress. The confirmation counter still advances.
    if (busy)
      return;
    if (ScrollManager.Busy())
      return;
    if (MUI_Input.drag)
    {
      downU = null;
      downGO = null;
    }

    // On release: a unit counts as clicked when the press began on it and the release lands on the
    // same object. Otherwise a release on the pressed object runs the handler for the marker's
    // tag, and any other object clears the selection. A release with nothing under it does
    // nothing.
    if (MUI_Input.bUp)
    {
      if (downU && downGO == MUI_Input.hitObjectUp)
        ProcessClickUnit(downU);
      else if (MUI_Input.hitObjectUp == downGO)
      {
        if (MUI_Input.hitObjectUp && MUI_Input.hitObjectUp.tag == "hexMove")
          ProcessHexMove(MUI_Input.hitObjectUp);
        else if (MUI_Input.hitObjectUp && MUI_Input.hitObjectUp.tag == "hexAttack")
          ProcessHexAttack(MUI_Input.hitObjectUp);
        else if (MUI_Input.hitObjectUp && MUI_Input.hitObjectUp.tag == "hexHeal")
          ProcessHexHeal(MUI_Input.hitObjectUp);
        else if (MUI_Input.hitObjectUp && MUI_Input.hitObjectUp.tag == "hexJoin")
          ProcessHexJoin(MUI_Input.hitObjectUp);
        else if (MUI_Input.hitObjectUp)
          CommandUnselect();
      }
    }
    else if (MUI_Input.hitObject)
    {
      // A press on a scroll hex clears downGO, so its release is never handled here. A press on a
      // hidden unit keeps the object but drops the unit, so its release is treated as a plain
      // object and clears the selection.
      if (MUI_Input.hitObject.tag == "hexScroll")
        downGO = null;
      else
      {
        ScrollManager.Cancel();
        downU = (Unit) MUI_Input.hitObject.GetComponent(typeof(Unit));
        downGO = MUI_Input.hitObject;
        if (downU && downU.IsHidden())
          downU = null;
      }
    }
  }

  public static void Cancel()
  {
    instance.CancelNow();
  }

  /// <summary>
  /// Drops the aim, the path and all markers but keeps the selected unit.
  /// </summary>
  public void CancelNow()
  {
    target = null;
    path = null;
    selectedHex = null;
    ClearHexes();
    HideArrows();
  }

  public static void ConditionalRefreshClickedUnit(System.Func<Unit, Unit, bool> condition, Unit summonedUnit)
  {
    // Refreshes the selected unit's markers only when the caller's test, given the selected unit
    // and the new unit, returns true.
    if (condition != null && selected && summonedUnit)
    {
      if (condition(selected, summonedUnit))
      {
        instance.ProcessClickUnit(selected);
      }
    }
  }

  /// <summary>
  /// A finished or cancelled scroll re-clicks the selected unit, which rebuilds its markers from
  /// its current state.
  /// </summary>
  public static void OnCompletedScroll(bool finished)
  {
    if (instance && selected)
      instance.ProcessClickUnit(selected);
  }

  /// <summary>
  /// After a teleport, a local player's unit is clicked so that its markers follow it to its new
  /// hex.
  /// </summary>
  public static void OnTeleportedUnit(Unit u)
  {
    if (instance && u && Party.IsLocalPlayerParty(u))
      instance.ProcessClickUnit(u);
  }

  /// <summary>
  /// Clicking a hidden unit does nothing. Clicking the selected unit again rebuilds its markers in
  /// place; move-and-attack markers appear only for a local player's unit, and join markers are not
  /// rebuilt here. Clicking another unit selects it only if it is alive and ready. A neutral unit
  /// gets the ring and window but no markers.
  /// </summary>
  public void ProcessClickUnit(Unit u)
  {
    if (u && u.IsHidden())
      return;
    target = null;
    path = null;
    selectedHex = null;
    ScrollManager.Cancel();
    if (u == selected)
    {
      ClearHexes();
      UnitWindow.Show(selected);
      InfoWindow.Hide();
      HideArrows();
      BuildHexes();
      if (Party.IsLocalPlayerParty(selected))
        BuildHexesMoveAttack();
      BuildHexesRange(selected.GetPos());
    }
    else
    {
      if (!u.IsAlive() || !u.IsReady())
        return;
      selected = u;
      u.Select();
      undoMoveButton.SetActive(false);
      hexSelect.SetActive(true);
      // The selection ring is parented to the unit at zero offset, so it moves with the unit. Its
      // local yaw is zeroed.
      hexSelect.transform.parent = selected.transform;
      hexSelect.transform.localPosition = Vector3.zero;
      Vector3 tmp2 = hexSelect.transform.localEulerAngles;
      tmp2.y = 0;
      hexSelect.transform.localEulerAngles = tmp2;
      HideArrows();
      ClearHexes();
      InfoWindow.Hide();
      UnitWindow.Show(selected);
      HideArrows();
      if (u.party != eParty.neutral)
      {
        BuildHexes();
        BuildHexesMoveAttack();
        BuildHexesRange(selected.GetPos());
        BuildHexesJoin();
      }
    }
  }

  public void ProcessHexAttack(GameObject go)
  {
    if (!selected)
      return;
    // A marker named "A" means the target can be hit from where the unit stands. Any other name
    // holds the x;y cube coordinates of the hex the unit must move to first.
    if (go.name != "A")
      ProcessHexAttackMove(go);
    else
      ProcessHexAttackSimple(go);
  }

  public void ProcessHexHeal(GameObject go)
  {
    if (!selected)
      return;
    if (go.name != "A")
      ProcessHexHealMove(go);
    else
      ProcessHexHealSimple(go);
  }

  public void CommandHeal()
  {
    undoMoveButton.SetActive(false);
    HideArrows();
    ClearHexes();
    InfoWindow.Hide();
    // For a GoblinSpirit the roles swap: the target runs the heal on the spirit, and the target
    // then becomes the selected unit.
    if (selected.uIdentifier == eUnitIdentifier.GoblinSpirit)
    {
      StartCoroutine(Heal(target, selected, false));
      selected = target;
    }
    else
    {
      StartCoroutine(Heal(selected, target, false));
    }

    target = null;
  }

  public void ProcessHexHealSimple(GameObject go)
  {
    if (!selected)
      return;
    ScrollManager.Cancel();
    // The first click on a direct heal marker aims at the unit on that hex and shows the heal
    // arrow; the second click heals. If no unit stands there, only selectedHex changes.
    if (go == selectedHex)
      CommandHeal();
    else
    {
      selectedHex = go;
      target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
      if (!target)
        return;
      ClearHexesRange();
      HideArrows();
      path = null;
      ShowHealArrow(selected.transform.position);
    }
  }

  public void ProcessHexHealMove(GameObject go)
  {
    if (!selected)
      return;
    ScrollManager.Cancel();
    if (go == selectedHex)
      StartCoroutine(CommandMoveAndAction(go, 1));
    else
    {
      selectedHex = go;
      HideArrows();
      UnitWindow.Show();
      // The marker name holds x;y and z is derived from the cube rule x+y+z=0. For example, "2;-3"
      // gives the cube position (2, -3, 1). If no path exists, the aim is dropped so the next
      // click aims again.
      string[] xy = go.name.Split(";"[0]);
      Vector3 pos = new Vector3(0, 0, 0);
      pos.x = float.Parse(xy[0]);
      pos.y = float.Parse(xy[1]);
      pos.z = -pos.x - pos.y;
      path = Map.GetPath(selected.GetPos(), pos, selected.type, selected.party, selected);
      if (path == null)
      {
        selectedHex = null;
      }
      else
      {
        // Arrows show in single player. In multiplayer they show only when the unit is the local
        // player's (or other units' moves are shown) and it is the local turn (or other turns'
        // moves are shown).
        if (!MultiplayerGame.instance ||
            ((selected.party == Party.GetLocalPlayerParty() || MultiplayerConfig.showOtherUnitsMove) &&
             (MultiplayerMission.IsCurrentTurnOfLocalPlayer() || MultiplayerConfig.showOtherTurnMove)))
        {
          Vector3 prevPos = selected.transform.position + Vector3.up;
          int i = 0;
          for (; i < path.Length && i < arrowMove.Length; i++)
          {
            // Each arrow sits on the previous step at ground height plus one and points at the
            // next step. Its pitch is zeroed so that it lies flat.
            arrowMove[i].SetActive(true);
            arrowMove[i].transform.position = prevPos;
            float newHeight = Map.GetH(arrowMove[i].transform.position) + 1.0f;
            Vector3 tmp2 = arrowMove[i].transform.position;
            tmp2.y = newHeight;
            arrowMove[i].transform.position = tmp2;
            prevPos = Map.Cube2World(path[i]) + Vector3.up;
            arrowMove[i].transform.LookAt(prevPos);
            var tmp3 = arrowMove[i].transform.localEulerAngles;
            arrowMove[i].transform.localEulerAngles = new Vector3(0, tmp3.y, tmp3.z);
            arrowsVisible = true;
          }

          // The end marker goes on the last step that got an arrow, which is the path's end unless
          // the path is longer than the arrow pool.
          arrowMoveEnd.SetActive(true);
          arrowMoveEnd.transform.position = Map.Cube2World(path[i - 1]) + Vector3.up;
        }

        ClearHexesRange();
        // The heal target is the unit on the marker's hex, not on the move hex. The arrow then
        // goes to that unit.
        target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
        ShowHealArrow(Map.Cube2World(path[path.Length - 1]) + Vector3.up);
      }
    }
  }

  public void ProcessHexAttackSimple(GameObject go)
  {
    if (!selected)
      return;
    ScrollManager.Cancel();
    // Same two-click flow as a direct heal, with an attack arrow and damage preview in its place.
    if (go == selectedHex)
      CommandAttack();
    else
    {
      selectedHex = go;
      target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
      if (!target)
        return;
      ClearHexesRange();
      HideArrows();
      path = null;
      ShowAttackArrow(selected.transform.position);
    }
  }

  public void ProcessHexAttackMove(GameObject go)
  {
    if (!selected)
      return;
    ScrollManager.Cancel();
    if (go == selectedHex)
      StartCoroutine(CommandMoveAndAction(go, 0));
    else
    {
      selectedHex = go;
      HideArrows();
      UnitWindow.Show();
      string[] xy = go.name.Split(";"[0]);
      Vector3 pos = new Vector3(0, 0, 0);
      pos.x = float.Parse(xy[0]);
      pos.y = float.Parse(xy[1]);
      pos.z = -pos.x - pos.y;
      path = Map.GetPath(selected.GetPos(), pos, selected.type, selected.party, selected);
      if (path == null)
      {
        selectedHex = null;
      }
      else
      {
        if (!MultiplayerGame.instance ||
            ((selected.party == Party.GetLocalPlayerParty() || MultiplayerConfig.showOtherUnitsMove) &&
             (MultiplayerMission.IsCurrentTurnOfLocalPlayer() || MultiplayerConfig.showOtherTurnMove)))
        {
          Vector3 prevPos = selected.transform.position + Vector3.up;
          int i = 0;
          for (; i < path.Length && i < arrowMove.Length; i++)
          {
            arrowMove[i].SetActive(true);
            arrowMove[i].transform.position = prevPos;
            float newHeight = Map.GetH(arrowMove[i].transform.position) + 1.0f;
            Vector3 tmp2 = arrowMove[i].transform.position;
            tmp2.y = newHeight;
            arrowMove[i].transform.position = tmp2;
            prevPos = Map.Cube2World(path[i]) + Vector3.up;
            arrowMove[i].transform.LookAt(prevPos);
            var tmp3 = arrowMove[i].transform.localEulerAngles;
            arrowMove[i].transform.localEulerAngles = new Vector3(0, tmp3.y, tmp3.z);
            arrowsVisible = true;
          }

          arrowMoveEnd.SetActive(true);
          arrowMoveEnd.transform.position = Map.Cube2World(path[i - 1]) + Vector3.up;
        }

        ClearHexesRange();
        // As with healing, the target is the unit standing on the marker. The move hex is only
        // where the path ends.
        target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
        ShowAttackArrow(path[path.Length - 1]);
      }
    }
  }

  public void ProcessHexJoin(GameObject go)
  {
    if (!selected)
      return;
    ScrollManager.Cancel();
    // The second click on a join marker clears every marker, the windows and the ring. Target.Join
    // then takes the selected unit, and the selection ends.
    if (go == selectedHex)
    {
      HideArrows();
      ClearHexes();
      InfoWindow.Hide();
      UnitWindow.Hide();
      hexSelect.transform.parent = null;
      hexSelect.SetActive(false);
      if (selected && target)
        target.Join(selected);
      target = null;
      selected = null;
    }
    else
    {
      selectedHex = go;
      target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
      if (!target)
        return;
      HideArrows();
      // The first click aims: it finds the unit on the marker and shows the merge arrow and text.
      ShowJoinArrow();
    }
  }

  /// <summary>
  /// Pooled markers are only deactivated, so they can be used again. Join markers are destroyed and
  /// their array is cleared, so the next BuildHexesJoin starts from an empty list.
  /// </summary>
  public void ClearHexes()
  {
    if (hexes != null)
    {
      foreach (GameObject marker in hexes)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }

    if (hexesH != null)
    {
      foreach (GameObject marker in hexesH)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }

    if (hexesAM != null)
    {
      foreach (GameObject marker in hexesAM)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }

    if (hexesR != null)
    {
      foreach (GameObject marker in hexesR)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }

    if (hexesJ != null)
    {
      foreach (GameObject marker in hexesJ)
      {
        Destroy(marker);
      }

      hexesJ = null;
    }
  }

  public void BuildHexes()
  {
    if (!selected)
      return;
    Vector3[] hexArr = Map.HexesToMove(selected.GetPos(), selected.type, selected.MoveRange(),
      selected.party, selected);
    if (hexArr == null)
      return;
    // The marker index follows the index of the reachable hex. Occupied hexes therefore leave
    // their pool slot unused, and only the first 256 reachable hexes can show.
    for (int i = 0; i < hexArr.Length && i < hexes.Length; i++)
    {
      if (IsFree(hexArr[i]))
      {
        hexes[i].transform.position = Map.Cube2World(hexArr[i]);
        // Markers sit one unit above the ground height of their hex.
        float newHeight = Map.GetH(hexes[i].transform.position) + 1;
        Vector3 tmp2 = hexes[i].transform.position;
        tmp2.y = newHeight;
        hexes[i].transform.position = tmp2;
        if (Map.ShouldUseWaterHexColor())
        {
          if (Map.Get(hexArr[i]) == eMapObject.water)
            hexes[i].GetComponent<Renderer>().material.SetColor("_TintColor", Map.GetWaterHexColor());
          else
            hexes[i].GetComponent<Renderer>().material.SetColor("_TintColor", Map.GetMoveHexColor());
        }

        hexes[i].SetActive(true);
      }
    }
  }

  public void BuildHexesJoin()
  {
    // Join markers are made from the template on each build (ClearHexes destroys them): one on each
    // unit of the selected unit's party that it reaches this turn, beside its hex or beside a hex
    // it can move to, and that can take it in (CanJoin). Same ownership and turn check as
    // CommandMove.
    if (!selected || !selected.CanDoSomething() || !Party.IsLocalPlayerParty(selected) ||
        (MultiplayerGame.instance && !MultiplayerMission.IsCurrentTurnOfLocalPlayer()))
      return;
    Vector3[] posArr = Map.HexesToMove(selected.GetPos(), selected.type, selected.MoveRange(), selected.party,
      selected);
    System.Collections.Generic.List<GameObject> list = new System.Collections.Generic.List<GameObject>();
    // The list starts from any join markers still present. A build with no ClearHexes before it
    // therefore adds to them.
    if (hexesJ != null)
      list.AddRange(hexesJ);
    foreach (Unit u in UnitManager.GetUnits(selected.party))
    {
      if (u == selected || !u.CanJoin(selected))
        continue;
      // A unit can be joined if it is adjacent now, or adjacent to any hex the selected unit can
      // move to this turn.
      bool reach = Map.Distance(selected.GetPos(), u.GetPos()) == 1;
      for (int i = 0; !reach && posArr != null && i < posArr.Length; i++)
        reach = Map.Distance(posArr[i], u.GetPos()) == 1;
      if (!reach)
        continue;
      GameObject h = (GameObject) Instantiate(hexJoin, Map.Cube2World(u.GetPos()), hexJoin.transform.rotation);
      Vector3 tmp = h.transform.position;
      // Set 1.1 above the ground, which is 0.1 above move and range markers on the same hex.
      tmp.y = Map.GetH(tmp) + 1.1f;
      h.transform.position = tmp;
      h.tag = "hexJoin";
      h.SetActive(true);
      list.Add(h);
    }

    hexesJ = list.ToArray();
  }

  public void BuildHexesMoveHeal()
  {
    // Runs only when called from BuildHexesMoveAttack, which has already checked that a unit is
    // selected.
    if (!selected.CanDoSomething() || !Party.IsLocalPlayerParty(selected))
      return;
    Vector3[] posArr;
    // The candidate list has the current hex first and then every reachable hex. A GoblinSpirit,
    // or a unit that can't move and act in the same turn, heals only from where it stands.
    if (selected.CanMoveAndAttack() && selected.uIdentifier != eUnitIdentifier.GoblinSpirit)
    {
      posArr = Map.HexesToMove(selected.GetPos(), selected.type, selected.MoveRange(), selected.party,
        selected);
      if (posArr != null && posArr.Length > 0)
      {
        Vector3[] tmpHexArr = posArr;
        posArr = new Vector3[tmpHexArr.Length + 1];
        int i = 0;
        for (; i < tmpHexArr.Length; i++)
        {
          posArr[i + 1] = tmpHexArr[i];
        }
      }
    }
    else
    {
      posArr = new Vector3[1];
    }

    if (posArr == null || posArr.Length < 1)
      posArr = new Vector3[1];
    posArr[0] = selected.GetPos();
    // Units the healer can reach from its current hex come first, and their markers are named "A".
    Unit[] directTargets = UnitManager.GetUnitsForHealing(selected.pos, selected.attackRange, selected);
    Unit[] unitArr = new Unit[UnitManager.CountAllUnits()];
    int count = 0;
    if (directTargets != null)
      count = directTargets.Length;
    int w = 0;
    for (; w < count; w++)
    {
      unitArr[w] = directTargets[w];
    }

    int directCount = count;
    Vector3[] posOfAttackUnitArr = new Vector3[unitArr.Length];
    Vector3 prevPos = selected.GetPos();
    // For each free reachable hex, the unit is placed there for the query only, and units not yet
    // listed are stored with that hex. The first hex in list order that reaches a unit wins. The
    // unit's position is restored afterwards.
    foreach (Vector3 hexPos in posArr)
    {
      if (IsFree(hexPos))
      {
        selected.SetPos(hexPos);
        Unit[] targetsFromHex = UnitManager.GetUnitsForHealing(hexPos, selected.attackRange, selected);
        if (targetsFromHex != null && targetsFromHex.Length > 0)
        {
          foreach (Unit reachable in targetsFromHex)
          {
            if (!IsInTable(reachable, unitArr))
            {
              unitArr[count] = reachable;
              posOfAttackUnitArr[count] = hexPos;
              count++;
            }
          }
        }
      }
    }

    selected.SetPos(prevPos);
    if (count < 1)
      return;
    w = 0;
    // Marker positions copy the target units' hexes, and only the first 32 targets can show. A
    // marker for a far target is named with the x;y of the hex to move to, which
    // ProcessHexHealMove parses.
    for (; w < count && w < hexesH.Length; w++)
    {
      hexesH[w].transform.position = Map.Cube2World(unitArr[w].GetPos());
      float newHeight = Map.GetH(hexesH[w].transform.position) + 1.1f;
      Vector3 tmp5 = hexesH[w].transform.position;
      tmp5.y = newHeight;
      hexesH[w].transform.position = tmp5;
      hexesH[w].SetActive(true);
      if (w < directCount)
        hexesH[w].name = "A";
      else
        hexesH[w].name = string.Empty + posOfAttackUnitArr[w].x + ";" + posOfAttackUnitArr[w].y;
      // The layer depends on whether the local player may act with this unit now: 1 when it is
      // another party's unit or another player's turn, 9 otherwise.
      if (!Party.IsLocalPlayerParty(selected) ||
          (MultiplayerGame.instance && !MultiplayerMission.IsCurrentTurnOfLocalPlayer()))
        hexesH[w].layer = 1;
      else
        hexesH[w].layer = 9;
    }
  }

  public void BuildHexesMoveAttack()
  {
    if (!selected || !selected.CanAttack())
      return;
    // A unit able to target allies gets heal markers first. Only then does the method go on to
    // enemy targets.
    if (selected.CanAttackTargetAllies())
      BuildHexesMoveHeal();
    if (!selected.CanAttackTargetEnemies())
      return;
    Vector3[] posArr;
    if (selected.CanMoveAndAttack())
    {
      posArr = Map.HexesToMove(selected.GetPos(), selected.type, selected.MoveRange(), selected.party,
        selected);
      if (posArr != null && posArr.Length > 0)
      {
        Vector3[] tmpHexArr = posArr;
        posArr = new Vector3[tmpHexArr.Length + 1];
        int i = 0;
        for (; i < tmpHexArr.Length; i++)
        {
          posArr[i + 1] = tmpHexArr[i];
        }
      }
    }
    else
    {
      posArr = new Vector3[1];
    }

    if (posArr == null || posArr.Length < 1)
      posArr = new Vector3[1];
    posArr[0] = selected.GetPos();
    // Like the heal search, but for enemies within the unit's minimum and maximum attack range.
    // The table also has room for gates, which GetUnitsInRange can return as targets.
    Unit[] directTargets = UnitManager.GetUnitsInRange(selected.pos, selected.attackRangeMin,
      selected.attackRange, selected.party, !selected.mortar, true, selected);
    Unit[] unitArr = new Unit[UnitManager.CountAllUnits() + Gate.GetMaxGateCount()];
    int count = 0;
    if (directTargets != null)
      count = directTargets.Length;
    int w = 0;
    for (; w < count; w++)
    {
      unitArr[w] = directTargets[w];
    }

    int directCount = count;
    Vector3[] posOfAttackUnitArr = new Vector3[unitArr.Length];
    Vector3 prevPos = selected.GetPos();
    foreach (Vector3 hexPos in posArr)
    {
      // The current hex (index 0) is never free because the selected unit stands on it. Direct
      // targets come from directTargets instead.
      if (IsFree(hexPos))
      {
        selected.SetPos(hexPos);
        Unit[] targetsFromHex = UnitManager.GetUnitsInRange(hexPos, selected.attackRangeMin,
          selected.attackRange, selected.party, !selected.mortar, true, selected);
        if (targetsFromHex != null && targetsFromHex.Length > 0)
        {
          foreach (Unit reachable in targetsFromHex)
          {
            if (!IsInTable(reachable, unitArr))
            {
              unitArr[count] = reachable;
              posOfAttackUnitArr[count] = hexPos;
              count++;
            }
          }
        }
      }
    }

    selected.SetPos(prevPos);
    if (count < 1)
      return;
    w = 0;
    // Only the first 32 targets can show. Direct targets are named "A", and far targets carry the
    // x;y of the hex to attack from.
    for (; w < count && w < hexesAM.Length; w++)
    {
      hexesAM[w].transform.position = Map.Cube2World(unitArr[w].GetPos());
      float newHeight = Map.GetH(hexesAM[w].transform.position) + 1.1f;
      Vector3 tmp5 = hexesAM[w].transform.position;
      tmp5.y = newHeight;
      hexesAM[w].transform.position = tmp5;
      hexesAM[w].SetActive(true);
      if (w < directCount)
        hexesAM[w].name = "A";
      else
        hexesAM[w].name = string.Empty + posOfAttackUnitArr[w].x + ";" + posOfAttackUnitArr[w].y;
      if (!Party.IsLocalPlayerParty(selected) ||
          (MultiplayerGame.instance && !MultiplayerMission.IsCurrentTurnOfLocalPlayer()))
        hexesAM[w].layer = 1;
      else
        hexesAM[w].layer = 9;
    }
  }

  private bool IsInTable(Unit u, Unit[] a)
  {
    // A linear search by reference. Empty slots past the filled count are null and never match a
    // real unit.
    if (a == null)
      return false;
    foreach (Unit b in a)
    {
      if (b == u)
        return true;
    }

    return false;
  }

  public void ClearHexesAttack()
  {
    if (hexesH != null)
    {
      foreach (GameObject marker in hexesH)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }

    if (hexesAM != null)
    {
      foreach (GameObject marker in hexesAM)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }
  }

  public void ClearHexesRange()
  {
    if (hexesR != null)
    {
      foreach (GameObject marker in hexesR)
      {
        if (marker.activeSelf)
          marker.SetActive(false);
      }
    }
  }

  public void BuildHexesRange(Vector3 pos)
  {
    ClearHexesRange();
    // A unit that can't attack or has nothing left to do this turn shows no range.
    if (!selected || !selected.CanAttack() || !selected.CanDoSomething())
      return;
    // Hexes between the minimum and maximum attack range count only if their terrain allows
    // attacks, and only if they are in sight from pos, unless the unit is a mortar. A move preview
    // passes the end of the path so that the range shows from the destination.
    Vector3[] rangeArr = Map.HexesInRanges(pos, selected.attackRangeMin, selected.attackRange);
    if (rangeArr == null)
      return;
    for (int i = 0; i < rangeArr.Length && i < hexesR.Length; i++)
    {
      if (Map.canAttack[(int) Map.Get(rangeArr[i])] > 0)
      {
        if (selected.mortar || Map.IsVisible(pos, rangeArr[i]))
        {
          hexesR[i].transform.position = Map.Cube2World(rangeArr[i]);
          float newHeight = Map.GetH(hexesR[i].transform.position) + 1;
          Vector3 tmp1 = hexesR[i].transform.position;
          tmp1.y = newHeight;
          hexesR[i].transform.position = tmp1;
          hexesR[i].SetActive(true);
        }
      }
    }
  }

  public bool IsFree(Vector3 pos)
  {
    // A hex is free when it is on the map and no unit stands on it.
    return Map.IsValid(pos) ? UnitManager.GetUnitAt(pos) == null : false;
  }

  public void ProcessHexMove(GameObject h)
  {
    InfoWindow.Hide();
    // Move clicks are ignored while missiles are still flying.
    if (Missile.HaveActiveMissiles())
      return;
    if (selected)
    {
      ScrollManager.Cancel();
      if (h == selectedHex)
      {
        CommandMove();
      }
      else
      {
        selectedHex = h;
        HideArrows();
        UnitWindow.Show();
        // Unlike the move-then-act markers, the target here comes from the marker's own world
        // position, not from its name.
        path = Map.GetPath(selected.GetPos(), Map.World2Cube(h.transform.position), selected.type,
          selected.party, selected);
        if (path == null)
        {
          selectedHex = null;
        }
        else
        {
          if (!MultiplayerGame.instance ||
              ((selected.party == Party.GetLocalPlayerParty() || MultiplayerConfig.showOtherUnitsMove) &&
               (MultiplayerMission.IsCurrentTurnOfLocalPlayer() || MultiplayerConfig.showOtherTurnMove)))
          {
            Vector3 prevPos = selected.transform.position + Vector3.up;
            int i = 0;
            for (; i < path.Length && i < arrowMove.Length; i++)
            {
              arrowMove[i].SetActive(true);
              arrowMove[i].transform.position = prevPos;
              float newHeight = Map.GetH(arrowMove[i].transform.position) + 1.0f;
              Vector3 tmp2 = arrowMove[i].transform.position;
              tmp2.y = newHeight;
              arrowMove[i].transform.position = tmp2;
              prevPos = Map.Cube2World(path[i]) + Vector3.up;
              arrowMove[i].transform.LookAt(prevPos);
              var tmp3 = arrowMove[i].transform.localEulerAngles;
              arrowMove[i].transform.localEulerAngles = new Vector3(0, tmp3.y, tmp3.z);
              arrowsVisible = true;
            }

            arrowMoveEnd.SetActive(true);
            arrowMoveEnd.transform.position = Map.Cube2World(path[i - 1]) + Vector3.up;
          }

          // After a move preview, the range shows from the path's end only for units that can
          // still attack after moving. Otherwise the range markers are cleared.
          if (selected.CanMoveAndAttack())
          {
            BuildHexesRange(path[path.Length - 1]);
          }
          else
          {
            ClearHexesRange();
          }
        }
      }
    }
  }

  public void ShowHealArrow(Vector3 arrowPos)
  {
    // The arrow is placed on the target unit itself.
    if (!target)
      return;
    arrowHeal.SetActive(true);
    arrowHeal.transform.position = target.transform.position;
    InfoWindow.Hide();
  }

  public void ShowAttackArrow(Vector3 arrowPos)
  {
    if (!target)
      return;
    arrowAttack.SetActive(true);
    arrowAttack.transform.position = target.transform.position;
    ShowAttackInfo();
  }

  public void ShowAttackInfo()
  {
    if (!target)
      return;
    // The preview multiplies base damage by every modifier and lists each one that differs from 1
    // as a percent. For example, a shield multiplier of 0.75 shows as -25%.
    float dmg = selected.GetUnitDamage(target);
    float heightMul = target.GetHeigthMul(selected);
    // Cavalry and unicorns with a previewed path get the charge bonus from that path; otherwise
    // the unit's own charge multiplier applies.
    float chargeMul =
      path == null || !(selected.type == eUnitType.calvary || selected.type == eUnitType.unicorn)
        ? selected.GetChargeMul(target)
        : CalculateChargeMulFromPath();
    // A charge (multiplier above 1) ignores shields. Otherwise a unit with attack range above 1
    // uses the target's shield multiplier, and a melee unit uses its armour multiplier.
    float shieldMul = chargeMul > 1 ? 1 : selected.attackRange > 1
      ? target.GetShieldMul(selected)
      : target.GetArmorMul(selected);
    float pikemanMul = selected.GetPikemanMul(target);
    float executeMul = selected.GetExecuteMul(target);
    float electroifyMul = selected.GetElectrifyMul(target);
    if (electroifyMul > 1f)
    {
      shieldMul = 1f; // electricities ignore shields
    }

    string txt = Trl.Get("tFightResult");
    if (shieldMul < 1)
      txt = txt + "\n" + Trl.Get("tShieldBonus") + ": -" + (Mathf.Round((1 - shieldMul) * 100)) + "%";
    if (heightMul > 1)
      txt = txt + "\n" + Trl.Get("tHeigthBonus") + ": +" + (Mathf.Round((heightMul - 1) * 100)) + "%";
    if (heightMul < 1)
      txt = txt + "\n" + Trl.Get("tHeigthBonus") + ": " + (Mathf.Round((heightMul - 1) * 100)) + "%";
    if (chargeMul > 1)
      txt = txt + "\n" + Trl.Get("tChargeBonus") + ": +" + (Mathf.Round((chargeMul - 1) * 100)) + "%";
    // A charge multiplier below 1 is listed under the pikeman label.
    if (chargeMul < 1)
      txt = txt + "\n" + Trl.Get("tPikemanBonus") + ": -" + (Mathf.Round((1 - chargeMul) * 100)) + "%";
    if (pikemanMul > 1)
      txt = txt + "\n" + Trl.Get("tPikemanBonus") + ": +" + (Mathf.Round((pikemanMul - 1) * 100)) + "%";
    if (executeMul > 1)
      txt = txt + "\n" + Trl.Get("tExecuteBonus") + ": +" + (Mathf.Round((executeMul - 1) * 100)) + "%";
    if (electroifyMul > 1)
      txt = txt + "\n" + Trl.Get("tElectrifyBonus") + ": +" + (Mathf.Round((electroifyMul - 1) * 100)) + "%";
    dmg *= shieldMul;
    dmg *= heightMul;
    dmg *= chargeMul;
    dmg *= pikemanMul;
    dmg *= executeMul;
    dmg *= electroifyMul;
    float hpOld = target.HP;
    // Men lost follow the share of HP left. With max HP 100, max count 10, HP 100 and 35 damage:
    // hp is 65, count is ceil(6.5) = 7, and the text shows HP -35 and Men -3.
    float hp = Mathf.Max(0, target.HP - dmg);
    int countOld = target.count;
    int count = (int) Mathf.Ceil(hp / target.GetMaxHP() * target.GetMaxCount());
    txt = txt + "\n" + Trl.Get("tHP") + ": -" + (Mathf.Round(hpOld - hp));
    if (countOld - count > 0)
      txt = txt + "\n" + Trl.Get("tMen") + ": -" + (countOld - count);
    InfoWindow.Show(txt);
  }

  public float CalculateChargeMulFromPath()
  {
    float result;
    // A pikeman target gives 0.3, and terrain that blocks charges gives 1. Otherwise the chain is
    // start, path steps, then target. The final step into the target sets the direction, and
    // earlier steps going the same way add 0.8 for the first and 0.4 after that, stopping once 2.4
    // is reached.
    if (target.type == eUnitType.pikeman)
      result = 0.3f;
    else if (Map.blockCharge[(int) Map.Get(target.pos)] > 0)
      result = 1;
    else
    {
      Vector3[] charge = new Vector3[path.Length + 2];
      charge[path.Length + 1] = target.GetPos();
      charge[0] = selected.GetPos();
      int i = 0;
      for (; i < path.Length; i++)
      {
        charge[i + 1] = path[i];
      }

      float chargeMul = 1.0f;
      i = path.Length + 1;
      Vector3 dir = charge[i] - charge[i - 1];
      i = path.Length + 1;
      // Steps are compared from the end backwards and need not be next to each other. For example,
      // a straight path of two hexes followed by the target gives 1 + 0.8 + 0.4 = 2.2. Three
      // aligned steps give the highest value, 2.6.
      for (; i > 1 && chargeMul < 2.4f; i--)
      {
        if (dir == charge[i - 1] - charge[i - 2])
          chargeMul += chargeMul <= 1 ? 0.8f : 0.4f;
      }

      result = chargeMul;
    }

    return result;
  }

  public void ShowJoinArrow()
  {
    if (!target)
      return;
    // The attack arrow is reused for joining: it starts above the selected unit and points at the
    // target.
    arrowAttack.SetActive(true);
    arrowAttack.transform.position = selected.transform.position + Vector3.up;
    arrowAttack.transform.LookAt(target.transform.position);
    string txt = Trl.Get("tMergeUnits");
    InfoWindow.Show(txt);
  }

  public void HideArrows()
  {
    arrowsVisible = false;
    arrowAttack.SetActive(false);
    arrowHeal.SetActive(false);
    arrowMoveEnd.SetActive(false);
    foreach (GameObject arrow in arrowMove)
    {
      arrow.SetActive(false);
    }
  }

  public void CommandMove()
  {
    // Runs the preview path stored by ProcessHexMove.
    StartCoroutine(CommandMove(selected, path, false));
  }

  public IEnumerator CommandMove(Unit u, Vector3[] _path, bool remote)
  {
    // A local command runs only for the local player's unit, and in multiplayer only on the local
    // turn. Remote commands skip this check.
    if (!remote && u)
    {
      if (!Party.IsLocalPlayerParty(u) || (MultiplayerGame.instance && !MultiplayerMission.IsCurrentTurnOfLocalPlayer()))
        yield break;
    }

    if (u == selected)
    {
      HideArrows();
      ClearHexes();
      selectedHex = null;
    }

    if (u && _path != null)
    {
      // PrepareUndoMove waits on busy, so the undo button appears only after the move ends.
      busy = true;
      if (!remote)
        StartCoroutine(PrepareUndoMove());
      if (u == selected)
        hexSelect.SetActive(false);
      Unit uCmd = u;
      // The move command is sent before the animation and the finish after it, with the final cube
      // position and yaw. The other client can then put the unit exactly there.
      if (!remote && MultiplayerGame.instance)
        MultiplayerGame.instance.SendCommandMove(u, _path);
      yield return StartCoroutine(u.Move(_path));
      if (!remote && uCmd && MultiplayerGame.instance)
        MultiplayerGame.instance.SendFinishMove(uCmd, Map.World2Cube(uCmd.transform.position),
          uCmd.transform.eulerAngles.y);
      busy = false;
      // If the moved unit is still selected, every marker is rebuilt from its new hex.
      if (u == selected)
      {
        HideArrows();
        InfoWindow.Hide();
        UnitWindow.Show(u);
        hexSelect.SetActive(true);
        BuildHexes();
        BuildHexesMoveAttack();
        BuildHexesRange(u.GetPos());
        BuildHexesJoin();
      }
    }
  }

  public void OnRemoteCommandMove(Unit u, Vector3[] _path)
  {
    if (!u)
      return;
    // A pending finish is applied first, so any earlier remote unit is snapped into place before
    // the next one moves.
    StepDelayedRemoteFinish(true);
    StartCoroutine(CommandMove(u, _path, true));
    MultiplayerMission.OnRemoteCommandMove(u, _path);
  }

  public void OnRemoteFinishMove(Unit u, Vector3 pos, float dir)
  {
    if (!u)
      return;
    StepDelayedRemoteFinish(true);
    // The final position isn't applied at once. Teleporting happens on the next remote event, or
    // after 1.5 seconds, which gives the local move animation time to play.
    delayedRemoteFinishMoveUnit = u;
    delayedRemoteFinishMovePos = pos;
    delayedRemoteFinishMoveDir = dir;
    delayedRemoteFinishMoveTime = Time.unscaledTime;
  }

  public void StepDelayedRemoteFinish(bool immediate)
  {
    if (delayedRemoteFinishMoveUnit != null)
    {
      // Immediate mode applies every pending event now; otherwise only events older than 1.5
      // seconds of unscaled time. Dead units are skipped, but their entries are still cleared.
      if (immediate || Time.unscaledTime - delayedRemoteFinishMoveTime > 1.5f)
      {
        if (delayedRemoteFinishMoveUnit.IsAlive())
          delayedRemoteFinishMoveUnit.TeleportTo(delayedRemoteFinishMovePos, delayedRemoteFinishMoveDir);
        delayedRemoteFinishMoveUnit = null;
        delayedRemoteFinishMovePos = Vector3.zero;
        delayedRemoteFinishMoveDir = 0;
        delayedRemoteFinishMoveTime = 0;
      }
    }

    if (delayedRemoteFinishAttackUnit != null)
    {
      if (immediate || Time.unscaledTime - delayedRemoteFinishAttackTime > 1.5f)
      {
        if (delayedRemoteFinishAttackUnit.IsAlive())
          delayedRemoteFinishAttackUnit.FinishAttack();
        delayedRemoteFinishAttackUnit = null;
        delayedRemoteFinishAttackTime = 0;
      }
    }

    if (delayedRemoteFinishHealUnit != null)
    {
      if (immediate || Time.unscaledTime - delayedRemoteFinishHealTime > 1.5f)
      {
        if (delayedRemoteFinishHealUnit.IsAlive())
          delayedRemoteFinishHealUnit.FinishHealOther();
        delayedRemoteFinishHealUnit = null;
        delayedRemoteFinishHealTime = 0;
      }
    }
  }

  public IEnumerator CommandMoveAndAction(GameObject go, int action)
  {
    if (selected)
    {
      if (!Party.IsLocalPlayerParty(selected) || (MultiplayerGame.instance && !MultiplayerMission.IsCurrentTurnOfLocalPlayer()))
        yield break;
    }

    // Target is read from the marker's hex before the move. Action 0 attacks after the move, and
    // any other value heals.
    target = UnitManager.GetUnitAt(Map.World2Cube(go.transform.position));
    HideArrows();
    ClearHexes();
    if (selected && path != null)
    {
      busy = true;
      hexSelect.SetActive(false);
      Unit uCmd = selected;
      if (MultiplayerGame.instance)
        MultiplayerGame.instance.SendCommandMove(selected, path);
      yield return StartCoroutine(selected.Move(path));
      if (uCmd && MultiplayerGame.instance)
        MultiplayerGame.instance.SendFinishMove(uCmd, Map.World2Cube(uCmd.transform.position),
          uCmd.transform.eulerAngles.y);
      busy = false;
      HideArrows();
      if (selected)
      {
        InfoWindow.Hide();
        UnitWindow.Show(selected);
        hexSelect.SetActive(true);
      }

      if (action == 0)
        CommandAttack();
      else
        CommandHeal();
    }
  }

  public static void ClearHexAttackNearUnit(Unit unit)
  {
    if (instance.hexesAM == null)
      return;
    foreach (GameObject go in instance.hexesAM)
    {
      // Hides only the first attack marker within a squared distance of 5 (about 2.2 world units)
      // of the unit.
      if ((unit.transform.position - go.transform.position).sqrMagnitude < 5)
      {
        go.SetActive(false);
        break;
      }
    }
  }

  public static void ClearUndoMove()
  {
    instance.undoMoveButton.SetActive(false);
  }

  public IEnumerator PrepareUndoMove()
  {
    // The tutorial never offers undo. The undo state is recorded before the move starts. The
    // button appears when busy clears, unless DisableNextUndo was called, which hides it this one
    // time.
    if (Tutorial.tutorial)
      yield break;
    selected.PrepareUndoMove();
    while (busy)
      yield return null;
    if (disableNextUndo)
      disableNextUndo = false;
    else
      undoMoveButton.SetActive(true);
  }

  public void UndoMove()
  {
    if (!selected)
      return;
    // Undo goes back to the position, facing and move range the unit stored in PrepareUndoMove.
    UndoMove(selected, selected.GetUndoPos(), selected.GetUndoDir(), selected.GetUndoMoveRange(), false);
  }

  public void UndoMove(Unit u, Vector3 uPos, float uDir, int uRange, bool remote)
  {
    // Only a local undo hides the button and sends the command. A remote undo just replays it on
    // the unit.
    if (!remote)
      undoMoveButton.SetActive(false);
    if (u == selected)
    {
      InfoWindow.Hide();
      HideArrows();
      ClearHexes();
    }

    if (u)
    {
      if (!remote && MultiplayerGame.instance)
        MultiplayerGame.instance.SendCommandUndoMove(u, uPos, uDir, uRange);
      u.UndoMove(uPos, uDir, uRange);
      if (u == selected)
      {
        BuildHexes();
        UnitWindow.Show(u);
        BuildHexesMoveAttack();
        BuildHexesRange(u.GetPos());
      }
    }
  }

  public void OnRemoteCommandUndoMove(Unit u, Vector3 uPos, float uDir, int uRange)
  {
    if (!u)
      return;
    StepDelayedRemoteFinish(true);
    UndoMove(u, uPos, uDir, uRange, true);
    MultiplayerMission.OnRemoteCommandUndoMove(u, uPos);
  }

  public void CommandAttack()
  {
    // The attack runs as a coroutine, and the aim is dropped at once.
    undoMoveButton.SetActive(false);
    HideArrows();
    ClearHexes();
    InfoWindow.Hide();
    if (selected && target)
      StartCoroutine(Fight(selected, target, false));
    target = null;
  }

  public IEnumerator Fight(Unit attacker, Unit defender, bool remote)
  {
    if (!remote && MultiplayerGame.instance)
      MultiplayerGame.instance.SendCommandAttack(attacker, defender);
    busy = true;
    // A multi-target unit hits every unit in range from its current hex, and defender only sets
    // the wait time.
    if (attacker.multiattack)
    {
      Unit[] targets = UnitManager.GetUnitsInRange(attacker.GetPos(), attacker.attackRangeMin,
        attacker.attackRange, attacker.party, !attacker.mortar, true, attacker);
      StartCoroutine(attacker.Attack(targets, remote));
    }
    else
    {
      StartCoroutine(attacker.Attack(defender, remote));
    }

    if (attacker == selected)
      hexSelect.SetActive(false);
    // The attack coroutine isn't awaited. Busy is held for the unit's attack time, and the finish
    // event is sent after that wait.
    yield return new WaitForSeconds(attacker.GetAttackTime(defender));
    busy = false;
    if (!remote && MultiplayerGame.instance)
      MultiplayerGame.instance.SendFinishAttack(attacker);
    if (selected)
    {
      // If the selected unit took part, its window and markers are refreshed, or the selection is
      // cleared if it died. A local fight then re-clicks the selected unit, rebuilding its markers
      // once more.
      if (attacker == selected || defender == selected)
      {
        UnitWindow.Show(selected);
        if (!selected.IsAlive())
        {
          CommandUnselect();
          yield break;
        }

        hexSelect.SetActive(true);
        if (attacker == selected)
          HideArrows();
        BuildHexes();
        if (defender == selected)
        {
          BuildHexesMoveAttack();
          BuildHexesRange(selected.GetPos());
        }

        BuildHexesJoin();
      }

      if (!remote)
        ProcessClickUnit(selected);
    }
  }

  public void OnRemoteCommandAttack(Unit attacker, Unit defender)
  {
    if (!attacker || !defender)
      return;
    StepDelayedRemoteFinish(true);
    StartCoroutine(Fight(attacker, defender, true));
    MultiplayerMission.OnRemoteCommandAttack(attacker, defender);
  }

  public void OnRemoteFinishAttack(Unit u)
  {
    if (!u)
      return;
    StepDelayedRemoteFinish(true);
    delayedRemoteFinishAttackUnit = u;
    delayedRemoteFinishAttackTime = Time.unscaledTime;
  }

  public IEnumerator Heal(Unit attacker, Unit defender, bool remote)
  {
    if (!remote && MultiplayerGame.instance)
      MultiplayerGame.instance.SendCommandHeal(attacker, defender);
    busy = true;
    StartCoroutine(attacker.HealOther(defender, remote));
    if (attacker == selected)
      hexSelect.SetActive(false);
    // A unit healing itself with a stance skips the one-second wait. Every other heal holds busy
    // for one second.
    if (attacker == defender && attacker.HasStance())
    {
    }
    else
    {
      yield return new WaitForSeconds(1);
    }

    busy = false;
    if (!remote && MultiplayerGame.instance)
      MultiplayerGame.instance.SendFinishHeal(attacker);
    // Refresh as in Fight, without the final re-click.
    if (attacker == selected || defender == selected)
    {
      UnitWindow.Show(selected);
      if (!selected.IsAlive())
      {
        CommandUnselect();
        yield break;
      }

      hexSelect.SetActive(true);
      if (attacker == selected)
        HideArrows();
      BuildHexes();
      if (defender == selected)
      {
        BuildHexesMoveAttack();
        BuildHexesRange(selected.GetPos());
      }

      BuildHexesJoin();
    }
  }

  public void OnRemoteCommandHeal(Unit attacker, Unit defender)
  {
    if (!attacker || !defender)
      return;
    StepDelayedRemoteFinish(true);
    StartCoroutine(Heal(attacker, defender, true));
    MultiplayerMission.OnRemoteCommandHeal(attacker, defender);
  }

  public void OnRemoteFinishHeal(Unit u)
  {
    if (!u)
      return;
    StepDelayedRemoteFinish(true);
    delayedRemoteFinishHealUnit = u;
    delayedRemoteFinishHealTime = Time.unscaledTime;
  }

  public static void Unselect()
  {
    instance.CommandUnselect();
  }

  public void CommandUnselect()
  {
    // The ring is detached from the unit as well as hidden, so it outlives the unit it was on.
    HideArrows();
    ClearHexes();
    undoMoveButton.SetActive(false);
    if (hexSelect)
    {
      hexSelect.SetActive(false);
      hexSelect.transform.parent = null;
    }

    selected = null;
    target = null;
    InfoWindow.Hide();
    UnitWindow.Hide();
  }

  public void CenterOnSelected()
  {
    if (selected)
      CameraMove.LookAt(selected.transform.position);
  }

  public static void OnDestroyingUnit(Unit u)
  {
    if (instance && u == selected)
      Unselect();
    // The ring is detached before its unit is destroyed, so it isn't destroyed along with its
    // parent.
    if (instance && instance.hexSelect && instance.hexSelect.transform.parent == u.gameObject.transform)
      instance.hexSelect.transform.parent = null;
  }

  public void TurnSelected(int dir)
  {
    // Wraps dir into 0 to 5: -1 becomes 5 and 8 becomes 2. The unit turns toward a point five
    // facing offsets away from it.
    if (dir < 0)
      dir += 6;
    dir %= 6;
    Vector3[] facings = new Vector3[] {
      new Vector3(1, 0, 0),
      new Vector3(1, 0, -2),
      new Vector3(-1, 0, -2),
      new Vector3(-1, 0, 0),
      new Vector3(-1, 0, 2),
      new Vector3(1, 0, 2)
    };
    if (!selected)
      return;
    selected.TurnTo(selected.transform.position + facings[dir] * 5);
  }

  public IEnumerator WaitFinishTurn()
  {
    // Ending the turn waits until every missile has landed.
    while (Missile.HaveActiveMissiles())
      yield return null;
  }

  public IEnumerator AITurn()
  {
    CameraMove.SavePos();
    undoMoveButton.SetActive(false);
    ingameUI.SetActive(false);
    enemyTurnText.gameObject.SetActive(true);
    enemyTurnText.text = string.Empty;
    bool aitured = false;
    // Each AI party acts in turn: rage, friend, enemy, then unprovoked and aggressive creatures.
    // For each, the mission is told whose turn it is, and every unit acts in sequence with a
    // counter on screen. Missiles are waited out after each party.
    Mission.SetTurnOfAIParty(eParty.rage);
    Unit[] arr = UnitManager.GetUnits(eParty.rage, false, true);
    int i = 1;
    if (arr != null && arr.Length > 0)
    {
      foreach (Unit u in arr)
      {
        enemyTurnText.text = Trl.Get("tRageTurn") + "\n" + i + " / " + arr.Length;
        i++;
        yield return StartCoroutine(UnitTurn(u));
        TurnToBiggestThread(u);
        aitured = true;
      }

      yield return StartCoroutine(WaitFinishTurn());
    }

    Mission.SetTurnOfAIParty(eParty.friend);
    arr = UnitManager.GetUnits(eParty.friend, false, true);
    if (arr != null && arr.Length > 0)
    {
      for (i = 0; i < arr.Length; i++)
      {
        Unit u = arr[i];
        enemyTurnText.text = Trl.Get("tFriendTurn") + "\n" + (i + 1) + " / " + arr.Length;
        yield return StartCoroutine(UnitTurn(u));
        TurnToBiggestThread(u);
        // After each friend unit, the nearest visible later unit is moved into the next slot.
        // Index -1, or one already next, leaves the order unchanged. Rage units are not reordered.
        int newIndex = FindNearerst(arr, i);
        if (newIndex > i + 1)
        {
          u = arr[newIndex];
          arr[newIndex] = arr[i + 1];
          arr[i + 1] = u;
        }

        aitured = true;
      }

      yield return StartCoroutine(WaitFinishTurn());
    }

    // Visibility is recomputed after friendly units act and before enemies choose targets.
    UnitManager.UpdateVisibility();
    Mission.SetTurnOfAIParty(eParty.enemy);
    arr = UnitManager.GetUnits(eParty.enemy, false, true);
    if (arr != null && arr.Length > 0)
    {
      for (i = 0; i < arr.Length; i++)
      {
        var u = arr[i];
        enemyTurnText.text = Trl.Get("tEnemyTurn") + "\n" + (i + 1) + " / " + arr.Length;
        yield return StartCoroutine(UnitTurn(u));
        TurnToBiggestThread(u);
        int newIndex = FindNearerst(arr, i);
        if (newIndex > i + 1)
        {
          u = arr[newIndex];
          arr[newIndex] = arr[i + 1];
          arr[i + 1] = u;
        }

        aitured = true;
      }

      yield return StartCoroutine(WaitFinishTurn());
    }

    Mission.SetTurnOfAIParty(eParty.creatureUnprovoked);
    arr = UnitManager.GetUnits(eParty.creatureUnprovoked, false, true);
    if (arr != null && arr.Length > 0)
    {
      for (i = 0; i < arr.Length; i++)
      {
        var u = arr[i];
        enemyTurnText.text = Trl.Get("tCreatureTurn") + "\n" + (i + 1) + " / " + arr.Length;
        yield return StartCoroutine(UnitTurn(u));
        int newIndex = FindNearerst(arr, i);
        if (newIndex > i + 1)
        {
          u = arr[newIndex];
          arr[newIndex] = arr[i + 1];
          arr[i + 1] = u;
        }

        aitured = true;
      }

      yield return StartCoroutine(WaitFinishTurn());
    }

    Mission.SetTurnOfAIParty(eParty.creatureAggressive);
    arr = UnitManager.GetUnits(eParty.creatureAggressive, false, true);
    if (arr != null && arr.Length > 0)
    {
      for (i = 0; i < arr.Length; i++)
      {
        var u = arr[i];
        enemyTurnText.text = Trl.Get("tCreatureTurn") + "\n" + (i + 1) + " / " + arr.Length;
        yield return StartCoroutine(UnitTurn(u));
        int newIndex = FindNearerst(arr, i);
        if (newIndex > i + 1)
        {
          u = arr[newIndex];
          arr[newIndex] = arr[i + 1];
          arr[i + 1] = u;
        }

        aitured = true;
      }

      yield return StartCoroutine(WaitFinishTurn());
    }

    enemyTurnText.gameObject.SetActive(false);
    // Waits one second if any AI unit acted, then moves the camera back to where it was.
    if (aitured)
    {
      yield return new WaitForSeconds(1);
    }

    CameraMove.RestorePos();
  }

  public virtual int FindNearerst(Unit[] u, int index)
  {
    // Returns -1 for the last unit. Otherwise it scans only later, visible units within a squared
    // distance of 10000, and a tie keeps the earlier index.
    if (index < 0 || index >= u.Length - 1)
      return -1;
    else
    {
      int nearestIndex = -1;
      int nearestSqrDistance = 10000;
      for (int k = index + 1; k < u.Length; k++)
      {
        if (!u[k].IsVisible())
          continue;
        float sqrDistance = (u[index].transform.position - u[k].transform.position).sqrMagnitude;
        if (sqrDistance < nearestSqrDistance)
        {
          nearestSqrDistance = (int) sqrDistance;
          nearestIndex = k;
        }
      }

      return nearestIndex;
    }
  }

  public IEnumerator CivilTurn(Unit u)
  {
    // A civil unit stays put unless its nearest threat is within its view range.
    Unit closestEnemy = UnitManager.FindNearestUnitForCivil(u.GetPos(), u.party);
    if (!closestEnemy)
      yield break;
    if (Map.Distance(closestEnemy.GetPos(), u.GetPos()) > u.viewRange)
      yield break;
    bool lookAt = u.IsVisible();
    Vector3[] moveHexes = Map.HexesToMove(u.GetPos(), u.type, u.MoveRange(), u.party, u);
    Vector3[] aPos;
    int i;
    if (moveHexes != null)
    {
      aPos = new Vector3[moveHexes.Length + 1];
      for (i = 0; i < moveHexes.Length; i++)
        aPos[i + 1] = moveHexes[i];
    }
    else
    {
      aPos = new Vector3[1];
    }

    aPos[0] = u.GetPos();
    Vector3 bestPos = aPos[0];
    float maxEnemyDistance = -1;
    // The current hex comes first and counts even though the unit occupies it. A free reachable
    // hex replaces it only if it is strictly further from the threat, so ties keep the earlier
    // hex.
    for (i = 0; i < aPos.Length; i++)
    {
      if (IsFree(aPos[i]) || i == 0)
      {
        Vector3 pos = aPos[i];
        int enemyDistance = Map.Distance(pos, closestEnemy.GetPos());
        if (enemyDistance > maxEnemyDistance)
        {
          bestPos = pos;
          maxEnemyDistance = enemyDistance;
        }
      }
    }

    if (bestPos != u.GetPos())
    {
      Vector3[] path = Map.GetPath(u.GetPos(), bestPos, u.type, u.party, u);
      if (!CheckUnitPath(u, path))
        yield break;
      if (lookAt)
        CameraMove.LookAt(u.transform.position * 0.3f + 0.7f * Map.Cube2World(bestPos));
      yield return StartCoroutine(u.Move(path));
    }
  }

  public IEnumerator HealerTurn(Unit u)
  {
    bool lookAt = u.IsVisible();
    Vector3[] moveHexes = Map.HexesToMove(u.GetPos(), u.type, u.MoveRange(), u.party, u);
    Vector3[] aPos;
    int i;
    if (moveHexes != null)
    {
      aPos = new Vector3[moveHexes.Length + 1];
      for (i = 0; i < moveHexes.Length; i++)
        aPos[i + 1] = moveHexes[i];
    }
    else
    {
      aPos = new Vector3[1];
    }

    aPos[0] = u.GetPos();
    Vector3 targetPos = aPos[0];
    Unit bestTarget = null;
    Vector3 pos = aPos[0];
    Unit[] units2;
    // The healer is placed at each candidate hex in turn for the query. The first hex from which
    // any unit can be healed wins, and the first unit listed there is healed.
    for (i = 0; i < aPos.Length; i++)
    {
      if (IsFree(aPos[i]) || i == 0)
      {
        pos = aPos[i];
        u.SetPos(aPos[i]);
        units2 = UnitManager.GetUnitsForHealing(pos, u.attackRange, u);
        if (units2 != null && units2.Length > 0)
        {
          bestTarget = units2[0];
          targetPos = pos;
          break;
        }
      }
    }

    u.SetPos(aPos[0]);
    if (bestTarget)
    {
      if (targetPos != u.GetPos())
      {
        Vector3[] path = Map.GetPath(u.GetPos(), targetPos, u.type, u.party, u);
        if (!CheckUnitPath(u, path))
          yield break;
        if (lookAt)
          CameraMove.LookAt(u.transform.position * 0.3f + 0.7f * Map.Cube2World(targetPos));
        yield return StartCoroutine(u.Move(path));
      }

      if (lookAt)
        CameraMove.LookAt((u.transform.position + bestTarget.transform.position) / 2);
      yield return StartCoroutine(u.HealOther(bestTarget, false));
    }
    else if (u.AIsetting == eAIType.lane)
    {
      Vector3 movePos = WaypointManager.FindBestMovePos(u);
      Vector3[] path = Map.GetPath(u.GetPos(), movePos, u.type, u.party, u);
      if (!CheckUnitPath(u, path))
        yield break;
      if (lookAt)
        CameraMove.LookAt(u.transform.position * 0.5f + 0.5f * Map.Cube2World(path[Mathf.Min(2, path.Length - 1)]));
      yield return StartCoroutine(u.Move(path));
    }
    else
    {
      // Otherwise it walks toward the first unit needing healing within 22 hexes. Failing that, it
      // walks toward the nearest unit, trying FindNearestUnit with false and then with true.
      units2 = UnitManager.GetUnitsForHealing(u.GetPos(), 22, u);
      if (units2 != null)
        bestTarget = units2[0];
      else
        bestTarget = UnitManager.FindNearestUnit(u.GetPos(), u.type, u.party, false, u.IsFlying());
      if (!bestTarget)
        bestTarget = UnitManager.FindNearestUnit(u.GetPos(), u.type, u.party, true, u.IsFlying());
      if (bestTarget)
      {
        Vector3[] path = Map.GetPath(u.GetPos(), bestTarget.GetPos(), u.type, u.party, u);
        if (!CheckUnitPath(u, path))
          yield break;
        if (lookAt && path != null && path.Length > 0)
          CameraMove.LookAt(
            u.transform.position * 0.5f + 0.5f * Map.Cube2World(path[Mathf.Min(2, path.Length - 1)]));
        yield return StartCoroutine(u.Move(path));
      }
    }
  }

  private void MoveFurthestTargetToFront(Unit attacker, Unit[] defenders)
  {
    // Swaps the furthest target into slot 0, because FightAI times the attack by the first target.
    if (defenders == null || defenders.Length <= 1)
      return;
    int index = -1;
    int furthestDistance = -1;
    for (int i = 0; i < defenders.Length; i++)
    {
      float sqrDistance = (defenders[i].transform.position - attacker.transform.position).sqrMagnitude;
      if (sqrDistance > furthestDistance)
      {
        index = i;
        furthestDistance = (int) sqrDistance;
      }
    }

    var t = defenders[0];
    defenders[0] = defenders[index];
    defenders[index] = t;
  }

  public IEnumerator UnitTurn(Unit u)
  {
    // Inactive units and units set to pass do nothing. Civil units only flee.
    if (u && u.gameObject.activeSelf)
    {
      if (u.CanDoSomething() && u.AIsetting != eAIType.PassTurn)
      {
        if (u.AIsetting == eAIType.civil)
        {
          yield return StartCoroutine(CivilTurn(u));
          yield break;
        }

        bool lookAt = u.IsVisible();
        // Runners first walk toward their waypoint. Then they evaluate attacks from the new hex.
        if (u.AIsetting == eAIType.runner || u.AIsetting == eAIType.runnerHoldPosition)
        {
          Vector3 pos = WaypointManager.FindBestMovePos(u);
          path = Map.GetPath(u.GetPos(), pos, u.type, u.party, u);
          if (CheckUnitPath(u, path))
          {
            if (lookAt)
              CameraMove.LookAt(
                u.transform.position * 0.5f + 0.5f * Map.Cube2World(path[Mathf.Min(2, path.Length - 1)]));
            yield return StartCoroutine(u.Move(path));
          }
        }

        // A move range of -1 makes CheckUnitPath fail, so these units never move this turn.
        if (u.AIsetting == eAIType.neverMove || u.AIsetting == eAIType.runnerHoldPosition ||
            u.AIsetting == eAIType.neverMoveIgnoreHeroes)
          u.moveRange = -1;
        // A negative attack or a transfer-health scroll makes the unit a healer. An attack of 0
        // makes it act as a civil unit.
        if (u.attack < 0 || u.attackScroll == eScroll.transferHealth)
        {
          yield return StartCoroutine(HealerTurn(u));
          yield break;
        }
        else if (u.attack == 0)
        {
          yield return StartCoroutine(CivilTurn(u));
          yield break;
        }
        else if (!u.CanMoveAndAttack() || u.attackRange > 4 || u.AIsetting == eAIType.LineOfSightRunner)
        {
          var enemies = UnitManager.GetUnitsInRange(u.GetPos(), u.attackRangeMin, u.attackRange, u.party,
            !u.mortar, true, u);
          if (enemies != null)
          {
            if (u.IsMultiattack())
            {
              MoveFurthestTargetToFront(u, enemies);
              if (lookAt)
                CameraMove.LookAt((u.transform.position + enemies[0].transform.position) / 2);
              yield return StartCoroutine(FightAI(u, enemies));
              yield break;
            }
            else
            {
              var target = FindBestTarget(u, enemies);
              if (target)
              {
                if (lookAt)
                  CameraMove.LookAt((u.transform.position + target.transform.position) / 2);
                yield return StartCoroutine(FightAI(u, target));
                yield break;
              }
            }
          }
        }

        Vector3[] posArr = Map.HexesToMove(u.GetPos(), u.type, u.MoveRange(), u.party, u);
        Vector3[] aPos;
        if (posArr != null)
        {
          aPos = new Vector3[posArr.Length + 1];
          for (int i = 0; i < posArr.Length; i++)
            aPos[i + 1] = posArr[i];
        }
        else
        {
          aPos = new Vector3[1];
        }

        aPos[0] = u.GetPos();
        Vector3 targetPos = aPos[0];
        Unit bestTarget = null;
        float minHealth = -1;
        Unit[] pair = new Unit[2];
        Unit[] enemies2;
        // For each free candidate hex, targets are found with the unit placed there.
        // FindBestTarget is called with the unit back on its start hex, so its view-range test
        // measures from there.
        for (int i = 0; i < aPos.Length; i++)
        {
          if (IsFree(aPos[i]) || i == 0)
          {
            Vector3 pos = aPos[i];
            u.SetPos(aPos[i]);
            enemies2 = UnitManager.GetUnitsInRange(pos, u.attackRangeMin, u.attackRange, u.party,
              !u.mortar, true, u);
            if (enemies2 != null && enemies2.Length > 0)
            {
              u.SetPos(aPos[0]);
              var bestEnemyForThisPos = FindBestTarget(u, enemies2);
              u.SetPos(aPos[i]);
              if (!bestEnemyForThisPos)
                continue;
              float damage = bestEnemyForThisPos.GetTakenDamage(u.GetUnitDamage(bestEnemyForThisPos), u);
              // Standard AI keeps the hex whose best target takes the most damage, and a later hex
              // must beat it strictly. Other AI compares the earlier choice with this hex's choice
              // through FindBestTarget, and switches hex whenever the winner differs from the
              // earlier choice.
              if (u.AIsetting == eAIType.standard)
              {
                if (damage > minHealth)
                {
                  bestTarget = bestEnemyForThisPos;
                  targetPos = pos;
                  minHealth = damage;
                }
              }
              else
              {
                pair[0] = bestTarget;
                pair[1] = bestEnemyForThisPos;
                if (pair[0] && pair[1])
                  bestEnemyForThisPos = FindBestTarget(u, pair);
                if ((!bestTarget && bestEnemyForThisPos) ||
                    (bestTarget && bestTarget != bestEnemyForThisPos))
                {
                  bestTarget = bestEnemyForThisPos;
                  targetPos = pos;
                  minHealth = bestEnemyForThisPos.GetTakenDamage(u.GetUnitDamage(bestEnemyForThisPos), u);
                }
              }
            }
          }
        }

        u.SetPos(aPos[0]);
        // A chosen target within view range is attacked, after moving to the chosen hex if needed.
        // A multi-target unit re-queries its targets from where it ends up.
        if (bestTarget && Map.Distance(bestTarget.GetPos(), u.GetPos()) <= u.viewRange &&
            u.AIsetting != eAIType.LineOfSightRunner)
        {
          if (targetPos != u.GetPos())
          {
            Vector3[] path = Map.GetPath(u.GetPos(), targetPos, u.type, u.party, u);
            if (!CheckUnitPath(u, path))
              yield break;
            if (lookAt)
              CameraMove.LookAt(u.transform.position * 0.3f + 0.7f * Map.Cube2World(targetPos));
            yield return StartCoroutine(u.Move(path));
          }

          if (lookAt)
            CameraMove.LookAt((u.transform.position + bestTarget.transform.position) / 2);
          if (u.IsMultiattack())
          {
            enemies2 = UnitManager.GetUnitsInRange(u.GetPos(), u.attackRangeMin, u.attackRange, u.party,
              !u.mortar, true, u);
            MoveFurthestTargetToFront(u, enemies2);
            yield return StartCoroutine(FightAI(u, enemies2));
            yield break;
          }
          else
          {
            yield return StartCoroutine(FightAI(u, bestTarget));
            yield break;
          }
        }
        else
        {
          // With nothing to attack, the unit walks toward the nearest unit in view range. Under
          // chaseFirstUnitId it chases the unit with ID 1 if it exists. Lane and line-of-sight
          // units follow waypoints instead.
          bestTarget = UnitManager.FindNearestUnit(u.GetPos(), u.type, u.party, true, u.IsFlying());
          if (u.AIsetting == eAIType.chaseFirstUnitId)
          {
            Unit u2 = UnitManager.GetUnitByID(1);
            if (u2)
              bestTarget = u2;
          }

          if (bestTarget && Map.Distance(bestTarget.GetPos(), u.GetPos()) <= u.viewRange &&
              u.AIsetting != eAIType.LineOfSightRunner)
          {
            Vector3[] path = Map.GetPath(u.GetPos(), bestTarget.GetPos(), u.type, u.party, u);
            if (!CheckUnitPath(u, path))
              yield break;
            if (lookAt && path.Length != 0)
              CameraMove.LookAt(
                u.transform.position * 0.5f + 0.5f * Map.Cube2World(path[Mathf.Min(2, path.Length - 1)]));
            yield return StartCoroutine(u.Move(path));
            yield break;
          }
          else if (u.AIsetting == eAIType.lane || u.AIsetting == eAIType.LineOfSightRunner)
          {
            Vector3 pos = WaypointManager.FindBestMovePos(u);
            Vector3[] path = Map.GetPath(u.GetPos(), pos, u.type, u.party, u);
            if (!CheckUnitPath(u, path))
              yield break;
            if (lookAt)
              CameraMove.LookAt(
                u.transform.position * 0.5f + 0.5f * Map.Cube2World(path[Mathf.Min(2, path.Length - 1)]));
            yield return StartCoroutine(u.Move(path));
            yield break;
          }
        }
      }
    }
  }

  private bool CheckUnitPath(Unit u, Vector3[] path)
  {
    // Fails for a missing or empty path, or a move range of zero or less.
    return path != null && (u != null) && path.Length > 0 && u.moveRange > 0;
  }

  public virtual void TurnToBiggestThread(Unit u)
  {
  }

  public IEnumerator FightAI(Unit attacker, Unit defender)
  {
    // The attack coroutine isn't awaited. The wait matches the unit's attack time for this target.
    StartCoroutine(attacker.Attack(defender, false));
    yield return new WaitForSeconds(attacker.GetAttackTime(defender));
  }

  public IEnumerator FightAI(Unit attacker, Unit[] defenders)
  {
    if (defenders != null && !(defenders.Length == 0))
    {
      // Adds 0.011 seconds per target to the first target's attack time. For example, four targets
      // add 0.044 s.
      MoveFurthestTargetToFront(attacker, defenders);
      StartCoroutine(attacker.Attack(defenders, false));
      yield return new WaitForSeconds(attacker.GetAttackTime(defenders[0]) + defenders.Length * 0.011f);
    }
  }

  public Unit FindBestTarget(Unit u, Unit[] targets)
  {
    Unit bestTarget = null;
    // Starts at 0, so in the damage-based branches a target dealing no damage is never chosen.
    // Every branch skips targets beyond the unit's view range.
    float bestValue = 0;
    eAIType ai = u.AIsetting;
    if (ai == eAIType.chaseFirstUnitId)
    {
      for (int i = 0; i < targets.Length; i++)
      {
        if (Map.Distance(targets[i].GetPos(), u.GetPos()) > u.viewRange)
          continue;
        // A target with mission ID 1 is chosen at once when reached, ending the scan. Before that,
        // targets are ranked by damage.
        if (targets[i].missionID == 1)
        {
          bestTarget = targets[i];
          break;
        }

        float dmg = targets[i].GetTakenDamage(u.GetUnitDamage(targets[i]), u);
        if (dmg > bestValue)
        {
          bestValue = dmg;
          bestTarget = targets[i];
        }
      }
    }
    else if (ai == eAIType.SpreadScroll)
    {
      bool lastScrollUnit = false;
      for (int i = 0; i < targets.Length; i++)
      {
        if (Map.Distance(targets[i].GetPos(), u.GetPos()) > u.viewRange)
          continue;
        bool scroll = targets[i].HasScroll(u.attackScroll);
        float dmg = targets[i].GetTakenDamage(u.GetUnitDamage(targets[i]), u);
        // The first target in range is taken, and a magic-immune pick gives way to any non-immune
        // one. A target already holding this unit's scroll can't replace one without it, while a
        // non-immune target without it replaces one that has it. Otherwise higher damage wins.
        if (!bestTarget || (bestTarget.immuneToMagic && !targets[i].immuneToMagic))
        {
          bestValue = dmg;
          bestTarget = targets[i];
          lastScrollUnit = scroll;
        }
        else
        {
          if (!lastScrollUnit && scroll)
            continue;
          if (lastScrollUnit && !scroll && !targets[i].immuneToMagic)
          {
            bestValue = dmg;
            bestTarget = targets[i];
            lastScrollUnit = scroll;
          }
          else if (dmg > bestValue)
          {
            bestValue = dmg;
            bestTarget = targets[i];
            lastScrollUnit = scroll;
          }
        }
      }
    }
    else if (ai == eAIType.ignoreHeroes || ai == eAIType.neverMoveIgnoreHeroes)
    {
      for (int i = 0; i < targets.Length; i++)
      {
        if (Map.Distance(targets[i].GetPos(), u.GetPos()) > u.viewRange)
          continue;
        float dmg = targets[i].GetTakenDamage(u.GetUnitDamage(targets[i]), u);
        if (!bestTarget)
        {
          bestValue = dmg;
          bestTarget = targets[i];
        }
        else
        {
          // Heroes are picked only when no non-hero in range has come up. A non-hero then replaces
          // a hero pick, and heroes compete with each other by damage.
          if (bestTarget.hero)
          {
            if (targets[i].hero)
            {
              if (dmg > bestValue)
              {
                bestValue = dmg;
                bestTarget = targets[i];
              }
            }
            else
            {
              bestValue = dmg;
              bestTarget = targets[i];
            }
          }
          else
          {
            if (targets[i].hero)
              continue;
            if (dmg > bestValue)
            {
              bestValue = dmg;
              bestTarget = targets[i];
            }
          }
        }
      }
    }
    else
    {
      for (int i = 0; i < targets.Length; i++)
      {
        if (Map.Distance(targets[i].GetPos(), u.GetPos()) > u.viewRange)
          continue;
        float dmg = targets[i].GetTakenDamage(u.GetUnitDamage(targets[i]), u);
        if (dmg > bestValue)
        {
          bestValue = dmg;
          bestTarget = targets[i];
        }
      }
    }

    // A unit with the taunt scroll always goes for the unit with ID 2 when it is in the list,
    // whatever its range or damage.
    Scroll s = u.GetScroll(eScroll.taunt);
    if (s)
    {
      Unit playerHero = UnitManager.GetUnitByID(2);
      if (playerHero)
      {
        foreach (Unit t in targets)
        {
          if (playerHero == t)
            return t;
        }
      }
    }

    return bestTarget;
  }

  public virtual void CenterOnNext()
  {
    Unit[] u = UnitManager.GetActiveUnits(Party.GetLocalPlayerParty());
    if (u == null)
      return;
    Unit newCurrent = null;
    // Cycles through the local player's active units: the one after current, wrapping to the
    // first. If current is dead, missing or not in the list, it starts at the first. The camera
    // then looks at it.
    if (!current || !current.IsAlive())
      current = u[0];
    else
    {
      for (int i = 0; i < u.Length; i++)
      {
        if (u[i] == current)
        {
          if (i == u.Length - 1)
            newCurrent = u[0];
          else
            newCurrent = u[i + 1];
          break;
        }
      }
    }

    if (newCurrent)
      current = newCurrent;
    else
      current = u[0];
    if (current)
    {
      CameraMove.LookAt(current.transform.position);
    }
  }

  public virtual void SwapSides()
  {
    CommandUnselect();
    // Both lists are taken before any party changes, so no unit is switched twice.
    Unit[] playerUnits = UnitManager.GetUnits(Party.GetLocalPlayerParty());
    Unit[] friendUnits = UnitManager.GetUnits(Party.GetEnemyOfLocalPlayerParty());
    foreach (Unit u in playerUnits)
    {
      u.SetParty(Party.GetEnemyOfLocalPlayerParty());
    }

    foreach (Unit u in friendUnits)
    {
      u.SetParty(Party.GetLocalPlayerParty());
    }
  }

  public static void DisableNextUndo()
  {
    instance.disableNextUndo = true;
  }

  public void Main()
  {
  }
}
