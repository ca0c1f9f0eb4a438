/*
 * Sorts parties into player, friend, enemy and networked players, and picks the materials and
 * colors that show them. Nearly every query first checks whether a MultiplayerGame instance
 * exists. Without one, fixed single-player party values answer directly. With one, relations come
 * from the local player and MultiplayerGame.ArePartiesEnemies. The color and material lookups
 * first map networked parties to player, friend or enemy as the local player sees them, so they
 * can index small per-party tables.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class Party : MonoBehaviour
{
    [NonSerialized]
    public static Material[] mat;
    /// <summary>
    /// Relation table with eight columns, read by AreEnemies at index a + b * 8 after values of 6
    /// and above are shifted down by one.
    /// </summary>
    [NonSerialized]
    public static bool[] enemy = new bool[] { false, true, false, false, false, true, true, false, true, false, false, true, true, false, true, false, false, false, false, false, false, false, false, false, false, true, false, false, false, false, true, false, false, true, false, false, false, false, true, false, true, false, false, false, false, false, false, false, true, true, false, true, true, false, false, false, false, false, false, false, false, false, false, false };
    [NonSerialized]
    public static eParty[] netPlayers = new eParty[] { eParty.netPlayer1, eParty.netPlayer2, eParty.netPlayer3, eParty.netPlayer4, eParty.netPlayer5, eParty.netPlayer6, eParty.netPlayer7, eParty.netPlayer8, eParty.netPlayer9, eParty.netPlayer10, eParty.netPlayer11, eParty.netPlayer12, eParty.netPlayer13, eParty.netPlayer14, eParty.netPlayer15, eParty.netPlayer16 };
    /// <summary>
    /// Three colors per party in 0–255 units, read by SetIconColors as entries p*3 to p*3+2; slot 5
    /// serves heroes of party 0.
    /// </summary>
    [NonSerialized]
    private static Color[] color = new Color[] { new Color(1f, 131, 45), new Color(58, 83, 17), new Color(255, 254, 252), new Color(188, 30, 30), new Color(221, 86, 28), new Color(255, 207, 122), new Color(66, 66, 66), new Color(188, 188, 188), new Color(188, 188, 188), new Color(11, 49, 47), new Color(21, 159, 159), new Color(21, 159, 159), new Color(120, 10, 10), new Color(64, 64, 64), new Color(64, 64, 64), new Color(1f, 131, 45), new Color(201, 211, 1), new Color(255, 254, 252) };
    /// <summary>
    /// One entry per party in 0–255 units; the color methods below divide by 255 when they read it.
    /// </summary>
    [NonSerialized]
    private static Color[] iconColor = new Color[] { new Color(0f, 90, 0f), new Color(170, 50, 30), 100f / 125f * (new Color(140, 140, 80)), new Color(20, 80, 160), new Color(120, 40, 120), new Color(20, 90, 0f), new Color(40, 40, 40), new Color(40, 40, 40), new Color(255, 255, 255) };
    [NonSerialized]
    private static Color[] unitWindowColor = new Color[] { new Color(37, 98, 57), new Color(82, 2, 2), 0.6f * (new Color(140, 140, 80)), 0.9f * (new Color(50, 80, 160)), new Color(90, 30, 90), new Color(37, 98, 57), new Color(80, 80, 80), new Color(80, 80, 80), new Color(255, 255, 255) };
    [NonSerialized]
    private static Color[] textColor = new Color[] { new Color(116, 184, 125, 255), new Color(255, 207, 122, 210), new Color(188, 188, 188, 255), new Color(84, 182, 182, 255), new Color(255, 207, 122, 210), new Color(116, 184, 125, 255), new Color(188, 188, 188, 255), new Color(188, 188, 188, 255), new Color(255, 255, 255, 255) };

    public static bool IsNetPlayer(eParty p)
    {
        // Any enum value at or after netPlayer1 counts as networked.
        return p >= eParty.netPlayer1;
    }

    /// <summary>
    /// Maps a networked party to player, friend or enemy from the local player's view; other
    /// parties pass through unchanged. With no game or no local player it falls back to player. In
    /// a Royale game every other party is an enemy. Otherwise a party is a friend only if its
    /// player is found and is on the local team.
    /// </summary>
    public static eParty GetNetPlayerPartyForUI(eParty p)
    {
        if (!IsNetPlayer(p))
        {
            return p;
        }
        if (!(MultiplayerGame.instance) || MultiplayerGame.instance.GetLocalPlayer() == null)
        {
            return eParty.player;
        }
        if (p == MultiplayerGame.instance.GetLocalPlayer().party)
        {
            return eParty.player;
        }
        if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.Royale)
        {
            return eParty.enemy;
        }
        MultiplayerPlayer player = MultiplayerGame.instance.FindPlayerByParty(p);
        return (!(player != null && player.team == MultiplayerGame.instance.GetLocalPlayer().team)) ? eParty.enemy : eParty.friend;
    }

    public static bool IsPlayerParty(eParty p)
    {
        // In multiplayer every networked party counts as a player party, not only the local one.
        return (!(MultiplayerGame.instance) ? p == eParty.player : IsNetPlayer(p));
    }

    public static bool IsPlayerParty(Unit u)
    {
        return (!(u) ? false : IsPlayerParty(u.party));
    }

    public static bool IsLocalPlayerParty(eParty p)
    {
        return (!(MultiplayerGame.instance) ? p == eParty.player : p == MultiplayerGame.instance.GetLocalPlayer().party);
    }

    public static bool IsLocalPlayerParty(Unit u)
    {
        return (!(u) ? false : IsLocalPlayerParty(u.party));
    }

    public static eParty GetLocalPlayerParty()
    {
        return (!(MultiplayerGame.instance) ? eParty.player : MultiplayerGame.instance.GetLocalPlayer().party);
    }

    public static eRace GetLocalPlayerRace()
    {
        if (!(MultiplayerGame.instance))
        {
            return (eRace)Player.currentRace;
        }
        return MultiplayerGame.instance.GetLocalPlayer().gameplayInfo.GetRace();
    }

    public static eRace GetPlayerRace(eParty party)
    {
        return (!(MultiplayerGame.instance) ? (eRace)Player.currentRace : MultiplayerGame.instance.GetPlayerRace(party));
    }

    public static bool IsFriendOfLocalPlayerParty(Unit u)
    {
        return (!(u) ? false : IsFriendOfLocalPlayerParty(u.party));
    }

    public static bool IsFriendOfLocalPlayerParty(eParty p)
    {
        // In multiplayer the local party itself is excluded, so it is never its own friend.
        return (!(MultiplayerGame.instance) ? p == eParty.friend : (p != MultiplayerGame.instance.GetLocalPlayer().party && !MultiplayerGame.instance.ArePartiesEnemies(MultiplayerGame.instance.GetLocalPlayer().party, p)));
    }

    /// <summary>
    /// Lists the parties of other non-null players that are not hostile to the local party; the
    /// list may be empty. Outside multiplayer it returns only friend.
    /// </summary>
    public static eParty[] GetFriendsOfLocalPlayerParty()
    {
        if (!(MultiplayerGame.instance))
        {
            return new eParty[] { eParty.friend };
        }
        List<eParty> friends = new List<eParty>();
        eParty party = MultiplayerGame.instance.GetLocalPlayer().party;
        for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
        {
            if (MultiplayerGame.instance.GetPlayers()[i] == null) continue;
            if (MultiplayerGame.instance.GetPlayers()[i] != MultiplayerGame.instance.GetLocalPlayer() && !MultiplayerGame.instance.ArePartiesEnemies(party, MultiplayerGame.instance.GetPlayers()[i].party))
            {
                friends.Add(MultiplayerGame.instance.GetPlayers()[i].party);
            }
        }
        return friends.ToArray();
    }

    public static bool IsEnemyOfLocalPlayerParty(Unit u)
    {
        return u && IsEnemyOfLocalPlayerParty(u.party);
    }

    public static bool IsEnemyOfLocalPlayerParty(eParty p)
    {
        return !MultiplayerGame.instance ? p == eParty.enemy : MultiplayerGame.instance.ArePartiesEnemies(MultiplayerGame.instance.GetLocalPlayer().party, p);
    }

    /// <summary>
    /// Returns the party of the first hostile player in list order, or enemy when none is hostile
    /// or there is no multiplayer game.
    /// </summary>
    public static eParty GetEnemyOfLocalPlayerParty()
    {
        if (!(MultiplayerGame.instance))
        {
            return eParty.enemy;
        }
        eParty party = MultiplayerGame.instance.GetLocalPlayer().party;
        for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
        {
            if (MultiplayerGame.instance.GetPlayers()[i] == null) continue;
            if (MultiplayerGame.instance.ArePartiesEnemies(party, MultiplayerGame.instance.GetPlayers()[i].party))
            {
                return MultiplayerGame.instance.GetPlayers()[i].party;
            }
        }
        return eParty.enemy;
    }

    public static eParty[] GetEnemiesOfLocalPlayerParty()
    {
        if (!(MultiplayerGame.instance))
        {
            return new eParty[] { eParty.enemy };
        }
        List<eParty> enemies = new List<eParty>();
        eParty party = MultiplayerGame.instance.GetLocalPlayer().party;
        for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
        {
            if (MultiplayerGame.instance.GetPlayers()[i] == null) continue;
            if (MultiplayerGame.instance.ArePartiesEnemies(party, MultiplayerGame.instance.GetPlayers()[i].party))
            {
                enemies.Add(MultiplayerGame.instance.GetPlayers()[i].party);
            }
        }
        return enemies.ToArray();
    }

    public static bool IsInParty(Unit u, eParty[] parties)
    {
        return (!(u) ? false : IsInParty(u.party, parties));
    }

    public static bool IsInParty(eParty p, eParty[] parties)
    {
        if (parties == null)
        {
            return false;
        }
        for (int i = 0; i < parties.Length; i++)
        {
            if (p == parties[i])
            {
                return true;
            }
        }
        return false;
    }

    public static bool AreEnemies(int a, int b)
    {
        // A networked party is never hostile to itself, and with no game instance the answer is
        // false.
        if (IsNetPlayer((eParty)a) || IsNetPlayer((eParty)b))
        {
            return a != b && MultiplayerGame.instance && MultiplayerGame.instance.ArePartiesEnemies((eParty)a, (eParty)b);
        }
        // Values of 6 and above shift down by one, so 5 and 6 share a row and column; for a = 7, b
        // = 2 this reads enemy[6 + 2 * 8] = enemy[22].
        if (a >= 6)
        {
            a--;
        }
        if (b >= 6)
        {
            b--;
        }
        return enemy[a + b * 8];
    }

    public static Material GetMaterial(eParty p)
    {
        // The five materials load from Resources once and stay in the static cache for all later
        // calls.
        if (mat == null)
        {
            mat = new Material[5];
            mat[0] = Resources.Load("Party/hexPlayer") as Material;
            mat[1] = Resources.Load("Party/hexEnemy") as Material;
            mat[2] = Resources.Load("Party/hexNeutral") as Material;
            mat[3] = Resources.Load("Party/hexFriend") as Material;
            mat[4] = Resources.Load("Party/hexRage") as Material;
        }
        // Networked parties are mapped first, so the index is a player, enemy or friend value.
        if (IsNetPlayer(p))
        {
            p = GetNetPlayerPartyForUI(p);
        }
        return mat[(int)p];
    }

    public static void SetIconColors(int p, Material m, bool hero, int level)
    {
        if (IsNetPlayer((eParty)p))
        {
            p = (int)GetNetPlayerPartyForUI((eParty)p);
        }
        // Level is clamped to 1–5 and, after the decrement below, picks the _MainTex3 offset in
        // steps of 0.125: level 3 gives 0.25, and any level above 5 gives 0.5.
        if (level < 1)
        {
            level = 1;
        }
        if (level > 5)
        {
            level = 5;
        }
        // Heroes of party 0 use slot 5, the last group of three in the color table.
        if (hero && p == 0)
        {
            p = 5;
        }
        // Colors are stored in 0–255 units, so dividing by 255 brings them into Unity's 0–1 range;
        // p = 1 reads entries 3, 4 and 5.
        m.SetColor("_Color1", color[p * 3] / 255f);
        m.SetColor("_Color2", color[p * 3 + 1] / 255f);
        m.SetColor("_Color3", color[p * 3 + 2] / 255f);
        level--;
        m.SetTextureOffset("_MainTex3", new Vector2(0.125f * level, 0f));
    }

    /// <summary>
    /// Maps the party and swaps heroes of party 0 to slot 5 in the same way as SetIconColors, then
    /// reads the icon table.
    /// </summary>
    public static Color GetIconColor(int p, bool hero)
    {
        if (IsNetPlayer((eParty)p))
        {
            p = (int)GetNetPlayerPartyForUI((eParty)p);
        }
        if (hero && p == 0)
        {
            p = 5;
        }
        return iconColor[p] / 255f;
    }

    /// <summary>
    /// Same party mapping and hero swap as GetIconColor, applied to the material's _Color from the
    /// unit window table.
    /// </summary>
    public static void SetUnitWindowColor(int p, Material m, bool hero)
    {
        if (IsNetPlayer((eParty)p))
        {
            p = (int)GetNetPlayerPartyForUI((eParty)p);
        }
        if (hero && p == 0)
        {
            p = 5;
        }
        m.SetColor("_Color", unitWindowColor[p] / 255f);
    }

    /// <summary>
    /// Same mapping again; these text colors carry their own alpha, so dividing by 255 scales alpha
    /// as well.
    /// </summary>
    public static Color GetTextColor(int p, bool hero)
    {
        if (IsNetPlayer((eParty)p))
        {
            p = (int)GetNetPlayerPartyForUI((eParty)p);
        }
        if (hero && p == 0)
        {
            p = 5;
        }
        return textColor[p] / 255f;
    }
}
