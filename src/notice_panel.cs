using UnityEngine;
using System;
using System.Text;

/// <summary>
/// The server's notices; it pops up by itself once a day. Tagged "notice".
/// </summary>
public class notice_panel : MonoBehaviour {
	const string ShownDateKey = "WARSTORY-NOTICE-DATE";

	public UILabel Label_Notice;

	void Start() {
		Label_Notice.text = string.Empty;
		Util.ShowLoadingWait(true);

		Util.RPC_Send(new GetNotice(), new RPCHandlers(
			delegate(object req, RPCClient client) {
				Util.ShowLoadingWait(false);
				GetNotice r = (GetNotice)req;
				if (r.response != null && r.response.notices != null) {
					ShowNotices(r.response.notices);
				}
			},
			delegate(object req, RPCClient client) {
				Util.ShowLoadingWait(false);
			}));
	}

	void ShowNotices(GetNotice.Notice[] notices) {
		var text = new StringBuilder();
		foreach (GetNotice.Notice n in notices) {
			if (text.Length > 0) {
				text.Append("\n\n");
			}
			text.Append(n.title).Append('\n').Append(n.content);
		}
		Label_Notice.text = text.ToString();
	}

	/// <summary>
	/// True until the panel has been closed today.
	/// </summary>
	public static bool IsNeedPopup() {
		return PlayerPrefs.GetString(ShownDateKey, string.Empty) != DateTime.Now.ToString("yyyyMMdd");
	}

	void OnClose() {
		PlayerPrefs.SetString(ShownDateKey, DateTime.Now.ToString("yyyyMMdd"));
		PlayerPrefs.Save();
		Destroy(gameObject);
	}
}
