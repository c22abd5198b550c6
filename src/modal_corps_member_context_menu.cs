/*
 * The caller sets corps and userid. Each action first finds the member with that user id in
 * corps.members and does nothing when none matches. Handing over command and expelling ask for
 * confirmation first, then go through Send, which closes the menu once the server answers.
 */
using UnityEngine;

/// <summary>
/// What the commander can do with one member: scout the member's base, hand over the command or
/// expel the member.
/// </summary>
public class modal_corps_member_context_menu : MonoBehaviour
{
	[System.NonSerialized] public JsonCorps corps;
	[System.NonSerialized] public string userid;

	JsonCorpsMember GetMember()
	{
		if (corps == null)
			return null;
		foreach (JsonCorpsMember m in corps.members)
		{
			if (m.user_id == userid)
				return m;
		}
		return null;
	}

	void OnScout()
	{
		JsonCorpsMember member = GetMember();
		// The menu closes before the scout view opens.
		OnClose();
		if (member != null)
		{
			Helper.View.Modal.ShowScoutBasecamp(member.nickname, userid);
		}
	}

	void OnTransferCommander()
	{
		JsonCorpsMember member = GetMember();
		if (member == null)
			return;

		string msg = string.Format(LangConf.GetText("corps_ask_transfer_commander"), member.nickname);
		Helper.View.Modal.ShowSimpleAsk(msg, string.Empty, string.Empty,
			delegate() {
				Send(new TransferCommander(member.id));
			},
			delegate() {
			});
	}

	void OnExpel()
	{
		JsonCorpsMember member = GetMember();
		if (member == null)
			return;

		string msg = string.Format(LangConf.GetText("corps_ask_expel_member"), member.nickname);
		Helper.View.Modal.ShowSimpleAsk(msg, string.Empty, string.Empty,
			delegate() {
				Send(new ExpelCorps(member.id));
			},
			delegate() {
			});
	}

	void Send(RPCRequest req)
	{
		Util.ShowLoadingWait(true);
		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				Util.ShowLoadingWait(false);

				// Only the two requests built here reach Send, so any reply that is not
				// TransferCommander is read as ExpelCorps.
				JsonCorps newCorps = (r is TransferCommander) ? ((TransferCommander)r).response.corps : ((ExpelCorps)r).response.corps;
				if (newCorps != null)
				{
					CorpsHelper.UpdateCorps(newCorps);
				}
				OnClose();
			},
			delegate(object r, RPCClient client) {
				// On failure the menu stays open after the error message.
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox(LangConf.GetText("corps_unknown_error"));
			}));
	}

	void OnClose()
	{
		Destroy(gameObject);
	}
}
