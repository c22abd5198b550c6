/*
 * Shows a unit's detail dialog. It fills labels, sprites, HP and EXP sliders, stats with bonus
 * deltas, the attack style and the medal grid from a JsonUnit and the JsonUnitType looked up in
 * Mode.meta. Callers enter through one of the three public Refresh overloads, which set handler_
 * and unit_ before the shared private Refresh(JsonUnit) runs; the rename, bonus, AI and demote
 * popups do nothing while handler_ is null. Sub-dialogs are found by dialog tag or created from a
 * prefab, and opening one closes the others through CloseSubDialogExcept. Awarding a medal runs a
 * coroutine that flies a copy of the button to an empty grid slot and waits for
 * AddUnitBonusComplete; showAwardBonus blocks closing and the popups until it finishes.
 */
using Facebook;
using static Helper.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UI.TooltipHelper;
using UnityEngine;

public class _dialog_unit_info_anchor : GameObjectTooltipBase
{
	public _column_tooltip_attack_ability AttackAbilityColumn;

	public UILabel Label_name;

	public UILabel Label_type;

	public UILabel Label_level;

	public UISprite Sprite_Rank;

	public MixedSprite Image_unit;

	/// <summary>
	/// One entry per Status value, indexed by casting the enum, so SetStatus relies on the
	/// Inspector wiring following the enum order.
	/// </summary>
	public _dialog_unit_info_anchor.UnitStatusValues stats = new _dialog_unit_info_anchor.UnitStatusValues();

	/// <summary>
	/// Receives "hp/hp_max" plus the extra HP above the type's base value; it is kept apart from
	/// stats because it is not a Status entry.
	/// </summary>
	public _dialog_unit_info_anchor.UnitStatusValue hpValue;

	public UISlider Slider_hp;

	public UILabel Label_exp;

	public UISlider Slider_exp;

	public UISprite Sprite_Leadership;

	public UILabel Label_Leadership;

	public GameObject Panel_DeploySupply;

	public GameObject Panel_DeployFuel;

	public UILabel Label_DeploySupply;

	public UILabel Label_DeployFuel;

	public GameObject Panel_BuffCategory;

	public UILabel Label_BuffCategory;

	public GameObject RenameButton;

	public WCPopupHelp AttackStyleHelp;

	public UILabel AttackStyle;

	public attack_tile_position_panel AttackTilePanel;

	public UnitBonusGrid bonusGrid;

	public GameObject Panel_BlockLevelUp;

	public UISprite Sprite_BlockLevelUp;

	public UILocalize Local_BlockLevelUp;

	public GameObject Prefab_RenamePanel;

	public GameObject Prefab_BonusManagePanel;

	public GameObject Prefab_AISelectPanel;

	public GameObject Prefab_Promote;

	public _dialog_unit_info_anchor.PromoteInfo Promote = new _dialog_unit_info_anchor.PromoteInfo();

	public GameObject Panel_DefenseUnit;

	public UISprite Sprite_DefenseUnit;

	public GameObject Panel_ChangeUnitAI;

	public UISprite Sprite_ChangeUnitAI;

	/// <summary>
	/// Messaged by OnDisable only when the dialog closes while handler_ is the selected unit, and
	/// only if a function name is also set.
	/// </summary>
	[HideInInspector]
	public GameObject destroyNotifyTarget;

	[HideInInspector]
	public string destroyNotifyFunctionName;

	[HideInInspector]
	public GameObject Dialog_Promote;

	public GameObject Button_ExpandMedalGrid;

	public GameObject Panel_PromoteComplete;

	/// <summary>
	/// Null after Refresh(Unit); every popup except promote checks it and returns, and
	/// OnPopupSelectBonus dereferences it without a check.
	/// </summary>
	private UnitControl handler_;

	private Unit unit_;

	/// <summary>
	/// Guards Init, which runs from Start or from the first Refresh, whichever comes first.
	/// </summary>
	private bool mInit;

	/// <summary>
	/// True while the award coroutine runs; ClickCloseButton, ClickBonusCategory and the popups
	/// return early while it is set.
	/// </summary>
	public bool showAwardBonus;

	/// <summary>
	/// Selects which half of the medal grid is shown; when false, GetMedalIndex shifts grid indices
	/// past the basic half.
	/// </summary>
	private bool mShowBasicBonusGrid = true;

	/// <summary>
	/// Flying copies that are waiting for confirmation; AddUnitBonusComplete moves one into
	/// flyingBonusButtonsDone, which the coroutine polls to end its flight loop.
	/// </summary>
	private List<_button_unit_bonus> flyingBonusButtons = new List<_button_unit_bonus>();

	private List<_button_unit_bonus> flyingBonusButtonsDone = new List<_button_unit_bonus>();

	private void Awake()
	{
	}

	private void Start()
	{
		this.Init();
	}

