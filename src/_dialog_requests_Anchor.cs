/*
 * Lists the player's app requests from Mode.abs_me.apprequests as grid columns, choosing a prefab
 * by request category. In corps mode it destroys the corps dialogs and shows only join-corps
 * requests. The list is built one frame after Start, and the grid is stretched to its drag panel
 * one frame after the first LateUpdate. LoadRequests rebuilds the list by destroying the existing
 * columns first, and closing clears the WarcloudApp.BC.UI.Requests reference before destroying the
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class _dialog_requests_Anchor : UI.ScriptBase
{
	public GameObject CloseButton;

	public UIGrid Grid = null;
	
	public GameObject RequestColumnPrefab = null;
	public GameObject RequestColumnPrefabForCorps = null;
	public GameObject RequestColumnPrefabForMessage = null;

	public GameObject dragPanelObject = null;
	public GameObject pivotLeftTop = null;
	public GameObject pivotRightBottom = null;
	public GameObject stretchedView = null;

    public UILabel labelTitle = null;
    public UILabel labelDescription= null;
    public UILabel labelScrollText= null;

    public bool isCorpsMode;

	Dictionary<string, GameObject> achvColumns = new Dictionary<string, GameObject>();

	int column_index = 0;

	public scrolling_text_component scrollText;

	bool applyStretch = true;
	
	void Start()
	{
		ObjectTag.Tagging(gameObject, ObjectType.Dialog, "requests");
        if (this.isCorpsMode)
        {
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_order_editing");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
            this.labelTitle.text = LangConf.GetText("corps_admin_manage_applicant_for_admission");
            this.labelScrollText.text = LangConf.GetText("corps_manage_admission_applicant_description");
        }
        else
        {
            this.labelTitle.text = LangConf.GetText("MainMenuRequest");
            this.labelScrollText.text = LangConf.GetText("RequestRemainText");
        }
		StartCoroutine(CO_RefreshRequests());
	}

	private IEnumerator CO_RefreshRequests()
	{
		yield return null;
		RefreshRequests();
	}

	void LateUpdate()
	{

		// The flag makes the stretch start only once, and ApplyStretch waits one more frame before
		// measuring.
		if (applyStretch)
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

	void RefreshRequests()
	{
		foreach (JsonAppRequest jr in Mode.abs_me.apprequests.Values)
		{
            if (this.isCorpsMode)
            {
                if (jr.category == "join-corps")
                {
                    this.AddRequestColumn(Grid.gameObject, jr, this.RequestColumnPrefabForCorps);
                }
            }
            else
            {
                // Outside corps mode, join-corps requests get no column at all.
                if (jr.category == "join-corps")
                {
                }
                else if (jr.category == "msg" || jr.category == "deny-join-corps")
                {
                    this.AddRequestColumn(this.Grid.gameObject, jr, this.RequestColumnPrefabForMessage);
                }
                else
                {
                    this.AddRequestColumn(this.Grid.gameObject, jr, this.RequestColumnPrefab);
                }
            }
		}
		Grid.repositionNow = true;
		Grid.Reposition();
	}

	void ClearColumn()
	{
		// Destroy takes effect only at the end of the frame, so childCount does not shrink while
		// this loop runs.
		for (int n = 0; n < Grid.gameObject.transform.childCount; n++)
		{
			Transform trans = Grid.gameObject.transform.GetChild(n);
			Destroy(trans.gameObject);
		}

		column_index = 0;
		achvColumns.Clear();
	}

	_request_column AddRequestColumn(GameObject _grid, JsonAppRequest _jr, GameObject _prefab)
	{
		// The key joins the running index with the request id, so index 2 and id 57 give "2-57"
		// and two columns for the same id still get separate entries.
		string uKey = column_index.ToString() + "-" + _jr.id.ToString();
		GameObject oNewColumn = AddPrefab(_grid, _prefab, uKey);
		oNewColumn.transform.localScale = Vector3.one;;

		_request_column oRequestColumn = oNewColumn.GetComponent<_request_column>();

		oRequestColumn.mJsonAppRequest = _jr;

		column_index++;
		achvColumns[uKey] = oNewColumn;
		return oRequestColumn;
	}
	
	public void LoadRequests()
	{
		ClearColumn();
		RefreshRequests();
	}

	void OnCloseDialog()
	{
		WarcloudApp.BC.UI.Requests = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Restarts the scroll with the same text Start chose for the current mode, so the message
	/// keeps repeating.
	/// </summary>
	void OnScrollingTextFinished()
	{
        string key = "RequestRemainText";
        if (this.isCorpsMode)
            key = "corps_manage_admission_applicant_description";
		scrollText.BeginScroll(LangConf.GetText(key), 1);
	}
}
