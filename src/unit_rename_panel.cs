/*
 * The Rename button and the input's submit both go through ConfirmRename. It checks the name, then
 * sends RenameUnit at once when the coin suffices, or first offers the exchange purchase and sends
 * the cash it works out. On success the unit's value and the force are replaced from the reply,
 * the owner refreshes, and the panel hides.
 */
using UnityEngine;

/// <summary>
/// Renames one of the player's units for coin; coin that is short can be paid in cash. Tagged
/// "rename".
/// </summary>
public class unit_rename_panel : MonoBehaviour {
	public UISprite Icon_Cost;
	public UILabel Label_Cost;
	public UIInput Input_Name;

	private UnitControl mHandler;
	private _dialog_unit_info_anchor mOwner;
	private bool requestRename = false;

	public void SetUnit(UnitControl handler, _dialog_unit_info_anchor owner) {
		mHandler = handler;
		mOwner = owner;

		// A unit with no nickname starts with an empty input.
		Input_Name.text = handler.unit.ju_.nickname ?? string.Empty;
		Label_Cost.text = Util_ServerValue.GetCoinUnitRename().ToString();
		Icon_Cost.spriteName = UI.TooltipUtil.GetCostIcon(CostValue.Coin);
	}

	void OnRename() {
		ConfirmRename(Input_Name.text);
	}

	void OnSubmit(string text) {
		ConfirmRename(text);
	}

	void ConfirmRename(string text) {
		// With no unit set, or a rename still pending, the press is ignored.
		if (mHandler == null || requestRename) {
			return;
		}
		if (string.IsNullOrEmpty(text) || !UIHelper.IsValidWord(text)) {
			Helper.View.Modal.ShowSimpleConfirm("text_name_invalid_word", null);
			return;
		}

		var cost = new JsonBuildCost();
		cost.coin = Util_ServerValue.GetCoinUnitRename();
		// exchangeCash is 0 when the coin suffices; otherwise the purchase callback passes what
		// CalCash computes for the same cost.
		if (Util.CheckReq(cost)) {
			Request_Rename(text, 0);
		} else {
			ExchangePurchase.Show(cost, delegate() {
				Request_Rename(text, ExchangePurchase.CalCash(cost));
			});
		}
	}

	void Request_Rename(string nickname, int exchangeCash) {
		requestRename = true;
		Util.ShowLoadingWait(true);

		var req = new RenameUnit(mHandler.unit.ju_.id, nickname, exchangeCash);
		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				requestRename = false;
				Util.ShowLoadingWait(false);

				RenameUnit res = (RenameUnit)r;
				// The unit's value is replaced before the owner refreshes, so the refresh shows
				// the new name.
				mHandler.unit.unit_.jvalue_ = res.response.unit;
				Helper.Net.update_force(res.response.force);
				if (mOwner != null) {
					mOwner.Refresh(mHandler);
				}
				CloseDialog();
			},
			delegate(object r, RPCClient client) {
				requestRename = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void CloseDialog() {
		UIHelper.SetActive(gameObject, false);
	}
}
