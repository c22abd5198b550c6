/*
 * Lazily loads and caches the UI prefab assets used by the base camp screens, each from a
 * Prefabs_UI folder under a Resources directory. Every public prefab property checks its private
 * backing field and calls Load only when that field compares equal to null. Load fills the field
 * through its out parameter and also returns the loaded object, so the first read pays for the
 * load and later reads reuse the cached reference. The class also carries nine public GameObject
 * slots hidden from the Inspector, which it never reads or writes itself. Because Resources.Load
 * is a Unity API, read the properties from the main thread.
 */
using UnityEngine;

/// <summary>
/// Unity serializes the public fields when this class sits inside a serialized object, but skips
/// private fields that lack SerializeField. Every prefab cache therefore starts out null after
/// deserialization and is loaded again on demand.
/// </summary>
[System.Serializable]
public class _BasecampUIObjects
{
	/// <summary>
	/// Caches for the persistent screen parts. Null means not yet loaded or not found. The getters
	/// test with Unity's overloaded comparison, so an asset that Unity has destroyed or unloaded
	/// also reads as null and is loaded again on the next access.
	/// </summary>
	private GameObject mTopPrefab = null;
	private GameObject mMenuPrefab = null;
	private GameObject mFriendsPrefab = null;
	private GameObject mRequestsPrefab = null;
	private GameObject mMissionPrefab = null;
	private GameObject mBottomLeftPrefab = null;
    /// <summary>
    /// Same cache role as its neighbours despite the different indentation. GiftButtonMenuPrefab
    /// fills it.
    /// </summary>
    private GameObject mGiftButtonMenuPrefab = null;
	private GameObject mGroundRemovePrefab = null;
	private GameObject mNotificationPrefab = null;
	private GameObject mScrollNoticePrefab = null;
	private GameObject mRankingPrefab = null;
	private GameObject mRevengePrefab = null;
	private GameObject mCenterHelpPrefab = null;	

	/// <summary>
	/// HideInInspector keeps these public slots out of the Inspector while leaving them
	/// serializable. Nothing here ties Top to TopPrefab, so code that instantiates a prefab must
	/// store the instance here itself.
	/// </summary>
	[HideInInspector]
	public GameObject Top = null;
	[HideInInspector]
	public GameObject Menu = null;
	[HideInInspector]
	public GameObject Friends = null;
	[HideInInspector]
	public GameObject Requests = null;
	[HideInInspector]
	public GameObject Mission = null;
	[HideInInspector]
	public GameObject BottomLeft = null;
	[HideInInspector]
	public GameObject Notification = null;
	[HideInInspector]
	public GameObject ScrollNotice = null;
	[HideInInspector]
	public GameObject Ranking = null;

	/// <summary>
	/// Dialog and panel caches, with the same null-means-load contract as the fields above.
	/// </summary>
	private GameObject mCashChargeDialogPrefab = null;
	private GameObject mMedalShoppingDialogPrefab = null;
	private GameObject mVipInfoDialogPrefab = null;
	private GameObject mCashEventDialogPrefab = null;
	private GameObject mGoldChargeDialogPrefab = null;
	private GameObject mMissionCompleteDialogPrefab = null;
	private GameObject mUserLevelUpDialogPrefab = null;
	/// <summary>
	/// Lacks the Prefab suffix but is a cache like the rest. The ModalRankInfoHelp property fills
	/// it.
	/// </summary>
	private GameObject mModalRankInfoHelp = null;
	private GameObject mRecoverAllUnitDialogPrefab = null;
	private GameObject mScoutBasecampPrefab = null;
	private GameObject mCommonDialogPrefab = null;
	private GameObject mCommonInputDialogPrefab = null;
	private GameObject mCommonBuildDialog_Prefab = null;
	private GameObject mVisitFriendAskPrefab = null;
	private GameObject mBulkCollectResourcePrefab = null;
	private GameObject mGiftFriendsPrefab = null;
	private GameObject mUnitBonusSelectPanelPrefab = null;
	private GameObject mNPCBonusSelectPanelPrefab = null;
	private GameObject mNPCBonusManagePanelPrefab = null;
	private GameObject mCommonRewardDialogPrefab = null;
	private GameObject mCommonRewardMiniDialogPrefab = null;
	private GameObject mCommonItemRewardDialogPrefab = null;
	private GameObject mSocialHelpPrefab = null;
	private GameObject mSocialAttackPrefab = null;
	private GameObject mPVPInvasionPrefab = null;
	private GameObject mMyInfoDialogPrefab = null;
	private GameObject mPVPStartPrefab = null;
	private GameObject mPVPDefensePrefab = null;
	private GameObject mOperationMenuPrefab = null;
	private GameObject mFriendFacePrefab = null;
	private GameObject mNewOptionDialogPrefab = null;
	private GameObject mCSDialogPrefab = null;
	private GameObject mItemMixDialogPrefab = null;
	private GameObject mTrainingItemMixDialogPrefab = null; //전투실습용 부품 합성 다이얼로그 ^__^'
	private GameObject mItemArrayMixDialogPrefab = null;

