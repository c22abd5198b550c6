using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _SelectCombatClick : UI.ClickHandler<_modal_combat_start>
{
	public _combat_column column;

	protected override IEnumerator OnClickTarget()
	{
		if (column.isOpen)
		{
			Owner.SelectCombatType(column.combatTypeId, column);
		}
		yield return null;
	}
}

public class _CloseCombatStart : UI.ClickHandler<_modal_combat_start>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.CloseDialog();
		yield return null;
	}
}

/// <summary>
/// Start dialog of a combat group: its combats (one per entry of combatButtons), the selected
/// combat's objective and costs, easy or hard, and the start button (_StartCombatHandler). A
/// combat already in progress is continued instead of started anew.
/// </summary>
public class _modal_combat_start : MonoBehaviour
{
	public GameObject[] combatButtons;

	public UILabel Label_GroupName;
	public UILabel Label_CombatName;
	public UILabel Label_Objective;

	public _column_tooltip_need_cost energy_cost;
	public _column_tooltip_need_cost supply_cost;
	public _column_tooltip_need_cost fuel_cost;

	public GameObject Button_Start;
	public GameObject Button_BuyEnergy;
	public GameObject Button_Close;

	public GameObject easyIcon;
	public GameObject hardIcon;

	/// <summary>
	/// Set by the opener right after the prefab is added.
	/// </summary>
	[HideInInspector]
	public string combatGroupType;
	[HideInInspector]
	public bool isEasy = true;
	/// <summary>
	/// Difficulty given to a boss combat: null for the combat's own, "expert" on hard.
	/// </summary>
	[HideInInspector]
	public string mDifficulty = null;
	/// <summary>
	/// True while the selected combat is one already in progress.
	/// </summary>
	[HideInInspector]
	public bool continueMission = false;

	private _StartCombatHandler startHandler;
	private List<_combat_column> columns = new List<_combat_column>();
	private string selectedCombatType = null;
	private bool mInit = false;

	void Start()
	{
		Init();
	}

	void Init()
	{
		if (mInit)
		{
			return;
		}
		mInit = true;

		ObjectTag.Tagging(gameObject, ObjectType.Dialog, "combat_start");

		startHandler = UI.ClickHandler<_modal_combat_start>.AttachScript<_StartCombatHandler>(Button_Start, this);
		if (Button_BuyEnergy != null)
		{
			UI.ClickHandler<_modal_combat_start>.AttachScript<_BuyEnergyHandler>(Button_BuyEnergy, this);
		}
		UI.ClickHandler<_modal_combat_start>.AttachScript<_CloseCombatStart>(Button_Close, this);

		for (int i = 0; i < combatButtons.Length; i++)
		{
			_combat_column column = combatButtons[i].GetComponentInChildren<_combat_column>();
			_SelectCombatClick click = UI.ClickHandler<_modal_combat_start>.AttachScript<_SelectCombatClick>(combatButtons[i], this);
			click.column = column;
			columns.Add(column);
		}

		SetDifficulty(isEasy);
	}

	/// <summary>
	/// Fills one button per combat of the group; buttons beyond the group's combats are hidden.
	/// The selection stays, or goes to the first open combat not cleared yet.
	/// </summary>
	void RefreshCombats()
	{
		WCombatGroupType wcgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(combatGroupType);
		if (wcgt == null)
		{
			return;
		}
		Label_GroupName.text = wcgt.jvalue_.name;

		_combat_column selectColumn = null;
		_combat_column lastOpenColumn = null;
		for (int i = 0; i < combatButtons.Length; i++)
		{
			bool used = i < wcgt.Combats.Count;
			UIHelper.SetActive(combatButtons[i], used);
			if (!used)
			{
				continue;
			}

			JsonCombatType jct = wcgt.Combats[i].jvalue_;
			CombatInfo info = OperationHelper.GetCombatInfo(jct.id, isEasy);
			_combat_column column = columns[i];
			column.SetCombat(jct, info);
			UIHelper.EnableButton(combatButtons[i], column.isOpen);

			if (!column.isOpen)
			{
				continue;
			}
			lastOpenColumn = column;
			if (jct.id == selectedCombatType)
			{
				selectColumn = column;
			}
			else if (selectColumn == null && string.IsNullOrEmpty(selectedCombatType) && info != null && !info.isClear)
			{
				selectColumn = column;
			}
		}

		if (selectColumn == null)
		{
			selectColumn = lastOpenColumn;
		}
		if (selectColumn != null)
		{
			SelectCombatType(selectColumn.combatTypeId, selectColumn);
		}
	}

	public void SelectCombatType(string combatTypeId, _combat_column column)
	{
		Init();

		JsonCombatType jct;
		if (!Mode.meta.combatTypes.TryGetValue(combatTypeId, out jct))
		{
			return;
		}
		selectedCombatType = combatTypeId;

		foreach (_combat_column c in columns)
		{
			if (c != null)
			{
				c.SetSelected(c == column);
			}
		}

		JsonCombat playing = null;
		foreach (JsonCombat jc in Mode.abs_me.combats.Values)
		{
			if (jc.combat_type == combatTypeId && UT.CombatHelper.CanContinue(jc))
			{
				playing = jc;
				break;
			}
		}

		startHandler.combatIssue = new UT.CombatIssue();
		if (playing != null)
		{
			startHandler.combatIssue.Reset(playing);
			continueMission = true;
		}
		else
		{
			startHandler.combatIssue.Reset(jct);
			continueMission = false;
		}

		Label_CombatName.text = jct.name;
		Label_Objective.text = jct.objective;

		UpdateCost(jct);
	}

	/// <summary>
	/// A combat in progress costs no group energy again.
	/// </summary>
	void UpdateCost(JsonCombatType jct)
	{
		JsonForce force = Mode.abs_me.force;

		int energy = 0;
		JsonCombatGroupType combatGroup;
		if (!continueMission && Mode.meta.combatGroupTypes.TryGetValue(jct.combat_group_type, out combatGroup))
		{
			energy += combatGroup.energy;
		}
		int supply = 0;
		int fuel = 0;
		if (jct.combat_cost != null)
		{
			energy += jct.combat_cost.energy;
			supply = jct.combat_cost.supply;
			fuel = jct.combat_cost.fuel;
		}

		energy_cost.SetColumn(CostValue.Energy, UI.TooltipUtil.GetCostIcon(CostValue.Energy), energy, force.energy.current < energy, false);
		supply_cost.SetColumn(CostValue.Supply, UI.TooltipUtil.GetCostIcon(CostValue.Supply), supply, force.supply < supply, false);
		fuel_cost.SetColumn(CostValue.Fuel, UI.TooltipUtil.GetCostIcon(CostValue.Fuel), fuel, force.fuel < fuel, false);
		UIHelper.SetActive(supply_cost.gameObject, supply > 0);
		UIHelper.SetActive(fuel_cost.gameObject, fuel > 0);
	}

	void SetDifficulty(bool easy)
	{
		isEasy = easy;
		mDifficulty = easy ? null : "expert";
		UIHelper.SetActive(easyIcon, isEasy);
		UIHelper.SetActive(hardIcon, !isEasy);

		RefreshCombats();
	}

	void OnSelectEasy()
	{
		Init();
		SetDifficulty(true);
	}

	void OnSelectHard()
	{
		Init();
		SetDifficulty(false);
	}

	public void CloseDialog()
	{
		Destroy(gameObject);
	}
}
