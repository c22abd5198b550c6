/*
 * Shows a modal that asks whether to heal or revive one unit, with its costs, and then sends the
 * chosen request. A caller binds the modal to a unit with SetUnitHandler (a map unit) or
 * SetColumnHandler (a deploy list entry), then calls SetHeal or SetRevive to fill the cost
 * columns. Those two methods record the command type and any resource shortfall in lackResource.
 * AnswerOK, AnswerOK2 and AnswerCancel read that state, close the modal, and route the request
 * through OnAnswerOK to whichever handler is set. While a heal is shown, OnUpdate refreshes it so
 * the remaining regen time stays current.
 */
using UI;
using UnityEngine;

public class _tooltip_unit_command : UI.ModalPopupAsk
{
	enum CommandType
	{
		None,
		Revive,
		Heal,
	}
	
	public UILabel Label_name;
	public UILabel Label_hp;
	public UISlider Slider_hp;
	public GameObject Panel_hp;
	public UI.MixedSprite Image_unit;
	public GameObject okButton;
	public GameObject okButton2;
	public GameObject cancelButton;
	public GameObject TimeTitle;
	public GameObject recoverAllBtn;
	public UIGrid costGrid;
	public _column_tooltip_need_cost[] costColumns;
	public GameObject[] Panel_CostColumnTop;
	public UILabel labelComment;
	public UILabel labelTimeValue;
	public UILocalize localOK;
	public UILocalize localOK2;
	public GameObject Panel_ItemCount2;
	public UILabel Label_ItemCount2;
	public UILabel Label_RecoverAllDiscount;
	protected UnitControl uh_;
	protected UI._SelectBattleUnit sbu_;
	/// <summary>
	/// Holds the shortfall per resource as a negative amount, or all zeros when the player has
	/// enough. It is set by SetHeal or SetRevive, and AnswerOK reads it to decide whether to offer
	/// an exchange first.
	/// </summary>
	ExchangeResource lackResource;
	CommandType commandType = CommandType.None;
	bool mInit;
	/// <summary>
	/// Set by UpdateUnit from the unit type's category. SetRevive reads this field, while SetHeal
	/// works out its own local copy.
	/// </summary>
	bool isInfantry = true;
	bool atFirst = true;
	IntervalChecker checker = new IntervalChecker(1);
	
	void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Runs its body once, guarded by mInit. The public setters call it because they may run before
	/// Start. The discount is floored to a whole percent, so 0.155 shows as 15.
	/// </summary>
	void Init()
	{
		if (!mInit) {
			Image_unit.Sync();
			
			SetActive(false);
			
			int percent = Mathf.FloorToInt(Util_ServerValue.GetBulkHealDiscount() * 100);
			Label_RecoverAllDiscount.text = string.Format(LangConf.GetText("DiscountPercent"), percent);
			mInit = true;
		}
	}

	protected override void OnUpdate ()
	{
		// On the first update, commandType is reset to None before calling SetHeal. SetHeal then
		// sees a change of command and repositions the first cost column.
		if (atFirst) {
			atFirst = false;
			if( isHeal ) {
				commandType = CommandType.None;
				SetHeal();
			}
		}
		
		// The later refresh is gated by an IntervalChecker built with 1. When Pass is true, the
		// heal view is not rebuilt on this update.
		if (checker.Pass)
			return;
		
		if( isHeal ) {
			SetHeal();
		}
	}
	
	protected override void HideTooltip()
	{
		SetActive(false);
		
		Util.HideSelectTile();
		
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
	}
	
	/// <summary>
	/// Only one of uh_ and sbu_ is kept non-null. OnAnswerOK and the cost setters use that to pick
	/// the source unit and the request target.
	/// </summary>
	public void SetUnitHandler(UnitControl _uh)
	{
		Init();
		
		uh_ = _uh;
		sbu_ = null;
		
		UpdateUnit(_uh.unit.ju_);
	}
	
	public void SetColumnHandler(UI._SelectBattleUnit sbu)
	{
		Init();
		
		uh_ = null;
		sbu_ = sbu;
		UpdateUnit(sbu.mUnit);
	}
	