	/// <summary>
	/// Cache for NPCManageDialogPrefab.
	/// </summary>
	private GameObject mNPCManageDialogPrefab = null;

	/// <summary>
	/// Cache for LadderUIPrefab. The ladder search and combat apply caches follow further down.
	/// </summary>
	private GameObject mLadderUIPrefab = null;

	/// <summary>
	/// Caches for the corps screens, each filled by the property of the matching name.
	/// </summary>
	private GameObject mCorpsUIPrefab = null;
	private GameObject mCorpsInfoUIPrefab = null;
	private GameObject mDoubleCheckAskUIPrefab = null;
	private GameObject mCorpsCreateUIPrefab = null;
	private GameObject mCorpsMemberContextMenuUIPrefab = null;
	private GameObject mCorpsChargeBombUIPrefab = null;
	private GameObject mCorpsChangeBombUIPrefab = null;

	private GameObject mLadderSearchPrefab = null;

	/// <summary>
	/// Two variants of the column tile image dialog, loaded from separate asset names, so each can
	/// be missing on its own.
	/// </summary>
	private GameObject mDialogColumnTileImagePrefab = null;
	private GameObject mDialogColumnTileImageMysteryBoxPrefab = null;

	private GameObject mRankChangeDialogPrefab = null;

	private GameObject mLadderCombatApplyDialogPrefab = null;

	private GameObject mAttendanceCheckDialogPrefab = null;

	private GameObject mNPCHelpInvasionPrefab = null;

	private GameObject mCorpsCombatOrderDialogPrefab = null;

	/// <summary>
	/// These first two fields carry no Prefab suffix, yet hold prefab assets like every other cache
	/// here.
	/// </summary>
	private GameObject mCorpsWatchReplayWithCost = null;
	private GameObject mCorpsGreetingsEdit = null;
	private GameObject mCorpsChatPrefab = null;

	/// <summary>
	/// Builds the path by plain concatenation, so "main_top_Anchor" becomes
	/// "Prefabs_UI/main_top_Anchor", with no file extension. Resources.Load returns null when no
	/// asset matches, and the cast passes that through. The caller's field then stays null and the
	/// next property read tries again. An asset at that path that is not a GameObject makes the
	/// explicit cast throw InvalidCastException.
	/// </summary>
	private GameObject Load(out GameObject container, string prefabeName)
	{
		// Assigning through out writes straight into the caller's backing field before returning.
		// That is what lets each getter fill its cache inside a single conditional expression.
		container = (GameObject)Resources.Load("Prefabs_UI/" + prefabeName);
		return container;
	}

