/*
 * OnSend trims both fields and refuses to send when either one is empty. Otherwise it gathers the
 * cash, user id, rooting flag and device fields and sends them with the text in one request.
 * requested blocks repeat sends until a failure clears it; on success the dialog closes.
 */
using UnityEngine;

/// <summary>
/// Sends a support inquiry with the player's mail address, the text and the device details.
/// </summary>
public class modal_cs_dialog : MonoBehaviour
{
	public UIInput Input_Email;
	public UIInput Input_Content;

	private bool requested = false;

	void OnSend()
	{
		if (requested)
			return;

		string email = Input_Email.text.Trim();
		string content = Input_Content.text.Trim();
		if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(content))
		{
			Util.ShowMessageBox(LangConf.GetText("text_cs_fill_in"));
			return;
		}

		requested = true;
		Util.ShowLoadingWait(true);

		// This is called before the request is built, and the request reads the ExternalAPIModule
		// device fields.
		BaseExternalAPICaller.CallDeviceInfo();
		string rooted = BaseExternalAPICaller.CallIsRooting() ? "Y" : "N";
		// Without a loaded player, cash is 0 and the user id is empty.
		int cash = (Mode.abs_me != null && Mode.abs_me.force != null) ? Mode.abs_me.force.cash : 0;
		string userId = (Mode.abs_me != null && Mode.abs_me.account != null) ? Mode.abs_me.account.user_id : string.Empty;

		var req = new CustomerSupport(email, userId, "inquiry", content, Version.version,
			ExternalAPIModule.ANDROID_VERSION, ExternalAPIModule.DEVICE_NAME, cash, rooted, ExternalAPIModule.PHONE_NUMBER);

		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox(LangConf.GetText("text_cs_sent"));
				Destroy(gameObject);
			},
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void OnClose()
	{
		Destroy(gameObject);
	}
}
