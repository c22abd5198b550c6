/*
 * Credit panel built on the fading title panel: the title string goes into a scrollable text list.
 * When the Show phase starts, the text is typed into the title label one character at a time, with
 * a typing sound. After the last character a gift request is sent, and on success the force is
 * updated and a notification is added. Tapping the background skips to Done once fading in has
 * begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fade_credit_panel : fade_title_panel
{
	public float textShowTime = 2;
	
	public WCTextList TextList;
	public UIScrollBar Scroll_TextList;

	string Text;
	bool needRestoreMute;

	private void OnScrollChange(UIScrollBar sb)
	{
		this.TextList.OnScrollBarChange(sb);
	}
	
	/// <summary>
	/// Stores the text for CO_ShowText and wires the scroll bar to the list before filling it;
	/// unlike the base version, it does not call Init.
	/// </summary>
	protected override void SetTitleLabel(string title)
	{
		Text = title;
		this.Scroll_TextList.onChange = OnScrollChange;
		TextList.scrollBar = this.Scroll_TextList;
		SetText(Text);
	}
	
	public override void SetPhase(Phase _phase)
	{
		base.SetPhase(_phase);
		
		if(_phase == Phase.Show)
		{
			StartCoroutine(CO_ShowText());
		}
	}

	void OnDisable()
	{
		if(needRestoreMute)
		{
			SFXTable.SetMute(false, "typing_title_panel disable");
		}
	}

	
	IEnumerator CO_ShowText()
	{
		// Empty text ends the coroutine at once, so no gift is sent.
		if(Text.Length == 0)
			yield break;
		yield return null;
		
		// Spreads textShowTime over the characters: 2 s over 40 characters gives 0.05 s each, less
		// the last frame's time. When a frame is longer than that slot, the loop just waits one
		// frame.
		float oneTime = textShowTime / this.Text.Length;
		for(int i=0; i<Text.Length; ++i)
		{
			Label_Title.text = Text.Substring(0, i+1);
			
			// When sound is muted, it is unmuted just for this typing sound and muted again right
			// after.
			bool isMute = SFXTable.isMute;
			if(isMute)
			{
				SFXTable.SetMute(false, "typing_title_panel ShowText");
				needRestoreMute = true;
			}
			Util.TypingSound.PlaySFX(this.gameObject);
			if(isMute)
			{
				SFXTable.SetMute(true, "typing_title_panel ShowText");
				needRestoreMute = false;
			}
			
			float delayTime = oneTime - Time.deltaTime;
			if(delayTime > 0)
			{
				yield return new WaitForSeconds(delayTime);
			}
			else
			{
				yield return null;
			}
		}
		
		SendSelfGift();
	}
	
	void OnClickBG()
	{
		StartCoroutine(CO_Skip());
	}
	
	IEnumerator CO_Skip()
	{
		// Waits until the panel has at least started fading in, then jumps to Done, which runs the
		// callback and destroys the panel.
		while((int)phase < (int)Phase.FadeIn)
			yield return null;
		
		SetPhase(Phase.Done);
	}

	private void SetText(string text)
	{
		TextList.Clear();
		TextList.Add(text);

		// The scroll bar is shown only when the text overflows the list.
		UIHelper.SetActive(this.Scroll_TextList.gameObject, TextList.needScroll);
		if(TextList.needScroll)
		{
			TextList.UpdateScrollBarHeight();
		}
	}
	void SendSelfGift()
	{
		JsonProductType ptype = Mode.meta.productTypes["free-coin-10"];

		Util.ShowLoadingWait(true);
		
		SendRequest req = new SendRequest(Mode.abs_me.force.id, "admin-gift", ptype.id);
		Util.RPC_Send(req, new RPCHandlers(delegate(object request, RPCClient client) {
			
			Util.ShowLoadingWait(false);
			
			SendRequest req_send = (SendRequest)request;
			try {
				Helper.Net.update_force(req_send.response.force);
				
				string title = LangConf.GetText("text_notification_gift");
				string desc = LangConf.GetText("text_notification_gift_sent");
				Util.AddNotification(title, desc);
			} catch (Exception ex) {
				if (DebugHelper.enableLog) { Debug.LogWarning(ex); }
			}

		}, 
		delegate(object request, RPCClient client)
		{
			Util.ShowLoadingWait(false);
		}));
	}
}