	/// <summary>
	/// On the first read of TopPrefab, mTopPrefab is null, so Load(out mTopPrefab,
	/// "main_top_Anchor") stores and returns the asset. A second read returns mTopPrefab without
	/// touching Resources. The result is the prefab asset itself, not a scene object, so callers
	/// instantiate it before showing it.
	/// </summary>
	public GameObject TopPrefab { get { return mTopPrefab != null ? mTopPrefab : Load(out mTopPrefab, "main_top_Anchor"); } }
	public GameObject MenuPrefab { get { return mMenuPrefab != null ? mMenuPrefab : Load(out mMenuPrefab, "main_menu_btns_Anchor"); } }
	public GameObject FriendsPrefab { get { return mFriendsPrefab != null ? mFriendsPrefab : Load(out mFriendsPrefab, "dialog_friends_Anchor"); } }
	public GameObject RequestsPrefab { get { return mRequestsPrefab != null ? mRequestsPrefab : Load(out mRequestsPrefab, "dialog_requests_Anchor"); } }
	public GameObject MissionPrefab { get { return mMissionPrefab != null ? mMissionPrefab : Load(out mMissionPrefab, "dialog_order_dialog_Anchor"); } }
	/// <summary>
	/// Each asset string must match a file name under Prefabs_UI. Renaming an asset without editing
	/// its string makes the property return null on every read.
	/// </summary>
	public GameObject BottomLeftPrefab { get { return mBottomLeftPrefab != null ? mBottomLeftPrefab : Load(out mBottomLeftPrefab, "bottom_left_Anchor"); } }
	public GameObject GiftButtonMenuPrefab { get { return mGiftButtonMenuPrefab != null ? mGiftButtonMenuPrefab : Load(out mGiftButtonMenuPrefab, "main_gift_btns_Anchor"); } }
	public GameObject GroundRemovePrefab { get { return mGroundRemovePrefab != null ? mGroundRemovePrefab : Load(out mGroundRemovePrefab, "ground_remove_Anchor"); } }
	/// <summary>
	/// These asset names drop the _Anchor suffix that the ones above use. The string, not the
	/// property name, decides which file loads.
	/// </summary>
	public GameObject NotificationPrefab { get { return mNotificationPrefab != null ? mNotificationPrefab : Load(out mNotificationPrefab, "notification_panel"); } }
	public GameObject ScrollNoticePrefab { get { return mScrollNoticePrefab != null ? mScrollNoticePrefab : Load(out mScrollNoticePrefab, "notice_scrolling_panel"); } }
	public GameObject RankingPrefab { get { return mRankingPrefab != null ? mRankingPrefab : Load(out mRankingPrefab, "ranking_dialog"); } }
	/// <summary>
	/// RevengePrefab and CenterHelpPrefab, like GiftButtonMenuPrefab and GroundRemovePrefab, have
	/// no matching public slot among the hidden fields.
	/// </summary>
	public GameObject RevengePrefab { get { return mRevengePrefab != null ? mRevengePrefab : Load(out mRevengePrefab, "revenge_dialog"); } }
	public GameObject CenterHelpPrefab { get { return mCenterHelpPrefab != null ? mCenterHelpPrefab : Load(out mCenterHelpPrefab, "center_help_panel"); } }

