/*
 * Dialog for changing a unit's AI target weight. Init builds one column per target-weight entry
 * that is not disabled, and wires each column's button to OnSelectColumn with its key. Refresh
 * stores the unit and selects its current weight. Selecting a weight highlights the matching
 * column, shows its cost item and owned count, and enables the button as CanChange decides.
 * OnConfirmClick sends the change, reports the updated unit to eventReceiver on success, and
 * closes the dialog on success or error.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class unit_ai_select_panel : UI.ScriptBase {
	public GameObject Prefab_Column;
	public UILabel Label_SelectTargetWeight;
	public WCPopupHelp Popup_HelpTargetWeight;
	public _column_tooltip_need_cost Column_Item;
	public UILabel Label_HaveItemCount;
	public UIGrid Grid;
	
	JsonUnit ju_ = null;
	
	public GameObject eventReceiver;
	
	bool mInit = false;
	/// <summary>
	/// The grid is stretched once, on the first LateUpdate, through a coroutine that waits one
	/// frame before calling StretchGrid.
	/// </summary>
	bool applyStretch = true;
	
	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject stretchedView;
	
	string mSelectTargetWeight = string.Empty;

	void Start () {
		Init();
	}
	
	void Init()
	{
		if (!mInit)
		{
			mInit = true;

			int 		columnIndex = 0;
			
			foreach (KeyValuePair<string, JsonTargetWeightType> kv in Mode.meta.targetWeightTypes)
			{
				string 	targetWeight = kv.Key;
				var		targetType	 = kv.Value;
				
				if (targetType.disable) continue;
				
				AddColumn(columnIndex++, targetWeight);
			}
		}
	}
	
	void LateUpdate()
	{
		if (applyStretch)
        {
            StartCoroutine(ApplyStretch());
            applyStretch = false;
		}
	}
		
	void OnDestroy() {
		WarcloudApp.BC.UI.Ranking = null;
	}
	
	void OnClose() {
		if (this.gameObject.activeInHierarchy == true) {
			this.gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		}
	}

	IEnumerator ApplyStretch()
	{
		yield return null;
		
		UIHelper.StretchGrid(dragPanelObject, Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}
	
	void AddColumn(int index, string targetWeight)
	{
		// Index 3 gives "Column_03".
		string columnName = string.Format("Column_{0:d2}", index);
		
		GameObject 	column = AddPrefab(Grid.gameObject, Prefab_Column, columnName);
		unit_ai_select_column c = column.GetComponent<unit_ai_select_column>();

		if (c != null) {
			c.SetContent(targetWeight);
			
			// Takes the first UIButtonHandler in the column, searching inactive children too.
			UIButtonHandler bh = column.GetComponentsInChildren<UIButtonHandler>(true)[ 0 ];
			bh.targetObject = this.gameObject;
			bh.methodName = "OnSelectColumn";
			bh.value = targetWeight;
		}
	}
	
	void Update () {
	}
	
	void CloseDialog() {
		try {
            GameObject.Destroy(this.gameObject);
        } catch (Exception) {
        }
	}
	

	public void Refresh(JsonUnit ju) {
		ju_ = ju;
		
		SelectColumn( ju.GetTargetWeight() );
	}
	
	void SelectColumn(string targetWeight)
	{
		// Ensures the columns exist when Refresh runs before Start.
		Init();
		
		for( int i = 0; i < Grid.transform.childCount; i++ )
		{
			Transform		tr = Grid.transform.GetChild( i );
			unit_ai_select_column  c  = tr.GetComponent<unit_ai_select_column>();
			
			if (c != null)
			{
				if (c.IsSame(targetWeight))
				{
					c.SetSelect(true);
					mSelectTargetWeight = targetWeight;
					
					ShowCost(targetWeight);
				}
				else
				{
					c.SetSelect(false);
				}
			}
		}
	}
	
	void OnSelectColumn(string targetWeight)
	{
		SelectColumn(targetWeight);
	}
	
	void ShowCost(string targetWeight)
	{
		JsonTargetWeightType targetWeightType;
		if (Mode.meta.targetWeightTypes.TryGetValue(targetWeight, out targetWeightType))
		{
			Label_SelectTargetWeight.text = targetWeightType.name;
			
			Popup_HelpTargetWeight.langHelpPrefix = "target_weight_" + targetWeightType.id;
			
			// Only the first cost entry is used, and only when it is a GameItemType.
			if (targetWeightType.cost != null && targetWeightType.cost.Length > 0 && targetWeightType.cost[0].kind == "GameItemType")
			{
				JsonGenericItem gameItem = targetWeightType.cost[0];
				JsonGameItemType jgit;
				if (Mode.meta.gameItemTypes.TryGetValue(gameItem.id, out jgit))
				{
					// A part the player does not own counts as needing more and shows an owned
					// count of 0.
					bool isNeedMore = true;
					int haveCount = 0;
					JsonGameItem myItem;
					if (Mode.abs_me.items.TryGetValue(gameItem.id, out myItem))
					{
						isNeedMore = gameItem.count > myItem.count;
						haveCount = myItem.count;
					}
					
					string cost_name = UI.TooltipUtil.GetGenericItemName(jgit.name, gameItem.count);
					Column_Item.SetColumn( CostValue.Item, jgit.sprite, cost_name, isNeedMore, false );
					
					Label_HaveItemCount.text = haveCount.ToString();
					UIHelper.SetActive(Column_Item.Button_Buy, false);
					UIHelper.EnableButton(Column_Item.gameObject, CanChange());

				}
			}
		}
	}
	
	/// <summary>
	/// Returns false when nothing is selected, when the selection equals the unit's current weight,
	/// or when the first cost is not an owned item in enough quantity. For example, a cost of 3
	/// with 2 owned gives false.
	/// </summary>
	bool CanChange()
	{
		if (string.IsNullOrEmpty(mSelectTargetWeight) || mSelectTargetWeight == ju_.GetTargetWeight()) return false;
		
		bool haveEnough = false;
		JsonTargetWeightType targetWeightType;
		if (Mode.meta.targetWeightTypes.TryGetValue(mSelectTargetWeight, out targetWeightType) && 
			targetWeightType.cost != null && targetWeightType.cost.Length > 0 && targetWeightType.cost[0].kind == "GameItemType")
		{
			JsonGenericItem gameItem = targetWeightType.cost[0];
			JsonGameItemType jgit;
			JsonGameItem myItem;
			if (Mode.meta.gameItemTypes.TryGetValue(gameItem.id, out jgit) && 
				Mode.abs_me.items.TryGetValue(gameItem.id, out myItem))
			{
				haveEnough = gameItem.count <= myItem.count;
			}
		}
		
		if (!haveEnough) return false;
		
		return true;
	}
	
	void OnConfirmClick()
	{
		if (CanChange())
		{
			Util.ShowLoadingWait(true);
			ChangeUnitTargetWeight req = new ChangeUnitTargetWeight(ju_.id, mSelectTargetWeight);
			Util.RPC_Send(req, new RPCHandlers(
				new Delegate.MyOKHandler((object request, RPCClient client) => {
					
					ChangeUnitTargetWeight	aiReq = (ChangeUnitTargetWeight)request;

					Util.ShowLoadingWait(false);
					
					// Keeps the server's copy of the unit so the receiver gets the changed weight.
					ju_ = aiReq.response.unit;

					try {
						Helper.Net.update_force(aiReq.response.force);
					}
					catch (Exception e) {
						if(DebugHelper.enableLog) Debug.Log(e);
					}
	
					if (this.eventReceiver != null) {
						this.eventReceiver.SendMessage("OnChangeAIComplete", ju_, SendMessageOptions.DontRequireReceiver);
					}
	
					// Close
					CloseDialog();
			}), 
			new Delegate.MyErrorHandler((object request, RPCClient client) => {
					Util.ShowLoadingWait(false);

					// Close
					CloseDialog();
			})));
		}
	}
}
