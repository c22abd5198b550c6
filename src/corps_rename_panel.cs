/*
 * Runs the rename dialog for the player's corps. On Start it closes other corps and operation
 * dialogs, then shows the cash cost of renaming. A rename must pass name validation, a cash check,
 * an in-flight guard and a same-name check. Then a confirmation prompt sends the RenameCorps
 * request, and its handlers reset the guard and close the dialog on success.
 */
using UnityEngine;
using Helper;

public class corps_rename_panel : MonoBehaviour {
	
	public UISprite Icon_Cost;
	public UILabel Label_Cost;
	public UIInput Input_Name;
	
	Vector3 orgIconScale;
	int mCost = 0;
	bool mInit = false;
	bool requestRename = false;
	
	private void Start()
	{
		ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
		ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
		ObjectTag.DestroyGameObject(ObjectType.Dialog, "scout_basecamp");
		ObjectTag OperationDialog = ObjectTag.Find(ObjectType.Dialog, "operation");
		if( OperationDialog != null ){
			OperationDialog.gameObject.SendMessage("CloseDialog");
		}
		
		Init();
	}
	
	/// <summary>
	/// mInit guards the one-time capture of the icon's original scale. SetUI calls back here, so
	/// calling SetUI before Start still captures the scale before the first resize.
	/// </summary>
	private void Init(){
		if(!mInit){
			mInit = true;
			orgIconScale = Icon_Cost.transform.localScale;
			
			SetUI();
		}
	}
	
	private void Update()
	{
		
	}
	
	public void SetUI()
	{
		Init();
		Input_Name.text = string.Empty;
		mCost = Util_ServerValue.Corps.GetCashToRenameCorps();
		Label_Cost.text = mCost.ToString();
		Icon_Cost.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Cash);
		Util.ResizeFixedSizeSprite(Icon_Cost, orgIconScale);
	}
	
	void OnRename(){
		ConfirmRename(Input_Name.text);
	}
	
	void OnSubmit ( string text )
	{
		ConfirmRename(text);
	}
	
	void ConfirmRename( string text ){
		if(CorpsHelper.CheckCorpsName(text, Input_Name) == false) {
			return;
		}
		
		// When cash is short, the player is offered the cash purchase dialog and no request is
		// sent.
		bool enoughCash = (mCost <= Mode.abs_me.force.cash);
		if(enoughCash == false){
			Helper.View.Modal.ShowSimpleAsk("text_cash_charge_ask", UI.TooltipUtil.GetCostIcon(CostValue.Cash)
				,"cash",
				()=>{
					Helper.View.PopupCashDialog();
				},()=>{
				});
			return;
		}
		
		// requestRename is set when the request is sent and cleared in both handlers, which blocks
		// a second request while one is pending.
		if(requestRename != false)
		{
			Helper.View.Modal.ShowSimpleConfirm("text_already_rename_progress");
			return;
		}
		
		string newName = Input_Name.text;
		JsonCorps corps = CorpsHelper.GetCorpsImmediately(CorpsHelper.GetMyCorpsId());
		// The name is compared with the cached corps; if no corps is cached, the same-name check
		// is skipped.
		if(corps != null && corps.name == newName)
		{
			Util.ShowMessageBox(LangConf.GetText("text_rename_corps_as_previous_one"));
			return;
		}
			
		string message = string.Format(LangConf.GetText("text_rename_confirm_cash_ask"), Input_Name.text, mCost);
		Helper.View.Modal.ShowSimpleAsk(message, "", "", 
			() => {
				Request_RenameToServer();
			}, () => {
			});
	}
	
	void CloseDialog()
	{
		// After the first call the object is inactive, so later calls do nothing.
		if(gameObject.active)
		{
			gameObject.active = false;
			Destroy(gameObject);
		}
	}
	
	void Request_RenameToServer()
	{
		string newName = Input_Name.text;
		
		requestRename = true;
		Util.ShowLoadingWait(true);
		RenameCorps rpc = new RenameCorps(newName);			
		Util.RPC_Send(rpc, new RPCHandlers(
			delegate(object req, RPCClient client) {
				RenameCorps rq = req as RenameCorps;
				
				requestRename = false;
				Util.ShowLoadingWait(false);
				
				if(rq.response.corps != null) { // 성공했으면
					string message = string.Format(LangConf.GetText("text_notification_corps_rename"), 
					                               rq.response.corps.name);
					Util.ShowMessageBox(message);
					
					Helper.View.CashUseNotification(LangConf.GetText("corps_rename_title"), mCost);
				}
				
				SFXTable.Play(SFX.CONGRATULATION_1);
				
				CorpsHelper.ClearCurrentSeasonLeaderboard();
				CorpsHelper.UpdateCorps(rq.response.corps);
					
				CloseDialog();
			},
			delegate (object req, RPCClient client) {
				RenameCorps rq = req as RenameCorps;
				requestRename = false;
				Util.ShowLoadingWait(false);
				
				// Only a GameError with the message "name duplicated" gets its own text; every
				// other failure shows the generic rename-failed message.
				if(rq != null && rq.error != null && rq.error.type == "GameError" && rq.error.message == "name duplicated"){
					Helper.View.Modal.ShowSimpleConfirm("corps_cannot_create_corps_duplicate_name");
				}else{
					Helper.View.Modal.ShowSimpleConfirm("text_rename_failed");
				}
			}));
	}
}
