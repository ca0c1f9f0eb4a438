/*
 * Collects the unit prefabs the current player has unlocked. It walks upgrade ids from
 * human_ShieldBearer to 322 and keeps those that have unit parameters and a level of at least 1
 * and whose name prefix matches the current race or that are premium. It can also filter by
 * teleport category, then loads each from Resources by race, name and level. Hero prefabs are
 * logged and skipped. In multiplayer, prefabs carrying the params-overwrite component are swapped
 * for inactive clones, and the result follows the race's teleport order.
 */
using UnityEngine;

[System.Serializable]
public class UnitLoader : MonoBehaviour
{
    public static Unit[] GetAvailablePlayerUnits(GameObject multiParamsParent, int category)
    {
        TeleportUpgradeCategory[] teleportOrder = null;

        // Race 0 is human, 1 greenskin, 2 elf and 3 dwarf; any other id logs an error and falls
        // back to the human order.
        int race = Player.currentRace;
        if (race == 0)
            teleportOrder = UParam.teleportOrder_human;
        else if (race == 2)
            teleportOrder = UParam.teleportOrder_elf;
        else if (race == 1)
            teleportOrder = UParam.teleportOrder_greenskin;
        else if (race == 3)
            teleportOrder = UParam.teleportOrder_dwarf;
        else
        {
            Debug.LogError("missing " + Player.currentRace);
            teleportOrder = UParam.teleportOrder_human;
        }

        // Only the first n entries are filled with kept prefabs.
        GameObject[] uListObj = new GameObject[319];
        int n = 0;
        string racePrefix = Player.GetCurrentRacePrefix();
        for (eUpgrade i = eUpgrade.human_ShieldBearer; (int)i < 323; i++)
        {
            UParam upgParams = Upgrades.GetParam((int)i);
            if (!upgParams || !upgParams.unit)
                continue;
            int val = upgParams.GetVal();
            if (val < 1)
                continue;
            var uname = i.ToString();
            // Only names of the form prefix_name are used; names with no underscore or several are
            // skipped.
            var nameParts = uname.Split("_"[0]);
            if (nameParts.Length != 2)
                continue;
            // Upgrades of other races are kept only when marked premium.
            if (nameParts[0] != racePrefix && !upgParams.premium)
                continue;
            // A negative category disables filtering; upgrades missing from the teleport order
            // pass, while listed ones must match the category.
            if (category >= 0)
            {
                int units_i;
                for (units_i = 0; units_i < teleportOrder.Length; units_i++)
                    if (i == teleportOrder[units_i].upgrade)
                        break;
                if (units_i < teleportOrder.Length && (int)teleportOrder[units_i].category != category)
                    continue;
            }
            // For example, human_ShieldBearer at level 2 loads Units/human/Unit_ShieldBearer_2.
            uListObj[n] = (GameObject)Resources.Load("Units/" + nameParts[0] + "/Unit_" + nameParts[1] + "_" + val);
            if (uListObj[n])
            {
                Unit u = uListObj[n].GetComponent(typeof(Unit)) as Unit;
                // Heroes are not counted, so the next kept prefab overwrites their slot.
                if (u && u.hero)
                    Debug.Log("Hero " + "Units/" + nameParts[0] + "/Unit_" + nameParts[1] + "_" + val);
                else n++;
            }
            else Debug.LogError("Units/" + nameParts[0] + "/Unit_" + nameParts[1] + "_" + val + "   NOT FOUND!!!");
        }
        if (n < 1)
            return new Unit[0];

        Unit[] uList = new Unit[n];
        // Walks the kept prefabs backwards; uList keeps the same order as uListObj.
        for (n--; n >= 0; n--)
        {
            // The clone sits inactive under multiParamsParent with (Clone) removed from its name,
            // and the Unit returned comes from the clone, not the prefab.
            if (MultiplayerGame.instance && uListObj[n].GetComponent(typeof(UnitMultiplayerParamsOverwrite)))
            {
                GameObject paramsGo = (GameObject)Instantiate(uListObj[n], Vector3.zero, Quaternion.identity);
                paramsGo.transform.parent = multiParamsParent.transform;
                paramsGo.SetActive(false);
                paramsGo.name = paramsGo.name.Replace("(Clone)", string.Empty);
                uListObj[n] = paramsGo;
            }
            uList[n] = (Unit)uListObj[n].GetComponent(typeof(Unit));
        }

        SortUnitsByTeleportOrder(uList);

        return uList;
    }

    /// <summary>
    /// Reorders units in place: units matching teleport order entries come first, in entry order,
    /// then leftovers in their original order with an error each. Null inputs are dropped and the
    /// tail of the array becomes null.
    /// </summary>
    public static void SortUnitsByTeleportOrder(Unit[] units)
    {
        TeleportUpgradeCategory[] teleportOrder = null;

        int race = Player.currentRace;
        if (race == 0)
            teleportOrder = UParam.teleportOrder_human;
        else if (race == 2)
            teleportOrder = UParam.teleportOrder_elf;
        else if (race == 1)
            teleportOrder = UParam.teleportOrder_greenskin;
        else if (race == 3)
            teleportOrder = UParam.teleportOrder_dwarf;
        else
        {
            Debug.LogError("missing " + Player.currentRace);
            teleportOrder = UParam.teleportOrder_human;
        }

        Unit[] sortUnits = new Unit[units.Length];
        int sortUnits_i = 0;
        for (int i = 0; i < teleportOrder.Length; i++)
        {
            for (int units_i = 0; units_i < units.Length; units_i++)
                if (units[units_i] && units[units_i].upgrade == teleportOrder[i].upgrade)
                {
                    sortUnits[sortUnits_i++] = units[units_i];
                    // Clearing the slot stops a unit from being placed twice if an upgrade appears
                    // twice in the order.
                    units[units_i] = null;
                }
        }
        for (int units_i = 0; units_i < units.Length; units_i++)
            if (units[units_i])
            {
                Debug.LogError("Upgrade " + units[units_i].upgrade + " not found in teleportOrder");
                sortUnits[sortUnits_i++] = units[units_i];
                units[units_i] = null;
            }

        for (int units_i = 0; units_i < units.Length; units_i++)
            units[units_i] = sortUnits[units_i];
    }

    /// <summary>
    /// Returns null for a level below 1 or a name not of the form prefix_name; otherwise
    /// prefix_Name at level 3 yields Units/prefix/Unit_Name_3.
    /// </summary>
    public static string GetPathByUpgrade(eUpgrade uID, int level)
    {
        if (level < 1)
            return null;
        var uname = uID.ToString();
        var nameParts = uname.Split("_"[0]);
        if (nameParts.Length != 2)
            return null;
        return "Units/" + nameParts[0] + "/Unit_" + nameParts[1] + "_" + level;
    }
    /// <summary>
    /// Returns null when no path is built or the resource is not a GameObject; the Unit comes from
    /// the prefab asset, not an instance.
    /// </summary>
    public static Unit FindUnitByUpgrade(eUpgrade uID, int level)
    {
        string path = GetPathByUpgrade(uID, level);
        if (string.IsNullOrEmpty(path))
            return null;
        GameObject go = Resources.Load(path) as GameObject;
        return !go ? null : (Unit)go.GetComponent(typeof(Unit));
    }
}
