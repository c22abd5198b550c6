/*
 * Supplies battlefield UI code with prefab assets that load on first use, and holds slots for the
 * UI instances on screen. Each prefab property checks its private cache field. Only when that
 * field is null does it call Load, which reads the asset under "Prefabs_UI/" from Resources and
 * writes it back into the same field. Nothing in this class assigns the public Top, Bottom and
 * Center fields.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity store this class inside a component; only the public GameObject fields
/// are serialized, since the private caches lack SerializeField.
/// </summary>
[System.Serializable]
public class _BattlefieldUIObjects
{
    //---------------------------------------------------------------------
    // prefabs
    //---------------------------------------------------------------------
    GameObject mDeployUnitCommandPrefab;
    /// <summary>
    /// Private caches start null in every instance and fill on first property read; this class
    /// offers no way to clear them.
    /// </summary>
    GameObject mReadyTurnBarPrefab;
    /// <summary>
    /// The explicit null is the same as the default of the other cache fields, so CapacityPrefab
    /// also loads lazily.
    /// </summary>
    GameObject mCapacityPrefab = null;
    GameObject mTurnCounterPrefab;
    GameObject mWaveCounterPrefab;
    GameObject mCombatNamePrefab;
    GameObject mLogViewStatePrefab;
    GameObject mMenuNewPrefab;
    GameObject mMenuProgressPrefab;
    GameObject mBattleUnitsPrefab;
    GameObject mCombatResultDialogPrefab;
    GameObject mUnitLevelUpDialogPrefab;
    GameObject mBattleCommandPrefab;
    GameObject mTacticRequestPrefab;
    GameObject mBattleUnitChatPrefab;
    GameObject mBottomHelpPrefab;
    GameObject mCenterHelpPrefab;
    GameObject mTotalWarWaveClearPrefab;
    GameObject mReplayResultPrefab;
    GameObject mCombatUnitInfoPrefab;
    GameObject mBossHPPanelPrefab;
    GameObject mHPEventPanelPrefab;
    GameObject mExchangePurchasePrefab;

    //---------------------------
    // Top
    //---------------------------
    [HideInInspector] public GameObject Top;

    /// <summary>
    /// These public fields hold scene instances rather than prefabs and are hidden in the
    /// Inspector; this class never creates, assigns or destroys them.
    /// </summary>
    [HideInInspector] public GameObject ReadyTurnBar;
    [HideInInspector] public GameObject Capacity;
    [HideInInspector] public GameObject TurnCounter;
    [HideInInspector] public GameObject WaveCounter;
    [HideInInspector] public GameObject CombatName;
    [HideInInspector] public GameObject LogViewState;
    [HideInInspector] public GameObject MenuNew;
    [HideInInspector] public GameObject MenuProgress;

    //---------------------------
    // Bottom
    //---------------------------
    [HideInInspector] public GameObject BattleUnits;
    [HideInInspector] public GameObject BattleOrders;
    [HideInInspector] public GameObject BattleMenu;

    //---------------------------
    // Center
    //---------------------------
    [HideInInspector] public GameObject CombatUnitInfo;

    /// <summary>
    /// Writes the loaded asset into the caller's cache field and returns it too, so each getter can
    /// load and cache in one conditional expression.
    /// </summary>
    private GameObject Load(out GameObject container, string prefabeName)
    {
        // If no asset exists at the path, Resources.Load returns null and the cache stays null, so
        // every later read retries the load; an asset of another type makes the explicit cast
        // throw InvalidCastException.
        container = (GameObject)Resources.Load("Prefabs_UI/" + prefabeName);
        return container;
    }

    public GameObject DeployUnitCommandPrefab
    {
        // The != test uses Unity's overloaded equality, so a cached prefab that has been destroyed
        // or unloaded also counts as null and is loaded again.
        get { return (mDeployUnitCommandPrefab != null) ? mDeployUnitCommandPrefab : Load(out mDeployUnitCommandPrefab, "tooltip_unit_command"); }
    }
    public GameObject ReadyTurnBarPrefab
    {
        // The first read loads Prefabs_UI/B_Production_PC_Anchor into mReadyTurnBarPrefab; a
        // second read finds the field non-null and returns it without calling Resources.
        get { return (mReadyTurnBarPrefab != null) ? mReadyTurnBarPrefab : Load(out mReadyTurnBarPrefab, "B_Production_PC_Anchor"); }
    }
    public GameObject CapacityPrefab
    {
        get { return mCapacityPrefab != null ? mCapacityPrefab : Load(out mCapacityPrefab, "B_Capacity_unit_PC_Anchor"); }
    }
    public GameObject TurnCounterPrefab
    {
        get { return (mTurnCounterPrefab != null) ? mTurnCounterPrefab : Load(out mTurnCounterPrefab, "B_Combat_Turn_Anchor_TW"); }
    }
    public GameObject WaveCounterPrefab
    {
        get { return (mWaveCounterPrefab != null) ? mWaveCounterPrefab : Load(out mWaveCounterPrefab, "B_Combat_Wave_Anchor"); }
    }
    public GameObject CombatNamePrefab
    {
        get { return (mCombatNamePrefab != null) ? mCombatNamePrefab : Load(out mCombatNamePrefab, "B_CombatName_PC_Anchor"); }
    }
    public GameObject LogViewStatePrefab
    {
        get { return (mLogViewStatePrefab != null) ? mLogViewStatePrefab : Load(out mLogViewStatePrefab, "B_Request_State_PC_Anchor"); }
    }
    public GameObject MenuNewPrefab
    {
        get { return (mMenuNewPrefab != null) ? mMenuNewPrefab : Load(out mMenuNewPrefab, "B_MenuNew_Anchor"); }
    }
    public GameObject MenuProgressPrefab
    {
        get { return (mMenuProgressPrefab != null) ? mMenuProgressPrefab : Load(out mMenuProgressPrefab, "B_MenuProgress_AnchorNew"); }
    }

    public GameObject BattleUnitsPrefab
    {
        // Property names do not match the asset names; BattleUnitsPrefab reads
        // dialog_build_dialog_Anchor, so to point at another asset change the string here.
        get { return (mBattleUnitsPrefab != null) ? mBattleUnitsPrefab : Load(out mBattleUnitsPrefab, "dialog_build_dialog_Anchor"); }
    }
    public GameObject CombatResultDialogPrefab
    {
        get { return mCombatResultDialogPrefab != null ? mCombatResultDialogPrefab : Load(out mCombatResultDialogPrefab, "B_CombatResult_dialog_Anchor"); }
    }
    public GameObject UnitLevelUpDialogPrefab
    {
        get { return mUnitLevelUpDialogPrefab != null ? mUnitLevelUpDialogPrefab : Load(out mUnitLevelUpDialogPrefab, "modal_unit_levelup_Anchor"); }
    }
    public GameObject BattleCommandPrefab
    {
        get { return (mBattleCommandPrefab != null) ? mBattleCommandPrefab : Load(out mBattleCommandPrefab, "tooltip_common_anchor"); }
    }
    public GameObject TacticRequestPrefab
    {
        get { return (mTacticRequestPrefab != null) ? mTacticRequestPrefab : Load(out mTacticRequestPrefab, "tooltip_tactic_request"); }
    }

    public GameObject BattleUnitChatPrefab
    {
        get { return (mBattleUnitChatPrefab != null) ? mBattleUnitChatPrefab : Load(out mBattleUnitChatPrefab, "battle_unit_chat_panel"); }
    }

    public GameObject BottomHelpPrefab
    {
        get { return (mBottomHelpPrefab != null) ? mBottomHelpPrefab : Load(out mBottomHelpPrefab, "bottom_help_panel"); }
    }
    public GameObject CenterHelpPrefab
    {
        get { return (mCenterHelpPrefab != null) ? mCenterHelpPrefab : Load(out mCenterHelpPrefab, "center_help_panel"); }
    }
    public GameObject TotalWarWaveClearPrefab
    {
        get { return (mTotalWarWaveClearPrefab != null) ? mTotalWarWaveClearPrefab : Load(out mTotalWarWaveClearPrefab, "B_TotalWarClear_dialog_Anchor"); }
    }
    public GameObject ReplayResultPrefab
    {
        get { return (mReplayResultPrefab != null) ? mReplayResultPrefab : Load(out mReplayResultPrefab, "replay_result_panel"); }
    }
    public GameObject CombatUnitInfoPrefab
    {
        get { return (mCombatUnitInfoPrefab != null) ? mCombatUnitInfoPrefab : Load(out mCombatUnitInfoPrefab, "combat_unit_info_panel"); }
    }
    public GameObject BossHPPanelPrefab
    {
        get { return (mBossHPPanelPrefab != null) ? mBossHPPanelPrefab : Load(out mBossHPPanelPrefab, "boss_hp_panel"); }
    }

    public GameObject HPEventPanelPrefab
    {
        get { return (mHPEventPanelPrefab != null) ? mHPEventPanelPrefab : Load(out mHPEventPanelPrefab, "hp_event_panel"); }
    }

    public GameObject ExchangePurchasePrefab
    {
        // A new prefab follows the same pattern: a private cache field and a getter that returns
        // it, or passes it by out to Load with the asset name.
        get { return (mExchangePurchasePrefab != null) ? mExchangePurchasePrefab : Load(out mExchangePurchasePrefab, "tooltip_exchange_purchase"); }
    }
};