	/// <summary>
	/// Refresh can call this before Start runs, so the mInit flag keeps the setup to a single pass.
	/// </summary>
	private void Init()
	{
		if (this.mInit)
		{
			return;
		}
		this.Image_unit.Sync();
		bool isMine = Mode.IsMine();
		// The rename button needs both the feature switch and an owned unit, which matches the
		// rule in EnableRename.
		if (ContentsConfig.enableRenameUnit)
		{
			NGUITools.SetActive(this.RenameButton, isMine);
		}
		else
		{
			NGUITools.SetActive(this.RenameButton, false);
		}
		UIHelper.SetActive(this.Panel_BlockLevelUp, false);
		this.bonusGrid.OwnerDialog = base.gameObject;
		this.mInit = true;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Hides tagged overlay dialogs while this one is open; OnDisable re-enables the same tags, so
	/// the two lists must stay in step.
	/// </summary>
	private void OnEnable()
	{
		ObjectTag.SetActive(ObjectType.Dialog, "social_help", false);
		ObjectTag.SetActive(ObjectType.Dialog, "social_attack", false);
		ObjectTag.SetActive(ObjectType.Dialog, "pvp_invasion", false);
		ObjectTag.SetActive(ObjectType.Dialog, "bottomLeft", false);
		if (Mode.IsState(Mode.STATE.BASECAMP_MINE))
		{
			ObjectTag.SetActive(ObjectType.Dialog, "main_menu", false);
		}
	}

	private void CloseAllSubDialog()
	{
		this.CloseRenameDialog();
		this.CloseBonusManageDialog();
		this.CloseBonusSelectDialog();
		this.CloseAISelectDialog();
	}

	/// <summary>
	/// Three separate try blocks mean a failure while closing sub-dialogs cannot prevent the
	/// overlays from being restored or the UI state from being reset.
	/// </summary>
	private void OnDisable()
	{
		this.showAwardBonus = false;
		try
		{
			this.CloseAllSubDialog();
			this.ClearFlyingBonusButtons();
		}
		catch (Exception exception)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(exception);
			}
		}
		try
		{
			ObjectTag.SetActive(ObjectType.Dialog, "social_help", true);
			ObjectTag.SetActive(ObjectType.Dialog, "social_attack", true);
			ObjectTag.SetActive(ObjectType.Dialog, "pvp_invasion", true);
			ObjectTag.SetActive(ObjectType.Dialog, "bottomLeft", true);
			if (Mode.IsState(Mode.STATE.BASECAMP_MINE))
			{
				ObjectTag.SetActive(ObjectType.Dialog, "main_menu", true);
			}
		}
		catch (Exception exception2)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(exception2);
			}
		}
		try
		{
			// A selected unit sends the UI back to unit movement and notifies the registered
			// target; otherwise the UI returns to Normal and the common tooltip is hidden.
			if (this.handler_ != null && this.handler_.isSelect)
			{
				WarcloudApp.Main.Script.uiState.SetState(UIState.State.Unit_Move);
				if (this.destroyNotifyTarget != null && !string.IsNullOrEmpty(this.destroyNotifyFunctionName))
				{
					this.destroyNotifyTarget.SendMessage(this.destroyNotifyFunctionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
				StaticBase<_tooltip_common_anchor>.Hide();
			}
		}
		catch (Exception exception3)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(exception3);
			}
		}
	}

	/// <summary>
	/// Each destroy has its own try block, so one bad entry does not leave the rest alive; both
	/// lists are cleared afterwards either way.
	/// </summary>
	private void ClearFlyingBonusButtons()
	{
		foreach (_button_unit_bonus current in this.flyingBonusButtons)
		{
			try
			{
				UnityEngine.Object.Destroy(current.gameObject);
			}
			catch (Exception exception)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(exception);
				}
			}
		}
		this.flyingBonusButtons.Clear();
		foreach (_button_unit_bonus current in this.flyingBonusButtonsDone)
		{
			try
			{
				UnityEngine.Object.Destroy(current.gameObject);
			}
			catch (Exception exception)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(exception);
				}
			}
		}
		this.flyingBonusButtonsDone.Clear();
	}

	/// <summary>
	/// Clears showAwardBonus after the Hide call, so a later open does not start out locked by a
	/// flag left from an interrupted award.
	/// </summary>
	private void CloseDialog()
	{
		this.CloseAllSubDialog();
		StaticBase<_dialog_unit_info_anchor>.Hide();
		try
		{
			this.showAwardBonus = false;
			base.StopCoroutine("CO_WaitingAwardBonusRequest");
		}
		catch (Exception exception)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(exception);
			}
		}
	}

	private void CloseRenameDialog()
	{
		this.CloseSubDialog("rename");
	}

	private void CloseBonusManageDialog()
	{
		this.CloseSubDialog("bonus_manage");
	}

	private void CloseBonusSelectDialog()
	{
		this.CloseSubDialog("bonus_select");
	}

	private void CloseAISelectDialog()
	{
		this.CloseSubDialog("ai_select");
	}

	private void ClosePromoteDialog()
	{
		this.CloseSubDialog("unit_promote");
	}

	/// <summary>
	/// The tag strings must match the ones used by the Close*Dialog helpers. Unlike
	/// CloseAllSubDialog, this also closes unit_promote and asks the bonus grid to hide its
	/// tooltip.
	/// </summary>
	private void CloseSubDialogExcept(string tagName)
	{
		if (tagName != "rename")
		{
			this.CloseRenameDialog();
		}
		if (tagName != "bonus_manage")
		{
			this.CloseBonusManageDialog();
		}
		if (tagName != "bonus_select")
		{
			this.CloseBonusSelectDialog();
		}
		if (tagName != "ai_select")
		{
			this.CloseAISelectDialog();
		}
		if (tagName != "unit_promote")
		{
			this.ClosePromoteDialog();
		}
		this.bonusGrid.SendMessage("HideTooltip", SendMessageOptions.DontRequireReceiver);
	}

	private void CloseSubDialog(string tagName)
	{
		try
		{
			// A missing tag means that dialog was never opened, so nothing is sent.
			ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, tagName);
			if (objectTag != null)
			{
				// The select panel's eventReceiver is cleared first, so the panel no longer points
				// at this dialog once it closes.
				if (tagName == "bonus_select")
				{
					_unit_bonus_select_panel component = objectTag.gameObject.GetComponent<_unit_bonus_select_panel>();
					if (component != null)
					{
						component.eventReceiver = null;
					}
				}
				// CloseDialog is sent before DestroyDialog, and a panel without either handler is
				// skipped silently.
				objectTag.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
				objectTag.SendMessage("DestroyDialog", SendMessageOptions.DontRequireReceiver);
			}
		}
		catch (Exception exception)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(exception);
			}
		}
	}

	private void ClickCloseButton()
	{
		// Closing is refused during the award animation and while an existing bonus select panel
		// disallows closing. Unlike isBonusSelectPanelBlocked, this check does not test whether
		// that panel is active.
		if (this.showAwardBonus)
		{
			return;
		}
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "bonus_select");
		if (objectTag != null)
		{
			_unit_bonus_select_panel component = objectTag.gameObject.GetComponent<_unit_bonus_select_panel>();
			if (component != null && !component.enableClose)
			{
				return;
			}
		}
		this.CloseDialog();
	}

	private void ClickRenameButton()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("Rename Unit");
		}
		if (!ContentsConfig.enableRenameUnit)
		{
			return;
		}
		if (!Mode.IsMine())
		{
			return;
		}
		this.PopupRenamePanel();
	}

	/// <summary>
	/// True only when a bonus select panel exists, is active in the hierarchy and has enableClose
	/// off; the rename, manage, AI and demote popups refuse to open while it is true.
	/// </summary>
	private bool isBonusSelectPanelBlocked
	{
		get
		{
			ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "bonus_select");
			if (objectTag != null && objectTag.gameObject.activeInHierarchy)
			{
				_unit_bonus_select_panel component = objectTag.gameObject.GetComponent<_unit_bonus_select_panel>();
				if (component != null && !component.enableClose)
				{
					return true;
				}
			}
			return false;
		}
	}

	private void PopupRenamePanel()
	{
		if (this.handler_ == null || this.showAwardBonus || this.isBonusSelectPanelBlocked)
		{
			return;
		}
		this.CloseSubDialogExcept("rename");
		// An existing tagged panel is reused; otherwise the prefab is instantiated under the UI
		// camera's main object.
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "rename");
		GameObject panelObject;
		if (objectTag == null)
		{
			panelObject = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, this.Prefab_RenamePanel, "RenamePanel");
		}
		else
		{
			panelObject = objectTag.gameObject;
		}
		unit_rename_panel component = panelObject.GetComponent<unit_rename_panel>();
		component.SetUnit(this.handler_, this);
		UIHelper.SetActive(panelObject, true);
	}

	/// <summary>
	/// The second grid continues the medal numbering after the basic slots. For example, with
	/// MAX_UNIT_LEVEL at 10, grid index 2 maps to medal index 11 when the basic grid is hidden.
	/// </summary>
	private int GetMedalIndex(int index)
	{
		if (!this.mShowBasicBonusGrid)
		{
			return index + GameConfig.MAX_UNIT_LEVEL - 1;
		}
		return index;
	}

	private void PopupBonusManagePanel(int index)
	{
		if (this.handler_ == null || this.showAwardBonus || this.isBonusSelectPanelBlocked)
		{
			return;
		}
		// A slot index with no button opens nothing.
		_button_unit_bonus button = this.bonusGrid.GetButton(index);
		if (button == null)
		{
			return;
		}
		this.CloseSubDialogExcept("bonus_manage");
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "bonus_manage");
		GameObject panelObject;
		if (objectTag == null)
		{
			panelObject = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, this.Prefab_BonusManagePanel, "UnitBonusManagePanel");
		}
		else
		{
			panelObject = objectTag.gameObject;
		}
		unit_bonus_manage_panel component = panelObject.GetComponent<unit_bonus_manage_panel>();
		// Passes both the raw grid index and the medal index, because they differ when the second
		// half of the grid is shown.
		component.SetInfo(this.handler_, button, index, this.GetMedalIndex(index), this);
		UIHelper.SetActive(panelObject, true);
	}

	/// <summary>
	/// This popup is blocked by a bonus manage panel that disallows closing, not by the select
	/// panel check used by the other popups.
	/// </summary>
	private void PopupBonusSelectPanel()
	{
		if (this.handler_ == null || this.showAwardBonus)
		{
			return;
		}
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "bonus_manage");
		if (objectTag != null && objectTag.gameObject.activeInHierarchy)
		{
			unit_bonus_manage_panel component = objectTag.gameObject.GetComponent<unit_bonus_manage_panel>();
			if (component != null && !component.enableClose)
			{
				return;
			}
		}
		// An active select panel is left alone, so repeated requests do not stack panels.
		if (ObjectTag.IsActive(ObjectType.Dialog, "bonus_select"))
		{
			return;
		}
		this.CloseSubDialogExcept("bonus_select");
		ObjectTag oldSelectTag = ObjectTag.Find(ObjectType.Dialog, "bonus_select");
		// An inactive leftover panel is activated so it can process CloseDialog, then marked for
		// destruction. A fresh panel is always created from the shared prefab after that.
		if (oldSelectTag != null && oldSelectTag.gameObject != null)
		{
			oldSelectTag.gameObject.SetActive(true);
			oldSelectTag.gameObject.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
			oldSelectTag.SetDestroy();
		}
		GameObject panelObject = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, WarcloudApp.BC.UI.UnitBonusSelectPanelPrefab, "UnitBonusSelectPanel");
		_unit_bonus_select_panel selectPanel = panelObject.GetComponent<_unit_bonus_select_panel>();
		selectPanel.Refresh(this.handler_.unit.unit_);
		// Makes the new panel report its results to this dialog's object.
		selectPanel.eventReceiver = base.gameObject;
		UIHelper.SetActive(panelObject, true);
	}

	private void PopupSelectAIPanel()
	{
		if (!ContentsConfig.enableChangeUnitAI)
		{
			return;
		}
		if (this.handler_ == null || this.showAwardBonus || this.isBonusSelectPanelBlocked)
		{
			return;
		}
		if (ObjectTag.IsActive(ObjectType.Dialog, "ai_select"))
		{
			return;
		}
		// The type-level check runs first and shows a plain notice; only a capable type that lacks
		// promotion gets the prompt to promote.
		if (!this.CanChangeAI(this.unit_.Type.jvalue_))
		{
			Modal.ShowSimpleConfirm("UnitTypeCannotChangeUnitAI", null);
			return;
		}
		if (!this.CanChangeAI(this.unit_.jvalue_))
		{
			Modal.ShowSimpleAsk("NeedPromoteToChangeUnitAI", "intel-3", "promote", null, null);
			return;
		}
		this.CloseSubDialogExcept("ai_select");
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "ai_select");
		GameObject panelObject;
		if (objectTag == null)
		{
			panelObject = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, this.Prefab_AISelectPanel, "AISelectPanel");
		}
		else
		{
			panelObject = objectTag.gameObject;
		}
		unit_ai_select_panel component = panelObject.GetComponent<unit_ai_select_panel>();
		component.Refresh(this.handler_.unit.unit_.jvalue_);
		component.eventReceiver = base.gameObject;
		UIHelper.SetActive(panelObject, true);
	}

	/// <summary>
	/// Opens the promote dialog in demote mode. The guards run from cheap unit checks down to the
	/// open-panel check, and the dialog is stored in Dialog_Promote, which OnClickPromote shares.
	/// </summary>
	public void PopupDemotePanel()
	{
		if (!Mode.AtHome)
		{
			return;
		}
		if (this.unit_ == null)
		{
			return;
		}
		if (!this.unit_.jvalue_.canDemote)
		{
			return;
		}
		if (this.handler_ == null || this.showAwardBonus || this.isBonusSelectPanelBlocked)
		{
			return;
		}
		if (ObjectTag.IsActive(ObjectType.Dialog, "unit_promote"))
		{
			return;
		}
		this.CloseSubDialogExcept("unit_promote");
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "unit_promote");
		if (objectTag == null)
		{
			this.Dialog_Promote = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, this.Prefab_Promote, "PromotePanel");
		}
		else
		{
			this.Dialog_Promote = objectTag.gameObject;
		}
		unit_promote_dialog component = this.Dialog_Promote.GetComponent<unit_promote_dialog>();
		if (component != null)
		{
			component.SetUnit(this.unit_.jvalue_, unit_promote_dialog.Type.Demote, base.gameObject);
		}
		UIHelper.SetActive(this.Dialog_Promote, true);
	}

	/// <summary>
	/// The caller's wish is combined with the feature switch and ownership, so true alone never
	/// shows the button.
	/// </summary>
	public void EnableRename(bool enable)
	{
		enable = (enable && ContentsConfig.enableRenameUnit && Mode.IsMine());
		UIHelper.SetActive(this.RenameButton, enable);
	}

	/// <summary>
	/// The handler path resets the grid to its basic half and allows renaming; unit_ is taken from
	/// the handler's unit.
	/// </summary>
	public void Refresh(UnitControl uh)
	{
		this.handler_ = uh;
		this.unit_ = uh.unit.unit_;
		this.EnableRename(true);
		JsonUnit ju = uh.unit.ju_;
		this.mShowBasicBonusGrid = true;
		this.ClearFlyingBonusButtons();
		this.Refresh(ju);
	}

	/// <summary>
	/// Without a handler, the popups that need one stay inert. mShowBasicBonusGrid is not reset
	/// here, so the previous grid half stays selected.
	/// </summary>
	public void Refresh(Unit _unit)
	{
		this.handler_ = null;
		this.unit_ = _unit;
		this.EnableRename(false);
		JsonUnit jvalue_ = _unit.jvalue_;
		this.ClearFlyingBonusButtons();
		this.Refresh(jvalue_);
	}

	/// <summary>
	/// Refreshes and then opens bonus selection at once; uh must be non-null because
	/// OnPopupSelectBonus reads handler_.unit.
	/// </summary>
	public void RefreshForLevelUp(UnitControl uh, Unit _unit)
	{
		this.handler_ = uh;
		this.unit_ = _unit;
		this.EnableRename(false);
		JsonUnit jvalue_ = _unit.jvalue_;
		this.ClearFlyingBonusButtons();
		this.Refresh(jvalue_);
		this.OnPopupSelectBonus();
	}

	/// <summary>
	/// A bonus of zero or less hides the bonus widgets. For example, value 55 with bonus 15 shows
	/// "55" and "15", while value 40 with bonus -3 shows only "40".
	/// </summary>
	private void SetStatus(_dialog_unit_info_anchor.Status _status, int _value, int _bonusValue)
	{
		if (_bonusValue <= 0)
		{
			this.stats.values[(int)_status].SetValue(_value.ToString());
		}
		else
		{
			this.stats.values[(int)_status].SetValue(_value.ToString(), _bonusValue.ToString());
		}
	}

	private void Refresh(JsonUnit ju)
	{
		// Init must run first because the grid's owner and the rename button may not be set up yet
		// if Start has not run.
		this.Init();
		this.CloseAllSubDialog();
		bool canPromote = ContentsConfig.enableUnitPromote && ju.canPromote;
		bool wasPromoted = ContentsConfig.enableUnitPromote && ju.wasPromote;
		UIHelper.SetActive(this.Panel_PromoteComplete, wasPromoted);
		JsonUnitType jsonUnitType;
		// An unknown unit type leaves every field below showing the previous unit's values.
		if (!Mode.meta.unitTypes.TryGetValue(ju.unit_type, out jsonUnitType))
		{
			return;
		}
		bool isUnique = ju.isUnique;
		this.Label_name.text = UIHelper.LocalizeUnitNickname(ju, jsonUnitType);
		this.Label_type.text = jsonUnitType.name;
		this.Label_type.color = ((!isUnique) ? Util.White : Util.ColorGameUnique);
		this.Label_level.text = ju.level.ToString();
		this.Sprite_Leadership.spriteName = Util.GetUnitIcon(jsonUnitType.nationality);
		this.Label_Leadership.text = jsonUnitType.leadership.ToString();
		if (jsonUnitType.combat_cost != null)
		{
			bool needsSupply = jsonUnitType.combat_cost.supply > 0;
			bool needsFuel = jsonUnitType.combat_cost.fuel > 0;
			UIHelper.SetActive(this.Panel_DeploySupply, needsSupply);
			UIHelper.SetActive(this.Panel_DeployFuel, needsFuel);
			if (needsSupply)
			{
				this.Label_DeploySupply.text = jsonUnitType.combat_cost.supply.ToString();
			}
			if (needsFuel)
			{
				this.Label_DeployFuel.text = jsonUnitType.combat_cost.fuel.ToString();
			}
		}
		JsonUnitLevelInfo jsonUnitLevelInfo;
		// Level 1 never shows a rank sprite, and neither does a level with no entry in
		// unitLevelInfo.
		if (ju.level > 1 && Mode.meta.unitLevelInfo.TryGetValue(ju.level, out jsonUnitLevelInfo))
		{
			UIHelper.SetActive(this.Sprite_Rank.gameObject, true);
			this.Sprite_Rank.spriteName = jsonUnitLevelInfo.icon;
			this.Sprite_Rank.MakePixelPerfect();
		}
		else
		{
			UIHelper.SetActive(this.Sprite_Rank.gameObject, false);
		}
		this.Image_unit.SetUnitSprite(jsonUnitType.id);
		if (isUnique)
		{
			this.Image_unit.color = Util.ColorUniqueUnit;
		}
		// The AI icon is hidden only when the type allows AI change but the unit is not promoted.
		// Otherwise it is red for an unpromoted unit, or pulses yellow toward white when the unit
		// can change AI. The tween is destroyed when the unit cannot.
		if (this.Panel_ChangeUnitAI.activeInHierarchy)
		{
			bool typeCanChangeAI = this.CanChangeAI(jsonUnitType);
			bool unitCanChangeAI = this.CanChangeAI(this.unit_.jvalue_);
			bool active = !typeCanChangeAI || unitCanChangeAI;
			UIHelper.SetActive(this.Sprite_ChangeUnitAI.gameObject, active);
			this.Sprite_ChangeUnitAI.color = ((!unitCanChangeAI) ? Util.ColorDisableRed : Util.ColorGameYellow);
			if (unitCanChangeAI)
			{
				TweenColor tweenColor = TweenColor.Begin(this.Sprite_ChangeUnitAI.gameObject, 0.7f, Color.white);
				tweenColor.method = UITweener.Method.EaseInOut;
				tweenColor.style = UITweener.Style.PingPong;
			}
			else
			{
				UnityEngine.Object.Destroy(this.Sprite_ChangeUnitAI.gameObject.GetComponent<TweenColor>());
			}
		}
		// A type with target_weight "none" shows its fallback weight; otherwise the unit's own
		// weight drives both the label and the help key.
		string targetWeight = (jsonUnitType.target_weight == "none") ? jsonUnitType.GetAnyTargetWeight() : ju.GetTargetWeight();
		this.AttackStyle.text = Util.GetUnitTargetWeightString(targetWeight);
		this.AttackTilePanel.SetAttackTiles(jsonUnitType.damage_pattern);
		this.AttackStyleHelp.langHelpPrefix = "target_weight_" + targetWeight;
		// Each displayed stat adds the aide bonus, and the bonus shows the gain over the type's
		// base value plus that aide bonus. For example, attack 50 on a type with base 40 and aide
		// bonus 5 shows 55 with bonus 15. Range takes no aide bonus.
		AideBonus aideBonus = this.GetAideBonus(jsonUnitType.category);
		this.SetStatus(_dialog_unit_info_anchor.Status.Attack, ju.attack + aideBonus.attack, ju.attack - jsonUnitType.attack + aideBonus.attack);
		this.SetStatus(_dialog_unit_info_anchor.Status.Accuracy, ju.accuracy + aideBonus.accuracy, ju.accuracy - jsonUnitType.accuracy + aideBonus.accuracy);
		this.SetStatus(_dialog_unit_info_anchor.Status.Defense, ju.armor + aideBonus.armor, ju.armor - jsonUnitType.armor + aideBonus.armor);
		this.SetStatus(_dialog_unit_info_anchor.Status.Avoid, ju.evade + aideBonus.evade, ju.evade - jsonUnitType.evade + aideBonus.evade);
		this.SetStatus(_dialog_unit_info_anchor.Status.Critical, ju.critical + aideBonus.critical, ju.critical - jsonUnitType.critical + aideBonus.critical);
		this.SetStatus(_dialog_unit_info_anchor.Status.Counter, ju.counter + aideBonus.counter, ju.counter - jsonUnitType.counter + aideBonus.counter);
		this.SetStatus(_dialog_unit_info_anchor.Status.Speed, ju.speed + aideBonus.speed, ju.speed - jsonUnitType.speed + aideBonus.speed);
		this.SetStatus(_dialog_unit_info_anchor.Status.Range, ju.range, ju.range - jsonUnitType.range);
		this.UpdateBuffCategory(ju, jsonUnitType);
		// Example: hp 80, hp_max 120 and type hp 100 show "80/120" with bonus "20" and set the
		// slider to about 0.667. A zero hp_max or exp_max makes the float division non-finite.
		int hpBonus = ju.hp_max - jsonUnitType.hp;
		string _bonusValue = (hpBonus <= 0) ? string.Empty : hpBonus.ToString();
		this.hpValue.SetValue(ju.hp + "/" + ju.hp_max, _bonusValue);
		this.Slider_hp.sliderValue = ju.hp / (float)ju.hp_max;
		this.Label_exp.text = ju.exp + "/" + ju.exp_max;
		this.Slider_exp.sliderValue = ju.exp / (float)ju.exp_max;
		if (this.handler_ != null)
		{
			this.handler_.UpdateUnitTooltip();
		}
		if (ju.isDeployPVPDefense)
		{
			UIHelper.SetActive(this.Panel_DefenseUnit, true);
			this.Sprite_DefenseUnit.spriteName = TooltipUtil.GetNationalityMainIcon(Mode.me.force.nationality);
		}
		else
		{
			UIHelper.SetActive(this.Panel_DefenseUnit, false);
		}
		this.AttackAbilityColumn.SetAttackAbility(jsonUnitType, ju);
		// Runs after the AI icon block, so the icon is only refreshed while the panel is still
		// active.
		if (!ContentsConfig.enableChangeUnitAI || !Mode.AtHome)
		{
			UIHelper.SetActive(this.Panel_ChangeUnitAI, false);
		}
		// The panel shows for promotable or already promoted units, the button only before
		// promotion, and the grid expander only after it.
		UIHelper.SetActive(this.Promote.Panel, canPromote || wasPromoted);
		UIHelper.SetActive(this.Promote.Button, canPromote && !wasPromoted);
		UIHelper.SetActive(this.Button_ExpandMedalGrid, wasPromoted);
		this.RefreshBonusGrid(ju);
	}

	/// <summary>
	/// At home the player's own category bonus is used; elsewhere it is computed from
	/// Mode.me.aides. The result is dereferenced without a null check in Refresh.
	/// </summary>
	private AideBonus GetAideBonus(string unit_category)
	{
		AideBonus result = null;
		if (Mode.AtHome)
		{
			result = Mode.GetMyAideCategoryBonus(unit_category);
		}
		else
		{
			result = AideBonus.GetAideCategoryBonus(Mode.me.aides.Values, unit_category);
		}
		return result;
	}

	/// <summary>
	/// A type qualifies only if it has a damage type and a target weight and is not in the heal
	/// buff category.
	/// </summary>
	private bool CanChangeAI(JsonUnitType jut)
	{
		return !(jut.damage_type == "none") && !(jut.target_weight == "none") && !(jut.buff_category == "heal");
	}

	/// <summary>
	/// At unit level, promotion is the only requirement.
	/// </summary>
	private bool CanChangeAI(JsonUnit ju)
	{
		return ju.wasPromote;
	}

	/// <summary>
	/// Shows the level-up block panel with a reason key and then redraws the medal grid for the
	/// current half.
	/// </summary>
	private void RefreshBonusGrid(JsonUnit ju)
	{
		bool blockedByPromote = false;
		bool isMine = Mode.IsMine();
		bool inCombat = !string.IsNullOrEmpty(ju.combat);
		bool isDead = ju.hp == 0;
		// Levelling up is blocked only for the player's own units, while in combat or at zero HP.
		// blockedByPromote is always false here, so the promote branch below never runs.
		bool blockLevelUp = isMine && (inCombat || isDead || blockedByPromote);
		UIHelper.SetActive(this.Panel_BlockLevelUp, blockLevelUp);
		if (this.Panel_BlockLevelUp.activeInHierarchy)
		{
			if (blockedByPromote)
			{
				this.Local_BlockLevelUp.key = "BlockByPromote";
				this.Sprite_BlockLevelUp.alpha = 0f;
			}
			else
			{
				this.Local_BlockLevelUp.key = ((!isDead) ? "BlockForCombat" : "BlockIsDead");
				this.Sprite_BlockLevelUp.alpha = 1f;
			}
		}
		this.bonusGrid.RefreshUnit(ju, this.mShowBasicBonusGrid);
		// The promote info panel appears only on the second grid half, and only while the promote
		// panel itself is shown.
		UIHelper.SetActive(this.Promote.Panel_Info, this.Promote.Panel.activeInHierarchy && !this.mShowBasicBonusGrid);
		if (this.Promote.Button.activeInHierarchy)
		{
			// The promote button is disabled, rather than hidden, while the unit is in combat.
			UIHelper.EnableButton(this.Promote.Button, !inCombat);
		}
	}

	/// <summary>
	/// The unit's target weight overrides the type's. The normal buff category counts only with a
	/// weight other than "none", and the fury category needs its own weight. With both present, the
	/// text is the two localized names joined by a comma, with no space. If both are missing, the
	/// panel is hidden.
	/// </summary>
	private void UpdateBuffCategory(JsonUnit ju, JsonUnitType jut)
	{
		string buffCategories = string.Empty;
		string targetWeight = (!string.IsNullOrEmpty(ju.target_weight)) ? ju.target_weight : jut.target_weight;
		if (!string.IsNullOrEmpty(targetWeight) && targetWeight != "none" && !string.IsNullOrEmpty(jut.buff_category))
		{
			buffCategories += Localization.instance.Get("BuffCategory_" + jut.buff_category);
		}
		if (!string.IsNullOrEmpty(jut.fury_target_weight) && jut.fury_target_weight != "none" && !string.IsNullOrEmpty(jut.fury_buff_category))
		{
			if (!string.IsNullOrEmpty(buffCategories))
			{
				buffCategories += ",";
			}
			buffCategories += Localization.instance.Get("BuffCategory_" + jut.fury_buff_category);
		}
		bool hasBuffCategory = !string.IsNullOrEmpty(buffCategories);
		UIHelper.SetActive(this.Panel_BuffCategory, hasBuffCategory);
		if (hasBuffCategory)
		{
			this.Label_BuffCategory.text = buffCategories;
		}
	}

	private void OnPopupSelectBonus()
	{
		// A unit in combat gets no bonus selection.
		bool inCombat = !string.IsNullOrEmpty(this.handler_.unit.ju_.combat);
		if (inCombat)
		{
			return;
		}
		if (this.showAwardBonus)
		{
			return;
		}
		this.PopupBonusSelectPanel();
	}

	private void OnPopupManageBonus(int index)
	{
		this.PopupBonusManagePanel(index);
	}

	/// <summary>
	/// Entry point for the award animation of awardBtn; the grid slot and flight are handled by the
	/// coroutine.
	/// </summary>
	public void AddUnitBonusPrepare(_button_unit_bonus awardBtn)
	{
		base.StartCoroutine(this.CO_WaitingAwardBonusRequest(awardBtn));
	}

	private IEnumerator CO_WaitingAwardBonusRequest(_button_unit_bonus awardBtn)
	{
		_button_unit_bonus emptyBtn = this.bonusGrid.GetEmptyBonus();
		// When the basic grid is full and the unit is promoted, the grid switches to its second
		// half before looking again. This works because showAwardBonus is still false here, so
		// ClickBonusCategory does not return early. If no slot is found after that, nothing
		// happens.
		if (emptyBtn == null && this.mShowBasicBonusGrid && this.unit_.jvalue_.wasPromote)
		{
			this.ClickBonusCategory();
			emptyBtn = this.bonusGrid.GetEmptyBonus();
		}
		if (emptyBtn != null)
		{
			// From here on, every failure path clears the flag before leaving, so the dialog is
			// never left locked.
			this.showAwardBonus = true;
			GameObject btn = null;
			Vector3 startPos = Vector3.zero;
			Vector3 targetPos = Vector3.zero;
			_button_unit_bonus comp = null;
			Vector3 targetScale = new Vector3(1.5f, 1.5f, 1f);
			try
			{
				// The copy is placed on the empty slot to read the target in local space, then on
				// the award button to read the start. Both get z offset by -500 so the copy draws
				// in front.
				btn = base.AddPrefab(base.gameObject, this.bonusGrid.ButtonPrefab, "FlyingBonus");
				btn.transform.position = emptyBtn.transform.position;
				targetPos = btn.transform.localPosition;
				btn.transform.position = awardBtn.transform.position;
				startPos = btn.transform.localPosition;
				float frontZ = -500f;
				targetPos.z += frontZ;
				startPos.z += frontZ;
				btn.transform.localPosition = startPos;
				comp = btn.GetComponent<_button_unit_bonus>();
				comp.SetButton(awardBtn.medalID);
				this.flyingBonusButtons.Add(comp);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
				this.showAwardBonus = false;
				yield break;
			}
			// Waits one frame after creation before adding the rays effect and the bounce
			// scale-up.
			yield return null;
			try
			{
				Util.AddFX(btn.gameObject, WarcloudApp.BC.FX.RaysPrefab, Vector3.zero);
				TweenScale.Begin(btn, 0.5f, targetScale).method = UITweener.Method.BounceIn;
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
				this.showAwardBonus = false;
				yield break;
			}
			// After one second the copy shrinks back to normal size over one second while the
			// flight begins.
			yield return new WaitForSeconds(1f);
			try
			{
				TweenScale.Begin(btn, 1f, Vector3.one);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
				this.showAwardBonus = false;
				yield break;
			}
			float maxTime = 2f;
			float curTime = 0f;
			float sideWidth = 100f;
			bool received = false;
			SFXTable.Play(SFX.NOTIFICATION);
			// Eases with sin(pi/2·t) and bends sideways by sin(pi·ratio)·100. At 1 second of 2,
			// ratio ≈ 0.707 and the side offset ≈ 80. Once ratio reaches 1, the offset is 0, so
			// the copy rests on the target. The loop then has no time limit and waits until
			// AddUnitBonusComplete reports the matching medal.
			do
			{
				curTime += Time.deltaTime;
				float ratio = Mathf.Clamp(curTime / maxTime, 0f, 1f);
				ratio = Mathf.Sin(1.57079637f * ratio);
				float ratioSide = Mathf.Sin(3.14159274f * ratio);
				Vector3 pos = PMath.Lerp(startPos, targetPos, ratio);
				pos.x += ratioSide * sideWidth;
				try
				{
					btn.transform.localPosition = pos;
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
					this.showAwardBonus = false;
					yield break;
				}
				yield return null;
				try
				{
					if (this.flyingBonusButtonsDone.Contains(comp))
					{
						received = true;
					}
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
					this.showAwardBonus = false;
					yield break;
				}
			}
			while (curTime < maxTime || !received);
			// This block and the next one log failures but do not exit, so the flag is still
			// cleared at the end.
			try
			{
				Util.AddFX(base.gameObject, WarcloudApp.BC.FX.AwardUnitBonusPrefab, btn.transform.localPosition);
				targetScale = new Vector3(1.5f, 1.5f, 1f);
				TweenScale.Begin(btn, 0.5f, targetScale).method = UITweener.Method.BounceIn;
				SFXTable.Play(SFX.STAMP);
				SFXTable.Play(SFX.CONGRATULATION_2);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			yield return new WaitForSeconds(1f);
			try
			{
				// Redraws from unit_.jvalue_ before destroying the copy. The copy's component
				// remains in flyingBonusButtonsDone until ClearFlyingBonusButtons runs.
				this.Refresh(this.unit_.jvalue_);
				if (this.handler_ != null)
				{
					this.handler_.HappySound.PlaySFX(this.handler_.gameObject);
				}
				UnityEngine.Object.Destroy(btn);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			// The extra second keeps showAwardBonus set through the celebration effects.
			yield return new WaitForSeconds(1f);
			this.showAwardBonus = false;
		}
	}

	/// <summary>
	/// Matches the first flying copy by medalID. The break is needed because the list is modified
	/// inside the foreach. With no match, the grid is simply redrawn from unit_.
	/// </summary>
	public void AddUnitBonusComplete(_button_unit_bonus awardBtn)
	{
		bool found = false;
		foreach (_button_unit_bonus current in this.flyingBonusButtons)
		{
			if (current.medalID == awardBtn.medalID)
			{
				this.flyingBonusButtons.Remove(current);
				this.flyingBonusButtonsDone.Add(current);
				found = true;
				break;
			}
		}
		if (!found)
		{
			this.bonusGrid.RefreshUnit(this.unit_.jvalue_, this.mShowBasicBonusGrid);
		}
	}

	/// <summary>
	/// ClickCloseButton still refuses while an award animation has showAwardBonus set.
	/// </summary>
	public void AddUnitBonusCancel(_button_unit_bonus awardBtn)
	{
		this.ClearFlyingBonusButtons();
		this.ClickCloseButton();
	}

	/// <summary>
	/// Toggles between the basic and second halves of the medal grid, and is ignored during the
	/// award animation or when no unit is loaded.
	/// </summary>
	private void ClickBonusCategory()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("ClickBonusCategory");
		}
		if (this.showAwardBonus)
		{
			return;
		}
		if (this.unit_ != null)
		{
			this.mShowBasicBonusGrid = !this.mShowBasicBonusGrid;
			this.RefreshBonusGrid(this.unit_.jvalue_);
		}
	}

	/// <summary>
	/// Results for another unit id are ignored. The refresh goes through handler_, so a handler
	/// must be set for this to work.
	/// </summary>
	private void OnChangeAIComplete(JsonUnit _ju)
	{
		if (this.unit_ != null && this.unit_.jvalue_.id == _ju.id)
		{
			this.unit_.jvalue_ = _ju;
			this.Refresh(this.handler_);
		}
	}

	/// <summary>
	/// Same flow as PopupDemotePanel in promote mode, but without the handler, award and open-panel
	/// guards.
	/// </summary>
	private void OnClickPromote()
	{
		if (!Mode.AtHome)
		{
			return;
		}
		if (this.unit_ == null)
		{
			return;
		}
		if (!this.unit_.jvalue_.canPromote)
		{
			return;
		}
		this.CloseSubDialogExcept("unit_promote");
		ObjectTag objectTag = ObjectTag.Find(ObjectType.Dialog, "unit_promote");
		if (objectTag == null)
		{
			this.Dialog_Promote = base.AddPrefab(WarcloudApp.UICam.mainObject.gameObject, this.Prefab_Promote, "PromotePanel");
		}
		else
		{
			this.Dialog_Promote = objectTag.gameObject;
		}
		unit_promote_dialog component = this.Dialog_Promote.GetComponent<unit_promote_dialog>();
		if (component != null)
		{
			component.SetUnit(this.unit_.jvalue_, unit_promote_dialog.Type.Promote, base.gameObject);
		}
		UIHelper.SetActive(this.Dialog_Promote, true);
	}

	/// <summary>
	/// When handler_ is set, it is used both in Refresh and in SetPromoteMaterial. Without it the
	/// plain unit is refreshed.
	/// </summary>
	private void OnPromoteComplete(JsonUnit ju)
	{
		// The new data is stored first, so the Refresh(Unit) path and the CanChangeAI reads see
		// the promoted unit.
		this.unit_.jvalue_ = ju;
		GameObject awardUnitBonusPrefab = WarcloudApp.BC.FX.AwardUnitBonusPrefab;
		if (this.handler_ != null)
		{
			this.Refresh(this.handler_);
		}
		else
		{
			this.Refresh(this.unit_);
		}
		Util.AddFX(this.AttackAbilityColumn.gameObject, awardUnitBonusPrefab, Vector3.zero);
		if (this.handler_ != null)
		{
			this.handler_.SetPromoteMaterial();
		}
	}

	private void OnPromoteCancel()
	{
	}

	/// <summary>
	/// Demotion reuses the promotion completion path, including its effect and material update.
	/// </summary>
	private void OnDemoteComplete(JsonUnit ju)
	{
		this.OnPromoteComplete(ju);
	}

	private void OnDemoteCancel()
	{
	}

	private void OnClickRank()
	{
		Modal.ShowRankInfoDialog();
	}

	/// <summary>
	/// A failed login stops the flow; only a login result without an error goes on to the posting
	/// prompt.
	/// </summary>
	private void OnFacebook()
	{
		if (!FB.IsLoggedIn)
		{
			ExternalAPIModule.FacebookLogin(new FacebookDelegate(this.FBCallback));
		}
		else
		{
			this.PostOnFacebook();
		}
	}

	/// <summary>
	/// Confirming starts a screenshot feed with the force nickname as its "name" parameter;
	/// declining does nothing.
	/// </summary>
	private void PostOnFacebook()
	{
		Modal.ShowSimpleAsk("text_ask_for_screenshot_posting_to_fb", "fb_icon", "facebook", delegate
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("name", Mode.abs_me.force.nickname);
			base.StartCoroutine(FBHelper.CO_FacebookScreenShotFeed("sharemyunit", dictionary));
		}, delegate
		{
		});
	}

	private void FBCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			return;
		}
		this.PostOnFacebook();
	}
	/// <summary>
	/// The order fixes the index into stats.values, and Max equals the hard-coded array length of 8
	/// in UnitStatusValues.
	/// </summary>
	public enum Status
	{
		Attack,
		Accuracy,
		Defense,
		Avoid,
		Critical,
		Counter,
		Speed,
		Range,
		Max
	}

	/// <summary>
	/// Builds one entry per Status before Max and names each one after its enum member, so new
	/// entries start with a matching name.
	/// </summary>
	[Serializable]
