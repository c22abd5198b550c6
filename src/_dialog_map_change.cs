/*
 * Shows a panel of operation map buttons, one per map up to ContentsValue.openMapCount, with the
 * current operation marked selected. The owner must call SetOperationMapDialog before Start runs,
 * because Start reads owner_.allOperations and the current operation type. Clicking a button whose
 * operation is open runs _MapSelectHandler, which resets the owner's clear counters, asks the
 * owner to show that map and tells the sibling buttons which one is now selected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UT;
using UI;

public class _MapSelectHandler : ClickHandler<_dialog_map_change>
{
	public _operation_map_button btn;
	public int tmpIndex;
	public string operationType;

	protected override IEnumerator OnClickTarget()
	{
		Owner.ClearCountReset();
		
		if (DebugHelper.enableLog) Debug.Log("MapSelect:" + operationType);
		
		Owner.SelectMap(operationType, tmpIndex);
		
		// ChangeSelect goes to every button under the same parent, letting each update its own
		// selected state.
		btn.transform.parent.BroadcastMessage("ChangeSelect", btn, SendMessageOptions.DontRequireReceiver);
		
		yield return null;
	}
}

public class _dialog_map_change : UI.ScriptBase {
	
	private _dialog_operation_map_Anchor owner_;

	public GameObject mapButtonView;
	public GameObject mapButtonPrefab;
	
	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;

	public GameObject stretchedView;
	

	private string operationType;

	public GameObject Panel_Move;

	bool closing = false;

	private bool applyStretch = true;

	public void SetOperationMapDialog(_dialog_operation_map_Anchor _owner, string _operationType)
	{
		owner_ = _owner;
		operationType = _operationType;
	}

	void Start () {
		UIHelper.HideFromStart(gameObject);
		
		// The index is 1-based and matches the position in owner_.allOperations, which SelectMap
		// uses to pick the map atlas.
		int i = 1;

		foreach (var opType in owner_.allOperations)
		{
			if(i > ContentsValue.openMapCount)
			{
				break;
			}
			if (DebugHelper.enableLog) Debug.Log(opType.id + " : " + opType.name);

			string key = "MapButton_" + i;

			var obj = AddPrefab(mapButtonView, mapButtonPrefab, key);

			var btnController = obj.GetComponent<_operation_map_button>();

			if (btnController != null)
			{
				btnController.operationType = opType.id;
				
				if (opType.id == operationType)
				{
					btnController.SetSelect(true);
				}
			}
			var clearInfo = OperationHelper.GetOperationInfo(opType.id, true);
			if (clearInfo != null)
			{
				bool isOpen = clearInfo.isOpen;
				if (DebugConfig.IsOpenAllOperation() || DebugConfig.isBattleEditor)
				{
					isOpen = true;
				}
				
				// Closed operations still get a button but no click handler, so they cannot be
				// selected.
				if (isOpen)
				{
					var handler = obj.AddComponent<_MapSelectHandler>();
					
					handler.SetOwner(this);
					handler.operationType = opType.id;
					handler.btn = btnController;
					handler.tmpIndex = i;
				}
			}

			i++;

		}

		var grid = mapButtonView.GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}
	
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
		UIHelper.StretchGrid(dragPanelObject, mapButtonView, stretchedView, pivotLeftTop, pivotRightBottom);
	}

	void OnCloseClick()
	{
		StartCoroutine(CO_Close());
	}

	IEnumerator CO_Close()
	{
		// The closing flag stops a second click from starting another slide. The panel slides 500
		// units left over 0.2 seconds before the dialog is destroyed.
		if (closing)
			yield break;

		closing = true;

		float delay = .2f;
		
		Vector3 targetPos = Panel_Move.transform.localPosition;
		targetPos.x -= 500;

		var bpTween = TweenPosition.Begin(Panel_Move, delay, targetPos);
		bpTween.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds(delay);

		Destroy(gameObject);

	}
	public void SelectMap(string operationType, int tmpIndex)
	{
		owner_.SelectMap(operationType, tmpIndex);
	}

	/// <summary>
	/// Zeroing here, ahead of SelectMap, makes the counters start fresh; SelectMap also resets them
	/// when it rebuilds the map.
	/// </summary>
	public	void ClearCountReset()
	{
		owner_.CurclearCount = 0;
		owner_.MaxclearCount = 0;
	}
}