	void UpdateUnit(JsonUnit ju)
	{
		// The HP text and slider are set before the type lookup, so they update even when the unit
		// type is not in the meta table. The name, sprite and infantry flag only change when the
		// lookup succeeds.
		Label_hp.text = ju.hp + "/" + ju.hp_max;
		Slider_hp.sliderValue = ju.hp / (float)ju.hp_max;

		JsonUnitType jut;
		if (!Mode.meta.unitTypes.TryGetValue(ju.unit_type, out jut))
			return;
		
		Label_name.text = UIHelper.LocalizeUnitNickname(ju, jut);
		isInfantry = jut.category == "infantry";
		Image_unit.SetUnitSprite(jut.id);
		if (ju.isUnique)
			Image_unit.color = Util.ColorUniqueUnit;

		UpdateRecoverAllButton();
	}
	
	public bool isRevive
	{
		get {
			return commandType == CommandType.Revive;
		}
	}
	
	public bool isHeal
	{
		get {
			return commandType == CommandType.Heal;
		}
	}
	
	/// <summary>
	/// Counts the player's units that are outside the inventory, below full HP and have an empty
	/// combat field. The recover-all button is enabled only when at least two such units exist.
	/// </summary>
	void UpdateRecoverAllButton()
	{
		int count = 0;
		foreach( var u in Mode.abs_me.units.Values)
		{
			if( Util.IsInventoryUnit(u) ) { continue; }
			
			if( u.hp < u.hp_max && string.IsNullOrEmpty(u.combat) ) {
				++count;
			}
		}
		UIHelper.EnableButton( recoverAllBtn, count >= 2 );
	}
	
	/// <summary>
	/// Needs SetUnitHandler or SetColumnHandler to have been called first, because the unit comes
	/// from uh_ or sbu_. Infantry heals cost coin, and other categories cost supplies. With a
	/// deploy entry, a second button is shown and wired as the deploy action.
	/// </summary>
	public void SetHeal()
	{
		Init();
		
		bool isDeploy = sbu_ != null;
		
		JsonUnit ju = uh_ != null ? uh_.unit.ju_ : sbu_.mUnit;
		
		var lastCommand = commandType;
		commandType = CommandType.Heal;
		
		var firstColumn = costColumns[0];
		var secondColumn = costColumns[1];
		
		// In deploy mode the first column sits one cell width over; otherwise it sits half a cell
		// over. It is moved only when the command type changed, and then its button offset is
		// re-initialised for the new position.
		float posX = isDeploy ? 1 : 0.5f;
		
		if( lastCommand != commandType ) {
			firstColumn.transform.localPosition = new Vector3(costGrid.cellWidth * posX, 0f, 0f);
			var offset = firstColumn.GetComponent<UIButtonOffsetEx>();
			if( offset != null ) { offset.Init(); }
		}
		
		UIHelper.SetActive(costColumns[0].gameObject, true);

		JsonUnitType jut = Mode.meta.unitTypes[ju.unit_type];
		bool isInfantry = jut.category == "infantry";
		
		string okButtonText = string.Empty;
		if( isDeploy ) {
			okButtonText = isInfantry ? "ButtonHealUnitDeploy" : "ButtonRepairUnitDeploy";
			UIHelper.SetActive(costColumns[1].gameObject, true);
			UIHelper.SetActive(okButton2, true);
			UIHelper.SetActive(Panel_CostColumnTop[1], false);
			
			localOK2.key = "ButtonDeployUnitItem";
			localOK2.Localize();
			UIHelper.EnableButton(secondColumn.gameObject, true);
		}
		else {
			okButtonText = isInfantry ? "ButtonHealUnit" : "ButtonRepairUnit";
			UIHelper.SetActive(costColumns[1].gameObject, false);
			UIHelper.SetActive(okButton2, false);
		}

		string commentText = isInfantry ? "text_unit_heal_ask" : "text_unit_repair_ask";
		labelComment.text = LangConf.GetText(commentText);

		int totalCost = isInfantry ? Util_ServerValue.GetInfantryHeal(ju) : Util_ServerValue.GetMechanicHeal(ju);
		string valueText = totalCost.ToString();
		if (ju.HpRegenTime == null || ju.HpRegenTime == null) {
			UIHelper.SetActive(TimeTitle, false);
			UIHelper.SetActive(labelTimeValue.gameObject, false);
		} else {
			labelTimeValue.text = Util.GetProgressTimeString(GetTotalRemainTime(ju));
			UIHelper.SetActive(labelTimeValue.gameObject, true);
			UIHelper.SetActive(TimeTitle, true);
		}
		
		UIHelper.SetActive(Panel_ItemCount2, false);
		UIHelper.SetActive(Panel_hp.gameObject, true);
		UIHelper.SetActive(Slider_hp.gameObject, true);

		CostValue costType = isInfantry ? CostValue.Coin : CostValue.Supplies;
		string icon = UI.TooltipUtil.GetCostIcon(costType);
		bool hasEnough = isInfantry ? Mode.abs_me.force.coin >= totalCost : Mode.abs_me.force.supply >= totalCost;
		bool missing = !hasEnough;
		firstColumn.SetColumn(costType, icon, valueText, missing);

		localOK.key = okButtonText;
		localOK.Localize();
		UIHelper.EnableButton(firstColumn.gameObject, true);

		UpdateRecoverAllButton();
		
		// The shortfall is stored as the balance minus the cost. For example, 30 coin against a
		// cost of 50 gives a coin entry of -20.
		if (hasEnough) {
			lackResource = new ExchangeResource(0, 0, 0);
		}
		else {
			if (isInfantry) {
				lackResource = new ExchangeResource(Mode.abs_me.force.coin - totalCost, 0, 0);
			}
			else {
				lackResource = new ExchangeResource(0, Mode.abs_me.force.supply - totalCost, 0);
			}
		}
	}
	
