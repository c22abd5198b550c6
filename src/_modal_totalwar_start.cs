using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Opens the scout basecamp of a ranking entry; entries without a user id do nothing.
/// </summary>
internal class _TotalWarRankingItemClick : UI.ClickHandler<_modal_totalwar_start>
{
	public string nickname;
	public string userid;
	
	protected override IEnumerator OnClickTarget()
	{
		if(!string.IsNullOrEmpty(userid))
		{
			Helper.View.Modal.ShowScoutBasecamp(this.nickname, this.userid);
		}
		yield return null;
	}
}

/// <summary>
/// Switches the owning modal to the tab set on this button.
/// </summary>
public class _TabClickListener : UI.ClickHandler<_modal_totalwar_start>
{
	public _modal_totalwar_start.TAB tabValue;

	protected override System.Collections.IEnumerator OnClickTarget()
	{
		Owner.SelectTab(this.tabValue);
		yield return null;
	}
}

/// <summary>
/// Start dialog of the total war: one tab per open total war combat group, each with its resource
/// cost and leaderboard; the start button begins the group's first wave, or goes on with a total
/// war already in progress.
/// </summary>
public class _modal_totalwar_start : MonoBehaviour
{
	public enum TAB
	{
		TOTALWAR_1,
		TOTALWAR_2,
		TOTALWAR_3,
		TOTALWAR_4,
		TOTALWAR_5,
		TOTALWAR_6,
		MAX,
	}

	public class TabItem
	{
		public TAB tabValue;
		public GameObject go;
		public UISlicedSprite background;
		public UILabel label;

		public string combatGroupTypeId;
		public string leaderboard_id;
		public int recommended_level;
		public string combatDesc;
	}

	public _column_tooltip_need_cost supply_cost;
	public _column_tooltip_need_cost fuel_cost;
	public _column_tooltip_need_cost energy_cost;
	public UIButtonEx start_button;
	public UI.GridObject Grid;
	public GameObject ColumnPrefab;
	public GameObject RankingReadyObject;

	public GameObject TabItemPrefab;
	public GameObject TabAnchorLeft;
	public GameObject TabAnchorRight;

	public UILabel recommendedLevelText;
	public UILabel combatDesc;

	[HideInInspector]
	public string initCombatGroupTypeId;

	TAB curTab = TAB.MAX;
	TabItem[] tabItems = new TabItem[0];
	bool[] hasRequestedRanking = new bool[(int)TAB.MAX];

	static _modal_totalwar_start _instance;

	void Start()
	{
		ObjectTag.Tagging(gameObject, ObjectType.Dialog, "combat_start");

		Grid.Sync();

		List<JsonCombatGroupType> groups = new List<JsonCombatGroupType>();
		foreach (JsonCombatGroupType jcgt in Mode.meta.combatGroupTypes.Values)
		{
			if (!TypeUtil.isTotalWarCombatGroup(jcgt.category) || jcgt.hidden)
				continue;

			// Only the groups of operations the player has opened, and the one the dialog was
			// opened for.
			CombatGroupInfo info = OperationHelper.GetCombatGroupInfo(jcgt.id);
			if (jcgt.id == initCombatGroupTypeId || (info != null && info.isOpen))
				groups.Add(jcgt);
		}
		groups.Sort((JsonCombatGroupType a, JsonCombatGroupType b) => { return a.order.CompareTo(b.order); });
		if (groups.Count > (int)TAB.MAX)
			groups.RemoveRange((int)TAB.MAX, groups.Count - (int)TAB.MAX);

		List<TabItem> lstTabItem = new List<TabItem>();
		for (int i = 0; i < groups.Count; i++)
		{
			JsonCombatGroupType jcgt = groups[i];
			GameObject go = Instantiate(TabItemPrefab) as GameObject;
			go.transform.parent = TabItemPrefab.transform.parent;
			go.transform.localScale = TabItemPrefab.transform.localScale;
			go.transform.localRotation = TabItemPrefab.transform.localRotation;

			TabItem tabItem = new TabItem();
			tabItem.go = go;
			tabItem.tabValue = (TAB)i;
			tabItem.background = go.transform.FindChild("00_bg").gameObject.GetComponent<UISlicedSprite>();
			tabItem.label = go.transform.FindChild("01_text").gameObject.GetComponent<UILabel>();
			tabItem.label.text = jcgt.name;
			tabItem.combatGroupTypeId = jcgt.id;
			tabItem.leaderboard_id = jcgt.leaderboard;
			tabItem.recommended_level = jcgt.recommended_level;
			tabItem.combatDesc = LangConf.GetText("CombatGroupType[" + jcgt.id + "].desc");

			if (curTab == TAB.MAX || jcgt.id == initCombatGroupTypeId)
				curTab = tabItem.tabValue;

			_TabClickListener script = UI.ClickHandler<_modal_totalwar_start>.AttachScript<_TabClickListener>(go, this);
			script.tabValue = tabItem.tabValue;
			lstTabItem.Add(tabItem);
		}
		tabItems = lstTabItem.ToArray();

		UIHelper.SetActive(TabItemPrefab, false);

		if (tabItems.Length == 0)
		{
			Util.ShowMessageBox(string.Format(LangConf.GetText("text_guide_totalwar_level"), Util_ServerValue.GetTotalWarRequiredLevel()));
			CloseDialog();
			return;
		}

		// Tabs are spread evenly between the two anchors with a gap at each end.
		Vector3 curPos = TabAnchorLeft.transform.localPosition;
		Vector3 delta = TabAnchorRight.transform.localPosition - curPos;
		delta *= (1.0f / (tabItems.Length + 1));
		foreach (TabItem tabItem in tabItems)
		{
			curPos += delta;
			tabItem.go.transform.localPosition = curPos;
		}

		SelectTab(curTab);
	}

