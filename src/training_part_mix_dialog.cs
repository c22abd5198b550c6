/*
 * Lists the parts needed to mix one target training item and sends the mix request. SetItem looks
 * up the given item's type and destroys the dialog when it has no mix target. Otherwise
 * SetTargetItem spawns one grid entry per mix-cost part and refreshes, which enables the Mix
 * button only when every tracked part is in the inventory. OnMix sends one request at a time. On
 * success it refreshes the inventory dialog and this view; on error it closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class training_part_mix_dialog : MonoBehaviour {
	public GameObject itemPrefab;
	public UIGrid grid;
	public _column_tooltip_need_cost targetItem;
	public GameObject Button_Mix;
	
	private List<training_part_mix_item> items = new List<training_part_mix_item>();
	/// <summary>
	/// Set by SetTargetItem; until then OnMix does nothing.
	/// </summary>
	private string mTargetItemID;
	
	/// <summary>
	/// Blocks a second mix request until one of the reply handlers clears it.
	/// </summary>
	private bool requested = false;
	private ExchangeResource lackResource = null;

	void Start () {
	}
	void Update () {
	}
	
	public void SetItem(JsonGameItem gameItem) {
		JsonGameItemType itemType;
		if (Mode.meta.gameItemTypes.TryGetValue(gameItem.item_type, out itemType)) {
			if (string.IsNullOrEmpty(itemType.mix_target))
			{
				// If either type lookup fails, the dialog stays open and shows nothing.
				GameObject.Destroy(this.gameObject);
				return;
			}
			
			JsonGameItemType targetItemType;
			if (Mode.meta.gameItemTypes.TryGetValue(itemType.mix_target, out targetItemType)) {
				SetTargetItem(targetItemType);
			}
		}
	}
	
	public void SetTargetItem(JsonGameItemType itemType) {
		mTargetItemID = itemType.id;
		
		targetItem.SetColumn( CostValue.Item, itemType.sprite, itemType.name, false, false );

		// A part whose id is missing from gameItemTypes still gets a spawned object, but it is not
		// added to items, so Refresh and the Mix button ignore it.
		for (int i = 0; i < itemType.mix_cost.items.Length; i++) {
			JsonGenericItem gameItem = itemType.mix_cost.items[i];
			
			GameObject itemObject = Instantiate(itemPrefab) as GameObject;
			itemObject.transform.parent = grid.transform;
			itemObject.transform.localScale = Vector3.one;
			
			JsonGameItemType jgit;
			if (Mode.meta.gameItemTypes.TryGetValue(gameItem.id, out jgit)) {
				training_part_mix_item itemControl = itemObject.GetComponent< training_part_mix_item >();
				itemControl.itemType = jgit;
				items.Add(itemControl);
			}
		}

		// Runs once after all entries are parented, so the grid lays them out together.
		grid.Reposition();
		
		Refresh();
	}

	private void Refresh() {
		// True when every tracked part is in the inventory; the Mix button is enabled only then.
		// With no tracked parts it stays true.
		bool hasAllParts = true;
		for (int i = 0; i < items.Count; ++i) {
			items[i].Refresh();
			
			// 부품 중 하나라도, Inventory에 없는 경우.. 
			hasAllParts &= Util.HasItemInInventory(items[i].itemType.id);
		}
		
		UIHelper.EnableButton(Button_Mix, hasAllParts);
	}
	
	private void OnMix() {
		if (string.IsNullOrEmpty(mTargetItemID)) {
			return;
		}
		
		if (requested) {
			return;
		}
		requested = true;
		
		// The effect below plays before the request is sent, so it shows whatever the server
		// answers.
		Util.ShowLoadingWait(true);
		
		// FX
		ShowResultFX();
		
		MixItem req = new MixItem(mTargetItemID, 0);

		Util.RPC_Send(req, new RPCHandlers(
			new Delegate.MyOKHandler((object request, RPCClient client) => {
				requested = false;
				Util.ShowLoadingWait(false);
				
				try {
					// Tells the open inventory dialog to reload, since the mix changed the item
					// counts.
					ObjectTag.BroadcastMessage(ObjectType.Dialog, "inventory", "RefreshAll");
					
					JsonGameItemType igResult;
					// The success notice is shown only when the target type still resolves from
					// meta.
					Mode.meta.gameItemTypes.TryGetValue(mTargetItemID, out igResult);
					if (igResult != null) {
						string notiTitle = LangConf.GetText("text_notification_inventory");
						string message = string.Format(LangConf.GetText("text_notification_mix_item_success"), igResult.name);
						Util.AddNotification(notiTitle, message);
					}
				}
				catch (System.Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}

				// Recomputes entry counts and the Mix button from the new inventory.
				Refresh();
		}), 
		new Delegate.MyErrorHandler((object request, RPCClient client) => {
				requested = false;
				Util.ShowLoadingWait(false);
				
				// Close
				CloseDialog();
		})));
	}
	
	private void CloseDialog() {
		GameObject.Destroy(this.gameObject);
	}
	
	private void ShowResultFX() {
		Util.AddFX(targetItem.gameObject, WarcloudApp.BC.FX.AwardUnitBonusPrefab, Vector3.zero);
		
		SFXTable.Play(SFX.CONGRATULATION_2);
	}	
}
