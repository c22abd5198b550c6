/*
 * Edits corps force line-ups in one of three modes: deploying forces against an enemy, viewing a
 * found enemy, or editing the corps defense list. Deploy cells are created in Start; candidate
 * cells are rebuilt from a corps's forces in RefreshItems. Clicking a deploy cell selects it and
 * clicking a candidate fills the selected cell. ResetCorps loads both corps and restores a saved
 * order from player settings, which SaveCorps writes back on leaving or on destroy. Starting a
 * battle runs a coroutine that, in order, picks a support tactic, offers unit recovery, re-checks
 * resources, refreshes the enemy's tactic and starts the game.
 */
using UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Click handler for a fame list entry; it opens the info dialog for corps_id and does nothing when
/// the id is empty.
/// </summary>
public class _CorpsFameItemClick : ClickHandler<dialog_corps_main_tab_fame>
{
	public string corps_id;

	protected override IEnumerator OnClickTarget ()
	{
		if (!string.IsNullOrEmpty (corps_id)) {
			Helper.View.PopupInfoCorpsDialog (corps_id);
		}
		yield return null;
	}
}

public class dialog_corps_main_prepare_combat : MonoBehaviour
{
	public UIGrid deployGrid;
	public UIGrid candidateGrid;
	public UIDraggablePanel candidateDraggablePanel;
	
	public GameObject	itemPrefab;
	public GameObject	standByItemPrefab;

	/// <summary>
	/// Fixed slots in deploy order; the slot index becomes the force's position in the battle
	/// order.
	/// </summary>
	private List<corps_list_item> deployCells		= new List<corps_list_item> ();
	/// <summary>
	/// Rebuilt on each ResetCorps from myCorps.forces; UpdateCandidateBGColors and the order
	/// restore look up forces here.
	/// </summary>
	private List<corps_list_item> candidateCells	= new List<corps_list_item> ();

	/// <summary>
	/// Slots at or beyond this index are disabled; SetDeployTotalCount replaces the default 5 with
	/// the server count.
	/// </summary>
	private int				totalDeployCountAvailable	= 5;

	public _column_tooltip_need_cost CostColumnSupply;
	public _column_tooltip_need_cost CostColumnFuel;
	public _column_tooltip_need_cost CostColumnEnergy;

	public GameObject centerMyPanel;
	public GameObject leftCorpsInfoPanel;
	public GameObject candidatePanel;
	public GameObject candidatePivot_Left;
	public GameObject candidatePivot_Right;
	
	public UISprite corpsInfo_NationalityIcon; 
	public UILabel corpsInfo_Name;

	public UILabel detailItemListTitle;	
	public UILabel description;

	public GameObject topPanel;			
	public UILabel topPanelTitle;	

	public GameObject		deployBtnPanel;					
	public UIButtonEx		btnStartGame;					
	
	public delegate void ButtonListener (FindCorpsEnemy.Response rcv);
	public ButtonListener	OnConfirmEnemyListener;
	
	/// <summary>
	/// Last reply from the enemy search; confirming passes this object on, so a later search
	/// replaces what gets confirmed.
	/// </summary>
	private FindCorpsEnemy.Response	lastReceivedEnemyInfo;

	public GameObject	findEnemyBtnPanel;
	public _column_tooltip_need_cost	CostColumnSupplyFindEnemy;
	public UIButtonEx					btnRefind;
	
	bool			_isDefenseEditingMode;

	public GameObject defenseFieldBtnPanel;
	public _column_tooltip_need_cost	CostColumnCoinDefenseList;	
	public UIButtonEx confirmDefenseListBtn;

	public UIButtonEx		btnChangeTactic;
	public UISprite			spriteCurrentTactic;
	public UILabel			labelCurrentTactic;
	public WCPopupHelp		Help_ChangeTactic;

	private bool			mEnableChangeTactic;

	/// <summary>
	/// -1 until ResetCorps stores a seed; OnStartGame refuses to start while it is negative.
	/// </summary>
	private int				combat_random_seed = -1;
	/// <summary>
	/// Position of the support tactic target in the order, or -1 when none is chosen; shown 1-based
	/// by UpdateBombTacticTarget.
	/// </summary>
	private int				bomb_order = -1;
	
	JsonCorpsForce				myCorps;
	JsonCorpsForce				enemyCorps;

	corps_list_item curSelectedDeployCell;
	
	public	bool	isDefenseEditingMode	{ get { return _isDefenseEditingMode; } }

	public delegate void PostRun (GameObject go);