	/// <summary>
	/// Costs supplies for infantry and fuel for other units. This method uses the isInfantry field
	/// set by UpdateUnit, not the unit's type looked up here.
	/// </summary>
	public void SetRevive()
	{
		Init();
		
		JsonUnit ju = uh_ != null ? uh_.unit.ju_ : sbu_.mUnit;
		
		var lastCommand = commandType;
		commandType = CommandType.Revive;
		
		// 兵士か戦車か
		string itemTypeId = isInfantry ? "revive-infantry" : "revive-mechanic";
		JsonGameItemType jt = Mode.meta.gameItemTypes[itemTypeId];

		int count = 0;
		int countG = 0;
		UT.CombatViewHelper.GetReviveItemCount(out count, out countG);
		
		var firstColumn = costColumns[0];
		var secondColumn = costColumns[1];
		
		if( lastCommand != commandType ) {
			firstColumn.transform.localPosition = new Vector3(costGrid.cellWidth * 1, 0f, 0f);
			var offset = firstColumn.GetComponent<UIButtonOffsetEx>();
			if( offset != null ) { offset.Init(); }
		}
		
		int itemCount = isInfantry ? count : countG;
		UIHelper.SetActive(costColumns[0].gameObject, true);
		UIHelper.SetActive(costColumns[1].gameObject, true);
		UIHelper.SetActive(okButton2, true);

		labelComment.text = LangConf.GetText("text_unit_revive_ask");

		int totalCost = isInfantry ? Util_ServerValue.GetInfantryRevive(ju) : Util_ServerValue.GetMechianicRevive(ju);
		string valueText = totalCost.ToString();
		UIHelper.SetActive(TimeTitle, false);
		UIHelper.SetActive(Panel_hp.gameObject, false);
		UIHelper.SetActive(Slider_hp.gameObject, false);
		
		// 戦車なら燃料、兵士なら補給
		int holdValue = isInfantry ? Mode.abs_me.force.supply : Mode.abs_me.force.fuel;
		// When the battle UI's capacity anchor exists, its totalSupply or totalFuel is subtracted
		// from the holding, clamped at 0. For example, 100 supply minus 30 gives 70 for the check.
		if(WarcloudApp.BF!=null && WarcloudApp.BF.UI!=null && WarcloudApp.BF.UI.Capacity!=null) {
			var capacws = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
			if( capacws != null ) {
				holdValue = isInfantry ? Mathf.Max(0, holdValue - capacws.totalSupply) : Mathf.Max(0, holdValue - capacws.totalFuel);
			}
		}

		// 戦車なら燃料、兵士なら補給
		CostValue costType = isInfantry ? CostValue.Supplies : CostValue.Fuel;
		bool hasEnough = holdValue >= totalCost;
		bool lackCost = !hasEnough;
		
		// 再生成アイテムの所持数
		int totalReviveItemCount = Util_ServerValue.GetReviveItemCount(ju);
		string strReviveItemValue = totalReviveItemCount.ToString();
		
		// トランスポートの所持アイテム数
		bool useItem = itemCount >= totalReviveItemCount;
		bool lackItemCount = !useItem;

		// display update
		string icon = UI.TooltipUtil.GetCostIcon(costType);
		string img_url = jt.sprite;
		
		// set value
		firstColumn.SetColumn(costType, icon, valueText, lackCost);

		secondColumn.SetColumn(CostValue.Item, img_url, strReviveItemValue, lackItemCount);
		secondColumn.gotoBuyCategory = 2;
		
		UIHelper.SetActive(Panel_ItemCount2, true);
		Label_ItemCount2.text = itemCount.ToString();
		
		
		localOK.key = isInfantry ? "ButtonReviveUnitInfantry" : "ButtonReviveUnitMech";
		localOK.Localize();
		UIHelper.EnableButton(firstColumn.gameObject, true);
		
		localOK2.key = "ButtonReviveUnitItem";
		localOK2.Localize();
		UIHelper.EnableButton(secondColumn.gameObject, useItem);
		
		UpdateRecoverAllButton();
		
		if (hasEnough) {
			lackResource = new ExchangeResource(0, 0, 0);
		}
		else {
			// A supply shortfall goes in the second slot and a fuel shortfall in the third.
			lackResource = isInfantry ? new ExchangeResource(0, holdValue - totalCost, 0) : new ExchangeResource(0, 0, holdValue - totalCost);
		}
	}
	
