/*
 * Start fills the field with the description of the corps set before it runs, or leaves it empty
 * when there is none. OnSave sends the text as the new description, and requested blocks a second
 * send while one is pending.
 */
using UnityEngine;

/// <summary>
/// The commander edits the corps greetings, shown as its description.
/// </summary>
public class modal_corps_greetings_edit : MonoBehaviour
{
	public UIInput inputGreetings;

	[System.NonSerialized] public JsonCorps corps;

	private bool requested = false;

	void Start()
	{
		inputGreetings.text = (corps != null && corps.description != null) ? corps.description : string.Empty;
	}

	void OnSave()
	{
		if (requested)
			return;

		requested = true;
		Util.ShowLoadingWait(true);

		var req = new SetCorpsDescription(inputGreetings.text);
		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);

				var res = r as SetCorpsDescription;
				if (res.response != null && res.response.corps != null)
				{
					CorpsHelper.UpdateCorps(res.response.corps);
				}
				OnClose();
			},
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);
				// After a failure the dialog stays open with the text as typed, so it can be saved
				// again.
				Util.ShowMessageBox(LangConf.GetText("corps_unknown_error"));
			}));
	}

	void OnClose()
	{
		Destroy(gameObject);
	}
}
