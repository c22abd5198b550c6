/*
 * Shows a reward popup with a title, a description, resource panels and a grid of item and tactic
 * columns, and queues further rewards so they are shown one at a time. ShowReward adds a
 * RewardInfo to the queue and displays it at once only when the queue was empty. OnOK runs the
 * current OK callback, applies the front reward through Helper.Net.update_reward, and then either
 * shows the next queued entry or destroys the dialog. The static helpers fill an array of
 * RewardPanel from a JsonRewardType, and CommonRewardItemColumn fills one grid column.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UI;

public class CommonRewardDialog : ScriptBase
{
	public UILabel	Label_Title;
	public UILabel	Label_Desc;

	[Serializable]
	public class RewardPanel {
		public GameObject panel;
		public UISprite icon;
		public UILabel count;
		public UILabel rate;
		
		/// <summary>
		/// Scale the icon had the first time Show or ResizeIcon ran. Later resizes start from this
		/// value and not from a scale that an earlier resize already changed.
		/// </summary>
		private Vector3? orgIconSize = null;

		public RewardPanel()
		{
			if (null != rate)
				rate.text = string.Empty;
		}

		public RewardPanel(common_item_column c )
		{
			panel = c.panel;
			icon = c.icon;
			count = c.label;
			if (null != rate)
				rate.text = string.Empty;
		}

		/// <summary>
		/// Shows one resource amount on this panel. The tooltip help is turned on only when
		/// TooltipUtil returns a non-empty prefix for the cost type, and it is turned off
		/// otherwise, so a reused panel does not keep the help from an earlier reward.
		/// </summary>
		public void Show( CostValue _costValue, int _count )
		{
			if (orgIconSize == null) {
				orgIconSize = icon.transform.localScale;
			}
			
			{
				var comp = panel.GetComponent<WCPopupHelp>();
				if (comp != null) {
					var prefix = TooltipUtil.GetHelpLangPrefix( _costValue );
					var enable = !string.IsNullOrEmpty( prefix );
					if (enable) {
						comp.langHelpPrefix = prefix;
					}
					comp.enabled = enable;
				}
			}

			var iconName = TooltipUtil.GetCostIcon( _costValue );

			UIHelper.SetActive( panel, true );
			icon.spriteName = iconName;
			count.text = _count.ToString();
			Util.ResizeFixedSizeSprite(icon, orgIconSize.Value);
		}

		/// <summary>
		/// Scales the icon so its longer side equals size while keeping the atlas sprite's aspect
		/// ratio. For example, a 40x20 sprite with size 60 gives ratios 1.5 and 3; the smaller one,
		/// 1.5, is used, so the scale becomes 60x30.
		/// </summary>
		public void ResizeFitSize( float size ) {
			var originalWidth = icon.GetAtlasSprite().outer.width;
			var originalHeight = icon.GetAtlasSprite().outer.height;
			var widthRatio = size / originalWidth;
			var heightRatio = size / originalHeight;
			var usedRatio = Mathf.Min(widthRatio, heightRatio);
			icon.transform.localScale = new Vector3(usedRatio * originalWidth, usedRatio * originalHeight, 1.0f);
		}

		public void ResizeIcon()
		{
			if (orgIconSize == null) {
				orgIconSize = icon.transform.localScale;
			}
			Util.ResizeFixedSizeSprite(icon, orgIconSize.Value );
		}

		public void Hide()
		{
			UIHelper.SetActive( panel, false );
		}
	}

	public RewardPanel[]	rewardPanels;
	
	public UIGrid	itemGrid;
	public GameObject	ItemColumnPrefab;

	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject stretchedView;
	
	/// <summary>
	/// When true, OnOK applies rewards with RewardApply.extra_collect instead of
	/// RewardApply.normal.
	/// </summary>
	public bool alreadyAddDropped = false;
	
	// sometimes reward message need to be displayed in order.
	public class RewardInfo {
		public string rewardTitle;
		public string rewardDesc;
		public JsonRewardType jrt;
		public OKDelegate okDelegate;
	}
	
	/// <summary>
	/// Queue of pending rewards. Index 0 is the reward being shown now, and it is removed only
	/// after OnOK has applied it.
	/// </summary>
	private List<RewardInfo> rewardInfos = new List<RewardInfo>();
	
	public delegate void OKDelegate();

	private OKDelegate mOKDelegate;

	void Start()
	{

	}

	void OnEnable()
	{
		SFXTable.Play(SFX.CONGRATULATION_2);
	}

	private bool applyStretch = true;

	/// <summary>
	/// Starts the stretch coroutine once, on the first LateUpdate after the dialog is created. The
	/// flag stays false afterwards, so later frames do not stretch again.
	/// </summary>
	void LateUpdate()
	{
		if (applyStretch) {
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	IEnumerator ApplyStretch()
	{
		// Waits one more frame before stretching the drag panel around the grid.
		yield return null;
		if (dragPanelObject != null && itemGrid != null) {
			UIHelper.StretchGrid(dragPanelObject, itemGrid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom );
		}
	}

	/// <summary>
	/// The OK callback is cleared after it runs, so a second OnOK cannot call it again. Show sets
	/// the next entry's callback when another reward follows.
	/// </summary>
	void OnOK()
	{
		if (mOKDelegate != null) {
			mOKDelegate();
			mOKDelegate = null;
		}
	
		if (0 < rewardInfos.Count) {
			var jrt = rewardInfos[0].jrt;
			var apply = alreadyAddDropped ? Helper.Net.RewardApply.extra_collect : Helper.Net.RewardApply.normal; 
			Helper.Net.update_reward(jrt, gameObject, apply);
			rewardInfos.RemoveAt(0);
			if (0 < rewardInfos.Count) {
				// Turning the dialog off and on again replays OnEnable, so the congratulation
				// sound plays for each queued reward before Show refills the contents.
				NGUITools.SetActive(gameObject, false);
				NGUITools.SetActive(gameObject, true);
				Show(rewardInfos[0]);
				return;
			}
		}
		
		Destroy(gameObject);
	}
	
	
	public void ShowReward( string _rewardTitle, string _rewardDesc, JsonRewardType _jrt, OKDelegate okDelegate )
	{
		var rewardInfo = new RewardInfo();
		rewardInfo.rewardTitle = _rewardTitle;
		rewardInfo.rewardDesc = _rewardDesc;
		rewardInfo.jrt = _jrt;
		rewardInfo.okDelegate = okDelegate;
		
		rewardInfos.Add(rewardInfo);
		// Only the first queued entry is shown right away. Later entries wait until OnOK removes
		// the one ahead of them.
		if (rewardInfos.Count == 1) {
			Show(rewardInfos[0]);
		}
	}

    /// <summary>
    /// Counts the positive resource fields that ShowRewardPanel can display, checking the same
    /// eleven fields. For example, exp 10 and coin 5 with every other field 0 gives 2.
    /// </summary>
    public static int GetRewardPanelCount(JsonRewardType j)
    {
        int count = 0;

        if (j.exp > 0) count++;
        if (j.fame > 0) count++;

        if (j.coin > 0) count++;
        if (j.cash > 0) count++;

        if (j.energy > 0) count++;
        if (j.supply > 0) count++;
        if (j.fuel > 0) count++;

        if (j.leadership_max > 0) count++;
        if (j.energy_max > 0) count++;
        if (j.supply_max > 0) count++;
        if (j.fuel_max > 0) count++;

        return count;
    }

    /// <summary>
    /// Fills the panels in a fixed order: exp, fame, coin, cash, energy, supply, fuel, then the
    /// four max values. Each positive field takes the next panel. Rewards beyond the last panel are
    /// dropped, and unused panels are hidden. For example, with 3 panels and only exp and cash
    /// positive, panel 0 shows Exp, panel 1 shows Cash and panel 2 is hidden.
    /// </summary>
    public static void ShowRewardPanel(RewardPanel[] rewardPanels, JsonRewardType j)
    {
        int index = 0;

        int n = rewardPanels.Length;

        if (j.exp > 0 && index < n) rewardPanels[index++].Show(CostValue.Exp, j.exp);
        if (j.fame > 0 && index < n) rewardPanels[index++].Show(CostValue.Fame, j.fame);

        if (j.coin > 0 && index < n) rewardPanels[index++].Show(CostValue.Coin, j.coin);
        if (j.cash > 0 && index < n) rewardPanels[index++].Show(CostValue.Cash, j.cash);

        if (j.energy > 0 && index < n) rewardPanels[index++].Show(CostValue.Energy, j.energy);
        if (j.supply > 0 && index < n) rewardPanels[index++].Show(CostValue.Supply, j.supply);
        if (j.fuel > 0 && index < n) rewardPanels[index++].Show(CostValue.Fuel, j.fuel);

        if (j.leadership_max > 0 && index < n) rewardPanels[index++].Show(CostValue.LeadershipMax, j.leadership_max);
        if (j.energy_max > 0 && index < n) rewardPanels[index++].Show(CostValue.EnergyMax, j.energy_max);
        if (j.supply_max > 0 && index < n) rewardPanels[index++].Show(CostValue.SupplyMax, j.supply_max);
        if (j.fuel_max > 0 && index < n) rewardPanels[index++].Show(CostValue.FuelMax, j.fuel_max);

        for (int i = index; i < rewardPanels.Length; i++) rewardPanels[i].Hide();
    }

    /// <summary>
    /// Only GameItemType items are shown. For any other kind, the panel's state is left unchanged.
    /// </summary>
    public static void ShowItemPanel(RewardPanel rewardPanel, JsonGenericItem item)
    {
        if (item.kind == "GameItemType") {
            UIHelper.SetActive(rewardPanel.panel, true);
            TooltipUtil.ShowGenericItem(item, rewardPanel.icon, rewardPanel.count);
        }
    }
    
    void Show( RewardInfo info )
	{
		SFXTable.Play(SFX.CONGRATULATION_1);

        var jrt = info.jrt;
        Label_Title.text = info.rewardTitle;
        Label_Desc.text = info.rewardDesc;
		mOKDelegate = info.okDelegate;
  
        ShowRewardPanel(rewardPanels, jrt);

		// Generic item list
		if (itemGrid != null)
		{
			// Removes the previous reward's columns so a queued reward does not add to the old
			// ones.
			ClearItemGrid();
			int columnCount = 0;

            if ( jrt.items != null ) {
                foreach (var item in jrt.items) {
                    if ("GameItemType" == item.kind) {
                        // columnCount keeps counting across items and unlocks, so column names
                        // stay unique in the shared grid. For example, two items and one tactic
                        // give column_0, column_1 and column_2.
                        var cname = "column_" + columnCount;
                        var obj = AddPrefab(itemGrid.gameObject, ItemColumnPrefab, cname);
                        var column = obj.GetComponent<CommonRewardItemColumn>();
                        if (column != null) {
                            column.SetItem(item);
                        }
                        ++columnCount;
                    }
                }
                itemGrid.Reposition();
            }
            
            // Only TacticType unlocks become columns. Other unlock kinds are skipped and do not
            // use a column index.
            if (jrt.unlocks != null) {
                foreach (var unlock in jrt.unlocks) {
                    if ("TacticType" == unlock.kind) {
                        var cname = "column_" + columnCount;
                        var obj = AddPrefab(itemGrid.gameObject, ItemColumnPrefab, cname);
                        var column = obj.GetComponent<CommonRewardItemColumn>();
                        if (column != null) {
                            column.SetItem(unlock);
                        }
                        ++columnCount;
                    }
                }
                itemGrid.Reposition();
            }
        }
    }

    private void ClearItemGrid()
    {
        if (itemGrid != null) {
            Transform gridTransform = itemGrid.gameObject.transform;
            for (int i = 0; i < gridTransform.childCount; ++i) {
                Transform child = gridTransform.GetChild(i);
                // Destroy takes effect only at the end of the frame. Deactivating the child first
                // hides it at once. Because the child count does not change inside this loop, the
                // index-based loop visits every child.
                child.gameObject.active = false;
                Destroy(child.gameObject);
            }
        }
    }
}

public class CommonRewardItemColumn : MonoBehaviour
{
    public UILabel itemTitle;
    public UILabel itemName;
    public UISprite itemSprite;

    void Start()
    {
    }

    void Update()
    {
    }
    
    /// <summary>
    /// Fills the column from the game item metadata. An unknown id leaves the column untouched and
    /// returns, except "energy-100%", which gets a built-in type with an energy sprite, a localized
    /// name and an empty title.
    /// </summary>
    public void SetItem(JsonGenericItem item)
    {
        if ("GameItemType" == item.kind) {
            JsonGameItemType itemType = null;
            var name = string.Empty;
            var title = LangConf.GetText("text_reward_item");

            if (!Mode.meta.gameItemTypes.TryGetValue(item.id, out itemType)) {
                if (DebugHelper.enableLog) {
                    Debug.LogWarning("Unknown GameItemType: " + item.id);
                }
                if (item.id == "energy-100%") {
                    title = string.Empty;
                    
                    itemType = new JsonGameItemType();
                    name = LangConf.GetText("text_game_item_energy_refill");
                    itemType.sprite = "energy-2";
                }
                else {
                    return;
                }
            } else {
                name = itemType.name;
            }
            
            itemTitle.text = title;
            // A count of 1 or less shows only the name. For example, a count of 3 shows "Name x
            // 3".
            itemName.text = name + (item.count <= 1 ? string.Empty : (" x " + item.count));
            itemSprite.spriteName = itemType.sprite;
            itemSprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Fills the column for a tactic unlock from the tactic type metadata. Kinds other than
    /// TacticType are ignored.
    /// </summary>
    public void SetItem(JsonGenericType item)
    {
        if ("TacticType" == item.kind) {
            var itemType = Mode.meta.tacticTypes[item.id];
            itemTitle.text = LangConf.GetText("text_reward_tactic");
            itemName.text = itemType.name;
            itemSprite.spriteName = itemType.sprite;
            itemSprite.MakePixelPerfect();
        }
    }
}