	/// <summary>
	/// The modal is hidden before branching. If any of coin, supply or fuel is short, the exchange
	/// purchase is shown; confirming it sends the normal request and cancelling it runs
	/// AnswerCancel.
	/// </summary>
	public void AnswerOK()
	{
		HideTooltip();
		
		if (lackResource != null && (lackResource.coin < 0 || lackResource.supply < 0 || lackResource.fuel < 0)) {
			ExchangePurchase.Show(lackResource, () => OnAnswerOK(false), () => AnswerCancel());
		}
		else {
			OnAnswerOK(false);
		}
	}
	
	/// <summary>
	/// Skips the shortfall check. In heal mode with a deploy entry this deploys the unit; in revive
	/// mode it revives using items.
	/// </summary>
	public void AnswerOK2()
	{
		HideTooltip();
		OnAnswerOK(true);
	}
	
	public void AnswerCancel()
	{
		HideTooltip();
		OnAnswerCancel();
	}

	/// <summary>
	/// When useItem is true it means deploy for a deploy-entry heal and item use for a revive. The
	/// same lackResource is passed along so the request carries the shortfall.
	/// </summary>
	protected virtual void OnAnswerOK(bool useItem)
	{
		if (uh_ != null) {
			if( commandType == CommandType.Heal ) {
				uh_.Request_HealUnit(lackResource);
			}
			else if( commandType == CommandType.Revive ) {
				uh_.Request_ReviveUnit(useItem, lackResource);
			}
		}
		else if (sbu_ != null) {
			if( commandType == CommandType.Heal ) {
				bool isDeploy = (useItem == true);
				if( isDeploy ) {
					sbu_.DeployUnit();
				}
				else {
					sbu_.Request_HealUnit(lackResource);
				}
			}
			else if( commandType == CommandType.Revive ) {
				sbu_.Request_ReviveUnit(useItem, lackResource);
			}
		}
	}
	
	protected virtual void OnAnswerCancel()
	{
		
	}
	
	/// <summary>
	/// Assumes HpRegenTime is set and on the realtimeSinceStartup clock; it is the time the next HP
	/// point arrives. Each further missing point adds hp_cooltime. For example, with hp 7 of 10,
	/// the next point 10 seconds away and a cooltime of 5, the result is 10 + 5 × 2 = 20. At full
	/// HP it returns 0.
	/// </summary>
	public static float GetTotalRemainTime(JsonUnit _ju)
	{
		if(_ju.hp < _ju.hp_max)
		{
			float now = Time.realtimeSinceStartup;
			float val = _ju.HpRegenTime.Value - now;
			float remainTime = val + _ju.hp_cooltime * (_ju.hp_max - _ju.hp - 1);
			
			return remainTime;
		}
		return 0;
	}
	
	/// <summary>
	/// Clears the map selection of the bound unit, if any, before opening the recover-all modal.
	/// </summary>
	public void OnClickAllRecover()
	{
		HideTooltip ();
		
		if (uh_ != null && uh_.gameObject != null) {
			Util.DeselectAll(uh_.gameObject);
		}
		
		Helper.View.Modal.ShowRecoverAllUnits();
	}
}
