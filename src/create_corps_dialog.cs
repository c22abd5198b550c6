/*
 * Lets a player found a new corps. Start shows the creation cost with the icon of the server's
 * main resource type, and closes the dialog at once if the player already belongs to a corps.
 * TryCreating checks level, fame level, resource balance, name and join cooltime in that order,
 * stopping at the first failure, before sending CreateCorps.
 */
using UnityEngine;

public class create_corps_dialog : MonoBehaviour {
	
	public UIInput input;
	public UIButtonEx btn;
	public UISprite costSprite;
	public UILabel cost;
	
	void Start() {
		cost.text = Util_ServerValue.Corps.GetCostToCreate().ToString();
		// An unrecognized resource type leaves costSprite's sprite unchanged.
		switch( Util_ServerValue.Corps.GetCorpsMainResourceType() ){
		case "coin":
			costSprite.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Coin);
			break;
		case "fuel":
			costSprite.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Fuel);
			break;
		case "cash":
			costSprite.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Cash);
			break;
		case "supply":
			costSprite.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Supply);
			break;
		}
		
		if(string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()) == false)
		{
			Util.ShowMessageBox( LangConf.GetText("corps_cannot_create_corps_due_to_already_in_another") );
			Destroy(gameObject);
			return;	
		}
	}
	
	void Update()
	{
	}
	
	void TryCreating() {
		//레벨 조건
		if( Mode.abs_me.force.level < Util_ServerValue.Corps.GetRequiredLevel() ){
			Util.ShowMessageBox( string.Format( LangConf.GetText("corps_error_required_level"),Util_ServerValue.GetConfigInt("corps_required_level", 60)));
			return;
		}
		
		//명예 등급 조건
		if( Mode.abs_me.force.fame_level < Util_ServerValue.Corps.GetRequiredFameLevelToCreate() ){
			Util.ShowMessageBox( string.Format( LangConf.GetText("corps_error_required_fame_level_to_create"),Util_ServerValue.GetConfigInt("corps_required_fame_level_to_create", 50)));
			return;
		}
		
		// The player's balance of that same resource type is compared with the creation cost; an
		// unrecognized type skips this check.
		switch( Util_ServerValue.Corps.GetCorpsMainResourceType() ){
		case "coin":
			if( Mode.abs_me.force.coin < Util_ServerValue.Corps.GetCostToCreate() ){
				Util.ShowMessageBox( LangConf.GetText("corps_error_not_enough_cost") );
				return;
			}
			break;
		case "supply":
			if( Mode.abs_me.force.supply < Util_ServerValue.Corps.GetCostToCreate() ){
				Util.ShowMessageBox( LangConf.GetText("corps_error_not_enough_cost") );
				return;
			}
			break;
		case "cash":
			if( Mode.abs_me.force.cash < Util_ServerValue.Corps.GetCostToCreate() ){
				Util.ShowMessageBox( LangConf.GetText("corps_error_not_enough_cost") );
				return;
			}
			break;
		case "fuel":
			if( Mode.abs_me.force.fuel < Util_ServerValue.Corps.GetCostToCreate() ){
				Util.ShowMessageBox( LangConf.GetText("corps_error_not_enough_cost") );
				return;
			}
			break;
		}

			
		if(CorpsHelper.CheckCorpsName(input.text, input) == false) {
			return;
		}
		
		if(Mode.abs_me.account.kakao.corps_join_cooltime > 0){
		    Helper.View.Modal.ShowSimpleConfirm("text_cannot_create_corps_due_to_cooltime");
		    return;
		}
		
		// Both handlers hide the loading wait shown here.
		Util.ShowLoadingWait(true);
		
		// 서버에 보낸다.
		CreateCorps rpc = new CreateCorps(input.text);			
		Util.RPC_Send (rpc, new RPCHandlers(
		// 성공
		delegate(object req, RPCClient client) {
			
			Util.ShowLoadingWait(false);
			CreateCorps rq = req as CreateCorps;
			JsonCorps corps = rq.response.corps;
			
			// The new corps is cached and its id stored on the player's force, then the dialog
			// closes and the greetings editor opens for the new corps.
			CorpsHelper.UpdateCorps(corps);
			Mode.abs_me.force.corps = corps.id;
						
			Util.ShowMessageBox(LangConf.GetText("corps_successfully_created")); // 성공 메시지를 보여준다.
			
			CloseDialog();
			Helper.View.Modal.ShowCorpsGreetingsEdit(corps);
			
		},
		// 실패
		delegate(object req, RPCClient client) {
			Util.ShowLoadingWait(false);
			CreateCorps rq = req as CreateCorps;
			// Only a duplicated-name GameError shows a message; other failures just hide the
			// loading wait and leave the dialog open.
			if(rq.error != null && rq.error.type == "GameError" 
				&& rq.error.message == "name duplicated"){
				Util.ShowMessageBox(LangConf.GetText("corps_create_error_name_already_taken"));	
			}
		}));
	}
	
	void CloseDialog()
	{
		Destroy(gameObject);
	}
}
