/*
 * Provides UI prefabs for tooltips, dialogs and tooltip column pieces. Each prefab is loaded from
 * Resources under "Prefabs_UI/" on its first request and cached in a private field. Every public
 * property checks its field, and when the field is empty it passes that field as the out target to
 * Load along with a fixed resource name, so one expression both fills the cache and returns the
 * prefab. Later reads return the stored reference. Each property owns one field and one name, so
 * adding a prefab means adding a field, a property and the matching resource under Prefabs_UI.
 */
using System;
using UnityEngine;

[Serializable]
public class _BasecampTooltipObjects
{
	/// <summary>
	/// None of these private fields carries SerializeField, so Unity leaves them out of
	/// serialization despite [Serializable]. They begin null and are filled only by the property
	/// getters.
	/// </summary>
	private GameObject mBuildArsenelPrefab;

	private GameObject mBuildCompletePrefab;

	private GameObject mBuildProgressPrefab;

	private GameObject mBuildSellPrefab;

	private GameObject mBuildSellUnitPrefab;

	private GameObject mBuildUpgradePrefab;

	private GameObject mBuildStatePrefab;

	private GameObject mBuildRefineryPrefab;

	private GameObject mProductCancelPrefab;

	private GameObject mConstructCancelPrefab;

	private GameObject mBuildInstantPrefab;

	private GameObject mBuildUnitPrefab;

	private GameObject mCommonTooltipPrefab;

	private GameObject mUnitInfoDialogPrefab;

	private GameObject mUnitCommandPrefab;

	private GameObject mMapExpandPrefab;

	private GameObject mBuildGatherPrefab;

	private GameObject mFriendActionPrefab;

	private GameObject mFriendUnitPrefab;

	private GameObject mSupportDetailPrefab;

	private GameObject mSupportNormalPrefab;

	private GameObject mBalloonPrefab;

	private GameObject mColumnBuildTimePrefab;

	private GameObject mColumnItemPrefab;

	private GameObject mColumnLabelPrefab;

	private GameObject mColumnUpIconLabelPrefab;

	private GameObject mColumnDetailLabelPrefab;

	private GameObject mColumnNeedCostPrefab;

	private GameObject mColumnNeedCostNoButtonPrefab;

	private GameObject mColumnNoticePrefab;

	private GameObject mColumnAttackStylePrefab;

	private GameObject mColumnAttackAbilityPrefab;

	private GameObject mColumnTextPrefab;

	private GameObject mColumnBarPrefab;

	private GameObject mHelpBuildPrefab;

	private GameObject mHelpUnitPrefab;

	private GameObject mUnitChatPrefab;

	private GameObject mHelpNeighborSupportPrefab;

	private GameObject mTooltipAttackSignPrefab;

	private GameObject mTooltipInvadePrefab;

	private GameObject mExchangePurchasePrefab;

	/// <summary>
	/// The resource path is the "Prefabs_UI/" prefix joined to the given name; for example,
	/// "tooltip_build_sell" becomes "Prefabs_UI/tooltip_build_sell". Resources.Load returns null
	/// when no asset exists at that path, which leaves the field null so the next read retries. The
	/// explicit (GameObject) cast, unlike an as cast, throws InvalidCastException if the path
	/// resolves to an asset of another type.
	/// </summary>
	private GameObject Load(out GameObject container, string prefabeName)
	{
		container = (GameObject)Resources.Load("Prefabs_UI/" + prefabeName);
		return container;
	}

	public GameObject BuildArsenelPrefab
	{
		get
		{
			// The field name spells Arsenel while the resource is "tooltip_build_arsenal"; only
			// the string decides which asset loads. The null test uses UnityEngine.Object's
			// overloaded !=, so a destroyed cached prefab is treated as missing and loaded again.
			return (!(mBuildArsenelPrefab != null)) ? Load(out mBuildArsenelPrefab, "tooltip_build_arsenal") : mBuildArsenelPrefab;
		}
	}

	public GameObject BuildCompletePrefab
	{
		get
		{
			return (!(mBuildCompletePrefab != null)) ? Load(out mBuildCompletePrefab, "tooltip_build_complete") : mBuildCompletePrefab;
		}
	}

	public GameObject BuildProgressPrefab
	{
		get
		{
			return (!(mBuildProgressPrefab != null)) ? Load(out mBuildProgressPrefab, "tooltip_build_progress") : mBuildProgressPrefab;
		}
	}

	public GameObject BuildSellPrefab
	{
		get
		{
			return (!(mBuildSellPrefab != null)) ? Load(out mBuildSellPrefab, "tooltip_build_sell") : mBuildSellPrefab;
		}
	}

	public GameObject BuildSellUnitPrefab
	{
		get
		{
			// This is separate from BuildSellPrefab: it has a different resource and its own cache
			// field, so loading one never fills the other.
			return (!(mBuildSellUnitPrefab != null)) ? Load(out mBuildSellUnitPrefab, "tooltip_build_sell_unit") : mBuildSellUnitPrefab;
		}
	}

	public GameObject BuildUpgradePrefab
	{
		get
		{
			return (!(mBuildUpgradePrefab != null)) ? Load(out mBuildUpgradePrefab, "tooltip_build_upgrade") : mBuildUpgradePrefab;
		}
	}

