/*
 * Fills a unit tooltip with name, HP, four ability values and a stack of extra columns in an
 * expandable panel. Each UpdateInfo entry point first runs the lazy Sync, then clears the columns
 * and rebuilds them for its context: build list, research, upgrade, holding-facility cash,
 * inventory or battle. A unit type shows default abilities, while a concrete unit shows its own
 * abilities with the aide bonus applied.
 */
using System;
using UI;
using UnityEngine;


[System.Serializable]
public class _UnitBasicInfoObjects
{
	// 各セルに入る情報
	// 能力
	public UI.LabelObject Name;

	public UI.LabelObject HP;
	public UI.LabelObject Attack;
	public UI.LabelObject Hit;
	public UI.LabelObject Defense;
	public UI.LabelObject Speed;

	/// <summary>
	/// Must run before the labels are used. The tooltip calls it through its own guarded Sync.
	/// </summary>
	public void Sync()
	{
		Name.Sync();
		
		HP.Sync();
		Attack.Sync();
		Hit.Sync();
		Defense.Sync();
		Speed.Sync();
	}

	public void SetActive( bool state )
	{
		Name.SetActive(state);
		
		HP.SetActive(state);
		Attack.SetActive(state);
		Hit.SetActive(state);
		Defense.SetActive(state);
		Speed.SetActive(state);
	}
}



public class _tooltip_unit_info : UI.TooltipBase
{
	public _UnitBasicInfoObjects UnitBasicInfo;
	public GameObject upperLowerPanel;
	public UIExpandPanel expandPanel;
	
	#region MonoBehaviour
	bool mSync;
	Color orgNameColor;

	void Start()
	{
		Sync();
	}
	
	void Sync()
	{
		if (!mSync) {
			UnitBasicInfo.Sync();
			// The label's starting colour is kept so that non-unique units can be set back to it
			// after a unique unit changed it.
			orgNameColor = UnitBasicInfo.Name.label_.color;
			mSync = true;
		}
	}
	
	void Update()
	{

	}
	#endregion
	
	/// <summary>
	/// Every UpdateInfo call goes through here. It clears the name label and gives the expand panel
	/// the same fixed extra scale each time.
	/// </summary>
	void SetName(string name)
	{
		UnitBasicInfo.Name.SetValue(string.Empty);
		expandPanel.SetAdditionalScale(new Vector3(0, -31f, 0));
	}

	// 建造できるユニット一覧から
	// 拠点建造画面に移ってきた
	public void UpdateInfoBuild(JsonUnitType _jut, JsonUnit _ju, string extraComment)
	{
		Sync();
		expandPanel.ClearColumns();
		
		SetName(_jut.name);
		UnitBasicInfo.HP.SetValue(_jut.hp.ToString());
		UpdateAbility(_jut); // 一番上のレベルアップ検査をスルー
		
		UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, _jut);
		if(_column_tooltip_attack_ability.IsShowAbilityPanel( _jut, _ju ) )
		{
			UI.TooltipUtil.AddColumn_AttackAbility( expandPanel, _jut, _ju );
		}
		UpdateCost(_jut, _jut.build_cost);
		
