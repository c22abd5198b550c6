/*
 * Builds and runs the upgrade confirm popup for a building. SetUpgradeBuilding chooses between two
 * paths. A normal level upgrade applies while the type still has a build cost for the next level.
 * A mix upgrade into the type named by id_up applies once every level cost is used. It fills
 * expandPanel with the gained values, the cost and in-progress notes, and stores building_ and
 * upgradeCost_, which OnOK and the two Do methods read later. OnOK adds a confirm ask for mixes
 * and an ExchangePurchase step when resources are lacking, and map-editor mode uses local editor
 * calls instead of requests.
 */
using UnityEngine;

public class _tooltip_build_upgrade : UI.ModalPopupAsk
{
    public UILabel     askLabel;
    public UILabel     okLabel;

    public GameObject  okButton;
    public GameObject  cancelButton;
    public GameObject  infoButton;

    public UIExpandPanel    expandPanel;

    Building building_;
    /// <summary>
    /// Cost picked by the last SetUpgradeBuilding and passed on to the upgrade or mix request.
    /// </summary>
    JsonBuildCost upgradeCost_ = null;

	// Use this for initialization
	void Start()
    {
        SetActive(false);
	}

    private bool firstTime = true;
    protected override void OnUpdate()
    {
        if (firstTime == true)
        {
            InitButtonPos();
            firstTime = false;
        }
    }

