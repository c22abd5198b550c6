using UnityEngine;

/// <summary>
/// Tells the player that the server shuts down or is shut down. When it is closed ("close"), the
/// game can only quit.
/// </summary>
public class shutdown_panel : MonoBehaviour {
	public UILabel Label_Desc;
	public UILabel Label_Time;

	private JsonShutdown mInfo;

	public void SetInfo(JsonShutdown j) {
		mInfo = j;
		Label_Desc.text = j.desc;
		Label_Time.text = j.time > 0 ? Util.GetTimeStringFromIntSec(j.time) : string.Empty;
	}

	void OnOK() {
		if (mInfo != null && mInfo.category == "close") {
			Helper.Play.Quit();
			return;
		}
		UIHelper.ShowByLayer(gameObject, false);
	}
}