		if( !string.IsNullOrEmpty(extraComment) )
		{
			UI.TooltipUtil.AddColumn_Text( expandPanel, extraComment );
		}
	}
	
	// 研究タブから
	public void UpdateInfoResearch(JsonUnitType _jut)
	{
		Sync();
		expandPanel.ClearColumns();
		
		SetName(_jut.name);
		UnitBasicInfo.HP.SetValue(_jut.hp.ToString());
		UpdateAbility(_jut); // 一番上のレベルアップ検査をスルー

		UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, _jut);
		if(_column_tooltip_attack_ability.IsShowAbilityPanel( _jut ) )
		{
			UI.TooltipUtil.AddColumn_AttackAbility( expandPanel, _jut, null );
		}
		UpdateResearchCost(_jut, _jut.unlock_cost);
	}
	
	public void UpdateInfoUpgrade(JsonUnit _ju, JsonUnitType _jut)
	{
		Sync();
		expandPanel.ClearColumns();
		
		SetName(UIHelper.LocalizeUnitNickname(_ju, _jut));
		// The name colour is set on every call, in both directions, because this tooltip instance
		// is reused for different units.
		UnitBasicInfo.Name.label_.color = !_ju.isUnique ? orgNameColor : Util.ColorUniqueUnit;
		UnitBasicInfo.HP.SetValue(_ju.hp + "/" + _ju.hp_max);
		UpdateAbility(_ju); // 能力値

		string levelText = LangConf.GetText("text_level") + " [FFFFFF]" + _ju.level;
		UI.TooltipUtil.AddColumn_Label(expandPanel, levelText);
	}

	// 収容施設のキャッシュタブから
	public void UpdateInfoCash(JsonProductType pt, JsonUnitType _jut, int _cash)
	{
		Sync();
		expandPanel.ClearColumns();
		
		SetName(_jut.name);
		UnitBasicInfo.HP.SetValue(_jut.hp.ToString());
		UpdateAbility(_jut); // 一番上のレベルアップ検査をスルー
		
		UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, _jut);
		if(_column_tooltip_attack_ability.IsShowAbilityPanel( _jut ) ) {
			UI.TooltipUtil.AddColumn_AttackAbility( expandPanel, _jut, null );
		}
		
		UI.TooltipUtil.AddColumn_Bar(expandPanel);
		
		UI.TooltipUtil.AddColumn_LeadershipCost(expandPanel, _jut);
		
		UI.TooltipUtil.AddColumn_DetailLabel(expandPanel, pt.description, 80f);
	}
	
	public void UpdateInfoInven(JsonUnit _ju)
	{
		Sync();
		expandPanel.ClearColumns();
		
		// The indexer throws if the unit type is missing. UpdateInfoBattle uses TryGetValue
		// instead and leaves the panel empty in that case.
		JsonUnitType _jut = Mode.meta.unitTypes[_ju.unit_type];
		
		SetName(_jut.name);
		UnitBasicInfo.Name.label_.color = !_ju.isUnique ? orgNameColor : Util.ColorUniqueUnit;
		UnitBasicInfo.HP.SetValue(_ju.hp.ToString());

		UpdateAbility(_ju);
		UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, _jut, _ju);
		
		string noticeText = string.Empty;
		Color noticeColor = Util.ColorLabelGreen;
		if (Util.GetUnitCanDeploy(_ju)) {
			noticeText = LangConf.GetText("text_unittooltip_inven");
		}
		else {
			noticeText = LangConf.GetText("text_unittooltip_inven_no_place");
			noticeColor = Util.ColorLabelRed;
		}
		GameObject noticeObj = UI.TooltipUtil.AddColumn_Notice(expandPanel, noticeText, 58f);
		if (noticeObj != null) {
			// The true argument also searches inactive children. The first label found is
			// recoloured: green when the unit can be deployed, red when there is no place for it.
			UILabel label = noticeObj.GetComponentsInChildren<UILabel>(true)[0];
			label.color = noticeColor;
		}
	}
	
	
	// TOPPAGEのユニットリストから
	public void UpdateInfoBattle(JsonUnit _ju)
	{
		Sync();
		expandPanel.ClearColumns();
		
		JsonUnitType _jut;
		// An unknown unit type leaves the columns cleared and the basic labels as they were.
		if( Mode.meta.unitTypes.TryGetValue(_ju.unit_type, out _jut) ) {
			SetName(_jut.name);
			UnitBasicInfo.Name.label_.color = !_ju.isUnique ? orgNameColor : Util.ColorUniqueUnit;
			UnitBasicInfo.HP.SetValue(_ju.hp.ToString());
			UpdateAbility(_ju); // 一番上のレベルアップ検査をスルー
			
			UI.TooltipUtil.AddColumn_AttackStyle(expandPanel, _jut, _ju);
			if(_column_tooltip_attack_ability.IsShowAbilityPanel( _jut, _ju ) )
			{
				UI.TooltipUtil.AddColumn_AttackAbility( expandPanel, _jut, _ju );
			}
			// 戦闘中のハート補充コスト
			UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_combat_cost"));
			UI.TooltipUtil.AddColumn_CombatCost(expandPanel, _jut);
		}
	}
	
	#region sub logic
	void UpdateAbility(JsonUnitType _jut)
	{
		Sync();
		UnitAbility ability = UnitHelper.GetDefaultAbility(_jut);
		UnitBasicInfo.Attack.SetValue(ability.Attack.ToString());
		UnitBasicInfo.Speed.SetValue(ability.Speed.ToString());
		UnitBasicInfo.Defense.SetValue(ability.Defense.ToString());
		UnitBasicInfo.Hit.SetValue(ability.Hits.ToString());
	}
	
	void UpdateAbility(JsonUnit _ju)
	{
		Sync();
		UnitAbility ability = UnitHelper.GetAbility(_ju);
		// 副官のボーナスを適用
		ability.ApplyAideBonus(_ju.unit_type);
		UnitBasicInfo.Attack.SetValue(ability.Attack.ToString());
		UnitBasicInfo.Speed.SetValue(ability.Speed.ToString());
		UnitBasicInfo.Defense.SetValue(ability.Defense.ToString());
		UnitBasicInfo.Hit.SetValue(ability.Hits.ToString());
	}
	
	/// <summary>
	/// Adds a separator, a cost heading, the leadership cost and then the build cost.
	/// UpdateResearchCost puts the leadership cost before the heading and passes true to it.
	/// </summary>
	void UpdateCost(JsonUnitType _jut, JsonBuildCost _cost)
	{
		Sync();

		UI.TooltipUtil.AddColumn_Bar(expandPanel);
		UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost"));
		UI.TooltipUtil.AddColumn_LeadershipCost(expandPanel, _jut);
		UI.TooltipUtil.AddColumn_BuildCost(expandPanel, _cost);
	}
	
	void UpdateResearchCost(JsonUnitType _jut, JsonBuildCost _cost)
	{
		Sync();

		UI.TooltipUtil.AddColumn_Bar(expandPanel);
		UI.TooltipUtil.AddColumn_LeadershipCost(expandPanel, _jut, true);
		UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_research_cost"));
		UI.TooltipUtil.AddColumn_BuildCost(expandPanel, _cost);
	}
	#endregion
}
