/*
 * Shows one corps in a tabbed modal dialog built on NGUI widgets, with panels for info, members
 * plus a five-slot defense list, management, admin, combat history and chat (the chat logic comes
 * from the base class). SetCorpsID fetches the corps asynchronously, and RefreshInfo fills the UI
 * only once both the corps has arrived and Start has set initialized, so whichever of the two
 * finishes last does the first real refresh. Switching tabs scales content panels in or out and
 * rebuilds the member and history grids on demand. Tabs and buttons are enabled by comparing the
 * local account with the corps' membership and commander, and Update keeps the tactic countdown
 * fresh while the player is viewing their own corps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class modal_corps_info : modal_corps_chat
{
	/// <summary>
	/// Content roots for the tabs; SelectTab scales one of them to (1,1,1) and the rest to zero
	/// instead of deactivating them.
	/// </summary>
	public GameObject tabContent_Info;
	public GameObject tabContent_MemberList;
	public GameObject tabContent_Manage;
	public GameObject tabContent_Admin;
	public GameObject tabContent_History;
	public GameObject tabContent_Chat;

	public UISprite titleNationalityIcon;
	public UILabel titleLabel;

	public GameObject loadingPanel;
	public GameObject contentsPanel;
	public GameObject tabPanel;

	/// <summary>
	/// Used both for member rows and for the five defense slots, so it must carry a
	/// modal_corps_info_list_item component.
	/// </summary>
	public GameObject memberListItemPrefab;
	public GameObject combatHistoryItemPrefab;

	[System.Serializable]
	public class TabButton
	{
		public UILabel label;
		public UISlicedSprite bg;
		public GameObject root;
		
		public void Activate()
		{
			// A button with no root is left untouched, so label and bg only need to be assigned
			// when root is.
			if( root == null ) return;
			
			label.color = new Color(1, 1, 1, 1);
			bg.color = new Color(1, 1, 1, 1);
		}
		
		public void Deactivate()
		{
			if( root == null ) return;
			
			label.color = new Color(0.7f, 0.7f, 0.7f, 1);
			bg.color = new Color(0.7f, 0.7f, 0.7f, 1);
		}
	}
	
	/// <summary>
	/// Indexed by the TAB enum value (0 INFO to 5 CHAT); SelectTab highlights the entry whose index
	/// equals (int)tab, so the array order must match the enum.
	/// </summary>
	public TabButton[] tabBtns;
	public UIButtonEx[] commanderBtns;

	public UILabel corpsname;
	public UILabel commander;
	public UILabel introduce;
	public UILabel nationality;
	public UISprite nationalityIcon;
	public UILabel number_of_members;
	public GameObject joinButton;

	public UIGrid grid;

	public UIGrid defensefield_grid;
	public GameObject btn_defensefield_edit;
	public UILabel label_defensefield_edit;
	public GameObject panel_defensefield_unavailable;
	public UILabel defenselistTitle;
	public UISlicedSprite defenselistBg;
	public GameObject defenselist_bg_panel;
	
	public UIGrid historyGrid;
	public GameObject noHistoryObj;
	public UILabel joinRequestCountLabel;

	public GameObject bombPanel;

	public UISprite bombSprite;
	public UILabel bombName;
	public UILabel bombLeftTime;
	
	/// <summary>
	/// The five defense-slot components in slot order; the index is the defense order that
	/// SelectDefenseField and SetDefenseField use.
	/// </summary>
	[System.NonSerialized] private List<_corps_defensefield>	defense_field_columns = new List<_corps_defensefield>();
	
	/// <summary>
	/// Stays null until the fetch listener stores a corps; most methods below dereference it
	/// without checking.
	/// </summary>
	[System.NonSerialized] private JsonCorps	currentCorps = null;
	
	/// <summary>
	/// Set at the end of Start; RefreshInfo shows only the loading panel until it is true.
	/// </summary>
	[System.NonSerialized] private bool			initialized = false;
	
	[System.NonSerialized] private bool			_is_defensefield_editing_mode = false;
	/// <summary>
	/// -1 means no defense slot is selected.
	/// </summary>
	[System.NonSerialized] private int 			_selected_defensefield_order = -1;


	/// <summary>
	/// Starts at 0, so the first Update already refreshes the countdown; afterwards it repeats
	/// every bombLeftTimeUpdateInterval seconds.
	/// </summary>
	[System.NonSerialized] private float 		bombLeftTimeTimer = 0;
	[System.NonSerialized] private float 		bombLeftTimeUpdateInterval = 0.5f;

	

	private enum TAB
	{
		INFO,
		MEMBER,
		MANAGE,
		ADMIN,
		HISTORY,
		CHAT,
	}
	
	private TAB currentTab;
	
	/// <summary>
	/// Starts with only the loading panel visible and the manage, admin and chat tabs hidden;
	/// RefreshInfo reveals them later depending on the viewer.
	/// </summary>
	void Start()
	{
		InitChat();
		
		// hide content sections
		UIHelper.SetActive(loadingPanel, true);
		UIHelper.SetActive(contentsPanel, false);
		UIHelper.SetActive(tabPanel, false);
		
		UIHelper.SetActive(bombPanel, false);
		
		// hide commander buttons
		if(tabBtns[2] != null)
		{
			UIHelper.SetActive(tabBtns[2].root, false);
		}
		
		if(tabBtns[3] != null)
		{
			UIHelper.SetActive(tabBtns[3].root, false);
		}
			
		if(tabBtns[5] != null)
		{
			UIHelper.SetActive(tabBtns[5].root, false);
		}

		
		
		// initialized
		initialized = true;
		
		// If the fetch finished before Start, RefreshInfo returned early at that time, so it is
		// run here to fill the UI.
		if( currentCorps != null )
		{
			RefreshInfo();	
		}
	}
	
	
	
	
	/// <summary>
	/// Throttles bomb updates to one per 0.5 s, which at 60 fps is roughly every 30th frame; only
	/// the time label is rewritten, and only for the player's own corps.
	/// </summary>
	void Update()
	{
		bombLeftTimeTimer -= Time.deltaTime;
		if (bombLeftTimeTimer < 0)
		{
			bombLeftTimeTimer = bombLeftTimeUpdateInterval;
			if (currentCorps!=null && CorpsHelper.GetMyCorpsId()==currentCorps.id)
			{
				UpdateBombInfo(true);
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Re-fetches the shown corps and, through CorpsRefreshListener, updates only the bomb panel
	/// instead of rebuilding the whole dialog.
	/// </summary>
	private void RefreshCurrentCorps()
	{
		if( currentCorps == null ) return;


		CorpsHelper.GetCorps(currentCorps.id, CorpsRefreshListener);
	}



	/// <summary>
	/// Entry point for showing a corps; the result arrives later in CorpsFetchListener, which
	/// replaces currentCorps and rebuilds the UI.
	/// </summary>
	public void SetCorpsID(string corpsid)
	{
		// fetch corps info
		CorpsHelper.GetCorps(corpsid, CorpsFetchListener);		
	}
	
	// fetch corps info listener
	private void CorpsFetchListener( JsonCorps corps )
	{
		currentCorps = corps;
		
		// refresh UI
		RefreshInfo();
	}
	
	/// <summary>
	/// Replies for a different corps id are ignored, so a late reply cannot overwrite the corps now
	/// shown.
	/// </summary>
	private void CorpsRefreshListener( JsonCorps corps )
	{
		if( currentCorps.id == corps.id )
		{
			currentCorps = corps;

			UpdateBombInfo(false);
		}
	}



	/// <summary>
	/// Hides the bomb panel when the corps has no available tactic or its tactic_id is missing from
	/// Mode.meta.tacticTypes; with timeonly true the sprite and name are kept and only the
	/// remaining time is rewritten.
	/// </summary>
	private void UpdateBombInfo(bool timeonly)
	{
		if (currentCorps==null)
			return;

		if (!currentCorps.IsTacticAvailable(false))
		{
			UIHelper.SetActive(bombPanel, false);
			return;
		}

		JsonTacticType	tactictype;
		if (Mode.meta.tacticTypes.TryGetValue(currentCorps.tactic_id, out tactictype))
		{
			UIHelper.SetActive(bombPanel, true);

			if (!timeonly)
			{
				bombSprite.spriteName = tactictype.sprite;
				bombName.text = tactictype.name;
			}

			bombLeftTime.text = Util.GetTimeStringFromIntSec(currentCorps.GetTacticLeftTime());
		}
		else
			UIHelper.SetActive(bombPanel, false);
	}
	
	// refresh UI base on corps information
	private void RefreshInfo()
	{
		// sanity check
		if( currentCorps == null || !initialized )
		{
			// Without a corps or before Start, the dialog stays on its loading view.
			UIHelper.SetActive(loadingPanel, true);
			UIHelper.SetActive(contentsPanel, false);
			UIHelper.SetActive(tabPanel, false);
			return;
		}
		
		titleNationalityIcon.spriteName = UI.TooltipUtil.GetNationalityIcon( currentCorps.nationality );
		titleLabel.text = currentCorps.name;
		
		number_of_members.text = string.Format( LangConf.GetText("corps_number_of_members_fmt"), currentCorps.members.Length );
		
		// update title layout
		Vector2 sz = UIHelper.GetTextDimension(titleLabel);
		float spacing = 3;
		
		// update title icon
		Vector3 pos = titleLabel.transform.localPosition;
		// Puts the flag icon to the left of the title, treating the label's local x as its
		// horizontal centre: a 120-wide title at x=0 places the icon at x = 0 - 60 - 3 = -63.
		pos.x -= sz.x * 0.5f;
		pos.x -= spacing;
		titleNationalityIcon.transform.localPosition = pos;
		
		// commander authority check
		bool isCommander = CorpsHelper.GetCommanderUserId(currentCorps) == Mode.abs_me.account.id ? true : false;

		UIHelper.SetActive(loadingPanel, false);
		UIHelper.SetActive(contentsPanel, true);
		UIHelper.SetActive(tabPanel, true);

		// tab activation
		if( CorpsHelper.GetMyCorpsId() != currentCorps.id )
		{
			// player is not a corps member, so hide commander tabs and Edit button
			if(tabBtns[2].root != null)
				UIHelper.SetActive(tabBtns[2].root, false);
			
			if(tabBtns[3].root != null)
				UIHelper.SetActive(tabBtns[3].root, false);
				
			if(tabBtns[5].root != null)
				UIHelper.SetActive(tabBtns[5].root, false);
				
			UIHelper.SetActive(bombPanel, false);
		}
		else 	// player is  a corps member, so show all tabs
		{
			if(tabBtns[5].root != null)
				UIHelper.SetActive(tabBtns[5].root, true);
			
			if(tabBtns[2].root != null)
				UIHelper.SetActive(tabBtns[2].root, true);
			
			// Within the corps only the commander gets the admin tab.
			if(tabBtns[3].root != null)
				UIHelper.SetActive(tabBtns[3].root, isCommander);

			UpdateBombInfo(false);
		}
		
		// join corps button
		bool join_condition = true;
		// Join is offered only to a player in no corps, of the same nationality, viewing a non-NPC
		// corps, and for whom IsOwnCorpsBuilding holds.
		join_condition = string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()) 
			&& currentCorps.nationality == Mode.abs_me.force.nationality 
				&& currentCorps.is_npc == false
					&& CorpsHelper.IsOwnCorpsBuilding();

		UIHelper.SetActive(joinButton, join_condition);
		
		// update corps info
		corpsname.text = currentCorps.name;
		commander.text = CorpsHelper.GetCommanderNickname(currentCorps);
		introduce.text = currentCorps.description;
		nationality.text = LangConf.GetText( TypeUtil.isUS(currentCorps.nationality)? "text_OI_US" : "text_OI_Ger" );
		nationalityIcon.spriteName = UI.TooltipUtil.GetNationalityIcon( currentCorps.nationality );

		// easeinout is false, so SelectTab runs even though currentTab already defaults to INFO,
		// and the panels snap to their scales without tweening.
		SelectTab(TAB.INFO, false);
		
		// show commander buttons
		if( isCommander )
		{
			if( commanderBtns != null ) {
				for( int i = 0; i < commanderBtns.Length; ++i ) {
					commanderBtns[i].isEnabled = true;
				}
			}
			
			int count = 0;
			
			// Counts the local player's pending app requests of category "join-corps"; with none
			// the label reads "(0)".
			foreach( var apr in Mode.abs_me.apprequests.Values )
			{
				if( apr.category == "join-corps" )
				{
					count++;
				}
			}
			
			joinRequestCountLabel.text = string.Format( "({0})", count );
		}
		else
		{
			if( commanderBtns != null ) {
				for( int i = 0; i < commanderBtns.Length; ++i ) {
					commanderBtns[i].isEnabled = false;
				}
			}
			
			// Non-commanders see "(-)" instead of a count.
			joinRequestCountLabel.text = "(-)";
		}
	}

	private void UpdateMemberList()
	{
		StartCoroutine(CO_UpdateMemberList());
	}
	
	/// <summary>
	/// Rebuilds the member rows one frame after the tab switch. Destroy only takes effect at the
	/// end of the frame, so DetachChildren is what removes the old rows from the grid at once and
	/// keeps Reposition from laying them out with the new ones.
	/// </summary>
	private IEnumerator CO_UpdateMemberList()
	{
		// wait for empty frame
		yield return null;
		
		// clear all children
		for( int i = 0; i < grid.transform.childCount; ++i )
		{
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		
		grid.transform.DetachChildren();

		bool isMyCorps = CorpsHelper.GetMyCorpsId() == currentCorps.id;
		bool amICommander = Mode.abs_me.account.id == CorpsHelper.GetCommanderUserId( currentCorps );
		
		// instantiate
		for( int i = 0; i < currentCorps.members.Length; ++i )
		{
			var go = Instantiate( memberListItemPrefab ) as GameObject;
			var comp = go.GetComponent<modal_corps_info_list_item>();
			comp.SetMember( currentCorps.members[i] );

			// members[i].id is compared with commander here, while user_id is what the click
			// handlers receive.
			if( currentCorps.commander == currentCorps.members[i].id )
			{
				comp.SetCommander();
			}
			
			// NPC members get no click handler; others get one by the viewer's role, with
			// commander checked before member before guest.
			if( currentCorps.members[i].is_npc == false )
			{
				if( amICommander == true )
				{
					_corps_member_list_click_as_a_commander	clickComp = go.AddComponent< _corps_member_list_click_as_a_commander >();
					clickComp.Owner = this;
					clickComp.corps = currentCorps;
					clickComp.userid = currentCorps.members[i].user_id;
				}
				else if( isMyCorps == true )
				{
					_corps_member_list_click_as_a_member		clickComp = go.AddComponent< _corps_member_list_click_as_a_member >();
					clickComp.corps = currentCorps;
					clickComp.userid = currentCorps.members[i].user_id;
				}
				else
				{
					_corps_member_list_click_as_a_guest		clickComp = go.AddComponent< _corps_member_list_click_as_a_guest >();
					clickComp.userid = currentCorps.members[i].user_id;
					clickComp.nickname = currentCorps.members[i].nickname;
				}
			}
			

			
			go.transform.parent = grid.transform;
			// Each row sits at local z = -1 under the grid before Reposition arranges it.
			go.transform.localPosition = new Vector3( 0, 0, -1 );
			go.transform.localScale = Vector3.one;
		}
		
		grid.Reposition();

		// The defense slots share the member tab, so they are rebuilt together with the member
		// rows.
		RefreshDefenseFieldList();
		
		// wait for empty frame
		yield return null;
		
		// force sprite updates
		defenselistTitle.MarkAsChanged();
		// Toggling fillCenter twice leaves it as it was; the writes exist only to make the
		// background sprite refresh after the rebuild.
		defenselistBg.fillCenter = !defenselistBg.fillCenter;
		defenselistBg.fillCenter = !defenselistBg.fillCenter;
		
		UISprite[]	sprites = tabContent_MemberList.GetComponentsInChildren<UISprite>(true);
		if (sprites!=null)
		{
			for (int i=0; i<sprites.Length; ++i)
			{
				sprites[i].MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// Always builds exactly five slots. For the viewer's own corps, slot i shows the member whose
	/// id equals defense_list[i]; slots beyond the list or with no matching member stay empty, and
	/// other viewers see every slot hidden.
	/// </summary>
	private void RefreshDefenseFieldList()
	{
		bool amICommander = Mode.abs_me.account.id == CorpsHelper.GetCommanderUserId( currentCorps );
		bool isMyCorps = CorpsHelper.GetMyCorpsId() == currentCorps.id;

		// clear all children
		for( int i = 0; i < defensefield_grid.transform.childCount; ++i )
		{
			Destroy(defensefield_grid.transform.GetChild(i).gameObject);
		}
		
		defensefield_grid.transform.DetachChildren();
		
		defense_field_columns.Clear();

		UIHelper.SetActive(panel_defensefield_unavailable, false);
		UIHelper.SetActive(defenselist_bg_panel, true);
		
		// With a defense_list of length 3, slots 0 to 2 are filled when their members are found
		// and slots 3 and 4 stay empty.
		for( int i = 0; i < 5; ++i )
		{
			var go = Instantiate( memberListItemPrefab ) as GameObject;
			var comp = go.GetComponent<modal_corps_info_list_item>();
			comp.SetEmpty();
			var column = go.AddComponent<_corps_defensefield>();
			column.listitem = comp;
			defense_field_columns.Add(column);
			
			go.transform.parent = defensefield_grid.transform;
			go.transform.localPosition = new Vector3( 0, 0, -1 );
			go.transform.localScale = Vector3.one;
			
			go.name = string.Format("{0}_defense_force", i);
			
			if (isMyCorps)
			{
				if( currentCorps.defense_list.Length > i )
				{
					JsonCorpsMember m = currentCorps.GetMemberByID(currentCorps.defense_list[i]);
					if (m!=null)
					{
						comp.SetMember(m);
						
						if (amICommander)
						{
							_corps_defense_list_click_as_a_commander	clickComp = go.AddComponent< _corps_defense_list_click_as_a_commander >();
							// Only the commander's handler is given this dialog as Owner; a
							// regular member's handler gets the corps and user id instead.
							clickComp.Owner = this;
						}
						else
						{
							_corps_member_list_click_as_a_member		clickComp = go.AddComponent< _corps_member_list_click_as_a_member >();
							clickComp.corps = currentCorps;
							clickComp.userid = m.user_id;
							
						}
					}
				}
			}
			else
			{
				comp.SetHide();
			}
		}

		defensefield_grid.Reposition();
	}
	
	/// <summary>
	/// Both start and end clear the selected slot, so no earlier selection carries into a new edit
	/// session.
	/// </summary>
	public void StartDefenseFieldEditing()
	{
		_selected_defensefield_order = -1;
		_is_defensefield_editing_mode = true;
	}
	
	public void EndDefenseFieldEditing()
	{
		_selected_defensefield_order = -1;
		_is_defensefield_editing_mode = false;
	}
	
	public bool IsDefenseFieldEditing()
	{
		return _is_defensefield_editing_mode;
	}
	
	/// <summary>
	/// Restores the previously selected slot to the empty look, marks the new one as selected, and
	/// remembers the order for SetDefenseField.
	/// </summary>
	public void SelectDefenseField(int order)
	{
		if(_selected_defensefield_order != -1 &&
			defense_field_columns.Count > _selected_defensefield_order)
		{
			defense_field_columns[_selected_defensefield_order].listitem.SetEmpty();
		}
		
		if (defense_field_columns.Count > order)
		{
			defense_field_columns[order].listitem.SetEmptySelected();
		}

		_selected_defensefield_order = order;
	}
	
	/// <summary>
	/// Works only in editing mode with a valid selected slot. It finds the member by user_id (the
	/// last match wins), empties every slot already showing that member's force so each member
	/// appears in at most one slot, then puts the member into the selected slot. Moving a member
	/// from slot 1 to slot 3 empties slot 1 and fills slot 3. The selection is cleared whatever
	/// happens.
	/// </summary>
	public void SetDefenseField(string userid)
	{
		if(!IsDefenseFieldEditing())
			return;
		
		if(defense_field_columns.Count > _selected_defensefield_order && _selected_defensefield_order >= 0)
		{
			JsonCorpsMember target = null;
			
			for(int j = 0; j < currentCorps.members.Length; j++)
			{
				if(currentCorps.members[j].user_id == userid)
				{
					target = currentCorps.members[j];
				}
			}
			
			for(int j = 0; j < defense_field_columns.Count; j++)
			{
				if(target != null && defense_field_columns[j].listitem.set_force_id == target.id)
				{
					defense_field_columns[j].listitem.SetEmpty();
				}
			}
			
			if (target!=null)
			{
				defense_field_columns[_selected_defensefield_order].listitem.SetMember(target);
			}
		}
		
		_selected_defensefield_order = -1;
	}

	/// <summary>
	/// The loading wait shown here is hidden by CorpsHistoryListener, which also runs on failure; a
	/// null response leaves the grid as it was.
	/// </summary>
	private void UpdateCombatHistory()
	{
		if( currentCorps == null ) return;
		
		Util.ShowLoadingWait(true);

		CorpsHelper.GetCorpsHistory(currentCorps.id, CorpsHistoryListener);
	}
	
	private void CorpsHistoryListener( GetCorpsHistory.Response response )
	{
		Util.ShowLoadingWait(false);
		
		if( response != null )
		{
			StartCoroutine(CO_UpdateCombatHistory( response.corps_history ));
		}
	}
	
	/// <summary>
	/// Clears the old rows, waits one frame for the destroyed objects to go away, then builds one
	/// row per history entry or shows the no-history object when the array is empty.
	/// </summary>
	private IEnumerator CO_UpdateCombatHistory( JsonCorpsHistory[] history )
	{
		// clear all children
		for( int i = 0; i < historyGrid.transform.childCount; ++i )
		{
			Destroy(historyGrid.transform.GetChild(i).gameObject);
		}
		
		historyGrid.transform.DetachChildren();
		
		yield return null;
		
		if( history.Length > 0 )
		{
			UIHelper.SetActive(noHistoryObj, false);
			
			for( int i = 0; i < history.Length; ++i )
			{
				var _his = history[i];
				
				var go = Instantiate( combatHistoryItemPrefab ) as GameObject;	
				go.transform.parent = historyGrid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = new Vector3(1, 1, 1);
				
				bool isMyAttack = _his.attacker.id == currentCorps.id;
				// Only the status string "win" counts as a win.
				bool isWin = _his.status == "win";
				
				var comp = go.GetComponent<ladder_battle_history_column>();
				
				
				string attacker = string.Empty;
				
				// get last attacker's nickname
				if(_his.attacker.forces != null && _his.attacker.forces.Length > 0)
				{
					// Uses the nickname of the last force in the attacker's list; it stays empty
					// when that list is null or empty.
					attacker = _his.attacker.forces[_his.attacker.forces.Length - 1].nickname;
				}
				
				// Always passes the opposing corps: the defender when this corps attacked,
				// otherwise the attacker.
				comp.SetValue( isMyAttack == false ? _his.attacker : _his.defender,
								attacker,
								_his.created, isWin, isMyAttack, true);
				
				// click handler
				_corps_replay_history replay = comp.Panel_Button.AddComponent<_corps_replay_history>();
				replay.corpsid = currentCorps.id;
				// Same choice as above: the other corps in the battle is passed to the replay
				// handler.
				replay.anotherCorpsid = _his.attacker.id == currentCorps.id ? _his.defender.id : _his.attacker.id;
				replay.historyid = _his.id;
			}
			
			historyGrid.Reposition();
		}
		else
		{
			// show no-history label
			UIHelper.SetActive(noHistoryObj, true);
		}
	}
	
	/// <summary>
	/// Any running iTween on the object is destroyed first so that two scale tweens never fight. A
	/// zero target scale or non-positive time snaps at once, so hiding a panel is always instant
	/// and only showing it can animate.
	/// </summary>
	void TweenScaleTo( GameObject go, Vector3 scl, float time )
	{
		if( go == null ) return;
		
		iTween it = go.GetComponent<iTween>();
		if( it != null )
		{
			Destroy(it);
		}
		
		if( scl == Vector3.zero || time <= 0 )
		{
			go.transform.localScale = scl;
			return;
		}
		
		iTween.ScaleTo( go, scl, time );
	}
	
	/// <summary>
	/// Re-selecting the current tab is ignored only when easing is requested, which lets
	/// RefreshInfo force a redraw with easing off.
	/// </summary>
	void SelectTab( TAB tab, bool easeinout )
	{
		if( tab == currentTab ) {
			if( easeinout == true )
				return;
		}
		
		// A user click gets a 0.2 s scale-in; programmatic switches snap.
		float	timeBlend = easeinout == true ? 0.2f : 0;
		
		Vector3	visible = new Vector3(1, 1, 1);
		Vector3	invisible = new Vector3(0, 0, 0);
		
		switch( tab )
		{
		case TAB.INFO:
			TweenScaleTo( tabContent_Info, visible, timeBlend );
			TweenScaleTo( tabContent_MemberList, invisible, timeBlend );
			TweenScaleTo( tabContent_Manage, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, invisible, timeBlend );
			TweenScaleTo( tabContent_Chat, invisible, timeBlend );
			TweenScaleTo( tabContent_History, invisible, timeBlend );
			break;
		case TAB.MEMBER:
			TweenScaleTo( tabContent_Info, invisible, timeBlend );
			TweenScaleTo( tabContent_MemberList, visible, timeBlend );
			TweenScaleTo( tabContent_Manage, invisible, timeBlend );
			TweenScaleTo( tabContent_Chat, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, invisible, timeBlend );
			TweenScaleTo( tabContent_History, invisible, timeBlend );
			
			UpdateMemberList();
			break;
		case TAB.MANAGE:
			TweenScaleTo( tabContent_Info, invisible, timeBlend );
			TweenScaleTo( tabContent_MemberList, invisible, timeBlend );
			TweenScaleTo( tabContent_Manage, visible, timeBlend );
			TweenScaleTo( tabContent_Chat, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, invisible, timeBlend );
			TweenScaleTo( tabContent_History, invisible, timeBlend );
			break;	
		case TAB.ADMIN:
			TweenScaleTo( tabContent_Info, invisible, timeBlend );
			TweenScaleTo( tabContent_MemberList, invisible, timeBlend );
			TweenScaleTo( tabContent_Manage, invisible, timeBlend );
			TweenScaleTo( tabContent_Chat, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, visible, timeBlend );
			TweenScaleTo( tabContent_History, invisible, timeBlend );
			break;	
		case TAB.HISTORY:
			TweenScaleTo( tabContent_Info, invisible, timeBlend );
			TweenScaleTo( tabContent_MemberList, invisible, timeBlend );
			TweenScaleTo( tabContent_Manage, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, invisible, timeBlend );
			TweenScaleTo( tabContent_Chat, invisible, timeBlend );
			TweenScaleTo( tabContent_History, visible, timeBlend );
			
			UpdateCombatHistory();
			break;	
		case TAB.CHAT:
			TweenScaleTo( tabContent_Info, invisible, timeBlend );
			TweenScaleTo( tabContent_MemberList, invisible, timeBlend );
			TweenScaleTo( tabContent_Manage, invisible, timeBlend );
			TweenScaleTo( tabContent_Admin, invisible, timeBlend );
			TweenScaleTo( tabContent_History, invisible, timeBlend );
			TweenScaleTo( tabContent_Chat, visible, timeBlend );
			
			UpdateCombatHistory();
			break;
		}
			
		// Highlights the header whose index equals the tab value and dims all others.
		for( int i = 0; i < tabBtns.Length; ++i )
		{
			if( i == (int)tab )
			{
				tabBtns[i].Activate();
			}
			else
			{
				tabBtns[i].Deactivate();
			}
		}
		
		currentTab = tab;
	}
	
	/// <summary>
	/// The tab handlers below all pass easing true, so clicking the open tab does nothing.
	/// </summary>
	private void OnTabInfo()
	{
		SelectTab(TAB.INFO, true);
	}
	
	private void OnTabMember()
	{
		SelectTab(TAB.MEMBER, true);
	}
	
	private void OnTabManage()
	{
		SelectTab(TAB.MANAGE, true);
	}
	
	private void OnTabAdmin()
	{
		SelectTab(TAB.ADMIN, true);
	}
	
	private void OnTabHistory()
	{
		SelectTab(TAB.HISTORY, true);
	}

	private void OnTabChat()
	{
		SelectTab(TAB.CHAT, true);
	}
	
	/// <summary>
	/// Refuses when the player is already in a corps or the join cooltime is positive; otherwise it
	/// sends a "join-corps" request addressed to the commander's user id.
	/// </summary>
	private void OnRequestToJoin()
	{
		if( currentCorps == null ) return;

		if( string.IsNullOrEmpty( CorpsHelper.GetMyCorpsId() ) == false )
		{
			Util.ShowMessageBox( LangConf.GetText("corps_can_not_join_due_to_already_in_another") );
			return;
		}
		
		
		// check cool-time
		if(Mode.abs_me.account.kakao.corps_join_cooltime > 0)
		{
			Util.ShowMessageBox( LangConf.GetText("corps_cannot_join_due_to_cooltime") );
			return;
		}

		Util.ShowLoadingWait(true);
	
		var r = new SendRequest(CorpsHelper.GetCommanderUserId( currentCorps ), "join-corps");
		
		Util.RPC_Send( r, new RPCHandlers( 
			delegate( object req, RPCClient client ) {
				Util.ShowLoadingWait(false);
			
				Util.ShowMessageBox( string.Format( LangConf.GetText("corps_successfully_requested_to_join"), currentCorps.name ) );
			
				// success - set kakao cooltime
				Mode.abs_me.account.kakao.corps_join_cooltime = 72 * 60;
			},
			
			delegate( object req, RPCClient client ) {
				Util.ShowLoadingWait(false);
				
				SendRequest request = req as SendRequest;
				bool showGeneric = true;
				// Only GameError errors with these three exact messages get a specific text; any
				// other failure falls through to the generic message.
				if( request.error != null && request.error.type == "GameError" )
				{
					if( request.error.message == "corps member is full" )
					{
						showGeneric = false;
						Util.ShowMessageBox( LangConf.GetText("corps_cannot_join_due_to_full") );
					}
					else if( request.error.message == "not commander" )
					{
						showGeneric = false;
						Util.ShowMessageBox( LangConf.GetText("corps_error_not_commander") );
					}
					else if( request.error.message == "no corps found" )
					{
						showGeneric = false;
						Util.ShowMessageBox( LangConf.GetText("corps_error_no_such_corps") );
					}
				}
				
				if( showGeneric )
				{
					Util.ShowMessageBox( string.Format( LangConf.GetText("corps_error_request_to_join"), currentCorps.name ) );
				}
			}
			));
	}
	
	/// <summary>
	/// The commander is refused. Everyone else must type a random code from 100 to 999 (Range
	/// excludes 1000) shown in the prompt, for example 482, before LeaveCorps is sent.
	/// </summary>
	private void OnQuitFromCorps()
	{
		if( Mode.abs_me.account.id == CorpsHelper.GetCommanderUserId( currentCorps ) )
		{
			Util.ShowMessageBox( LangConf.GetText("corps_commander_cannot_leave_corps") );
			return;
		}
		
		int ran = UnityEngine.Random.Range(100, 1000);
		
		string tit = LangConf.GetText("corps_ask_leave_corps_title");
		string msg = string.Format(LangConf.GetText("corps_ask_leave_corps_desc"), ran);
		
		Helper.View.AskInputCheckDialog(
			tit,
			msg,
			ran.ToString(),
			delegate()
		{
			Util.ShowLoadingWait(true);
			
			LeaveCorps r = new LeaveCorps();
			
			Util.RPC_Send( r, new RPCHandlers( 
			delegate( object req, RPCClient client ) {
				var r2 = req as LeaveCorps;
				
				// On success the local force is updated from the response, the corps_main dialog
				// is told to refresh, cached chat is dropped and this dialog closes.
				Helper.Net.update_force(r2.response.force);
				
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox( LangConf.GetText("corps_completed_to_leave_corps") );
				
				ObjectTag.SendMessage( ObjectType.Dialog, "corps_main", "UpdateMyCorpsPanel" );
				
				// clear chat cache
				CorpsHelper.ClearChatCache();
				
				OnClose();
			},
			
			delegate( object req, RPCClient client ) {
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox( LangConf.GetText("corps_failed_to_leave_corps") );
			}
			));
		});
	}
	
	private void OnChangeTactic()
	{
		Util.ShowMessageBox( LangConf.GetText("under_construction") );
	}
	
	/// <summary>
	/// Allowed only when the corps has at most one member; it uses the same typed-code confirmation
	/// as leaving.
	/// </summary>
	private void OnDismissCorps()
	{
		if( currentCorps.members.Length > 1 )
		{
			Util.ShowMessageBox( LangConf.GetText("corps_dismiss_error_due_to_not_empty") );
			return;
		}
		
		int ran = UnityEngine.Random.Range(100, 1000);
		
		string tit = LangConf.GetText("corps_ask_disband_corps_title");
		string msg = string.Format(LangConf.GetText("corps_ask_disband_corps_desc"), ran);
		
		Helper.View.AskInputCheckDialog(
			tit,
			msg,
			ran.ToString(),
			delegate()
		{
			Util.ShowLoadingWait(true);
			
			DisabandCorps r = new DisabandCorps();
			
			Util.RPC_Send( r, new RPCHandlers( 
			delegate( object req, RPCClient client ) {
				var r2 = req as DisabandCorps;
		
				// The force returned by the server replaces the local one before the corps_main
				// dialog is refreshed and this dialog closes.
				Helper.Net.update_force(r2.response.force);
		
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox( LangConf.GetText("corps_completed_to_disband_corps") );
				
				ObjectTag.SendMessage( ObjectType.Dialog, "corps_main", "UpdateMyCorpsPanel" );
				
				OnClose();
			},
			
			delegate( object req, RPCClient client ) {
				Util.ShowLoadingWait(false);
				Util.ShowMessageBox( LangConf.GetText("corps_failed_to_disband_corps") );
			}
			));
		});
	}
	
	/// <summary>
	/// Fetches the corps force first, then opens the defense list popup with it; on failure it only
	/// hides the loading wait.
	/// </summary>
	private void OnDefenseFieldEdit()
	{
		Util.ShowLoadingWait(true);
		
		var request = new GetCorpsForce();
		
		Util.RPC_Send(request, 
			new RPCHandlers(
			delegate(object req, RPCClient client) {
				Util.ShowLoadingWait(false);
				
				var r = req as GetCorpsForce;
				
				Helper.View.PopupMyCorpsDefenseListSetting(currentCorps, r.response.corps_force);
			
			},
			delegate(object req, RPCClient client) {
				Util.ShowLoadingWait(false);
			}
			));
	}
	
	/// <summary>
	/// Opens at most one requests dialog at a time, switches it to corps mode and closes this
	/// dialog.
	/// </summary>
	private void OnManageApplicant()
	{
		if( WarcloudApp.BC.UI.Requests != null ) return;
		
		WarcloudApp.BC.UI.Requests = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.RequestsPrefab, "RequestsDialog" );
		
		var a = WarcloudApp.BC.UI.Requests.GetComponent<_dialog_requests_Anchor>();
		a.isCorpsMode = true;
		
		OnClose();
	}
	
	private void OnChangeCorpsField()
	{
		CorpsHelper.EditCorpsField();
	}
	
	private void OnEditGreetings()
	{
		// The greetings editor opens only for the commander; everyone else gets a message.
		if( CorpsHelper.GetCommanderUserId(currentCorps) != Mode.abs_me.account.id )
		{
			Util.ShowMessageBox(LangConf.GetText("corps_greetings_can_be_set_by_commander"));
			return;
		}
			
		Helper.View.Modal.ShowCorpsGreetingsEdit(currentCorps);
		OnClose();
	}
	
	/// <summary>
	/// Opens the rename dialog and closes this one without checking the viewer's role here.
	/// </summary>
	private void OnRenameCorps()
	{
		Helper.View.PopupRenameCorpsDialog();
		OnClose();
	}
	
	/// <summary>
	/// Opens the bomb charge dialog for the shown corps and leaves this dialog open.
	/// </summary>
	private void OnBombingCharge()
	{
		Helper.View.Modal.ShowCorpsChargeBomb(currentCorps);
	}
};
