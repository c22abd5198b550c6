/*
 * Shows one aide's model and labels and sends appoint or upgrade requests for it. After a request
 * succeeds, the dialog redraws itself from the same aide type and tells dialogs tagged adjutant to
 * RefreshAll.
 */
using UnityEngine;

/// <summary>
/// One of the player's aides: its face, level and description, to appoint or to train up.
/// </summary>
public class npc_manage_dialog : MonoBehaviour {
	public NPCAdjutant NPC;
	public UILabel Label_Name;
	public UILabel Label_Level;
	public UILabel Label_Desc;

	private JsonAideType mNPCInfo;
	private bool requested = false;

	void Update() {
		NPC.Update();
	}

	public void SetNPCInfo(JsonAideType npcInfo) {
		mNPCInfo = npcInfo;

		NPC.Init();
		NPC.SetNPC(npcInfo);

		Label_Name.text = npcInfo.name;
		Label_Desc.text = npcInfo.description;

		JsonAide aide = Mode.GetNPC(npcInfo.id);
		// Without an aide of this id, the level label is left empty.
		Label_Level.text = aide != null ? aide.level.ToString() : string.Empty;
	}

	void OnAppoint() {
		Send(new SelectAide(mNPCInfo.id));
	}

	void OnUpgrade() {
		Send(new UpgradeAide(mNPCInfo.id));
	}

	void Send(RPCRequest req) {
		// requested blocks a second request until the first one answers, and a dialog with no aide
		// set sends nothing.
		if (requested || mNPCInfo == null) {
			return;
		}
		requested = true;
		Util.ShowLoadingWait(true);

		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);
				SetNPCInfo(mNPCInfo);
				ObjectTag.BroadcastMessage(ObjectType.Dialog, "adjutant", "RefreshAll");
			},
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void OnClose() {
		Destroy(gameObject);
	}
}