public class UnitStatusValues {
		[SerializeField]
		public _dialog_unit_info_anchor.UnitStatusValue[] values;

		public UnitStatusValues() {
			// The length 8 must be changed together with the Status enum; otherwise SetStatus
			// indexes past the array.
			this.values = new _dialog_unit_info_anchor.UnitStatusValue[8];
			for (int i = 0; i < this.values.Length; i++) {
				_dialog_unit_info_anchor.UnitStatusValue unitStatusValue = new _dialog_unit_info_anchor.UnitStatusValue();
				unitStatusValue.name = ((_dialog_unit_info_anchor.Status)i).ToString();
				this.values[i] = unitStatusValue;
			}
		}
	}

	[Serializable]
	public class PromoteInfo
	{
		public GameObject Panel;

		public GameObject Button;

		public GameObject Panel_Info;

		public UILabel Label_Info;
	}
	/// <summary>
	/// A single stat row; an empty bonus string falls back to the plain overload, which hides both
	/// bonus widgets.
	/// </summary>
	[Serializable]
	public class UnitStatusValue {
		[HideInInspector]
		public string name;

		public UILabel value;

		public GameObject bonusIcon;

		public UILabel bonusValue;

		public void SetValue(string _value) {
			this.value.text = _value;
			UIHelper.SetActive(this.bonusIcon, false);
			UIHelper.SetActive(this.bonusValue.gameObject, false);
		}

		public void SetValue(string _value, string _bonusValue)
		{
			if (string.IsNullOrEmpty(_bonusValue))
			{
				this.SetValue(_value);
			}
			else
			{
				this.value.text = _value;
				this.bonusValue.text = _bonusValue;
				UIHelper.SetActive(this.bonusIcon, true);
				UIHelper.SetActive(this.bonusValue.gameObject, true);
			}
		}
	}
}
