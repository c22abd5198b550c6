/*
 * Static helpers for the total-war defense mode. They find the combat type now in play, its combat
 * group type and the player's total-war record, and from these they report fuel and supply costs
 * and what remains. getCurrentCombatType is the shared starting point for most queries, which
 * return 0, -1 or null when it finds nothing. Starting a defense runs StartDefense, then
 * canStartTotalWar, then PrepareDefense, which builds a fresh combat status and starts the
 * preparation coroutine. A retreat sends a server request only after wave 1 and applies the
 * returned unit data before calling back.
 */
using System.Collections.Generic;
using UnityEngine;


public class DefenseHelper
{
    public DefenseHelper()
    {
    }

    /// <summary>
    /// Refreshes the combat name anchor and the wave counter only where their UI objects exist. A
    /// null jct skips just the wave counter, so the name anchor still updates.
    /// </summary>
    public static void updateTotalWarUI(JsonCombatType jct, bool applyFieldUnit)
    {
        if (WarcloudApp.BF.UI.CombatName != null)
        {
            _B_CombatName_PC_Anchor combatName = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
            if (combatName != null) {
                combatName.UpdateTotalWar(applyFieldUnit);
            }
        }
        
        if (WarcloudApp.BF.UI.WaveCounter != null && jct != null) {
            _B_Combat_Wave_Anchor waveCounter = WarcloudApp.BF.UI.WaveCounter.GetComponent<_B_Combat_Wave_Anchor>();
            if (waveCounter != null)
            {
                waveCounter.SetCurWave(jct.wave);
            }
        }
    }

    // Return the total war instance regardless the completed(status.COMPLETED)
    public static JsonTotalWar getTotalWarInProgress()
    {
        // Returns the first group with a total-war record in dictionary iteration order. If more
        // than one group has a record, which one comes back depends on that order.
        foreach (JsonCombatGroup jcg in Mode.me.combat_groups.Values) {
            if (jcg.totalwar != null) {
                return jcg.totalwar;
            }
        }
        return null;
    }

    public static JsonCombatGroupType getCurCombatGroupType() {
        JsonCombatType jct = getCurrentCombatType();
        if (jct == null) {
            return null;
        }

        return UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
    }
    
