/*
 * Fills a tactic tooltip's expandable panel with rows: the name, a description notice, cooldowns,
 * a supply or energy cost chosen by config, and the attack style for area-damage patterns.
 * UpdateInfo and UpdateInfoResearch build the same content in different row orders, and the
 * research version adds the unlock cost. Both clear the columns first so repeated calls do not
 * stack rows. ShowCoolTime only appends, so where its rows land depends on when it is called.
 */
using UnityEngine;

public class _tooltip_tactic_info : UI.TooltipBase {

	public UIExpandPanel expandPanel;
	public UILabel Label_Name;

	void Start()
	{
	}

    void Update()
    {
	}

	/// <summary>
	/// Here the cooldown rows come right after the description, before the cost.
	/// </summary>
	public void UpdateInfo(JsonTacticType jt)
    {
		expandPanel.ClearColumns();

		Label_Name.text = jt.name;
		UI.TooltipUtil.AddColumn_Notice(expandPanel, jt.description);

		ShowCoolTime(jt);

        // 작전 사용 시 소모 SP
        if(ContentsConfig.tactic_require_supply)
        {
            // The supply cost depends on the player's force level, so the same tactic can show a
            // different cost as the player levels up.
            int NeedSupplyForTactic = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, jt);
            UI.TooltipUtil.AddColumn_NeedCostSupply(expandPanel, NeedSupplyForTactic);
        }
        else
        {
            UI.TooltipUtil.AddColumn_NeedCostEnergy(expandPanel, jt.energy);
        }

		if( Util.IsAreaDamagePattern(jt.damage_pattern) ) {
			UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, jt);
			// Adds an empty text row after the attack-style row.
			UI.TooltipUtil.AddColumn_Text(expandPanel, string.Empty, 10f);
		}
	}

	/// <summary>
	/// only for tactic_info_component of _menu_research.
	/// </summary>
	public void UpdateInfoResearch(JsonTacticType jt)
	{
		expandPanel.ClearColumns();

		Label_Name.text = jt.name;
		UI.TooltipUtil.AddColumn_Notice(expandPanel, jt.description);
		
		// 작전 사용 시 소모 SP
		if(ContentsConfig.tactic_require_supply)
		{
			int NeedSupplyForTactic = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, jt);
			UI.TooltipUtil.AddColumn_NeedCostSupply(expandPanel, NeedSupplyForTactic);
		}
		else
		{
			UI.TooltipUtil.AddColumn_NeedCostEnergy(expandPanel, jt.energy);
		}

		if( Util.IsAreaDamagePattern(jt.damage_pattern) ) {
			UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, jt);
		}

		// In this layout the cooldowns follow the cost and attack style and come before the
		// research-cost rows.
		ShowCoolTime(jt);

		// 작전을 연구하기 위해 필요한 골드/엘릭서
		UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_research_cost"));
		UI.TooltipUtil.AddColumn_BuildCost(expandPanel, jt.unlock_cost);
	}

	/// <summary>
	/// Show the prepare time and the cool time.
	/// </summary>
	/// <param name='jt'>
	/// Jt.
	/// </param>
	public void ShowCoolTime(JsonTacticType jt)
	{
		// 작전 준비 시간
		if( jt.prepare_cooltime > 0 ) {
			// A row is added only for a positive value; zero adds nothing.
			string sPrepareCooltime = UI.TooltipUtil.GetTacticPrepareCooltimeString(jt.prepare_cooltime);
			UI.TooltipUtil.AddColumn_Text(expandPanel, sPrepareCooltime);
		}

		// 작전 냉각 시간
		if(jt.cooltime>0) {
			string sCoolTime = LangConf.GetText("text_tactic_cooltime_title") + " : "
				+ UI.TooltipUtil.GetTacticCooltimeString(jt.cooltime);
			UI.TooltipUtil.AddColumn_Text(expandPanel, sCoolTime);
		}
	}


}
