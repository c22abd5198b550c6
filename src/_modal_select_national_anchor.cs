/*
 * Lets the player pick one of two nations, us or germany, through a confirmation dialog, and shows
 * friends' faces in slots under each side. Start collects the slot objects from the two panels. A
 * coroutine then waits for the friend lookup, requests friend data over RPC and fills the US and
 * Germany slots from the reply. A selection sets popupConfirm until the dialog is cancelled, and
 * on confirm selectNation, forceName and selectDone hold the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class _modal_select_national_anchor : UI.ScriptBase
{
	[HideInInspector]
	public bool selectDone = false;
	
	/// <summary>
	/// Blocks a second confirmation popup while one is open; only ConfirmCancel clears it, so after
	/// a confirm any later selection returns early.
	/// </summary>
	private bool popupConfirm = false;	

	public GameObject usPosListPanel;
	public GameObject gerPosListPanel;
	
	[HideInInspector]
	public GameObject[] usPosList;
	[HideInInspector]
	public GameObject[] gerPosList;
	
	[HideInInspector]
	public string selectNation = string.Empty;

	[HideInInspector]
	public string forceName = string.Empty;
	
	
	void Start()
	{
		this.usPosList = InitPosListPanel(this.usPosListPanel);
		this.gerPosList = InitPosListPanel(this.gerPosListPanel);
		
		StartCoroutine(CO_GetFriends());
	}

	void Update()
	{
		
	}
	
	
	/// <summary>
	/// Slots follow the panel's child order, so the first friend of a nation goes under child 0; an
	/// empty panel gives an empty array and that side shows no faces.
	/// </summary>
	private GameObject[] InitPosListPanel(GameObject posListPanel)
	{
		int childCount = posListPanel.transform.childCount;
		GameObject[] returnValue = new GameObject[childCount];
		for (int i = 0; i < childCount; ++i)
		{
			returnValue[i] = posListPanel.transform.GetChild(i).gameObject;
		}
		
		return returnValue;
	}
	
	
	private IEnumerator CO_GetFriends()
	{
		// Polls once per frame; if the friend process never completes, the request is never sent.
		while (ExternalAPIModule.FriendProcessCompleted == false)
		{
			yield return null;
		}

		if (ExternalAPIModule.AppFriends.Length > 0)
		{
			GetFriends req = new GetFriends(ExternalAPIModule.AppFriends);
			Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient _client)
			{
				try
				{
					GetFriends greq = (GetFriends)_req;
					StartCoroutine(ShowFriendFaces(greq.response.friends));
				}
				catch (Exception e)
				{
					if (DebugHelper.enableLog == true) 
					{
						Debug.LogWarning(e);
					}
				}
				}, delegate(object _req1, RPCClient _client1)
				{
			}) );
		}
	}
	
	private IEnumerator ShowFriendFaces(JsonNeighbor[] jns)
	{
		if (jns.Length == 0)
		{
			yield break;
		}
		
		int usIndex = 0;
		int gerIndex = 0;
		
		foreach (JsonNeighbor jn in jns)
		{
			// Any nationality other than us goes to the Germany slots. Friends beyond the slot
			// count are skipped: with 2 US slots and 3 US friends, the third gets no face.
			bool isUS = (jn.nationality == "us");
			
			if (isUS == true && this.usPosList != null && usIndex < this.usPosList.Length)
			{
				small_face_panel panel;
				panel = this.CreateFacePanel(this.usPosList[usIndex]);
				++usIndex;
				UIHelper.SetFace(jn, panel.FaceTexture);	
				// Yields one frame per face, spreading panel creation and face setup over several
				// frames.
				yield return null;
			}
			else if (isUS == false && this.gerPosList != null && gerIndex < this.gerPosList.Length)
			{
				small_face_panel panel;
				panel = this.CreateFacePanel(this.gerPosList[gerIndex]);
				++gerIndex;
				UIHelper.SetFace(jn, panel.FaceTexture);	
				yield return null;
			}	
		}
		
		yield break;
	}
	
	
	private small_face_panel CreateFacePanel(GameObject posPanel)
	{
		GameObject go;
		go = ((GameObject)Resources.Load("Prefabs_UI/small_face_panel"));
		GameObject child;
		child = NGUITools.AddChild(posPanel, go);
		
		small_face_panel panel;
		panel = child.GetComponent<small_face_panel>();
		
		return panel;
	}
	
	
	
	private void OnSelectUS()
	{
		if (popupConfirm == true)
		{
			return;
		}
		
		if (DebugHelper.enableLog == true) 
		{
			Debug.Log("OnSelectUS");
		}
		
		popupConfirm = true;
		Helper.View.Modal.ShowSelectNationalityConfirm("us", this.ConfirmUS, this.ConfirmCancel);
	}
	
	
	private void OnSelectGermany()
	{
		if (popupConfirm == true)
		{
			return;
		}
		
		if (DebugHelper.enableLog == true) 
		{
			Debug.Log("OnSelectGermany");
		}
		
		popupConfirm = true;
		Helper.View.Modal.ShowSelectNationalityConfirm("germany", this.ConfirmGermany, this.ConfirmCancel);
	}
	
	
	public void ConfirmCancel()
	{
		popupConfirm = false;
		
		selectDone = false;
	}
	
	private void ConfirmUS(string _forceName)
	{
		this.selectNation = "us";
		
		this.selectDone = true;
		
		this.forceName = _forceName;
	}
	
	private void ConfirmGermany(string _forceName)
	{
		this.selectNation = "germany";
		
		this.selectDone = true;
		
		this.forceName = _forceName;
	}
}