    /// <summary>
    /// The wave argument is compared against each combat type's order field. For example, group "G"
    /// with wave 2 returns the type in "G" whose order is 2, or null if there is none.
    /// </summary>
    public static JsonCombatType getTotalWarCombatType(string combatGroupType, int wave) {
        foreach (JsonCombatType jct in Mode.meta.combatTypes.Values) {
            if (jct.combat_group_type == combatGroupType && jct.order == wave) {
                return jct;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts every combat type whose group type matches, so an unknown group gives 0.
    /// </summary>
    public static int getNumCombatTypesInCombatGroup(string combatGroupType) {
        int result = 0;
        foreach (JsonCombatType jct in Mode.meta.combatTypes.Values) {
            if (jct.combat_group_type == combatGroupType) {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Injured units are counted only when checkInjuredUnits is set, and inventory units are
    /// skipped. A unit counts as injured when its hp is below hp_max.
    /// </summary>
    public static void StartDefense(string combatid, bool checkInjuredUnits) {
        int numInjuredUnits = 0;
        if (checkInjuredUnits) {

            foreach (JsonUnit unitinfo in Mode.abs_me.units.Values)
            {
                if (Util.IsInventoryUnit(unitinfo)) continue;

                if (unitinfo.hp < unitinfo.hp_max) {
                    numInjuredUnits++;
                }
            }
        }

        JsonCombatType combat_type = UT.CombatHelper.GetCombatTypeById(combatid);
        if (combat_type == null) {
            UnityEngine.Debug.LogError("the combat id doesn't exists!!! : " + combatid);
            return;
        }
        
        if (!canStartTotalWar(combat_type)) {
            return;
        }

        // The player is asked through the help panel only on wave 1 with at least one injured
        // unit, and combatid is passed along. Later waves never prompt and go straight to
        // preparation.
        if (combat_type.wave == 1 && numInjuredUnits > 0) {
            Util.AddHelpPanel(string.Empty, "text_ask_starting_defense_with_injured_units", null, combatid);
        }
        else {
            PrepareDefense(combatid);
        }
    }

    private static bool canStartTotalWar(JsonCombatType jct) {

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
        if (jcgt == null) {
            UnityEngine.Debug.LogError("combatgroup doesn't exists!!!! combatid:" + jct.id);
            return false;
        }

        // In battle editor mode the resource check is skipped and the method returns true.
        // Otherwise fuel or supply below the group's total-war cost shows a notice and returns
        // false. For example, fuel 40 against a cost of 50 fails even if supply is enough.
        if (DebugConfig.isBattleEditor) {
        }
        else if (Mode.abs_me.force.fuel < jcgt.totalwarfuel ||
            Mode.abs_me.force.supply < jcgt.totalwarsupply) {
            Helper.View.Modal.ShowSimpleConfirm("NotEnoughResourceForTotalWar", null);
            return false;
        }
        return true;
    }

    private static void PrepareDefense(string combatTypeId) {
        // A missing "!" prefix is only logged, and preparation continues.
        if (!combatTypeId.StartsWith("!")) {
            UnityEngine.Debug.LogError("the combat type id of totalwar doesn't start with ! = " + combatTypeId);
        }

        UT.CombatIssue ci = new UT.CombatIssue();
        JsonCombatType jct = null;
        if (!Mode.meta.combatTypes.TryGetValue(combatTypeId, out jct))
        {
            UnityEngine.Debug.LogError(string.Format("combattype for totalwar doesn't exist! {0}", combatTypeId));
            return;
        }

        // The issue is reset with the type, and CurrentCombat is replaced with a new status for
        // this type, with its nondeploy count zeroed and the simulator version stamped. This
        // happens before the coroutine starts, so the coroutine sees the fresh status.
        ci.Reset(jct);
        Warcloud.Instance.CurrentCombat = new WCombatStatus(new JsonCombatStatus(), jct);
        Warcloud.Instance.CurrentCombat.jvalue_.Stat.nondeployCount = 0;
        Warcloud.Instance.CurrentCombat.jvalue_.version = CombatSimulator.CURRENT_VERSION;

        Util.StartCoroutine(_StartCombatHandler.CO_PrepareStartCombat(ci, null));
    }

    /// <summary>
    /// Returns the total-war record of the first player group whose type matches the combat's group
    /// type. That record can be null even when the group exists.
    /// </summary>
    public static JsonTotalWar getTotalWar(string combatid) {
        JsonCombatType combat_type = UT.CombatHelper.GetCombatTypeById(combatid);
        if (combat_type == null) {
            return null;
        }
        foreach (JsonCombatGroup jcg in Mode.me.combat_groups.Values) {
            if (jcg.combat_group_type == combat_type.combat_group_type) {
                return jcg.totalwar;
            }
        }
        return null;
    }

    public static bool IsTotalWarCombatGroup(JsonCombatGroupType jcgt) {
        return TypeUtil.isTotalWarCombatGroup(jcgt.category);
    }

    public static int getTotalFuel() {
        JsonCombatType jct = getCurrentCombatType();
        if (jct == null) {
            return 0;
        }

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
        if (jcgt != null) {
            return jcgt.totalwarfuel;
        }
        return 0;
    }

    public static int getTotalSupply() {
        JsonCombatType jct = getCurrentCombatType();
        if (jct == null) {
            return 0;
        }

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
        if (jcgt != null) {
            return jcgt.totalwarsupply;
        }
        return 0;
    }

    // return the current combat type.
    // first it checks WarcloudApp.Main
    // and it checks Mode.State
    private static JsonCombatType getCurrentCombatType() {
        // The combat issue's own type is preferred; if it has none, the type is looked up from its
        // combat's combat_type id. If the issue exists but holds neither, the lookup falls through
        // to Mode.CurrentCombat.
        if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.combatIssue != null)
        {
            if (WarcloudApp.Main.Script.combatIssue.JCombatType != null) {
                return WarcloudApp.Main.Script.combatIssue.JCombatType;    
            }
            else if (WarcloudApp.Main.Script.combatIssue.JCombat != null) {
                return UT.CombatHelper.GetCombatTypeById
                    (WarcloudApp.Main.Script.combatIssue.JCombat.combat_type);
            }
        }
        if (Mode.CurrentCombat != null && Mode.CurrentCombat.Type != null) {
            return Mode.CurrentCombat.Type;
        }
        return null;
    }

    /// <summary>
    /// Returns the stored remainder when a total-war record exists. Without one, a wave-1 combat
    /// reports the full group cost, since nothing has been spent yet. Any other case returns -1, as
    /// does having no current combat.
    /// </summary>
    public static int getRemainFuel() {
        JsonCombatType jct = getCurrentCombatType();
        if (jct == null) {
            return -1;
        }

        JsonTotalWar jtw = getTotalWar(jct.id);
        if (jtw != null)
        {
            return jtw.remain_fuel;
        }
        if (jct.wave == 1)
        {
            JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
            if (jcgt != null) {
                return jcgt.totalwarfuel;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same lookup as getRemainFuel, reading the supply fields instead.
    /// </summary>
    public static int getRemainSupply() {
        JsonCombatType jct = getCurrentCombatType();
        if (jct == null) {
            return -1;
        }

        JsonTotalWar jtw = getTotalWar(jct.id);
        if (jtw != null)
        {
            return jtw.remain_supply;
        }
        if (jct.wave == 1)
        {
            JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeByCombatType(jct);
            if (jcgt != null) {
                return jcgt.totalwarsupply;
            }
        }
        return -1;
    }

    public delegate void OnRetreatResponseDelegate();

    // succeeded if wave is 1 
    public static void RetreatTotalWar(OnRetreatResponseDelegate onSuccess, OnRetreatResponseDelegate onFailed) {
        JsonCombatType jct = getCurrentCombatType();
        // Only a current combat past wave 1 sends a retreat request. With no combat, or on wave 1,
        // onSuccess is called at once and the server is never contacted.
        if (jct != null && jct.wave > 1)
        {
            // The loading wait shown here is hidden again in both the success and the failure
            // handler.
            Util.ShowLoadingWait(true);

        RetreatCombat r = new RetreatCombat(jct.id, "{}");
        Util.RPC_Send(r, new RPCHandlers
        (
            (req, client) =>
            {
                Util.ShowLoadingWait(false);

                RetreatCombat rr = (RetreatCombat)req;

                foreach(JsonUnit u in rr.response.units)
                {
                    // Units in the response that the player does not have are skipped and logged
                    // when logging is enabled. Units that are found are updated from the response
                    // data.
                    Unit unit = Mode.Player.Units.GetByID(u.id);
                    if (unit == null)
                    {
                        if (DebugHelper.enableLog)
                        {
                            UnityEngine.Debug.Log("unit not found: " + u.id);
                        }
                        continue;
                    }

                    unit.Update(u);
                    
                    JsonUnit unitInGlobal;
                    if (Mode.abs_me.units.TryGetValue(u.id, out unitInGlobal))
                    {
                        unitInGlobal = u;
                    }
                }

                // forget current combat
                if (rr.response.combat != null)
                {
                    // Removes the combat named in the response, by id, from the shared combat
                    // dictionary.
                    SingletonStringKeyDictionary<WCombat>.Instance.Remove(rr.response.combat.id);
                }

                if (onSuccess != null) {
                    onSuccess();
                }
            },
            (req, client) =>
            {
                // On failure the loading wait is hidden, and only onFailed runs; no unit or combat
                // data is touched.
                Util.ShowLoadingWait(false);

                if (onFailed != null)
                {
                    onFailed();
                }
            }
            ));
        }
        else {
            if (onSuccess != null) {
                onSuccess();
            }
        }
    }
}