	void OnEnable()
	{
		_instance = this;
	}

	void OnDisable()
	{
		_instance = null;
	}

	TabItem GetTabItemByTabValue(TAB tv)
	{
		foreach (TabItem ti in tabItems)
		{
			if (ti.tabValue == tv)
				return ti;
		}
		return null;
	}

	public void SelectTab(TAB t)
	{
		curTab = t;

		TabItem selected = null;
		foreach (TabItem ti in tabItems)
		{
			Color color = (ti.tabValue == t) ? Color.white : Color.gray;
			ti.background.color = color;
			ti.label.color = color;
			if (ti.tabValue == t)
				selected = ti;
		}

		start_button.isEnabled = false;
		if (selected == null)
		{
			recommendedLevelText.text = string.Empty;
			return;
		}

		recommendedLevelText.text = string.Format(LangConf.GetText("recommended_level"), selected.recommended_level);
		combatDesc.text = selected.combatDesc;

		JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(selected.combatGroupTypeId);
		if (jcgt == null)
			return;

		JsonForce force = Mode.abs_me.force;
		supply_cost.SetColumn(CostValue.Supply, "img_icon_supply", jcgt.totalwarsupply.ToString(), force.supply < jcgt.totalwarsupply, true);
		fuel_cost.SetColumn(CostValue.Fuel, "img_icon_fuel", jcgt.totalwarfuel.ToString(), force.fuel < jcgt.totalwarfuel, true);
		energy_cost.SetColumn(CostValue.Energy, "icon_energy", jcgt.energy.ToString(), force.energy.current < jcgt.energy, true);

		// A total war in progress is always let go on; a new one needs its resources (checked
		// again by DefenseHelper when it starts).
		start_button.isEnabled = DefenseHelper.getTotalWarInProgress() != null
			|| DebugConfig.isBattleEditor
			|| (force.supply >= jcgt.totalwarsupply && force.fuel >= jcgt.totalwarfuel);

		RequestRankingData(selected);
	}