    /// <summary>
    /// True only when mixing is enabled, the type is mixable, and the level equals the number of
    /// build costs. With 5 costs, level 5 gives true and level 4 false. It reads building_, so
    /// SetUpgradeBuilding must have run.
    /// </summary>
    bool isMixUpgrade
    {
        get
        {
            JsonBuildingType bt;
            if (Mode.meta.buildingTypes.TryGetValue(building_.Type.id_, out bt))
            {
                if (ContentsConfig.enable_building_mix && bt.build_costs.Length == building_.jvalue_.level && (bt.isMixable == true))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public void SetUpgradeBuilding(BuildingControl _bc)
    {
        building_ = _bc.building_;

        askLabel.text = LangConf.GetText("text_upgrade_building");

        expandPanel.ClearColumns();

        JsonBuildCost upgradeCost = null;
        upgradeCost_ = null;

        // Resource generators are not treated as in production even while producing, so they can
        // still upgrade.
        bool inProduction = (_bc.isProductProgress == true && _bc.isResourceGenerator == false);

        bool isBombItem = false;

        JsonBuilding jb = building_.jvalue_;

        JsonBuildingType jbt;
        if (Mode.meta.buildingTypes.TryGetValue(building_.Type.id_, out jbt) == true)
        {            
            // build_costs[level] is the next level's cost. With 3 entries, level 2 still has a
            // level upgrade and level 3 does not.
            bool isLevelUpgrade = (jbt.build_costs.Length > building_.jvalue_.level);
            if(isLevelUpgrade == true || isMixUpgrade == true)
            {
                JsonRewardType newReward = null;
                JsonRegenType newRegen = null;
                // prevRegen is the regen at the current level; the regen column shows it beside
                // the new value.
                JsonRegenType prevRegen = (jbt.regen.Length < (jb.level - 1)) ? null : jbt.get_regen(jb.level);

                if(isLevelUpgrade == true)
                {
                    // A level upgrade shows the reward and regen of level + 1.
                    newReward = jbt.get_reward(jb.level + 1);
                    newRegen = (jbt.regen.Length < (jb.level + 1 - 1)) ? null : jbt.get_regen(jb.level + 1);
                }
                else
                {
                    JsonBuildingType mixJbt;
                    if(Mode.meta.buildingTypes.TryGetValue(jbt.id_up, out mixJbt) == true)
                    {
                        // multiply is the count of the mixed type's first build option, or 0 if it
                        // has none. newReward starts empty, adds the mixed type's level-1 reward,
                        // and removes this building's total reward up to its level after scaling
                        // it by multiply.
                        int multiply = (mixJbt.build_options == null || mixJbt.build_options.Length <= 0) ? 0 : mixJbt.build_options[0].count;
                        JsonRewardType total_reward = jbt.get_total_reward(jb.level);
                        total_reward.Multiply(multiply);
                        newReward = new JsonRewardType();
                        newReward.AddReward(mixJbt.get_reward(1));
                        newReward.RemoveReward(total_reward);
                        newRegen = (mixJbt.regen.Length <= 0) ? null : mixJbt.get_regen(1);
                    
                        // Set whenever the mix target type is found; it alone decides whether
                        // infoButton shows.
                        isBombItem = true;
                    }
                }

                // A reward counts only if one of the four max values is above zero, while any
                // regen entry counts. Defense buildings get the value block even with neither.
                bool hasReward = (newReward == null) ? false : (newReward.supply_max > 0 || newReward.fuel_max > 0 || newReward.leadership_max > 0 || newReward.energy_max > 0);
                bool hasRegen = (newRegen == null) ? false : true;
                bool hasDefense = hasReward || hasRegen || (_bc.isDefense == true);

                if(hasDefense == true)
                {
                    UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
                    UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_upgrade_value"));

                    if(hasReward == true)
                        UI.TooltipUtil.AddColumn_UpgradeReward(expandPanel, newReward);

                    if(hasRegen == true)
                        UI.TooltipUtil.AddColumn_UpgradeRegen(expandPanel, prevRegen, newRegen);

                    // These notes sit inside the value block, so an HQ or bomb building with no
                    // reward, regen or defense flag shows none of them.
                    if (_bc.isHeadquarter == true && ContentsConfig.enableLimitBuildingQuantityByHQ == true)
                    {
                        string text = LangConf.GetText("text_tooltip_column_upgrade_hq");
                        UI.TooltipUtil.AddColumn_NeedCost(expandPanel, CostValue.Item, "icon_bulldozer", text, false);
                    }
                    if (_bc.isDefense == true)
                    {
                        string text = LangConf.GetText("text_tooltip_column_upgrade_defense");
                        UI.TooltipUtil.AddColumn_NeedCostNoButton(expandPanel, CostValue.Item, "shovel", text, false);
                    }

                    if (_bc.isBomb == true)
                    {
                        string text = LangConf.GetText("text_tooltip_column_upgrade_bomb");
                        UI.TooltipUtil.AddColumn_NeedCost(expandPanel, CostValue.Item, "railwaygun_bullet_A", text, false);
                    }
                }

                int index = building_.jvalue_.level;
                // Once level reaches build_costs.Length, up_cost is used instead; with 3 entries
                // at level 3 it reads up_cost. If that is null, no cost rows appear and OK is
                // disabled.
                upgradeCost = (index >= jbt.build_costs.Length) ? jbt.up_cost : jbt.build_costs[index];

                if (upgradeCost != null)
                {
                    UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
                    UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_upgrade_cost"));

                    // Mix upgrades add an AddColumn_BuildUpCost row, built from the building and
                    // its type, ahead of the regular cost.
                    if (isLevelUpgrade == false && ContentsConfig.enable_building_mix == true)
                        UI.TooltipUtil.AddColumn_BuildUpCost(expandPanel, jb, jbt);

                    UI.TooltipUtil.AddColumn_BuildCost(expandPanel, upgradeCost);
                }

                // The in-progress notes explain why OK will be disabled below.
                if(inProduction == true)
                {
                    if (_bc.isBombingItem == true)
                    {
                        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_bomb_factory_in_progress_1"));
                        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_bomb_factory_in_progress_2"));
                        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_bomb_factory_in_progress_3"));
                    }
                    else
                    {
                        string textKey = (_bc.isResearch == false) ? "text_tooltip_column_product_in_progress" : "text_tooltip_column_research_in_progress";
                        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText(textKey));
                        UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
                    }
                }
            }
        }

        UIHelper.SetActive(infoButton, isBombItem);

        // OK needs a cost, requirements that CheckReq accepts, and no production in progress.
        bool enabled = (upgradeCost == null) ? false : ExchangePurchase.CheckReq(upgradeCost) && inProduction == false;

        upgradeCost_    = upgradeCost;
        // 최고레벨의 경우 어떻게 해도 강화버튼이 불가능함. Null로 체크됨.


        //믹스업일때는 레벨제한을 건다.
        if(isMixUpgrade == true)
        {
            // A mix also needs the BuildingControl's isEnableMixUpgrade. If no BuildingControl is
            // found, the earlier result stands.
            if (enabled == true)
            {
                BuildingControl bc = Util.GetBuildingControl(building_.gameObject);
                if(bc != null)
                    enabled = (enabled && (bc.isEnableMixUpgrade == true));
            }
        }

        UIHelper.EnableButton(okButton, enabled);

        InitButtonPos();
    }

    void InitButtonPos()
    {
        UIButtonOffsetEx okButtonOffset = okButton.GetComponent<UIButtonOffsetEx>();
        if(okButtonOffset != null)
        {
            okButtonOffset.Init();
        }

        UIButtonOffsetEx cancelButtonOffset = cancelButton.GetComponent<UIButtonOffsetEx>();
        if(cancelButtonOffset != null)
        {
            cancelButtonOffset.Init();
        }
    }

    /// <summary>
    /// When resources are lacking, the popup is hidden and ExchangePurchase shown, and the upgrade
    /// runs only from its success callback; otherwise it runs at once. Mixes first ask
    /// BuildingUpAsk and do the same inside its OK delegate.
    /// </summary>
    public void OnOK()
    {
        if(DebugHelper.enableLog)
            Debug.Log("UpgradeOK");

        if(building_ == null) {
            return;
        }

        bool LackResOnly = ExchangePurchase.IsLackResource(upgradeCost_);
        int ex_cash = ExchangePurchase.CalCash(upgradeCost_);

        if(isMixUpgrade == true)
        {
            string keyMessage1 = "BuildingUpAsk";

            Helper.View.Modal.ShowSimpleAsk(keyMessage1, "category_building", "buildingup", delegate()
                                            {
                if(LackResOnly == true)
                {
                    HideTooltip();
                    ExchangePurchase.Show(upgradeCost_, () =>
                                            {
                        DoMixBuilding();
                    }, null);
                }
                else
                {
                    DoMixBuilding();
                }
            }, null);
        }
        else
        {
            if(LackResOnly == true)
            {
                HideTooltip();
                ExchangePurchase.Show(upgradeCost_, () =>
                                      {
                    DoUpgradeBuilding();
                }, null);
            }
            else
            {
                DoUpgradeBuilding();
            }
        }
    }

    /// <summary>
    /// Re-checks building_ because it runs from callbacks, hides the popup, and looks the
    /// BuildingControl up again. Map-editor mode upgrades locally; otherwise upgradeCost_ is sent
    /// with the request.
    /// </summary>
    void DoUpgradeBuilding()
    {
        if(building_ == null) {
            return;
        }

        HideTooltip();

        BuildingControl bc = Util.GetBuildingControl(building_.gameObject);

        if(DebugConfig.isMapEditor == true)
        {
            bc.Editor_UpgradeBuilding();
        }
        else
        {
            bc.Request_UpgradeBuilding(upgradeCost_);
        }
    }

    /// <summary>
    /// Mix counterpart, using Editor_MixBuilding or Request_MixBuilding with the same stored cost.
    /// </summary>
    void DoMixBuilding()
    {
        if(building_ == null) {
            return;
        }

        HideTooltip();
        BuildingControl bc = Util.GetBuildingControl(building_.gameObject);

        if(DebugConfig.isMapEditor == true)
        {
            bc.Editor_MixBuilding();
        }
        else
        {
            bc.Request_MixBuilding(upgradeCost_);
        }
    }

    public void OnCancel()
    {
        if(DebugHelper.enableLog)
            Debug.Log("UpgradeCancel");
        HideTooltip();
    }
}