	public GameObject BuildStatePrefab
	{
		get
		{
			return (!(mBuildStatePrefab != null)) ? Load(out mBuildStatePrefab, "tooltip_build_state") : mBuildStatePrefab;
		}
	}

	public GameObject BuildRefineryPrefab
	{
		get
		{
			// The resource name drops the build_ prefix used by its neighbours and is just
			// "tooltip_refinery".
			return (!(mBuildRefineryPrefab != null)) ? Load(out mBuildRefineryPrefab, "tooltip_refinery") : mBuildRefineryPrefab;
		}
	}

	public GameObject ProductCancelPrefab
	{
		get
		{
			return (!(mProductCancelPrefab != null)) ? Load(out mProductCancelPrefab, "tooltip_product_cancel") : mProductCancelPrefab;
		}
	}

	public GameObject ConstructCancelPrefab
	{
		get
		{
			return (!(mConstructCancelPrefab != null)) ? Load(out mConstructCancelPrefab, "tooltip_construct_cancel") : mConstructCancelPrefab;
		}
	}

	public GameObject BuildInstantPrefab
	{
		get
		{
			return (!(mBuildInstantPrefab != null)) ? Load(out mBuildInstantPrefab, "tooltip_build_instant") : mBuildInstantPrefab;
		}
	}

	public GameObject BuildUnitPrefab
	{
		get
		{
			return (!(mBuildUnitPrefab != null)) ? Load(out mBuildUnitPrefab, "tooltip_build_unit") : mBuildUnitPrefab;
		}
	}

	public GameObject CommonTooltipPrefab
	{
		get
		{
			// Backed by "tooltip_common_anchor", not a name matching the property, so the string
			// must be kept in step with the resource file.
			return (!(mCommonTooltipPrefab != null)) ? Load(out mCommonTooltipPrefab, "tooltip_common_anchor") : mCommonTooltipPrefab;
		}
	}

	public GameObject UnitInfoDialogPrefab
	{
		get
		{
			// One of the dialog_ resources rather than a tooltip_ one; the string is passed as
			// written, capital A in "dialog_unit_info_Anchor" included.
			return (!(mUnitInfoDialogPrefab != null)) ? Load(out mUnitInfoDialogPrefab, "dialog_unit_info_Anchor") : mUnitInfoDialogPrefab;
		}
	}

	public GameObject UnitCommandPrefab
	{
		get
		{
			return (!(mUnitCommandPrefab != null)) ? Load(out mUnitCommandPrefab, "tooltip_unit_command") : mUnitCommandPrefab;
		}
	}

	public GameObject MapExpandPrefab
	{
		get
		{
			// Also loads a dialog_ resource, "dialog_map_expand", through the same Prefabs_UI
			// prefix.
			return (!(mMapExpandPrefab != null)) ? Load(out mMapExpandPrefab, "dialog_map_expand") : mMapExpandPrefab;
		}
	}

	public GameObject BuildGatherPrefab
	{
		get
		{
			return (!(mBuildGatherPrefab != null)) ? Load(out mBuildGatherPrefab, "tooltip_gather") : mBuildGatherPrefab;
		}
	}

	public GameObject FriendActionPrefab
	{
		get
		{
			return (!(mFriendActionPrefab != null)) ? Load(out mFriendActionPrefab, "tooltip_friend_action") : mFriendActionPrefab;
		}
	}

	public GameObject FriendUnitPrefab
	{
		get
		{
			return (!(mFriendUnitPrefab != null)) ? Load(out mFriendUnitPrefab, "tooltip_friend_unit") : mFriendUnitPrefab;
		}
	}

	public GameObject SupportDetailPrefab
	{
		get
		{
			return (!(mSupportDetailPrefab != null)) ? Load(out mSupportDetailPrefab, "tooltip_support_detail") : mSupportDetailPrefab;
		}
	}

	public GameObject SupportNormalPrefab
	{
		get
		{
			return (!(mSupportNormalPrefab != null)) ? Load(out mSupportNormalPrefab, "tooltip_support_normal") : mSupportNormalPrefab;
		}
	}

	public GameObject BalloonPrefab
	{
		get
		{
			// The property is BalloonPrefab but the resource is "tooltip_unit_balloon".
			return (!(mBalloonPrefab != null)) ? Load(out mBalloonPrefab, "tooltip_unit_balloon") : mBalloonPrefab;
		}
	}

	public GameObject ColumnBuildTimePrefab
	{
		get
		{
			// The Column properties from here to ColumnBarPrefab all use the "column_tooltip_"
			// prefix; for example, ColumnBuildTimePrefab loads
			// "Prefabs_UI/column_tooltip_build_time".
			return (!(mColumnBuildTimePrefab != null)) ? Load(out mColumnBuildTimePrefab, "column_tooltip_build_time") : mColumnBuildTimePrefab;
		}
	}

	public GameObject ColumnItemPrefab
	{
		get
		{
			return (!(mColumnItemPrefab != null)) ? Load(out mColumnItemPrefab, "column_tooltip_item") : mColumnItemPrefab;
		}
	}