	/// <summary>
	/// Modal dialogs follow the same pattern. A missing asset raises no error here, so each read
	/// keeps querying Resources until the asset can be found.
	/// </summary>
	public GameObject CashChargeDialogPrefab { get { return mCashChargeDialogPrefab != null ? mCashChargeDialogPrefab : Load(out mCashChargeDialogPrefab, "modal_cash_charge_Anchor"); } }
	public GameObject MedalShoppingDialogPrefab { get { return mMedalShoppingDialogPrefab != null ? mMedalShoppingDialogPrefab : Load(out mMedalShoppingDialogPrefab, "modal_medal_shop_Anchor"); } }
	public GameObject VipInfoDialogPrefab { get { return mVipInfoDialogPrefab != null ? mVipInfoDialogPrefab : Load(out mVipInfoDialogPrefab, "modal_vip_info"); } }
	public GameObject CashEventDialogPrefab { get { return mCashEventDialogPrefab != null ? mCashEventDialogPrefab : Load(out mCashEventDialogPrefab, "modal_cash_event_Anchor"); } }
	public GameObject GoldChargeDialogPrefab { get { return mGoldChargeDialogPrefab != null ? mGoldChargeDialogPrefab : Load(out mGoldChargeDialogPrefab, "NONE"); } }
	public GameObject MissionCompleteDialogPrefab { get { return mMissionCompleteDialogPrefab != null ? mMissionCompleteDialogPrefab : Load(out mMissionCompleteDialogPrefab, "modal_order_complete_Anchor"); } }
	public GameObject UserLevelUpDialogPrefab { get { return mUserLevelUpDialogPrefab != null ? mUserLevelUpDialogPrefab : Load(out mUserLevelUpDialogPrefab, "modal_user_levelup_Anchor"); } }
	/// <summary>
	/// Returns a prefab in the same way as the ...Prefab properties despite its shorter name.
	/// </summary>
	public GameObject ModalRankInfoHelp { get { return mModalRankInfoHelp != null ? mModalRankInfoHelp : Load(out mModalRankInfoHelp, "modal_rank_help"); } }
	public GameObject RecoverAllUnitDialogPrefab { get { return mRecoverAllUnitDialogPrefab != null ? mRecoverAllUnitDialogPrefab : Load(out mRecoverAllUnitDialogPrefab, "modal_recover_all_units_Anchor"); } }
	public GameObject ScoutBasecampPrefab { get { return mScoutBasecampPrefab != null ? mScoutBasecampPrefab : Load(out mScoutBasecampPrefab, "modal_ask_scout_basecamp_Anchor"); } }
	public GameObject CommonDialogPrefab { get { return mCommonDialogPrefab != null ? mCommonDialogPrefab : Load(out mCommonDialogPrefab, "modal_common_Anchor"); } }
	public GameObject CommonInputDialogPrefab { get { return mCommonInputDialogPrefab != null ? mCommonInputDialogPrefab : Load(out mCommonInputDialogPrefab, "modal_common_simple_input_Anchor"); } }
	/// <summary>
	/// The property name ends in _Prefab, while the asset name uses the dialog_ ... _Anchor form.
	/// </summary>
	public GameObject CommonBuildDialog_Prefab { get { return mCommonBuildDialog_Prefab != null ? mCommonBuildDialog_Prefab : Load(out mCommonBuildDialog_Prefab, "dialog_build_dialog_Anchor"); } }
	public GameObject VisitFriendAskPrefab { get { return mVisitFriendAskPrefab != null ? mVisitFriendAskPrefab : Load(out mVisitFriendAskPrefab, "modal_visit_friend_ask"); } }
	public GameObject BulkCollectResourcePrefab { get { return mBulkCollectResourcePrefab != null ? mBulkCollectResourcePrefab : Load(out mBulkCollectResourcePrefab, "modal_bulk_collect_resource"); } }
	public GameObject GiftFriendsPrefab { get { return mGiftFriendsPrefab != null ? mGiftFriendsPrefab : Load(out mGiftFriendsPrefab, "dialog_freegift_dialog_Anchor"); } }
	public GameObject UnitBonusSelectPanelPrefab { get { return mUnitBonusSelectPanelPrefab != null ? mUnitBonusSelectPanelPrefab : Load(out mUnitBonusSelectPanelPrefab, "unit_bonus_select_panel"); } }
	public GameObject NPCBonusSelectPanelPrefab { get { return mNPCBonusSelectPanelPrefab != null ? mNPCBonusSelectPanelPrefab : Load(out mNPCBonusSelectPanelPrefab, "npc_bonus_select_panel"); } }
	public GameObject NPCBonusManagePanelPrefab { get { return mNPCBonusManagePanelPrefab != null ? mNPCBonusManagePanelPrefab : Load(out mNPCBonusManagePanelPrefab, "npc_bonus_manage_panel"); } }
	/// <summary>
	/// These three asset names are PascalCase, unlike the lowercase names around them. The string
	/// has to match the file name as written.
	/// </summary>
	public GameObject CommonRewardDialogPrefab { get { return mCommonRewardDialogPrefab != null ? mCommonRewardDialogPrefab : Load(out mCommonRewardDialogPrefab, "CommonRewardDialog"); } }
	public GameObject CommonRewardMiniDialogPrefab { get { return mCommonRewardMiniDialogPrefab != null ? mCommonRewardMiniDialogPrefab : Load(out mCommonRewardMiniDialogPrefab, "CommonRewardMiniDialog"); } }
	public GameObject CommonItemRewardDialogPrefab { get { return mCommonItemRewardDialogPrefab != null ? mCommonItemRewardDialogPrefab : Load(out mCommonItemRewardDialogPrefab, "CommonItemRewardDialog"); } }
	public GameObject SocialHelpPrefab { get { return mSocialHelpPrefab != null ? mSocialHelpPrefab : Load(out mSocialHelpPrefab, "social_help_panel"); } }
	public GameObject SocialAttackPrefab { get { return mSocialAttackPrefab != null ? mSocialAttackPrefab : Load(out mSocialAttackPrefab, "social_attack_panel"); } }
	public GameObject PVPInvasionPrefab { get { return mPVPInvasionPrefab != null ? mPVPInvasionPrefab : Load(out mPVPInvasionPrefab, "pvp_invasion_panel"); } }
	/// <summary>
	/// Panels and dialogs from here on mostly omit the _Anchor suffix in their asset names.
	/// </summary>
	public GameObject MyInfoDialogPrefab { get { return mMyInfoDialogPrefab != null ? mMyInfoDialogPrefab : Load(out mMyInfoDialogPrefab, "my_info_dialog"); } }
	public GameObject PVPStartPrefab { get { return mPVPStartPrefab != null ? mPVPStartPrefab : Load(out mPVPStartPrefab, "pvp_start_panel"); } }
	public GameObject PVPDefensePrefab { get { return mPVPDefensePrefab != null ? mPVPDefensePrefab : Load(out mPVPDefensePrefab, "pvp_defense_panel"); } }
	public GameObject OperationMenuPrefab { get { return mOperationMenuPrefab != null ? mOperationMenuPrefab : Load(out mOperationMenuPrefab, "operation_menu_anchor"); } }
	public GameObject FriendFacePrefab { get { return mFriendFacePrefab != null ? mFriendFacePrefab : Load(out mFriendFacePrefab, "friend_face"); } }
	public GameObject NewOptionDialogPrefab { get { return mNewOptionDialogPrefab != null ? mNewOptionDialogPrefab : Load(out mNewOptionDialogPrefab, "option_dialog_new"); } }
	public GameObject CSDialogPrefab { get { return mCSDialogPrefab != null ? mCSDialogPrefab : Load(out mCSDialogPrefab, "modal_cs_dialog"); } }
	public GameObject ItemMixDialogPrefab { get { return mItemMixDialogPrefab != null ? mItemMixDialogPrefab : Load(out mItemMixDialogPrefab, "item_mix_dialog"); } }
	/// <summary>
	/// Fills the cache declared with the Korean comment. Its asset name says part, while the
	/// property says item.
	/// </summary>
	public GameObject TrainingItemMixDialogPrefab { get { return mTrainingItemMixDialogPrefab != null ? mTrainingItemMixDialogPrefab : Load(out mTrainingItemMixDialogPrefab, "training_part_mix_dialog"); } }
	public GameObject ItemArrayMixDialogPrefab { get { return mItemArrayMixDialogPrefab != null ? mItemArrayMixDialogPrefab : Load(out mItemArrayMixDialogPrefab, "item_array_mix_dialog"); } }
	/// <summary>
	/// Single cache and asset for NPC management, apart from the NPC bonus panels above.
	/// </summary>
	public GameObject NPCManageDialogPrefab { get { return mNPCManageDialogPrefab != null ? mNPCManageDialogPrefab : Load(out mNPCManageDialogPrefab, "npc_manage_dialog"); } }

