/*
 * Lists the player's friends who can receive a free gift, one column prefab per friend, and sends
 * that gift to all of them with one request. Start lowers the anchor depth offset to -20, waits
 * one frame, fills the grid and hands the original offset to ArrangeTop. After a send, success and
 * failure both go through CompleteSend, which refreshes the player data, destroys and rebuilds the
 * columns and hides the loading indicator.
 */
using UnityEngine;
using System.Collections;
using UT;
using System;
using System.Collections.Generic;



/// <summary>
/// FriendsGift용 시스템 친구 표시 클래스
/// </summary>
public class _dialog_giftfriends_Anchor : UI.ScriptBase {
	public GameObject			CloseButton;

	public UIGrid				Grid;

	public GameObject			ColumnPrefab;
	
	private int					column_index;

	/// <summary>
	/// Maps each column's key to its object; OnSendAll reads the recipients from here, so it must
	/// match what the grid shows.
	/// </summary>
	private Dictionary<string, GameObject> achvColumns = new Dictionary<string, GameObject>();
	
	public JsonProductType mProductType;

	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;

	public GameObject stretchedView;

	private bool applyStretch = true;

	public GameObject Panel_NoFriend;

	void Start() {
		UIHelper.SetActive(Panel_NoFriend, false);
		
		var anchor = gameObject.GetComponent<UIAnchor>();
		float origOffset = anchor.depthOffset;
		anchor.depthOffset = -20;

		StartCoroutine(CO_RefreshFriends(origOffset));
	}
	
	
	

	
	private IEnumerator CO_RefreshFriends(float origOffset)
	{
		yield return null;
		
		RefreshFriends();

		Helper.View.ListView.ArrangeTop(gameObject, origOffset);
	}
	
	/// <summary>
	/// Runs once; the stretch itself waits one more frame inside the coroutine.
	/// </summary>
	void LateUpdate()
	{
		if(applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}
	
	IEnumerator ApplyStretch()
	{
		yield return null;
		UIHelper.StretchGrid(dragPanelObject, Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}

	public void RefreshFriends()
	{
		int i = 0;
		ExternalFriendInfo[] friendInfoes = ExternalAPIModule.GetFriendInfo(true);
		// Skips friends with no neighbor data, NPC neighbors and those not able to get gifts; the
		// empty-list panel shows when none remain.
		foreach (ExternalFriendInfo efi in friendInfoes)
		{
			if (efi.mJsonNeighbor == null) continue;
			if(efi.mJsonNeighbor.is_npc) continue;
			if(!efi.mJsonNeighbor.isEnableSendGift) continue;
			
			AddSystemFriendColumn(Grid.gameObject, efi);
			
			i++;
		}

		Grid.repositionNow = true;
		Grid.Reposition();

		UIHelper.SetActive(Panel_NoFriend, i == 0);
	}

	public void ClearColumn()
	{
		// Destroy only takes effect at the end of the frame, so the children stay in the grid
		// until then.
		for(int i = 0; i < Grid.transform.childCount; ++i)
		{
			var child = Grid.transform.GetChild(i);
			GameObject.Destroy(child.gameObject);
		}

		column_index = 0;
		achvColumns.Clear();
	}

	private _systemfriend_column AddSystemFriendColumn(GameObject _grid, ExternalFriendInfo efi)
	{
		// The running index prefix keeps keys unique, e.g. "0_abc" and "1_abc" for the same friend
		// key.
		string key = column_index + "_" + efi.key;
		
		var obj = AddPrefab(_grid, ColumnPrefab, key);
		obj.transform.localScale = Vector3.one;
		
		var col = obj.GetComponent<_systemfriend_column>();
		col.mExternalFriendInfo = efi;
		col.mProductType = mProductType;
		col.mOwnerDialog = this;
		col.UpdateUI();
		
		column_index++;
		achvColumns[key] = obj;

		
		return col;
	}
	
	void OnSendAll()
	{
		List<string> keyList = new List<string>();
		
		foreach (GameObject col in achvColumns.Values)
		{
			var c = col.GetComponent<_systemfriend_column>();
			
			keyList.Add(c.mExternalFriendInfo.key);
		}
		
		if (keyList.Count <= 0)
		{
			return;
		}
		
		Util.ShowLoadingWait(true);
		
		// All recipient keys go into one comma-separated string, such as "k1,k2,k3", together with
		// this dialog's product type id.
		var req = new SendRequest(String.Join(",", keyList.ToArray()), "free-gift", mProductType.id);
		Util.RPC_Send(req, new RPCHandlers(delegate(object reqq, RPCClient client)
		                                   {
			var r = (SendRequest)reqq;
			try
			{
				Helper.Net.update_force(r.response.force);
				
				var ntitle = LangConf.GetText("text_notification_gift");
				var ncontent = LangConf.GetText("text_notification_gift_sent");
				
				Util.AddNotification(ntitle, ncontent);
			}
			catch (Exception e)
			{
				// A failure while applying the response is logged and the send still completes.
				if (DebugHelper.enableLog) Debug.LogWarning(e);
			}
			
			CompleteSend();
			
		}, delegate(object reqq, RPCClient client)
		                                   {
			CompleteSend();
			
		}));
	}
	
	private void CompleteSend()
	{
		// Errors are caught so the loading indicator below is always hidden.
		try
		{
			Mode.abs_me.Update();
			ClearColumn();
			RefreshFriends();
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}
		
		Util.ShowLoadingWait(false);
	}
}
