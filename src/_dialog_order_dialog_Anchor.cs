/*
 * Runs the mission dialog, whose three tabs (normal, daily and event) share one grid of rows.
 * Choosing a tab waits until no stretch pass is pending, then clears the grid and lists either the
 * player's missions, filtered by the daily flag and by hidden conditions, or the game events.
 * Clicking a row toggles its selection: the previous selection's detail rows are removed by name
 * through achvColumns, the new selection's condition and reward rows are added, and the grid is
 * repositioned. Opening an unseen mission sends a check request whose reply redraws the matching
 * row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

/// <summary>
/// Controls of one tab; SelectTab pairs OrderTabs entries with TabType values by index.
/// </summary>
[System.Serializable]
public class order_tab
{
	public GameObject	Button;
	public UILabel		Label;
	public UISlicedSprite	BG;
}

/// <summary>
/// Close button handler; it closes its owning dialog.
/// </summary>
public class _CloseMissionDialog : ClickHandler<_dialog_order_dialog_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.CloseDialog();
		yield return null;
	}
} // _CloseMissionDialog


/// <summary>
/// Attached to each mission row's button along with that row's achievement; a click toggles the
/// mission's detail rows.
/// </summary>
public class _ToggleMissionInfo : UI.ClickHandler<_dialog_order_dialog_Anchor>
{
	public JsonAchievement	mJsonAchievement;

	protected override IEnumerator OnClickTarget()
	{
		Owner.RefreshMissions(mJsonAchievement);
		yield return null;
	}
} // _ToggleMissionInfo

public class _dialog_order_dialog_Anchor : ScriptBase 
{

	public UILabel			Title;

	public GameObject		CloseButton;

	public UI.GridObject	Grid;
	public GameObject		ColumnPrefab;
	public GameObject		ColumnSubPrefab;
	public GameObject		ColumnRewardPrefab;
	public GameObject		ColumnEventPrefab;
	public GameObject		ColumnEventSubPrefab;
	public GameObject		dragPanelObject;
	public GameObject		pivotLeftTop;
	public GameObject		pivotRightBottom;
	public GameObject		stretchedView;
	public GameObject		centerMessageObject;

	/// <summary>
	/// Top-level mission or event rows currently listed; used for the empty message and for
	/// redrawing after a check reply, and cleared together with the grid.
	/// </summary>
	private List<_dialog_order_column>	mColumnList = new List<_dialog_order_column>();

	/// <summary>
	/// The expanded mission, or null when none is open.
	/// </summary>
	private JsonAchievement mSelectedAchievement;
	private JsonGameEvent mSelectedEvent;

	/// <summary>
	/// True at start and after each ResetPosition; LateUpdate clears it, and the refresh coroutines
	/// wait for it to drop.
	/// </summary>
	private bool applyStretch = true;
	
	private int column_index;
	public enum TabType {Normal = 0, Daily, Event, Max};

	/// <summary>
	/// Tab to open with; Max, the default, means Normal.
	/// </summary>
	public static TabType startTabIndex = TabType.Max;

	/// <summary>
	/// Starts at Max so the first SelectTab always goes through.
	/// </summary>
	private TabType curTabIndex = TabType.Max;

	public order_tab[]	OrderTabs;

	public GameObject panel_Event;

	/// <summary>
	/// Row objects by name: the mission id, id@index for conditions, id@9999 for the reward, and
	/// Event_id and Event_id@index for events.
	/// </summary>
	private Dictionary<string, GameObject> achvColumns = new Dictionary<string, GameObject>();

	void Start()
	{
		ClickHandler<_dialog_order_dialog_Anchor>.AttachScript<_CloseMissionDialog>(CloseButton, this);

		Grid.Sync();

		TabType initTab = TabType.Normal;
		if (startTabIndex != TabType.Max)
		{
			initTab = startTabIndex;
		}

		SelectTab(initTab);
		UIHelper.SetActive(panel_Event, false);
		// Unless the dialog opens on the event tab, panel_Event is shown for an event whose first
		// condition is unreceived and which is unchecked, and the event tab twinkles for the first
		// popup event. The loop stops at that event, so later events are never checked for
		// panel_Event.
		if (initTab != TabType.Event)
		{
			foreach (JsonGameEvent ge in GetGameEvents())
			{
				if (ge.conditions[0].received == false && !ge.isChecked)
				{
					UIHelper.SetActive(panel_Event, true);
				}

				if (Util_ServerValue.IsPopupGameEventCategory(ge.category) && ge.need_popup)
				{
					Util.AddTwinklePanel(OrderTabs[2].Button, false, _twinkle_panel.ArrowDir.Up);
					break;
				}
			}
		}
	}


	IEnumerator CO_RefreshMissions()
	{
		// Waits out any pending stretch plus one more frame, so the list is built after LateUpdate
		// has cleared the flag.
		while (applyStretch)
		{
			yield return null;
		}
		yield return null;

		// A null target rebuilds the whole list.
		RefreshMissions(null);
	}

	IEnumerator CO_RefreshEvents()
	{
		while (applyStretch)
		{
			yield return null;
		}
		yield return null;

		RefreshEvents(null);
		
		// After the rebuild, the first popup event that asks for a popup is expanded.
		foreach (JsonGameEvent ge in GetGameEvents())
		{
			if (Util_ServerValue.IsPopupGameEventCategory(ge.category) && ge.need_popup)
			{
				RefreshEvents(ge);
				break;
			}
		}
	}

	void OnEnable()
	{
		// Counts each opening of the dialog.
		ContentsValue.popupMissionCount++;
		Util.ShowMissionArrow(true);

		Tutorial.SendEvent(Tutorial.Event.PopupMissionDialog);
	}

	void OnDisable()
	{
		Tutorial.SendEvent(Tutorial.Event.CloseMissionDialog);
	}

	void LateUpdate()
	{
		// Cleared in the same frame the coroutine starts, so a stretch is requested once per
		// ResetPosition.
		if (applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	IEnumerator ApplyStretch()
	{
		yield return null;
	}

	public void RefreshMissions(JsonAchievement _target)
	{
		// For the review or flurry mission the dialog closes and another popup opens. Destroy is
		// deferred to the end of the frame, so the rest of this method still runs.
		CheckReviewMission(_target);

		// Marks as seen when a mission other than the selected one is clicked.
		if (_target != null && _target.is_checked == false && mSelectedAchievement != _target)
		{
			SendCheckMission(_target);
		}

		// Clicking the selected mission again deselects it; a null target always leaves nothing
		// selected.
		JsonAchievement prev = this.mSelectedAchievement;
		if (this.mSelectedAchievement == _target)
		{
			this.mSelectedAchievement = null;
		}
		else
		{
			this.mSelectedAchievement = _target;
		}

		bool detail_open = null != this.mSelectedAchievement;

		// The prior selection's rows are found by names built from the mission now stored under
		// its id.
		if (prev != null)
		{
			JsonAchievement ja;
			if (Mode.abs_me.missions.TryGetValue(prev.id, out ja))
			{
				ClearMissionCondition(ja);
				ClearMissionRewardColumn(ja);
			}
		}
		

		// Hidden here and shown again only if the rebuilt list is empty.
		centerMessageObject.SetActive(false);

		if (_target == null)
		{
			ClearColumn();

			foreach (JsonAchievement ja in Mode.abs_me.missions.Values)
			{
				JsonAchievementType jat;
				if (Mode.meta.achievementTypes.TryGetValue(ja.achievement_type, out jat))
				{
					// 히든 타입 미션
					bool hideFlag = false;
					// A single condition whose arg is "hidden" hides the mission; missions whose
					// achievement_type has no type entry are not hidden.
					foreach (JsonAchievementConditionType cond in jat.conditions)
					{
						if ("hidden" == cond.arg)
						{
							hideFlag = true;
						}
					}
					if (hideFlag)
						continue;
				}


				// The daily flag comes from the type stored under ja.id. A non-empty daily list
				// puts the mission only on the Daily tab, and an empty one puts it only on the
				// Normal tab.
				bool isDailyMission = Mode.meta.achievementTypes[ja.id].daily.Length > 0;

				if (curTabIndex == TabType.Daily)
				{
					if (!isDailyMission)
						continue;
				}
				else
				{
					if (isDailyMission)
						continue;
				}

				_dialog_order_column col = AddColumn(Grid.gridObject, ja.id);
				col.mJsonAchievement = ja;
				mColumnList.Add(col);
				{
					{
						_ToggleMissionInfo TMI = ClickHandler<_dialog_order_dialog_Anchor>.AttachScript<_ToggleMissionInfo>(col.MissionButton.Button, this);
						TMI.mJsonAchievement = ja;

						if (detail_open && ja.id == mSelectedAchievement.id)
						{
							RefreshMissionCondition(ja);
						}
						else if (Mode.abs_me.missions.Count < 2 && detail_open == false)
						{
							// When there are fewer than two missions in total (counted across both
							// tabs, hidden ones included), the listed mission opens on its own and
							// is marked seen.
							mSelectedAchievement = ja;
							RefreshMissionCondition(ja);
							if (ja.is_checked == false)
							{
								SendCheckMission(ja);
							}
						}
					}
				}
			}
			

			// If no rows were listed, the center message is shown.
			if (this.mColumnList.Count <= 0)
			{
				this.centerMessageObject.SetActive(true);
			}
			// Also raises applyStretch, so the next tab switch waits for LateUpdate.
			ResetPosition();
		}
		else
		{
			JsonAchievement ja;
			// With a target, only the newly selected mission's detail rows are added; the mission
			// rows stay.
			if (detail_open && Mode.abs_me.missions.TryGetValue(mSelectedAchievement.id, out ja))
			{
				RefreshMissionCondition(ja);
			}
		}

		// Forces the grid to lay out the added and removed rows now.
		this.Grid.grid_.repositionNow = true;
		this.Grid.grid_.Reposition();
	}

	private IEnumerable GetGameEvents()
	{
		// Lazy: the event dictionary is read again on each enumeration, and purchase-reward events
		// never appear here.
		foreach (JsonGameEvent ge in Mode.abs_me.game_events.Values)
		{
			if ("purchase-reward" == ge.category)
				continue;

			yield return ge;
		}
	}

	public void ClickEventColumn(_dialog_order_event_column column, bool selected)
	{
		RefreshEvents(column.ge);
	}

	public void RefreshEvents(JsonGameEvent _target)
	{
		centerMessageObject.SetActive(false);
		JsonGameEvent prev = mSelectedEvent;
		// Same toggle as for missions: clicking the selected event again closes it.
		if (prev == _target)
		{
			mSelectedEvent = null;
		}
		else
		{
			mSelectedEvent = _target;
		}

		bool detail_open = null != mSelectedEvent;

		if (prev != null)
		{
			ClearEventDetail(prev);
		}

		if (_target == null)
		{
			ClearColumn();

			foreach (JsonGameEvent ge in GetGameEvents())
			{
				// Listing an event marks it checked locally; no request is sent.
				if (ge.isChecked == false)
				{
					ge.isChecked = true;
				}

				// Events whose first condition has been received are left out, so each event needs
				// at least one condition.
				if (ge.conditions[0].received)
					continue;

				_dialog_order_event_column col = AddColumn(Grid.gridObject, ge, this);
				mColumnList.Add(col);

				// Popup events that ask for a popup twinkle in the list.
				if (Util_ServerValue.IsPopupGameEventCategory(ge.category) && ge.need_popup)
				{
					Util.AddTwinklePanel(col.gameObject, false, _twinkle_panel.ArrowDir.Up);
				}

				if (detail_open && ge.id == mSelectedEvent.id)
				{
					RefreshEventDetail(ge);
				}
			}

			if (this.mColumnList.Count <= 0)
			{
				this.centerMessageObject.SetActive(true);
			}
			ResetPosition();
		}
		else
		{
			if (detail_open)
			{
				RefreshEventDetail(_target);
			}
		}

		this.Grid.grid_.repositionNow = true;
		this.Grid.grid_.Reposition();
	}

	private void RefreshEventDetail(JsonGameEvent ge)
	{
		// Adds one sub row per condition, named Event_id@i so that ClearEventDetail can remove it.
		for (int i = 0; i < ge.conditions.Length; ++i)
		{
			JsonGameEventCondition cond = ge.conditions[i];
			_dialog_order_event_column_sub col = AddColumnSub(Grid.gridObject, ge, cond, i);
		}
	}

	// 미션의 항목 리스트 출력
	public void RefreshMissionCondition(JsonAchievement _ja)
	{
		// Conditions are paired by index between the type and the mission, so _ja.conditions must
		// be at least as long as type.conditions.
		JsonAchievementType type = Mode.meta.achievementTypes[_ja.id];

		for (int i = 0; i < type.conditions.Length; ++i)
		{
			_dialog_order_column_sub col = AddColumnSub(Grid.gridObject, _ja.id, i);
			col.mJsonAchievementCondition = _ja.conditions[i];
			col.mJsonAchievementConditionType = type.conditions[i];
		}

		// Show reward
		_dialog_order_column_reward	reward_column = AddColumnReward(Grid.gridObject, _ja.id);

		// game-item이 섞여있는 경우가 있음.
		if (type.reward.items != null && type.reward.items.Length > 0 && type.reward.items[0].kind == "GameItemType")
		{
			// Only the first reward item is checked; when it is a game item, the item panel
			// replaces the generic reward panels.
			reward_column.ShowItemPanel(type.reward.items[0]);
		}
		else
		{
			// Otherwise the generic panels show the whole reward.
			CommonRewardDialog.ShowRewardPanel(reward_column.rewardPanels, type.reward);
		}


	}

	private void ClearMissionCondition(JsonAchievement _ja)
	{
		JsonAchievementType type = Mode.meta.achievementTypes[_ja.id];

		for (int i = 0; i < type.conditions.Length; ++i)
		{
			// These are the same names AddColumnSub builds, so each condition row is removed.
			string conditionName = _ja.id + "@" + i;
			RemoveColumn(conditionName);		
		}
	}

	private void ClearMissionRewardColumn(JsonAchievement _ja)
	{
		// 9999 matches the reward row name built by AddColumnReward.
		string rewardName = _ja.id + "@" + 9999;
		RemoveColumn(rewardName);
	}

	private void ClearEventDetail(JsonGameEvent ge)
	{
		for (int i = 0; i < ge.conditions.Length; ++i)
		{
			JsonGameEventCondition cond = ge.conditions[i];
			string columnName = "Event_" + ge.id + "@" + i;
			RemoveColumn(columnName);
		}
	}

	private void RemoveColumn(string columnName)
	{
		GameObject column;
		if (achvColumns.TryGetValue(columnName, out column))
		{
			// Deactivated first because Destroy only completes at the end of the frame; unknown
			// names are ignored.
			NGUITools.SetActive(column, false);
			Destroy(column);
			achvColumns.Remove(columnName);
		}
	}

	private void ClearColumn()
	{
		// Destroy is deferred, so childCount stays fixed while this loop runs.
		for (int i = 0; i < this.Grid.gridObject.transform.childCount; ++i)
		{
			Transform child = this.Grid.gridObject.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		column_index = 0;
		achvColumns.Clear();
		mColumnList.Clear();
		// Detaching removes the dying rows from the grid at once, so new rows and Reposition do
		// not see them.
		Grid.gridObject.transform.DetachChildren();
	}

	private void ResetPosition()
	{
		// Without a UIDraggablePanel, applyStretch stays as it is.
		UIDraggablePanel DP = dragPanelObject.GetComponent<UIDraggablePanel>();
		
		if (DP != null) 
		{
			DP.ResetPosition();	
			applyStretch = true;
		}
	}

	#region AddPrefabs
	private _dialog_order_column AddColumn(GameObject _grid, string id)
	{
		string columnName = id;
		GameObject _child = AddPrefab(_grid, ColumnPrefab, columnName);

		_child.transform.localScale = Vector3.one;

		_dialog_order_column _dob = _child.GetComponent<_dialog_order_column>();
		column_index++;

		// A name already present is overwritten in the map.
		achvColumns[columnName] = _child;

		return _dob;
	}

	private _dialog_order_column_sub AddColumnSub(GameObject _grid, string id, int index)
	{
		string columnName = id + "@" + index;
		GameObject _child = AddPrefab(_grid, ColumnSubPrefab, columnName);

		_child.transform.localScale = Vector3.one;

		_dialog_order_column_sub _dob = _child.GetComponent<_dialog_order_column_sub>();
		column_index++;

		achvColumns[columnName] = _child;

		return _dob;
	}

	private _dialog_order_column_reward AddColumnReward(GameObject _grid, string id)
	{
		string columnName = id + "@" + 9999;
		GameObject _child = AddPrefab(_grid, ColumnRewardPrefab, columnName);

		_child.transform.localScale = Vector3.one;

		_dialog_order_column_reward _dob = _child.GetComponent<_dialog_order_column_reward>();
		column_index++;

		achvColumns[columnName] = _child;

		return _dob;
	}

	private _dialog_order_event_column AddColumn(GameObject _grid, JsonGameEvent ge, _dialog_order_dialog_Anchor _dialog)
	{
		string columnName = "Event_" + ge.id;
		GameObject _child = AddPrefab(_grid, ColumnEventPrefab, columnName);

		_child.transform.localScale = Vector3.one;

		_dialog_order_event_column _dob = _child.GetComponent<_dialog_order_event_column>();
		// ge and dialog are set only when the prefab has the event column component.
		if (_dob != null)
		{
			_dob.ge = ge;
			_dob.dialog = _dialog;
		}

		column_index++;

		achvColumns[columnName] = _child;

		return _dob;
	}

	private _dialog_order_event_column_sub AddColumnSub(GameObject _grid, JsonGameEvent ge, JsonGameEventCondition cond, int index)
	{
		string columnName = "Event_" + ge.id + "@" + index;
		GameObject _child = AddPrefab(_grid, ColumnEventSubPrefab, columnName);

		_child.transform.localScale = Vector3.one;

		_dialog_order_event_column_sub _dob = _child.GetComponent<_dialog_order_event_column_sub>();
		_dob.ge = ge;
		_dob.gc = cond;
		column_index++;

		achvColumns[columnName] = _child;

		return _dob;
	}
	#endregion

	public void SendCheckMission(JsonAchievement _target)
	{
		if (_target == null)
			return;
		
		// The request carries only the mission id.
		CheckAchievement	req = new CheckAchievement(_target.id);
		
		// 미션받을 시 서버로 보내는 코드
		
		Delegate.MyOKHandler okDele = delegate(object req1, RPCClient client)
		{
			CheckAchievement request = (CheckAchievement)req1;
			
			// The reply's force data is applied when present.
			if (request.response != null && request.response.force != null)
			{
				Helper.Net.update_force(request.response.force);
			}
			
			try
			{
				// Rows with the returned id take the server's achievement and redraw, which
				// updates their status note. Failures are only logged, and the error handler does
				// nothing.
				foreach (_dialog_order_column Col in mColumnList)
				{
					if (Col.mJsonAchievement.id == request.response.achievement.id)
					{
						Col.mJsonAchievement = request.response.achievement;
						Col.RefreshAchievementInfo();
					}
				}
			} catch (System.Exception e)
			{
				if (DebugHelper.enableLog) Debug.LogError(e);
			}
			
		};
		
		Util.RPC_Send(req, new RPCHandlers(okDele, new Delegate.MyErrorHandler(delegate(object req1, RPCClient client)
		{
		})));
	}

	public static string review_mission
	{
		get
		{
			// The id depends on whether Mode.nationality is "us"; flurry_mission follows the same
			// rule.
			return "us" == Mode.nationality ? "24" : "ger-24";
		}
	}
	public static string flurry_mission
	{
		get
		{
			return "us" == Mode.nationality ? "flurry" : "ger-flurry";
		}
	}

	public void CheckReviewMission(JsonAchievement ja)
	{
		if (ja == null)
			return;

		if (ja.id == _dialog_order_dialog_Anchor.review_mission)
		{
			CloseDialog();
			_main_top_Anchor.ShowEventDialog(ja);
		}
		else if (ja.id == _dialog_order_dialog_Anchor.flurry_mission)
		{
			CloseDialog();
			Util.PopupFlurryAgrement(false);
		}
	}
	
	public void CloseDialog()
	{
		// Clears the global reference before destroying the dialog object.
		WarcloudApp.BC.UI.Mission	= null;
		Destroy(this.gameObject);
	}

	void OnClickNormalMissionTab()
	{
		SelectTab(TabType.Normal);
	}

	void OnClickDailyMissionTab()
	{
		SelectTab(TabType.Daily);
	}

	void OnClickEventMissionTab()
	{
		SelectTab(TabType.Event);
	}

	private void SelectTab(TabType tab)
	{
		// Reselecting the current tab, or passing Max, does nothing.
		if (tab == this.curTabIndex)
			return;

		if (tab == TabType.Max)
			return;

		this.curTabIndex = tab;

		for (int i=0; i<OrderTabs.Length; ++i)
		{
			order_tab orderTab = OrderTabs[i];

			// Tab i counts as selected when i equals the enum value, so OrderTabs must follow
			// TabType order.
			bool selected = (int)this.curTabIndex == i;

			orderTab.BG.spriteName = (selected == false) ? "frame_battle_mapname_top" : "frame_whiteback";
			orderTab.BG.color = (selected == false) ? Color.gray : Color.white;
		}

		if (tab == TabType.Event)
		{
			StartCoroutine(CO_RefreshEvents());
		}
		else
		{
			StartCoroutine(CO_RefreshMissions());
		}
		
	}
} // _dialog_order_dialog_Anchor