	/// <summary>
	/// Ladder screen entry point. LadderSearchPrefab and LadderCombatApplyDialogPrefab load the
	/// related panels on their own.
	/// </summary>
	public GameObject LadderUIPrefab { get { return mLadderUIPrefab != null ? mLadderUIPrefab : Load(out mLadderUIPrefab, "dialog_ladder_main"); } }

	/// <summary>
	/// Main corps dialog. The corps info, create, member menu and bomb dialogs below each load
	/// separately, so opening one does not preload the others.
	/// </summary>
	public GameObject CorpsUIPrefab { get { return mCorpsUIPrefab != null ? mCorpsUIPrefab : Load(out mCorpsUIPrefab, "dialog_corps_main"); } }
	public GameObject CorpsInfoUIPrefab { get { return mCorpsInfoUIPrefab != null ? mCorpsInfoUIPrefab : Load(out mCorpsInfoUIPrefab, "modal_corps_info"); } }

	/// <summary>
	/// A generic confirmation modal listed among the corps entries. Its asset name carries no corps
	/// prefix.
	/// </summary>
	public GameObject DoubleCheckAskUIPrefab { get { return mDoubleCheckAskUIPrefab != null ? mDoubleCheckAskUIPrefab : Load(out mDoubleCheckAskUIPrefab, "modal_double_check_ask"); } }

	/// <summary>
	/// The asset name is create_corps_dialog, with words in a different order from the property
	/// name.
	/// </summary>
	public GameObject CorpsCreateUIPrefab { get { return mCorpsCreateUIPrefab != null ? mCorpsCreateUIPrefab : Load(out mCorpsCreateUIPrefab, "create_corps_dialog"); } }

	public GameObject CorpsMemberContextMenuUIPrefab { get { return mCorpsMemberContextMenuUIPrefab != null ? mCorpsMemberContextMenuUIPrefab : Load(out mCorpsMemberContextMenuUIPrefab, "modal_corps_member_context_menu"); } }