	/// <summary>
	/// Greys each candidate whose user already sits in a deploy cell and resets the rest to white.
	/// Users are matched by user_id, so any force of that user counts. Candidates without a force
	/// keep their colour.
	/// </summary>
	void UpdateCandidateBGColors ()
	{
		for (int i = 0; i < candidateCells.Count; i++) {
			corps_list_item candCell = candidateCells[i];
			if (candCell._force == null) {
				continue;
			}
			candCell.bgSprite.color	= new Color (1, 1, 1, 1);
			for (int j = 0; j < deployCells.Count; j++) {
				if (deployCells[j]._force != null && deployCells[j]._force.user_id == candCell._force.user_id) {
					candCell.bgSprite.color = new Color (0.6f, 0.6f, 0.6f, 1.0f);
					break;
				}
			}
		}
	}

	// Use this for initialization
	void Start ()
	{		
		// One cell per server deploy count; each gets a click handler that knows this editor as
		// its owner.
		for (int i = 0; i < Util_ServerValue.Corps.GetDeployForceCount (); i++) {
			GameObject item = Instantiate (itemPrefab)	as GameObject;
			item.transform.parent			= deployGrid.transform;
			item.transform.localPosition	= Vector3.zero;
			item.transform.localScale		= Vector3.one;
			item.name						= string.Format ("{0}_deploy", i);
			
			corps_list_item _item			= item.GetComponent<corps_list_item> ();
			_item.SetEmpty ();
			_prepare_corps_select_deploy_item selectEmpty = item.AddComponent<_prepare_corps_select_deploy_item> ();
			selectEmpty.Owner = this;
			deployCells.Add (_item);
			_item.SetOrder (i);

			// With the default 5 and a server count of 6, the cell at index 5 is disabled.
			if (totalDeployCountAvailable <= i) {
				_item.SetDisabled ();
			}

			// In defense editing the cells mirror myCorps.defense_list by index, and the tactic
			// marker goes on the cell whose index equals tactic_order.
			if (isDefenseEditingMode) {
				if (myCorps.defense_list.Length > i) {
					JsonLadderForce f = myCorps.GetForceByID (myCorps.defense_list[i]);
					if (f != null) {
						_item.SetForce (f);
						
						if (myCorps.tactic_order == i) {
							_item.SetCheckBomb (true);
						} else {
							_item.SetCheckBomb (false);
						}
					}
				}
			} else {
				// Only the last enabled slot (index 4 with 5 available) receives the player's own
				// force, and only when enemyCorps and the candidate list are already filled.
				if (i == totalDeployCountAvailable - 1 && enemyCorps != null && candidateCells.Count > 0) {
					for (int j = 0; j < candidateCells.Count; j++) {
						if (candidateCells[j]._force != null && candidateCells[j]._force.user_id == Mode.abs_me.account.id) {
							_item.SetForce (candidateCells[j]._force);
							break;
						}
					}
				}
			}
		}	

		// Writes the tactic label for the order taken from the corps in SetDefenseListEditingMode.
		if (isDefenseEditingMode) {
			UpdateBombTacticTarget (bomb_order);
		}

		deployGrid.Reposition ();
	}

	void OnDestroy ()
	{
		// Leaving the editor, including the close after a defense-list save, stores the current
		// order.
		SaveCorps ();
	}

	/// <summary>
	/// Writes the user ids of filled cells, in slot order, as a comma list to player settings. It
	/// saves only when there are at least two and none repeat. For example [a, b, c] saves "a,b,c",
	/// while [a, a] and [a] save nothing.
	/// </summary>
	public void	SaveCorps ()
	{
		HashSet<string>		unique	= new HashSet<string> ();
		List<string>		list	= new List<string> ();
		for (int i = 0; i < deployCells.Count; i++) {
			corps_list_item item = deployCells[i];
			if (item != null && item._force != null) {
				list.Add (item._force.user_id);
				unique.Add (item._force.user_id);
			}
		}
		
		if (list.Count == unique.Count && unique.Count > 1) {
			PConf.Ins.Value.corpsOrder = string.Join (",", list.ToArray ());
			PConf.Ins.SaveCorpsOptions ();
		}
	}

	void UpdateRefindBtn ()
	{
		// The cost is drawn in its warning state when it exceeds current supply, and the refind
		// button is enabled only when supply covers it.
		int coinToPay	= Util_ServerValue.Corps.GetFindEnemySupplyCost ();
		CostColumnSupplyFindEnemy.SetColumn (CostValue.Supply, UI.TooltipUtil.GetCostIcon (CostValue.Supply), coinToPay, coinToPay > Mode.abs_me.force.supply, true);

		btnRefind.isEnabled = coinToPay <= Mode.abs_me.force.supply;
	}

	void UpdateStartGameBtn ()
	{
		btnStartGame.isEnabled	= HasEnoughResourceToStartGame ();
	}