	public GameObject ColumnLabelPrefab
	{
		get
		{
			return (!(mColumnLabelPrefab != null)) ? Load(out mColumnLabelPrefab, "column_tooltip_label") : mColumnLabelPrefab;
		}
	}

	public GameObject ColumnUpIconLabelPrefab
	{
		get
		{
			// The word order is reversed relative to the property: ColumnUpIconLabelPrefab loads
			// "column_tooltip_label_up_icon".
			return (!(mColumnUpIconLabelPrefab != null)) ? Load(out mColumnUpIconLabelPrefab, "column_tooltip_label_up_icon") : mColumnUpIconLabelPrefab;
		}
	}

	public GameObject ColumnDetailLabelPrefab
	{
		get
		{
			return (!(mColumnDetailLabelPrefab != null)) ? Load(out mColumnDetailLabelPrefab, "column_tooltip_detail_label") : mColumnDetailLabelPrefab;
		}
	}

	public GameObject ColumnNeedCostPrefab
	{
		get
		{
			return (!(mColumnNeedCostPrefab != null)) ? Load(out mColumnNeedCostPrefab, "column_tooltip_need_cost") : mColumnNeedCostPrefab;
		}
	}

	public GameObject ColumnNeedCostNoButtonPrefab
	{
		get
		{
			// This is a distinct resource from ColumnNeedCostPrefab with its own field, so the two
			// caches fill independently.
			return (!(mColumnNeedCostNoButtonPrefab != null)) ? Load(out mColumnNeedCostNoButtonPrefab, "column_tooltip_need_cost_no_button") : mColumnNeedCostNoButtonPrefab;
		}
	}

	public GameObject ColumnNoticePrefab
	{
		get
		{
			return (!(mColumnNoticePrefab != null)) ? Load(out mColumnNoticePrefab, "column_tooltip_notice") : mColumnNoticePrefab;
		}
	}

	public GameObject ColumnAttackStylePrefab
	{
		get
		{
			return (!(mColumnAttackStylePrefab != null)) ? Load(out mColumnAttackStylePrefab, "column_tooltip_attack_style") : mColumnAttackStylePrefab;
		}
	}

	public GameObject ColumnAttackAbilityPrefab
	{
		get
		{
			return (!(mColumnAttackAbilityPrefab != null)) ? Load(out mColumnAttackAbilityPrefab, "column_tooltip_attack_ability") : mColumnAttackAbilityPrefab;
		}
	}

	public GameObject ColumnTextPrefab
	{
		get
		{
			return (!(mColumnTextPrefab != null)) ? Load(out mColumnTextPrefab, "column_tooltip_text") : mColumnTextPrefab;
		}
	}

	public GameObject ColumnBarPrefab
	{
		get
		{
			return (!(mColumnBarPrefab != null)) ? Load(out mColumnBarPrefab, "column_tooltip_bar") : mColumnBarPrefab;
		}
	}

	public GameObject HelpBuildPrefab
	{
		get
		{
			return (!(mHelpBuildPrefab != null)) ? Load(out mHelpBuildPrefab, "tooltip_help_build") : mHelpBuildPrefab;
		}
	}

	public GameObject HelpUnitPrefab
	{
		get
		{
			return (!(mHelpUnitPrefab != null)) ? Load(out mHelpUnitPrefab, "tooltip_help_unit") : mHelpUnitPrefab;
		}
	}

	public GameObject UnitChatPrefab
	{
		get
		{
			// Loaded from "basecamp_unit_chat_panel", which has neither the tooltip_ nor the
			// dialog_ prefix used by the other resources.
			return (!(mUnitChatPrefab != null)) ? Load(out mUnitChatPrefab, "basecamp_unit_chat_panel") : mUnitChatPrefab;
		}
	}

	public GameObject HelpNeighborSupportPrefab
	{
		get
		{
			return (!(mHelpNeighborSupportPrefab != null)) ? Load(out mHelpNeighborSupportPrefab, "tooltip_help_neighbor_support") : mHelpNeighborSupportPrefab;
		}
	}

	public GameObject TooltipAttackSignPrefab
	{
		get
		{
			return (!(mTooltipAttackSignPrefab != null)) ? Load(out mTooltipAttackSignPrefab, "tooltip_attack_sign") : mTooltipAttackSignPrefab;
		}
	}

	public GameObject InvadePrefab
	{
		get
		{
			// The public name InvadePrefab differs from its field mTooltipInvadePrefab; the field
			// and the "tooltip_invade" string are what the getter actually uses.
			return (!(mTooltipInvadePrefab != null)) ? Load(out mTooltipInvadePrefab, "tooltip_invade") : mTooltipInvadePrefab;
		}
	}

	public GameObject ExchangePurchasePrefab
	{
		get
		{
			// This is the last of the lazy getters, with the same check, load and cache steps,
			// resolving to "Prefabs_UI/tooltip_exchange_purchase".
			return (!(mExchangePurchasePrefab != null)) ? Load(out mExchangePurchasePrefab, "tooltip_exchange_purchase") : mExchangePurchasePrefab;
		}
	}
}
