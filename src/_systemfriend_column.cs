/*
 * Fills one friend row of the gift dialog and sends that friend a free gift. The owning dialog
 * sets the three hidden fields, then calls UpdateUI. A click on the send button calls SendGift,
 * which makes one RPC. Both its success and failure handlers end in CompleteSend, which refreshes
 * the player and the dialog.
 */
using UnityEngine;
using System;
using System.Collections;

public class _SendGiftToFriend : UI.ClickHandler<_systemfriend_column>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.SendGift();
		yield return null;
	}
}

/// <summary>
/// One friend in the gift dialog. Its send button sends the dialog's gift to this friend alone;
/// the dialog's list is rebuilt afterwards, as after sending to all.
/// </summary>
public class _systemfriend_column : MonoBehaviour
{
	public WWWTexture FaceTexture;
	public UILabel Label_Name;
	public UILabel Label_Level;
	public GameObject Button_Send;

	[HideInInspector]
	public ExternalFriendInfo mExternalFriendInfo;
	[HideInInspector]
	public JsonProductType mProductType;
	[HideInInspector]
	public _dialog_giftfriends_Anchor mOwnerDialog;

	private bool mInit = false;

	void Init()
	{
		// UpdateUI may run many times, so the send handler is attached only on the first call.
		if (!mInit)
		{
			mInit = true;
			if (Button_Send != null)
			{
				UI.ClickHandler<_systemfriend_column>.AttachScript<_SendGiftToFriend>(Button_Send, this);
			}
		}
	}

	public void UpdateUI()
	{
		Init();

		JsonNeighbor jn = mExternalFriendInfo.mJsonNeighbor;
		if (jn != null)
		{
			Label_Name.text = UIHelper.GetNeighborName(jn.id, jn.nickname);
			Label_Level.text = jn.level.ToString();
			if (FaceTexture != null)
			{
				UIHelper.SetFace(jn, FaceTexture);
			}
		}
		else
		{
			Label_Name.text = mExternalFriendInfo.nickname;
			Label_Level.text = string.Empty;
			if (FaceTexture != null)
			{
				UIHelper.SetFace(mExternalFriendInfo.key, FaceTexture);
			}
		}
	}

	public void SendGift()
	{
		// This wait is hidden only at the end of CompleteSend.
		Util.ShowLoadingWait(true);

		var req = new SendRequest(mExternalFriendInfo.key, "free-gift", mProductType.id);
		Util.RPC_Send(req, new RPCHandlers(delegate(object reqq, RPCClient client)
		{
			var r = (SendRequest)reqq;
			try
			{
				Helper.Net.update_force(r.response.force);
				Util.AddNotification(LangConf.GetText("text_notification_gift"), LangConf.GetText("text_notification_gift_sent"));
			}
			catch (Exception e)
			{
				if (DebugHelper.enableLog) Debug.LogWarning(e);
			}
			CompleteSend();
		}, delegate(object reqq, RPCClient client)
		{
			CompleteSend();
		}));
	}

	void CompleteSend()
	{
		try
		{
			Mode.abs_me.Update();
			if (mOwnerDialog != null)
			{
				mOwnerDialog.ClearColumn();
				mOwnerDialog.RefreshFriends();
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}

		Util.ShowLoadingWait(false);
	}
}