	/// <summary>
	/// The costs come from the player's current corps field: supply and fuel are summed from it and
	/// energy is a server value. With no corps field the start button stays disabled.
	/// </summary>
	bool HasEnoughResourceToStartGame ()
	{
		if (Mode.GetCorpsField () == null)
		{
			return false;
		}
		JsonLadderForce forceField = CorpsHelper.ConvertToLadderForceFromCorpsField (Mode.GetCorpsField ());						
		int requiredSupply = CorpsHelper.CalculateTotalSupply (forceField);			
		int requiredFuel = CorpsHelper.CalculateTotalFuel (forceField);
		int requiredEnergy = Util_ServerValue.Corps.GetRequiredEnergyToCombat ();
		return (requiredSupply <= Mode.abs_me.force.supply && requiredFuel <= Mode.abs_me.force.fuel && requiredEnergy <= Mode.abs_me.force.energy.current);
	}

	/// <summary>
	/// Enemy-view setup: corps info on the left and the enemy's defense list on the right pivot.
	/// Cost columns, deploy controls and tactic controls are hidden and only the search buttons
	/// stay.
	/// </summary>
	public void SetEnemyViewMode ()
	{
		_isDefenseEditingMode = false;
		
		UIHelper.SetActive (centerMyPanel,				false);
		UIHelper.SetActive (leftCorpsInfoPanel,			true);
		UIHelper.SetActive (candidatePanel,				true);
		candidatePanel.transform.localPosition			= candidatePivot_Right.transform.localPosition;
		detailItemListTitle.text						= LangConf.GetText ("corps_enemy_defense_list_title");
		description.text								= LangConf.GetText ("corps_enemy_view_description");
		// Zero removes the description's line limit, which is kept in the other modes.
		description.maxLineCount						= 0;
		
		UIHelper.SetActive (CostColumnSupply.gameObject,	false);
		UIHelper.SetActive (CostColumnFuel.gameObject,		false);
		UIHelper.SetActive (CostColumnEnergy.gameObject,	false);
		
		UIHelper.SetActive (deployBtnPanel,					false);					
		UIHelper.SetActive (defenseFieldBtnPanel,			false);
		UIHelper.SetActive (findEnemyBtnPanel,				true);
		
		UIHelper.SetActive (topPanel,						false);
		UIHelper.SetActive (btnChangeTactic.gameObject,		false);

		UpdateRefindBtn ();
	}
	
	/// <summary>
	/// Deploy setup: the player's own panel and member list on the left pivot, with supply, fuel
	/// and energy costs and the start button.
	/// </summary>
	public void SetDeployPrepareMode ()
	{
		_isDefenseEditingMode							= false;
		
		UIHelper.SetActive (centerMyPanel,				true);
		UIHelper.SetActive (leftCorpsInfoPanel,			false);
		UIHelper.SetActive (candidatePanel,				true);
		candidatePanel.transform.localPosition			= candidatePivot_Left.transform.localPosition;
		detailItemListTitle.text						= LangConf.GetText ("corps_stand_by_force");
		description.text								= LangConf.GetText ("corps_deploy_description");

		UIHelper.SetActive (CostColumnSupply.gameObject,	true);
		UIHelper.SetActive (CostColumnFuel.gameObject,		true);
		UIHelper.SetActive (CostColumnEnergy.gameObject,	true);

		UIHelper.SetActive (deployBtnPanel,					true);						
		UIHelper.SetActive (defenseFieldBtnPanel,			false);
		UIHelper.SetActive (findEnemyBtnPanel,				false);

		UIHelper.SetActive (topPanel,						false);
		UIHelper.SetActive (btnChangeTactic.gameObject,		false);

		UpdateStartGameBtn ();
	}