	/// <summary>
	/// Stored rankings are used until their cooltime has passed.
	/// </summary>
	void RequestRankingData(TabItem ti)
	{
		RemoveRankingData();
		UIHelper.SetActive(RankingReadyObject, true);

		GetLeaderboard.Response stored;
		if (hasRequestedRanking[(int)ti.tabValue]
			&& Mode.abs_me.totalwar_rankings.TryGetValue(ti.combatGroupTypeId, out stored)
			&& stored != null
			&& System.DateTime.Now <= stored.board.create_time.AddSeconds(Mathf.Max(0, stored.board.cooltime)))
		{
			RecvRequestedData(ti.tabValue, stored);
			return;
		}

		if (string.IsNullOrEmpty(ti.leaderboard_id))
			return;

		TAB t = ti.tabValue;
		GetLeaderboard get = new GetLeaderboard(ti.leaderboard_id);
		Util.RPC_Send(get, new RPCHandlers(delegate(object req, RPCClient client)
		{
			// The reply can come after the dialog is gone, so it goes through the instance that
			// OnDisable clears.
			if (_instance != null)
				_instance.RecvRequestedData(t, ((GetLeaderboard)req).response);
		},
		delegate(object req, RPCClient client)
		{
			if (_instance != null)
				_instance.RecvRequestedData(t, null);
		}));
		hasRequestedRanking[(int)t] = true;
	}

	void RecvRequestedData(TAB tab, GetLeaderboard.Response recvData)
	{
		TabItem ti = GetTabItemByTabValue(tab);
		if (ti == null)
			return;

		Mode.abs_me.totalwar_rankings[ti.combatGroupTypeId] = recvData;

		// A reply for a tab the player has left is kept but not drawn.
		if (curTab != tab || recvData == null || recvData.top == null)
			return;

		UIHelper.SetActive(RankingReadyObject, false);
		CreateRanking(recvData);
	}

	void CreateRanking(GetLeaderboard.Response data)
	{
		RemoveRankingData();

		List<GetLeaderboard.LeaderboardItem> items = new List<GetLeaderboard.LeaderboardItem>(data.top);
		if (data.around != null)
			items.AddRange(data.around);

		foreach (GetLeaderboard.LeaderboardItem jr in items)
		{
			GameObject go = (GameObject)Instantiate(ColumnPrefab);
			// Zero-padded names keep the grid's name order equal to rank order.
			go.name = string.Format("Column_{0:d10}", jr.ranking);
			go.transform.parent = Grid.gridObject.transform;
			go.transform.localPosition = ColumnPrefab.transform.localPosition;
			go.transform.localScale = ColumnPrefab.transform.localScale;

			_ranking_column column = go.GetComponent<_ranking_column>();
			column.SetUser(jr);

			// No scouting click on the player's own row.
			if (ContentsConfig.enableScoutOtherBasecamp && Mode.abs_me.force.id != jr.id)
			{
				_TotalWarRankingItemClick comp = UI.ClickHandler<_modal_totalwar_start>.AttachScript<_TotalWarRankingItemClick>(column.Panel_Button, this);
				comp.nickname = jr.nickname;
				comp.userid = jr.id;
			}
		}

		Grid.grid_.Reposition();
	}

	void RemoveRankingData()
	{
		List<GameObject> gos = new List<GameObject>();
		for (int i = 0; i < Grid.gridObject.transform.childCount; i++)
			gos.Add(Grid.gridObject.transform.GetChild(i).gameObject);
		// Detached first, since Destroy is deferred and the grid would still place the old rows.
		Grid.gridObject.transform.DetachChildren();
		foreach (GameObject go in gos)
			Destroy(go);
		Grid.grid_.Reposition();
	}

	/// <summary>
	/// Sent by the start button.
	/// </summary>
	void OnStartTotalWar()
	{
		TabItem ti = GetTabItemByTabValue(curTab);
		if (ti == null)
			return;

		JsonTotalWar totalWar = DefenseHelper.getTotalWarInProgress();
		if (totalWar != null && !string.IsNullOrEmpty(totalWar.last_wave))
		{
			// CO_PrepareStartCombat goes on with the next wave of the total war in progress.
			CloseDialog();
			Util.StartCoroutine(_StartCombatHandler.CO_PrepareStartCombat(new UT.CombatIssue(), null));
			return;
		}

		JsonCombatType firstWave = DefenseHelper.getTotalWarCombatType(ti.combatGroupTypeId, 1);
		if (firstWave == null)
			return;

		CloseDialog();
		DefenseHelper.StartDefense(firstWave.id, true);
	}

	void CloseDialog()
	{
		GameObject.Destroy(gameObject);
	}
}
