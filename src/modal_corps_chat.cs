using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The corps chat: the lines received so far and a field to send one. Other corps dialogs build on
/// it; CorpsHelper sends new lines as OnChatReceive to the "corps_chat" and "corps_info" tags.
/// </summary>
public class modal_corps_chat : MonoBehaviour
{
	// Only the latest lines are shown.
	const int MaxChatLines = 50;

	public UILabel chatLabel;
	public UIInput chatInput;

	private List<string> chatLines = new List<string>();

	void Start()
	{
		InitChat();
	}

	/// <summary>
	/// Fills the chat with the lines CorpsHelper has kept.
	/// </summary>
	protected void InitChat()
	{
		chatLines.Clear();
		AddChats(CorpsHelper.GetCachedChat());
		if (chatInput != null)
		{
			chatInput.text = string.Empty;
		}
	}

	private void OnChatReceive(JsonChatObj[] chats)
	{
		AddChats(chats);
	}

	private void AddChats(JsonChatObj[] chats)
	{
		if (chats != null)
		{
			foreach (JsonChatObj chat in chats)
			{
				chatLines.Add(string.Format(LangConf.GetText("chat_format"), chat.nickname, Util.ConvMetaChat(chat.msg)));
			}
		}
		if (chatLines.Count > MaxChatLines)
		{
			chatLines.RemoveRange(0, chatLines.Count - MaxChatLines);
		}

		if (chatLabel != null)
		{
			var text = new StringBuilder();
			foreach (string line in chatLines)
			{
				if (text.Length > 0)
					text.Append('\n');
				text.Append(line);
			}
			chatLabel.text = text.ToString();
		}
	}

	private void OnSendChat()
	{
		OnSubmit(chatInput.text);
	}

	private void OnSubmit(string text)
	{
		if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
		{
			return;
		}
		CorpsHelper.SendChat(text.Trim());
		chatInput.text = string.Empty;
	}

	protected void OnClose()
	{
		Destroy(gameObject);
	}
}
