using UnityEngine;

/// <summary>
/// Asks the player to type a given text back before a step that cannot be undone; the listener
/// runs only when the typed text matches.
/// </summary>
public class modal_double_check_ask : MonoBehaviour
{
	public delegate void OKListener();

	public UILabel title;
	public UILabel desc;
	public UIInput input;

	[System.NonSerialized] public string inputstr;
	[System.NonSerialized] public OKListener listener;

	void OnOK()
	{
		if (input.text.Trim() != inputstr)
		{
			Util.ShowMessageBox(LangConf.GetText("text_double_check_mismatch"));
			return;
		}

		Destroy(gameObject);
		if (listener != null)
		{
			listener();
		}
	}

	void OnCancel()
	{
		Destroy(gameObject);
	}
}
