/*
 * Shows the player's scrolls as a grid of clickable icons in a popup window, with one shared
 * instance exposed through static helpers. Awake records whether the current level is the base and
 * hides the window. OpenWindow then rebuilds the icons through CreateButtons. CreateButtons merges
 * hero and mission scrolls, sorts them by priority and lays out copies of the icon prefab, keeping
 * the buttons and ids arrays in parallel so HideIconsExcpet and ShowIcons can toggle them. Update
 * keeps the open button in step with hero selection and closes the window when it stops applying.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UI_ScrollsWindow : MonoBehaviour
{
    public GameObject button;
    public GameObject buttonClose;
    public GameObject window;
    public GameObject text;
    public GameObject iconPrefab;
    private GameObject[] buttons;
    private eScroll[] ids;

    [NonSerialized] public static UI_ScrollsWindow instance;
    private int scrollsNum;
    private bool inBase;

    public virtual void Awake()
    {
        inBase = LoadingLevel.IsCurrentLoadedLevelBase();
        instance = this;
        iconPrefab.SetActive(false);
        window.SetActive(false);
        // The open button starts visible only in the base; outside it, Update decides visibility
        // every frame.
        button.SetActive(inBase);
        buttonClose.SetActive(false);
    }

    public static bool IsVisible()
    {
        return instance ? instance.window.activeSelf : false;
    }

    public static void CloseNow()
    {
        if (instance)
            instance.CloseWindow();
    }

    public virtual void OpenWindow()
    {
        // In a multiplayer game, reaching the scroll limit or being in a hidden start turn shows a
        // message instead of opening the window.
        if (MultiplayerGame.instance && MultiplayerMission.IsUsingScrollsCountLimit() &&
            MultiplayerMission.IsReachedScrollsCountLimit())
            UI_Multiplayer.MessageInfo(
                Trl.GetFormat("tNetScrollsPotionsReachedLimitFormat",
                    MultiplayerMission.GetScrollsCountLimit().ToString()), 5f, true);
        else if (MultiplayerGame.instance && MultiplayerMission.IsHiddenStartTurn())
            UI_Multiplayer.MessageInfo(Trl.Get("tNetScrollPotionNotAvailableInHiddenStart"), 5f, true);
        else
        {
            // Opening during a fight clears the undo move before any scroll can be chosen.
            if (!inBase)
                FightManager.ClearUndoMove();
            window.SetActive(true);
            buttonClose.SetActive(true);
            CreateButtons();
        }
    }

    public virtual void CloseWindow()
    {
        window.SetActive(false);
        if (!inBase)
            ScrollManager.Cancel();
    }

    public static void HideIconsExcpet(eScroll eid)
    {
        // Returns early when no icons have been built yet; slots for skipped scrolls stay null,
        // hence the per-item check.
        if (instance.buttons == null)
            return;
        for (int i = 0; i < instance.buttons.Length; i++)
            if (instance.buttons[i] && instance.ids[i] != eid)
                instance.buttons[i].SetActive(false);
    }

    public static void ShowIcons()
    {
        if (instance.buttons == null)
            return;
        foreach (GameObject go in instance.buttons)
            if (go)
                go.SetActive(true);
    }

    public virtual void Update()
    {
        if (!window.activeSelf)
        {
            // Outside the base, the open button needs a selected hero who is not frozen.
            button.SetActive(inBase || FightManager.IsHeroSelected() && !FightManager.selected.IsFrozen());
            buttonClose.SetActive(false);
        }
        else if (!inBase)
            if (!FightManager.IsHeroSelected() || FightManager.selected && FightManager.selected.IsFrozen())
                CloseWindow();
        // In the base, a click whose object is not a direct child of the window closes it.
        if (inBase && window.activeSelf && MUI_Input.WasNowClickDown())
            if (!MUI_Input.MUIObject || MUI_Input.MUIObject.transform.parent != window.gameObject.transform)
                CloseWindow();
    }

    public virtual void CreateButtons()
    {
        text.SetActive(true);
        if (buttons != null)
            foreach (GameObject go in buttons)
                if (go)
                    Destroy(go);
        buttons = null;
        // Mission scrolls only join the list outside the base.
        ScrollData[] scrollHeros = Player.GetScrolls().GetScrollsArray(false);
        ScrollData[] scrollMissions = null;
        if (!inBase)
            scrollMissions = Mission.GetScrollsArray(false);
        int scrollsRowNum = 0;
        if (scrollHeros != null)
            scrollsRowNum += scrollHeros.Length;
        if (scrollMissions != null)
            scrollsRowNum += scrollMissions.Length;
        if (scrollsRowNum == 0)
            return;
        ScrollData[] scrolls;
        if (scrollHeros != null && scrollMissions != null)
        {
            int i = 0;
            scrolls = new ScrollData[scrollsRowNum];
            for (i = 0; i < scrollHeros.Length; i++)
                scrolls[i] = scrollHeros[i];
            int lengthHeros = i;
            for (i = 0; i < scrollMissions.Length; i++)
                scrolls[i + lengthHeros] = scrollMissions[i];
            // Merges duplicate ids by adding amounts and moving the last live entry into the
            // removed slot; j is decremented so that moved entry is checked too. Example: ids
            // A,B,A become A(sum),B with a count of 2.
            for (i = 0; i < scrollsRowNum; i++)
            {
                int j = i + 1;
                while (j < scrollsRowNum)
                {
                    if (scrolls[i].id == scrolls[j].id)
                    {
                        scrolls[i].amount = scrolls[i].amount + scrolls[j].amount;
                        scrollsRowNum--;
                        scrolls[j] = scrolls[scrollsRowNum];
                        j--;
                    }

                    j++;
                }
            }

            // The merged result reuses scrollHeros so the code below handles every case through
            // one array.
            scrollHeros = new ScrollData[scrollsRowNum];
            for (i = 0; i < scrollsRowNum; i++)
                scrollHeros[i] = scrolls[i];
        }
        else if (scrollHeros == null && scrollMissions != null)
            scrollHeros = scrollMissions;

        var scrollsList = new List<ScrollData>();
        if (scrollHeros != null)
        {
            foreach (var sd in scrollHeros)
            {
                var i = 0;
                // Inserts each scroll before the first entry of lower priority, so the list runs
                // from high to low priority and equal priorities keep their arrival order.
                for (i = 0; i < scrollsList.Count; i++)
                    if (Scroll.GetScrollOrderPriority(sd.id) > Scroll.GetScrollOrderPriority(scrollsList[i].id))
                        break;
                scrollsList.Insert(i, sd);
            }

            scrollHeros = scrollsList.ToArray();
        }

        // Arrays are sized to the merged count even though zero-amount scrolls are skipped,
        // leaving trailing null slots.
        buttons = new GameObject[scrollsRowNum];
        ids = new eScroll[scrollsRowNum];
        // The prefab is turned on only while it is being cloned, so the copies start active.
        iconPrefab.SetActive(true);
        float space = MUI_data.scale * iconPrefab.transform.localScale.x * 1.05f;
        int titInd = 0;
        foreach (ScrollData sd in scrollHeros)
        {
            if (sd.amount < 1)
                continue;
            // Icons fill columns of four from the prefab position. The row index moves each icon
            // up and each new column moves left. Example: titInd 5 gives column 1 and row 1, so
            // the icon sits one space left of and one space above the prefab.
            buttons[titInd] = Instantiate(iconPrefab,
                iconPrefab.transform.position - new Vector3((float) (titInd / 4), (float) (-titInd % 4), 0) * space,
                iconPrefab.transform.rotation);
            buttons[titInd].SendMessage("SetScroll", sd.id);
            buttons[titInd].SendMessage("SetScrollNum", sd.amount);
            buttons[titInd].transform.parent = window.transform;
            buttons[titInd].transform.localScale = iconPrefab.transform.localScale;
            ids[titInd] = sd.id;
            titInd++;
        }

        // The text is shown only when no scroll had an amount of at least one.
        text.SetActive(titInd < 1);
        iconPrefab.SetActive(false);
    }

    public static void UpdateButtons()
    {
        if (instance)
            instance.CreateButtons();
    }
}