	/// <summary>
	/// Defense-list setup for the player's own corps. It takes the current tactic order, shows the
	/// coin cost of saving, and loads the members with no enemy and seed 0.
	/// </summary>
	public	void	SetDefenseListEditingMode (JsonCorps currentCorps, JsonCorpsForce corps)
	{
		_isDefenseEditingMode							= true;
		bomb_order										= currentCorps.tactic_order;
		mEnableChangeTactic								= true;
		
		UIHelper.SetActive (centerMyPanel,				true);
		UIHelper.SetActive (leftCorpsInfoPanel,			false);
		
		UIHelper.SetActive (candidatePanel,				true);
		candidatePanel.transform.localPosition			= candidatePivot_Left.transform.localPosition;
		detailItemListTitle.text						= LangConf.GetText ("corps_members");
		description.text								= LangConf.GetText ("corps_my_defense_description");
		
		UIHelper.SetActive (CostColumnSupply.gameObject,	false);
		UIHelper.SetActive (CostColumnFuel.gameObject,		false);
		UIHelper.SetActive (CostColumnEnergy.gameObject,	true);
		
		UIHelper.SetActive (deployBtnPanel,					false);					
		UIHelper.SetActive (defenseFieldBtnPanel,			true);
		UIHelper.SetActive (findEnemyBtnPanel,				false);
		
		UIHelper.SetActive (topPanel,						true);
		UIHelper.SetActive (btnChangeTactic.gameObject,		true);

		btnChangeTactic.isEnabled	=	true;
		
		topPanelTitle.text		=	LangConf.GetText ("corps_setting_defense_field_list");

		// An anchor is added only when none exists, so repeated calls reuse the same one.
		UIAnchor anchor = gameObject.GetComponent<UIAnchor> ();
		if (anchor == null) {
			anchor = gameObject.AddComponent<UIAnchor> ();
		}
		anchor.depthOffset = -2.05f;

		int coinToPay = Util_ServerValue.Corps.GetEditingDefenseListCoinCost ();
		// The confirm button and the warning state of the coin column both compare the editing
		// cost with current coin.
		confirmDefenseListBtn.isEnabled = coinToPay <= Mode.abs_me.force.coin;

		CostColumnCoinDefenseList.SetColumn (CostValue.Coin, UI.TooltipUtil.GetCostIcon (CostValue.Coin), coinToPay, coinToPay > Mode.abs_me.force.coin, true);

		ResetCorps (corps, null, 0);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Moves selection to the first empty deploy cell. A cell that was selected but not yet filled
	/// is emptied first. With no empty cell left, nothing is selected.
	/// </summary>
	public void AutoDeployCellSelect ()
	{
		if (GetSelectedDeployCell () != null) {
			// 배치 되지 않은 상태니, 그냥 날린다
			GetSelectedDeployCell ().SetEmpty ();
			SetSelectDeployCell (null);
		}
		
		for (int i = 0; i < deployCells.Count; i++) {
			if (deployCells[i]._force == null) {
				SetSelectDeployCell (deployCells[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Matches on the force id, not the user id, so it finds the slot holding that exact force.
	/// </summary>
	public corps_list_item GetDeployedCell (string force_id)
	{
		for (int i = 0; i < deployCells.Count; i++) {
			if (deployCells[i]._force != null && deployCells[i]._force.id == force_id) {
				return deployCells[i];
			}
		}
		return null;
	}

	public void LateReposition ()
	{
		StartCoroutine (CO_LateReposition ());
	}

	/// <summary>
	/// Waits one frame so child objects added or destroyed this frame are settled before both grids
	/// and the scroll panel are laid out again.
	/// </summary>
	IEnumerator CO_LateReposition ()
	{
		yield return null;
		deployGrid.Reposition ();
		candidateGrid.Reposition ();
		candidateDraggablePanel.ResetPosition ();
	}
	
	/// <summary>
	/// Candidate colours are recomputed on every selection change. Passing null clears the
	/// selection without marking a cell.
	/// </summary>
	public void SetSelectDeployCell (corps_list_item item)
	{
		curSelectedDeployCell	= item;

		UpdateCandidateBGColors ();

		if (item != null) {
			item.SetSelected ();
		}
	}
	
	
	public corps_list_item GetSelectedDeployCell ()
	{
		return curSelectedDeployCell;
	}
	
	public string GetEnemyCorpsID()
	{
		if (enemyCorps == null) {
			return string.Empty;
		}
		return enemyCorps.id;
	}

	/// <summary>
	/// Replaces every child of gridObj with one item per force in corps. runner runs before the
	/// force is set, so it can attach handlers and record the item.
	/// </summary>
	public void RefreshItems (UIGrid gridObj, JsonCorpsForce corps, PostRun runner)
	{
		for (int i = 0; i <  gridObj.gameObject.transform.childCount; ++i)
		{
			Destroy(gridObj.gameObject.transform.GetChild(i).gameObject );
		}		
		
		
		// Destroy takes effect only at the end of the frame, so detaching the children keeps the
		// doomed ones out of the Reposition below.
		gridObj.gameObject.transform.DetachChildren();
		
		for (int i = 0; i < corps.forces.Length; i++) {
			GameObject item					= Instantiate (standByItemPrefab)	as GameObject;
			item.transform.parent			= gridObj.transform;
			item.transform.localPosition	= Vector3.zero;
			item.transform.localScale		= Vector3.one;
			
			corps_list_detail_item detailItem			= item.GetComponent<corps_list_detail_item> ();
			if (runner != null) {
				runner (item);
			}

			detailItem.SetForce (corps.forces[i]);
		}

		gridObj.Reposition ();
	}
	
	/// <summary>
	/// Disables cells from index count upward. Cells below count are not re-enabled here.
	/// </summary>
	void SetDeployTotalCount (int count)
	{
		for (int i = count; i < deployCells.Count; i++) {
			deployCells[i].SetDisabled ();
		}
		totalDeployCountAvailable	= count;
	}

	/// <summary>
	/// Loads both corps and the seed and rebuilds the candidate list from myCorps. With an enemy
	/// present it also places the player's own force, shows costs and restores the saved order. It
	/// finishes by refreshing colours, selecting the first empty cell and updating the tactic
	/// label.
	/// </summary>
	public void ResetCorps (JsonCorpsForce _myCorps, JsonCorpsForce _enemyCorps, int random_seed)
	{
		this.myCorps			= _myCorps;
		this.enemyCorps			= _enemyCorps;
		this.combat_random_seed	= random_seed;

		int myDefenseCount		= _myCorps.defense_list.Length;
		int enemyDefenseCount	= 0;

		if (_enemyCorps != null) {
			enemyDefenseCount	= _enemyCorps.defense_list.Length;	
		}

		int deployCount	= Util_ServerValue.Corps.GetDeployForceCount ();
		SetDeployTotalCount (deployCount);

		candidateCells.Clear ();
		RefreshItems (candidateGrid, myCorps, (go) => {
			_prepare_corps_select_candidate_item select = go.AddComponent<_prepare_corps_select_candidate_item> ();						
			select.Owner		= this;

			corps_list_detail_item detailItem			= go.GetComponent<corps_list_detail_item> ();
			candidateCells.Add (detailItem);
		});

		JsonLadderForce myLadderForce = myCorps.GetForceByUserID (Mode.abs_me.account.id);
		if (_enemyCorps != null) {

			// With 5 cells and a deploy count of 5, the player's force goes to index 4, the last
			// slot.
			int myOrder = Mathf.Min (deployCells.Count - 1, deployCount - 1);
			deployCells[myOrder].SetForce (myLadderForce);
			
			
			JsonLadderForce forceField = CorpsHelper.ConvertToLadderForceFromCorpsField (Mode.GetCorpsField ());			
			
			int requiredSupply = CorpsHelper.CalculateTotalSupply (forceField);			
			int requiredFuel = CorpsHelper.CalculateTotalFuel (forceField);
			int requiredEnergy = Util_ServerValue.Corps.GetRequiredEnergyToCombat ();

			CostColumnSupply.SetColumn (CostValue.Supply, UI.TooltipUtil.GetCostIcon (CostValue.Supply), requiredSupply, requiredSupply > Mode.abs_me.force.supply, true);
			CostColumnFuel.SetColumn (CostValue.Fuel, UI.TooltipUtil.GetCostIcon (CostValue.Fuel), requiredFuel, requiredFuel > Mode.abs_me.force.fuel, true);
			CostColumnEnergy.SetColumn (CostValue.Energy, UI.TooltipUtil.GetCostIcon (CostValue.Energy), requiredEnergy, requiredEnergy > Mode.abs_me.force.energy.current, true);

			UpdateStartGameBtn ();

			// 기존 정보로 갱신해준다.
			string previousOrder	= PConf.Ins.Value.corpsOrder;
			string[] orders			= null;
			// The saved order applies only in deploy mode and only when candidates exist.
			if (!String.IsNullOrEmpty (previousOrder) && !isDefenseEditingMode && candidateCells.Count > 0) {
				orders = previousOrder.Split (',');
				
				// Walks the slots before the player's fixed last one. For "a,b,me,c", slots 0, 1
				// and 3 take a, b and c, and slot 2 keeps its content.
				for (int i = 0; i < totalDeployCountAvailable - 1; i++) {
					if (orders != null) {
						if (orders.Length > i) {
							if (orders[i] != Mode.abs_me.account.id) {
								if (deployCells.Count > i) {
									for (int j = 0; j < candidateCells.Count; j++) {
										if (candidateCells[j]._force != null && candidateCells[j]._force.user_id == orders[i]) {
											// The force leaves any slot it already holds before it
											// is placed, so one force never fills two slots.
											corps_list_item selectedItem = GetDeployedCell (candidateCells[j]._force.id);
											if (selectedItem != null) {
												selectedItem.SetEmpty ();
											}										
											
											deployCells[i].SetForce (candidateCells[j]._force);
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}


		UpdateCandidateBGColors ();
		AutoDeployCellSelect ();

		UpdateBombTacticTarget (bomb_order);
	}

	void OnStartGame ()
	{
		if (DefenseHelper.getTotalWarInProgress() != null) 
		{
			Helper.View.Modal.ShowSimpleConfirm ("CannotStartCombatDueToTotalWarInProgress", null);
			return;
		}
		UT.CombatIssue issue = Util.CheckCombatsUnderway ();
		if (issue != null) {
			Helper.View.Modal.ShowSimpleConfirm ("text_already_combat_underway", null);
			return;
		}

		// list takes force ids, which the server receives; unique takes user ids, so two forces of
		// one user in different slots are rejected.
		HashSet<string>		unique	= new HashSet<string> ();
		List<string>		list	= new List<string> ();
		for (int i = 0; i < deployCells.Count; i++) {
			corps_list_item item = deployCells[i];
			if (item != null && item._force != null) {
				list.Add (item._force.id);
				unique.Add (item._force.user_id);
			}
		}
		
		if (unique.Count != list.Count) {
			Util.AddGuidePanel (LangConf.GetText ("corps_check_deploy_list"), "corps");
			return;
		}

		// The number of deployed forces must equal the enemy's defense list length, e.g. 5 against
		// 5.
		if (enemyCorps == null || list.Count != enemyCorps.defense_list.Length) {
			string txtMessage = string.Format (LangConf.GetText ("text_corps_deploy_not_enough"), totalDeployCountAvailable);
			Util.AddGuidePanel (txtMessage, "corps");
			return;
		}

		if (combat_random_seed < 0) {
			Util.ShowMessageBox (LangConf.GetText ("text_corps_seed_error"));
			return;
		}

		if (myCorps == null) {
			return;
		}

		StartCoroutine (CO_StartGame (list.ToArray ()));
	}

	/// <summary>
	/// Runs the pre-battle steps in order, waiting on each dialog until it closes, then sends the
	/// start request with the given order of force ids.
	/// </summary>
	IEnumerator CO_StartGame (string[] deployOrder)
	{
		int needRecoverCount = 0;
		JsonUnit firstUnit = null;

		bool hasAmmo = false;
		// The tactic dialog is offered only when at least one ammo type has a finished build item;
		// otherwise the tactic is cleared.
		foreach(JsonAmmoType jat in Mode.meta.ammoTypes.Values)
		{
			if(!string.IsNullOrEmpty(Util.GetBuildingFinishedBuildItem("AmmoType",jat.id)))
			{
				hasAmmo = true;
				break;
			}
		}
		if(hasAmmo)
		{
			// Up to five enemy nicknames label the tactic targets; missing entries are empty
			// strings.
			string[] enemies = new string[5];
			for(int i=0; i<enemies.Length; i++)
			{
				if (enemyCorps.forces != null && enemyCorps.forces.Length > i) {
					enemies[i] = enemyCorps.forces [i].nickname;
				} else {
					enemies[i] = string.Empty;
				}
			}
			Helper.View.Modal.ShowCorpsChangeBomb( SelectSupportTactic , true, enemies, 0);

			// Waits one frame before polling so the dialog is already open when its tag is first
			// checked.
			yield return null;
			while(ObjectTag.IsActive (ObjectType.Dialog, "corps_change_bomb"))
			{
				yield return null;
			}
		}
		else
		{
			myCorps.tactic_order = -1;
			myCorps.tactic_id = "";
		}

		// 요원이 하나라도 모자람 다 채울꺼냐?
		JsonCorpsField myField = Mode.GetCorpsField ();
		if (myField != null && myField.units != null) {
			// Counts the field's units below full hp and keeps the first one, which decides
			// between the recover-all and single-unit paths.
			foreach (JsonDefenseUnit unit in myField.units) {
				JsonUnit ju;
				if (Mode.abs_me.units.TryGetValue (unit.id, out ju)) {
					if (ju.hp < ju.hp_max) {
						if (firstUnit == null) {
							firstUnit	= ju;
						}

						needRecoverCount++;
					}
				}
			}
		}
		if (needRecoverCount > 1) {
			Util.AddHelpPanel (string.Empty, "NeedRecoverAllForCorps");
			
			// ShowUnitRecover
			Helper.View.Modal.ShowRecoverAllUnits ();
			
			// Continues only once both the recovery dialog and any confirm dialog it opened are
			// closed.
			while (true) {
				yield return null;
				if (!ObjectTag.IsActive (ObjectType.Dialog, "unit_recover")
				    && !ObjectTag.IsActive (ObjectType.Dialog, "SimpleConfirmDialog")) {
					break;
				}
			}
		} else if (needRecoverCount == 1 && firstUnit != null) {
			Util.AddHelpPanel (string.Empty, "NeedRecoverOneForCorps");
			
			while (true) {
				yield return null;
				if (!ObjectTag.IsActive (ObjectType.Dialog, "help")) {
					break;
				}
			}	

			GameObject go = TagUtil.FindUnit (firstUnit.id);
			if (go != null) {
				UnitControl uc = Util.GetUnitControl (go);
				if (uc != null) {
					// A unit at 0 hp or below gets the revive command; a damaged living unit gets
					// heal.
					if (firstUnit.hp <= 0) {
						UI.TooltipHelper.UnitCommand.ShowRevive (uc);
					} else {
						UI.TooltipHelper.UnitCommand.ShowHeal (uc);
					}
				}
			}

			while (true) {
				yield return null;
				if (!ObjectTag.IsActive (ObjectType.Dialog, "unit_command")) {
					break;
				}
			}	
		}

		// Resources are checked again because the recovery steps above run between the button
		// press and this point.
		if (!HasEnoughResourceToStartGame ()) {
			Util.ShowMessageBox (LangConf.GetText ("corps_not_enough_resource_to_start"));
			UpdateStartGameBtn ();
			yield break;
		}

		bool receivedValue = false;
		JsonCorps currentEnemyCorps = null;
		JsonCorps currentMyCorps = null;
		// The enemy corps is fetched again so the battle uses its current tactic; the loop below
		// waits for the callback.
		CorpsHelper.GetCorps (enemyCorps.id, (corps) => 
		{
			receivedValue = true;
			currentEnemyCorps = corps;
		}, true);

		while (!receivedValue) 
		{
			yield return null;
		}

		if (currentEnemyCorps != null) 
		{
			enemyCorps.tactic_order = currentEnemyCorps.tactic_order;
			enemyCorps.tactic_id = currentEnemyCorps.tactic_id;
		}
		else
		{
			// When the fetch returns nothing, the enemy fights with no tactic.
			enemyCorps.tactic_order = -1;
		}

		// The history cache and season leaderboard are cleared so both are reloaded after the
		// battle.
		CorpsHelper.ClearHistoryCache (myCorps.id);
		CorpsHelper.ClearCurrentSeasonLeaderboard ();

		CorpsHelper.StartGame (myCorps, enemyCorps, 
			deployOrder,
			combat_random_seed, 
			CombatSimulator.CURRENT_VERSION, 
			-1/*로컬 AI*/, 
			false);
	}

	void TryFindingCorpsEnemyAgain ()
	{
		TryFindingCorpsEnemy (true);
	}
	
	/// <summary>
	/// Asks the server for an opponent with a loading overlay; true requests a different one from
	/// the last. A reply with a corps field updates the player's stored field, then the enemy panel
	/// is redrawn.
	/// </summary>
	public	void TryFindingCorpsEnemy (bool find_another)
	{
		Util.ShowLoadingWait (true);

		FindCorpsEnemy findCorpsEnemy = new FindCorpsEnemy (find_another);
		Util.RPC_Send (findCorpsEnemy, new RPCHandlers (
			(req1, client1) => {
				Util.ShowLoadingWait (false);

				FindCorpsEnemy v = req1 as FindCorpsEnemy;
				if (v != null && v.response != null) {
					if (v.response.corps_field != null) {
						Mode.me.corps_fields.update (v.response.corps_field.id, v.response.corps_field);
					}
					enemyCorps						= v.response.enemy_corps_force;
					lastReceivedEnemyInfo			= v.response;
				}

				UpdateEnemyCorpsInfo ();
			}
			, (req1, client1) => {
				Util.ShowLoadingWait (false);
				
				FindCorpsEnemy v = req1 as FindCorpsEnemy;
				// Only three known game error messages show text; any other failure just hides the
				// loading overlay.
				if (v.error != null && v.error.type == "GameError") {
					if (v.error.message == "force count mismatch") {
						Util.ShowMessageBox (LangConf.GetText ("corps_find_enemy_error_mismatch"));
					} else if (v.error.message == "no my corps force") {
						Util.ShowMessageBox (LangConf.GetText ("corps_find_enemy_error_no_my_corps_force"));
					} else if (v.error.message == "no enemy corps force") {
						Util.ShowMessageBox (LangConf.GetText ("corps_find_enemy_error_no_enemy_corps_force"));
					}
				}				
			}
			)
		                           );
	}
	
	/// <summary>
	/// Shows the last reply's enemy corps: nationality icon, name and a force list built without
	/// click handlers, then refreshes the refind button's cost.
	/// </summary>
	void UpdateEnemyCorpsInfo ()
	{
		if (lastReceivedEnemyInfo == null) {
			return;
		}
		
		enemyCorps							= lastReceivedEnemyInfo.enemy_corps_force;
		JsonCorpsForce	corps				= lastReceivedEnemyInfo.enemy_corps_force;
		corpsInfo_NationalityIcon.spriteName	= UI.TooltipUtil.GetNationalityMainIcon (corps.nationality);
		corpsInfo_Name.text				= corps.name;

		RefreshItems (candidateGrid, corps, (go) => {
		});

		UpdateRefindBtn ();
	}
	
	void OnConfirmEnemy ()
	{
		if (lastReceivedEnemyInfo == null) {
			return;
		}

		// Both corps must carry at least five forces before the reply is passed to the main
		// dialog.
		if (lastReceivedEnemyInfo.my_corps_force == null || lastReceivedEnemyInfo.my_corps_force.forces == null || lastReceivedEnemyInfo.my_corps_force.forces.Length < 5 
			|| lastReceivedEnemyInfo.enemy_corps_force == null || lastReceivedEnemyInfo.enemy_corps_force.forces == null || lastReceivedEnemyInfo.enemy_corps_force.forces.Length < 5) {
			Util.ShowMessageBox (LangConf.GetText ("corps_cannot_confirm_enemy_find"));
			return;
		}
		
		if (OnConfirmEnemyListener != null) {
			OnConfirmEnemyListener (lastReceivedEnemyInfo);
		}
	}

	void OnCancelDefenseField ()
	{
		Destroy (gameObject);
	}

	void OnConfirmDefenseField ()
	{
		// Same duplicate-user check as OnStartGame; here the force ids and the tactic order are
		// sent to the server.
		HashSet<string>		unique	= new HashSet<string> ();
		List<string>		list	= new List<string> ();
		for (int i = 0; i < deployCells.Count; i++) {
			corps_list_item item = deployCells[i];
			if (item != null && item._force != null) {
				list.Add (item._force.id);
				unique.Add (item._force.user_id);
			}
		}
		
		if (unique.Count != list.Count) {
			Util.ShowMessageBox (LangConf.GetText ("corps_check_deploy_list"));
			return;
		}

		int coinToPay = Util_ServerValue.Corps.GetEditingDefenseListCoinCost ();
		if (coinToPay > Mode.abs_me.force.coin) {
			Util.ShowMessageBox (LangConf.GetText ("failed_set_corps_defense_list_due_to_coin"));
			return;
		}

		Util.ShowLoadingWait (true);

		UpdateCorpsDefenseList request = new UpdateCorpsDefenseList (list, bomb_order);
		Util.RPC_Send (request, new RPCHandlers (
			(req1, client1) => {
				Util.ShowLoadingWait (false);				
				UpdateCorpsDefenseList corpsFieldReq = req1 as UpdateCorpsDefenseList;

				// The returned corps updates the local cache before the editor closes itself, and
				// its OnDestroy saves the order.
				CorpsHelper.UpdateCorps (corpsFieldReq.response.corps);

				Util.ShowMessageBox (LangConf.GetText ("corps_completed_editing_defense_list"));
				OnCancelDefenseField ();
			},
			(req1, client1) => {
				Util.ShowLoadingWait (false);
				Util.ShowMessageBox (LangConf.GetText ("corps_failed_editing_defense_list"));
			}));

	}

	void OnOpenEnemyCorpsInfo ()
	{
		if (enemyCorps != null) {
			Helper.View.PopupInfoCorpsDialog (enemyCorps.id);
		}
	}
	
	/// <summary>
	/// Tactic dialog callback. A cancel sets order -1 with no tactic; an unknown tactic type keeps
	/// the chosen order with an empty tactic id. The label is refreshed only in defense editing.
	/// </summary>
	void SelectSupportTactic(string tacticType , int order, bool isCancel) {
		
		if (isCancel) {
			bomb_order = -1;
		} else {
			bomb_order	= order;
		}
		
		if (_isDefenseEditingMode) {
			UpdateBombTacticTarget (bomb_order);
		}

		if (isCancel) {
			myCorps.tactic_order	= bomb_order;
			myCorps.tactic_id		= string.Empty;
		} else {
			JsonTacticType type;
			if (Mode.meta.tacticTypes.TryGetValue (tacticType, out type)) {
				myCorps.tactic_order	= bomb_order;
				myCorps.tactic_id		= tacticType;
			} else {
				myCorps.tactic_order	= bomb_order;
				myCorps.tactic_id		= string.Empty;
			}		
		}
	}

	void OnChangeTactic ()
	{
		if (mEnableChangeTactic) {
			string	format	= LangConf.GetText ("corps_change_bomb_defense_list_enemy_format");
			// Five target labels numbered 1 to 5 from the localized format; the current bomb_order
			// is pre-selected.
			string[] array	= new string[5];
			for (int i = 0; i < array.Length; i++) {
				array[i]	= string.Format (format, i + 1);
			}				
			
			Helper.View.Modal.ShowCorpsChangeBomb (SelectSupportTactic, false, array, bomb_order);
		}	
	}

	

	/// <summary>
	/// A negative order shows the no-tactic text; otherwise the order is shown 1-based, e.g. order
	/// 2 displays as target 3.
	/// </summary>
	void UpdateBombTacticTarget (int order)
	{
		if (order < 0) {
			labelCurrentTactic.text = LangConf.GetText ("corps_change_bomb_defenselist_cancel");
		} else {
			string	format	= LangConf.GetText ("corps_change_bomb_defense_list_enemy_format");

			labelCurrentTactic.text = string.Format (format, order + 1);
		}
	}
}