	/// <summary>
	/// Charge and change bomb dialogs differ by one word in both property and asset name. Check the
	/// string when editing either.
	/// </summary>
	public GameObject CorpsChargeBombUIPrefab { get { return mCorpsChargeBombUIPrefab != null ? mCorpsChargeBombUIPrefab : Load(out mCorpsChargeBombUIPrefab, "modal_corps_charge_bomb"); } }
	public GameObject CorpsChangeBombUIPrefab { get { return mCorpsChangeBombUIPrefab != null ? mCorpsChangeBombUIPrefab : Load(out mCorpsChangeBombUIPrefab, "modal_corps_change_bomb"); } }

	/// <summary>
	/// Lazily loads ladder_search_panel.
	/// </summary>
	public GameObject LadderSearchPrefab { get { return mLadderSearchPrefab != null ? mLadderSearchPrefab : Load(out mLadderSearchPrefab, "ladder_search_panel"); } }

	/// <summary>
	/// Both tile image getters are independent. Reading one never loads the other's asset.
	/// </summary>
	public GameObject DialogColumnTileImagePrefab { get { return mDialogColumnTileImagePrefab != null ? mDialogColumnTileImagePrefab : Load(out mDialogColumnTileImagePrefab, "dialog_column_tile_image"); } }
	public GameObject DialogColumnTileImageMysteryBoxPrefab { get { return mDialogColumnTileImageMysteryBoxPrefab != null ? mDialogColumnTileImageMysteryBoxPrefab : Load(out mDialogColumnTileImageMysteryBoxPrefab, "dialog_column_tile_image_mysterybox"); } }

	/// <summary>
	/// Lazily loads rank_change_dialog.
	/// </summary>
	public GameObject RankChangeDialogPrefab { get { return mRankChangeDialogPrefab != null ? mRankChangeDialogPrefab : Load(out mRankChangeDialogPrefab, "rank_change_dialog"); } }

	/// <summary>
	/// Lazily loads ladder_combat_apply_dialog.
	/// </summary>
	public GameObject LadderCombatApplyDialogPrefab { get { return mLadderCombatApplyDialogPrefab != null ? mLadderCombatApplyDialogPrefab : Load(out mLadderCombatApplyDialogPrefab, "ladder_combat_apply_dialog"); } }

	/// <summary>
	/// Lazily loads modal_attendance_check_dialog.
	/// </summary>
	public GameObject AttendanceCheckDialogPrefab { get { return mAttendanceCheckDialogPrefab != null ? mAttendanceCheckDialogPrefab : Load(out mAttendanceCheckDialogPrefab, "modal_attendance_check_dialog"); } }

	/// <summary>
	/// The asset is named pvp_npc_help, not after the property, so search by that string when
	/// locating the prefab.
	/// </summary>
	public GameObject NPCHelpInvasionPrefab { get { return mNPCHelpInvasionPrefab != null ? mNPCHelpInvasionPrefab : Load(out mNPCHelpInvasionPrefab, "pvp_npc_help"); } }

	/// <summary>
	/// The asset name adds _editing, which the property name does not show.
	/// </summary>
	public GameObject CorpsCombatOrderDialogPrefab { get { return mCorpsCombatOrderDialogPrefab != null ? mCorpsCombatOrderDialogPrefab : Load(out mCorpsCombatOrderDialogPrefab, "modal_corps_combat_order_editing"); } }
	/// <summary>
	/// Returns a prefab although the name lacks the Prefab suffix. It loads the longest asset name
	/// in the class.
	/// </summary>
	public GameObject CorpsWatchReplayWithCost { get { return mCorpsWatchReplayWithCost != null ? mCorpsWatchReplayWithCost : Load(out mCorpsWatchReplayWithCost, "modal_ask_watch_corps_replay_with_cost"); } }

	/// <summary>
	/// Also returns a prefab without the suffix. CorpsChatPrefab below keeps it, and both load from
	/// modal_corps_ names.
	/// </summary>
	public GameObject CorpsGreetingsEdit { get { return mCorpsGreetingsEdit != null ? mCorpsGreetingsEdit : Load(out mCorpsGreetingsEdit, "modal_corps_greetings_edit"); } }
	public GameObject CorpsChatPrefab { get { return mCorpsChatPrefab != null ? mCorpsChatPrefab : Load(out mCorpsChatPrefab, "modal_corps_chat"); } }
}
