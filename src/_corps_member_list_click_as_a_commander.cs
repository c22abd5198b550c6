using UnityEngine;

/// <summary>
/// A member row seen by the commander. While the defense lineup is edited a click puts the member
/// in the selected slot; otherwise it offers to expel the member.
/// </summary>
public class _corps_member_list_click_as_a_commander : MonoBehaviour
{
	public modal_corps_info Owner;
	public JsonCorps corps;
	public string userid;

	void OnClick()
	{
		if (Owner != null && Owner.IsDefenseFieldEditing())
		{
			Owner.SetDefenseField(userid);
			return;
		}

		// The commander cannot expel himself.
		if (userid == Mode.abs_me.account.user_id)
		{
			return;
		}

		JsonCorpsMember member = null;
		foreach (JsonCorpsMember m in corps.members)
		{
			if (m.user_id == userid)
			{
				member = m;
				break;
			}
		}
		if (member == null)
		{
			return;
		}

		string msg = string.Format(LangConf.GetText("corps_ask_expel_member"), member.nickname);
		Helper.View.Modal.ShowSimpleAsk(msg, string.Empty, string.Empty,
			delegate()
			{
				Expel(member);
			},
			delegate()
			{
			});
	}

	void Expel(JsonCorpsMember member)
	{
		Util.ShowLoadingWait(true);

		ExpelCorps r = new ExpelCorps(member.id);
		Util.RPC_Send(r, new RPCHandlers(
			delegate(object req, RPCClient client)
			{
				Util.ShowLoadingWait(false);

				var r2 = req as ExpelCorps;
				if (r2.response != null && r2.response.corps != null)
				{
					CorpsHelper.UpdateCorps(r2.response.corps);
					if (Owner != null)
					{
						Owner.SetCorpsID(r2.response.corps.id);
					}
				}
			},
			delegate(object req, RPCClient client)
			{
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox(LangConf.GetText("corps_unknown_error"));
			}));
	}
}
