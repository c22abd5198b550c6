/*
 * Sets up the two battlefield areas, places player, NPC and enemy units and obstacles from combat
 * data, and drives the turn-by-turn presentation of a combat. A load entry point builds the areas,
 * fills them with units, then obstacles, and syncs obstacle HP from the server status. During
 * combat, queued FightInfo entries are dequeued one at a time by Update while no fight is playing,
 * with inFight acting as the lock. Turn-order badges come from the unitOrders list, which is
 * rebuilt or extended on each refresh. Each unit's status UI shows its stance and buff icons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class WarcloudBattlefield : MonoBehaviour
{

	/// <summary>
	/// Picks the player's unit source in priority order: the PvP map-editor defense layout, then
	/// the ladder field, then corps combat (the editor layout or the surviving units of my force).
	/// Only the first matching branch runs, so an ordinary combat places no player units here. NPC
	/// units and then enemies are added after that. NPCs are only loaded when the combat is not
	/// total war, so the slide flag passed for them always works out to false.
	/// </summary>
	void LoadDeployUnits(UT.CombatIssue _issue, bool isSlideAppear)
	{
		if (DebugHelper.enableLog) Debug.Log("------ LoadDeployUnits");

		JsonCombatType jct = _issue.JCombatType;

		if (ContentsConfig.pvpMapEditor && _issue.JDF != null) {
			// The cap is the combat type's base limit plus the server's extra leadership; for
			// example, max_unit 5 with extra 2 allows 7 units.
			int maxUnit = jct.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership ();
			DeployJsonDefenseUnits(_issue.JDF.units, maxUnit, false, "pvpMapEditor");
		}
		else if( ContentsConfig.ladderCombatMode && _issue.JLadderMyField != null ) {
			int maxUnit = jct.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership ();

			bool success = DeployJsonDefenseUnits(_issue.JLadderMyField.units, maxUnit, true, "ladderDeploy");

			// When the ladder layout cannot be deployed, the player is told through a confirm
			// dialog.
			if( ! success ) {
				Helper.View.Modal.ShowSimpleConfirm("LadderAllDeployFailed", null);
			}
		}
		else if (jct.isCorpsCombat) {
			if (ContentsConfig.corpsMapEditor) {
				if( _issue.JCorpsMyField != null ) {
					int maxUnit = jct.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership ();
					DeployJsonDefenseUnits(_issue.JCorpsMyField.units, maxUnit, false, "corpsMapEditor");
				}
			}
			else {
				int maxUnit = jct.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership ();

				JsonCombatUnit[] leftUnits = _issue.corpsCombat.myForce.units;

				// Only units of my corps force with HP above zero are rebuilt and placed, so units
				// that died earlier stay off the field.
				for (int i=0; i < leftUnits.Length; ++i) {
					if (leftUnits [i].hp > 0) {
						JsonCombatUnitType eut = JsonCombatUnitType.Create (leftUnits [i]);
						CreateDeployUnit (eut, "player", true, null, jct, true, _issue, 0);
					}
				}
			}
		}
		if (jct.npc_units != null && !jct.isTotalWar) {
			foreach (JsonCombatUnitType eut in jct.npc_units) {
				if (DebugHelper.enableLog) Debug.Log ("npc unit pos (" + eut.x + "," + eut.y + ") : " + eut.nickname + " - " + eut.unit_type);
				// NPCs join at deploy only when incoming_turn is 0, and later arrivals are skipped
				// here. The battle editor places them all.
				bool canDeploy = (eut.incoming_turn == 0);
				canDeploy = canDeploy || DebugConfig.isBattleEditor;		// 전장편집기에선 무조건 배치
				if (canDeploy) {
					CreateDeployUnit (eut, "cat-npc", true, null, jct, jct.isTotalWar ? isSlideAppear : false, null, 0);
				}
			}
		}

		// Enemies are loaded last, whichever player branch ran above.
		LoadDeployEnemyUnits (_issue.JCombatType, _issue.JInvasion, _issue);
	}

	/// <summary>
	/// Creates the FieldUnit at the unit's JSON position and attaches a new BattleUnit. It then
	/// adjusts level and HP and creates the visible object, the status UI and an optional slide-in.
	/// The category string picks the level boost and is stored on the field unit.
	/// </summary>
	public void CreateDeployUnit(JsonCombatUnitType eut, string fuCategory, bool isLeftArea, JsonInvasion _ji, JsonCombatType jct, bool slideAppear, UT.CombatIssue _issue, int enemyIndex) {
		bool isBattleEditorUnit = false;
		// The editor override runs before the category checks below, so editor units never get the
		// enemy or NPC level boost.
		if( DebugConfig.isBattleEditor ) {
			fuCategory = "cat-myunit";
			isBattleEditorUnit = true;
		}

		FieldUnit src = GetJsonField(eut);
		BattleUnit bunit = new BattleUnit( new Unit( eut, _issue, enemyIndex ), fuCategory );
		if( fuCategory == "enemy" ) {
			int extra = CombatSimulator.GetExtraUnitLevel( jct );
			if( extra > 0 ) {
				int level = bunit.jcvalue_.level;
				int limit = GameConfig.MAX_EXTRA_ENEMY_UNIT_LEVEL;
				// The boost is capped at the limit, and a unit already at or above the limit keeps
				// its level. For example, level 8 with extra 3 and limit 10 gives 10, while level
				// 12 stays 12.
				if( level < limit ) {
					level = Mathf.Min( level + extra, limit );
				}
				bunit.jcvalue_.level = level;
			}
		}
		else if( fuCategory == "cat-npc" ) {
			// NPC units get the same capped boost, using the NPC extra value and the NPC limit.
			int extra = CombatSimulator.GetExtraNPCUnitLevel( jct );
			if( extra > 0 ) {
				int level = bunit.jcvalue_.level;
				int limit = GameConfig.MAX_EXTRA_NPC_UNIT_LEVEL;
				if( level < limit ) {
					level = Mathf.Min( level + extra, limit );
				}
				bunit.jcvalue_.level = level;
			}
		}
		// Must run before the editor block below, which reads src.bunit.
		src.SetBattleUnit (bunit);

		if (isBattleEditorUnit) {
			// Each editor unit takes the current fake key as both its string key and its id and is
			// registered in myFieldUnits_. The counter then advances, so editor units never share
			// a key.
			src.bunit.jlink_.key_ = fakeKey.ToString ();
			src.bunit.jlink_.id_ = fakeKey;
			myFieldUnits_.Add (fakeKey.ToString (), src);
			fakeKey++;
			
			if (string.IsNullOrEmpty (src.bunit.jcvalue_.nickname)) {
				src.bunit.jcvalue_.nickname = isLeftArea ? "npc" : string.Empty;
			}

			// Copies the arrival turn onto the unit value so it stays with the placed editor unit.
			src.bunit.jcvalue_.editor_incoming_turn = eut.incoming_turn;
		}

		if (_ji != null) {
			foreach (JsonCombatUnit invasionUnit in _ji.enemy_units) {
				// In an invasion, an enemy unit at the same x,y supplies current and max HP,
				// replacing the values from the type definition. Unmatched units keep their HP.
				if (invasionUnit.x == eut.x && invasionUnit.y == eut.y) {
					JsonCombatUnit juv = bunit.jcvalue_;
					if( juv != null )
					{
						juv.hp = invasionUnit.hp;
						juv.hp_max = invasionUnit.hp_max;
					}
				}
			}
		}
		
		src.category = fuCategory;

		// The unit object must exist before positioning, visuals, status UI and the tween, which
		// all act on it.
		src.unitObject = AddUnitObject (src);
		src.UpdateUnitObjectPosition ();

		src.UpdateUnitVisual (eut.extraVisual);

		src.bunit.UpdateFieldUnits (src);
		
		{
			// 디버그 유닛을 배치할 경우 왼쪽 영역(1번 영역)에 배치될 '내' 부대만 상태 표시를 하고 오른쪽은 하지 않음
			bool isShowStatus = !showDummyUnit || (showDummyUnit && src.isLeftArea);
			// The status object is built in a coroutine, so it may appear after this method
			// returns.
			Util.StartCoroutine( AddStatusObject (src, isShowStatus) );
		}

		// The object is pushed one screen width off its side of the field (left for the player
		// area, right for the other) and tweened back to its placed position over 0.5 seconds with
		// ease-in-out, played once.
		if( slideAppear ) {
			if( isLeftArea ) {
				Vector3 here = src.unitObject.transform.position;
				Vector3 shiftLeft = here + new Vector3( - Screen.width, 0, 0 );
				src.unitObject.transform.position = shiftLeft;
				TweenPosition tween = TweenPosition.Begin(src.unitObject, 0.5f, here);
				tween.method = UITweener.Method.EaseInOut;
				tween.style = UITweener.Style.Once;
			}
			else {
				Vector3 here = src.unitObject.transform.position;
				Vector3 shiftRight = here + new Vector3( + Screen.width, 0, 0 );
				src.unitObject.transform.position = shiftRight;
				TweenPosition tween = TweenPosition.Begin(src.unitObject, 0.5f, here);
				tween.method = UITweener.Method.EaseInOut;
				tween.style = UITweener.Style.Once;
			}
		}

	}

	/// <summary>
	/// Loads obstacles for a running combat from the current combat type, and falls back to the
	/// status packet when the type defines none. It then matches each status obstacle to its field
	/// unit to sync HP and sprite.
	/// </summary>
	public void LoadFieldComponents(JsonCombatStatus _jcs, bool deploy) {

		JsonCombatType jct = Mode.CurrentCombat.Type;
		if( jct == null ) {
			Debug.LogError ("combattype must not be null!");
		}

		// Passing a null issue means saved editor or ladder defense obstacles are not placed on
		// this path.
		LoadFieldComponents(jct, _jcs, deploy, null);

		// JsonCombatType에서 장애물을 가져오지 못하면 서버 패킷에서 확인
		if ((jct.obstacles == null || jct.obstacles.Length == 0)) {
			LoadFieldComponentsExtra( _jcs, deploy );
		}

		//---------------------------------------------------------
		//    장애물 HP 동기화
		//---------------------------------------------------------		
		if( _jcs.obstacles != null ) {
			// Obstacles are matched by id against obstacleUnits_, and ids with no loaded field
			// unit are ignored.
			for( int i = 0; i < _jcs.obstacles.Length; ++i ) {
				JsonCombatObstacle jco = _jcs.obstacles[ i ];
				int clientKey = jco.id;
				FieldUnit fobs;
				if( obstacleUnits_.TryGetValue( clientKey, out fobs ) ) {
					fobs.obstacle_ = jco;
					JsonCombatObstacleType combatObstacle;
					if( Mode.meta.combatObstacleTypes.TryGetValue( jco.obstacle_type, out combatObstacle ) ) {
						// Mines are always hidden. Obstacles of any category other than "block"
						// are hidden once HP is zero or less, while blocks stay visible at any HP.
						// All other cases get their HP and sprite updated.
						if( combatObstacle.category == "mine" || (combatObstacle.category != "block" && jco.hp <= 0) ) {
							HideFieldUnit( fobs );
						}
						else {
							fobs.SetHP( jco.hp, jco.hp_max, false );

							// The control receives the new obstacle data before UpdateSprite, so
							// the sprite is drawn from the latest values.
							BattleObstacleControl ocon = fobs.unitObject.GetComponent<BattleObstacleControl>();
							if( ocon != null ) {
								ocon.jv_ = jco;
								ocon.UpdateSprite();
							}
						}
					}
					else {
						// An obstacle type missing from the meta table is hidden rather than shown
						// with unknown data.
						HideFieldUnit( fobs );
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears tile marks, loads the type's obstacles together with the status's current and ground
	/// obstacles, and shows NPCs. When deploying with an issue, it also places the player's saved
	/// defense obstacles.
	/// </summary>
	public void LoadFieldComponents(JsonCombatType _jct, JsonCombatStatus _jcs, bool deploy, UT.CombatIssue _issue ) {
		fieldMgr.HideAllTileMark ();

		JsonCombatObstacle[] jcos = null;
		JsonCombatObstacle[] gjco = null;
		// With a status, missing arrays become empty arrays; with no status, both stay null.
		if( _jcs != null ) {
			jcos =  _jcs.obstacles != null ? _jcs.obstacles  : new JsonCombatObstacle[0];
			gjco =  _jcs.groundObstacles != null ? _jcs.groundObstacles : new JsonCombatObstacle[0];
		}
		fieldMgr.LoadObstacles ( _jct.obstacles, jcos, gjco, _jct.isCorpsCombat );

		for (int x = 0; x < Field1_.GetLength (0); x++)
		{
			for (int y = 0; y < Field1_.GetLength(1); y++)
			{
				FieldUnit f = Field1_ [x, y];

				// Only cells that are their own basisFU pass, so an NPC whose other cells point at
				// a basis cell is shown once.
				if( f == f.basisFU &&
				    f.category == "cat-npc" )
				{
					fieldMgr.ShowNPC( f );
				}
			}
		}

		if( deploy && _issue != null )
		{
			// Only the first matching source places obstacles. Units were placed earlier, so these
			// cells already reflect their occupants.
			if( ContentsConfig.pvpMapEditor && _issue.JDF != null )
				DeployJsonDefenseObstacles( _issue.JDF.obstacles, "pvpMapEditorObstacle" );
			else if( ContentsConfig.corpsMapEditor && _issue.JCorpsMyField != null ) 
				DeployJsonDefenseObstacles( _issue.JCorpsMyField.obstacles, "corpsMapEditorObstacle" );
			
			else if( ContentsConfig.ladderCombatMode && _issue.JLadderMyField != null )
				DeployJsonDefenseObstacles( _issue.JLadderMyField.obstacles, "ladderObstacle" );
		}
		
	}

	/// <summary>
	/// Places each saved defense obstacle the player still owns as an item. It goes on its field
	/// cell when the cell is empty or accepts that item, and otherwise is skipped without notice.
	/// Sound effects are muted under muteType for the batch.
	/// </summary>
	void DeployJsonDefenseObstacles( JsonDefenseObstacle[] obstacles, string muteType )
	{
		SFXTable.SetMute (true, muteType);

		UI.BattleUnitHandler bhandler = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler> ();
		for (int i = 0; i < obstacles.Length; ++i) {
			JsonGameItem item;
			if( Mode.me.items.TryGetValue( obstacles[ i ].id, out item ) ) {
				FieldUnit fd = GetJsonField( obstacles[ i ].x, obstacles[ i ].y );
				if( fd != null ) {
					if( fd.isEmpty || fd.CanDeployWith( obstacles[i].id ) ) {
						bhandler.CreateObstacle( item, fd );
					}
				}
			}
		}
		SFXTable.SetMute (false, muteType);
	}

	/// <summary>
	/// Builds instances only for status obstacles not already on the field, so repeated calls do
	/// not duplicate them. Nothing loads when the status has no obstacles.
	/// </summary>
	public void LoadFieldComponentsExtra(JsonCombatStatus _jcs, bool deploy) {

		List<JsonCombatObstacleInstance> combatObstacles = new List<JsonCombatObstacleInstance>();
		if (_jcs.obstacles != null) {
			foreach (JsonCombatObstacle cobs in _jcs.obstacles) {

				if (!IsExistFieldUnitObstacle(cobs.id)) {
					combatObstacles.Add( CreateCombatObstacleInstance(cobs) );
				}
			}
			
			fieldMgr.LoadObstacles (combatObstacles.ToArray(), _jcs.obstacles, _jcs.groundObstacles, false);
		}

	}

	/// <summary>
	/// Makes the first unit in battle order the active fighter. The previous active fighter's entry
	/// is dropped from unitOrders even when the same unit stays active. The highlight only moves
	/// when a new, different fighter is found.
	/// </summary>
	public void RefreshActiveFightor(string[] battle_order)
	{
		FieldUnit prevUnit = activeFighter_;
		string key = JsonCombatStatus.GetFirstUnit( battle_order );
		activeFighter_ = GetFieldUnit( key );

		if (prevUnit != null && prevUnit.bunit != null) {
			RemoveUnitOrder (prevUnit.bunit.jcvalue_.key);
		}

		if ((activeFighter_ != null) && (activeFighter_ != prevUnit)) {
			if (prevUnit != null) {
				prevUnit.statusUI.HighlightTurnOrder (false);
			}
			activeFighter_.statusUI.HighlightTurnOrder (true);
		}
	}

	/// <summary>
	/// Once the list is empty, the next RefreshBattleTurnOrders rebuilds it through ResetUnitOrder.
	/// </summary>
	public void ClearUnitOrders() {
		foreach (KeyValuePair<string, FieldUnit> kv in fieldUnits_) {
			kv.Value.statusUI.HideTurnOrder();
		}

		unitOrders.Clear ();
	}

	/// <summary>
	/// Numbers keys from 1 in battle order, up to the number of turns left before the next tactic
	/// popup. For example, popup turn 10 and current turn 7 give a window of 3, so the first three
	/// keys get orders 1, 2 and 3. The stored reset turn lets UpdateUnitOrder recover that popup
	/// turn.
	/// </summary>
	void ResetUnitOrder(string[] battle_order) {
		int maxShow = tacticPopupNextTurn - this.curTurn;
		int cnt = 1;
		foreach (string key in battle_order) {
			if( cnt > maxShow ) {
				break;
			}
			unitOrders.Add (new BattleOrderInfo(key, cnt++));
		}

		unitOrderResetTurn = tacticPopupNextTurn - tacticPopupTurnDelay;
	}

	bool IsExistUnitOrder(string key) {
		foreach (BattleOrderInfo boi in unitOrders) {
			if (boi.key == key)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Extends the list without renumbering. The window runs from the current turn to the popup
	/// turn recorded at reset. Keys in that prefix that are not yet listed get orders after the
	/// current maximum. For example, reset turn 6 and delay 4 give turn 10; at turn 8 the first two
	/// keys are checked, and a missing one follows a maximum of 3 as 4.
	/// </summary>
	void UpdateUnitOrder(string[] battle_order) {
		int nextTacticPopupUpdateTurn = unitOrderResetTurn + tacticPopupTurnDelay;
		int maxShow = nextTacticPopupUpdateTurn - this.curTurn;
		int nextOrder = GetLastUnitOrder () + 1;

		for (int i = 0; i < maxShow && i < battle_order.Length; ++i) {
			string key = battle_order[i];
			if( ! IsExistUnitOrder(key) ) {
				unitOrders.Add (new BattleOrderInfo(key, nextOrder++));
			}
		}
	}

	/// <summary>
	/// Removes only the first match. The break also matters because changing a List while a foreach
	/// walks it throws on the next step.
	/// </summary>
	void RemoveUnitOrder(string key) {
		foreach (BattleOrderInfo boi in unitOrders) {
			if (boi.key == key) {
				unitOrders.Remove (boi);
				break;
			}
		}
	}

	/// <summary>
	/// Returns 0 for an unlisted key, and callers treat 0 as no badge.
	/// </summary>
	int GetUnitOrder(string key) {
		int order = 0;
		foreach (BattleOrderInfo boi in unitOrders) {
			if (boi.key == key) {
				order = boi.order;
				break;
			}
		}
		return order;
	}

	/// <summary>
	/// Returns 0 for an empty list, so the first appended entry gets order 1.
	/// </summary>
	int GetLastUnitOrder() {
		int order = 0;
		foreach (BattleOrderInfo boi in unitOrders) {
			order = Mathf.Max (order, boi.order);
		}
		return order;
	}

	/// <summary>
	/// Rebuilds the order on request or when the list is empty, and otherwise extends it. Each
	/// listed unit found in battle_order shows its badge, and every other unit in fieldUnits_ has
	/// its badge hidden.
	/// </summary>
	public void RefreshBattleTurnOrders(string[] battle_order, bool resetOrder) {
		if (DebugConfig.enableDebug) {
			RefreshDebugStatus();
		}

		if (resetOrder || unitOrders.Count == 0) {
			ResetUnitOrder (battle_order);
		}
		else {
			UpdateUnitOrder (battle_order);
		}

		List<string> displayedOrders = new List<string>();

		foreach (string key in battle_order) {
			if (string.IsNullOrEmpty (key)) {
				continue;
			}

			FieldUnit fu = GetFieldUnit (key);
			if (fu != null) {
				int order = GetUnitOrder (key);
				if (order > 0) {
					fu.statusUI.SetTurnOrder (order);
					displayedOrders.Add (key);
				}
 			}
		}
		foreach (KeyValuePair<string, FieldUnit> kv in fieldUnits_) {
			if (!displayedOrders.Contains(kv.Key)) {
				kv.Value.statusUI.HideTurnOrder();
			}
		}
	}

	/// <summary>
	/// For a unit target, the stored field unit is the one registered under the unit's link key,
	/// not necessarily the object passed in. Obstacles are stored as given, and any other input
	/// leaves the target unchanged.
	/// </summary>
	public void SetTarget(FieldUnit fu) {
		if ( fu.bunit != null )
		{
			this.targetFighter_ = GetFieldUnit( fu.bunit.jlink_.key_ );
		}
		else if ( fu.obstacle_ != null )
		{
			this.targetFighter_ = fu;
		}
	}

	public void PrepareEnemyBattleRound(string [] _border) {
		if (!Mode.CurrentCombat.IsProgressOrEnded ())
			return;
		
		StartCoroutine(CO_PrepareEnemyBattleRound(_border));
	}

	/// <summary>
	/// Acts only when the first unit in order is an enemy. In corps combat a pending enemy tactic
	/// takes priority. It is cleared before it runs, so it fires once, and this coroutine waits for
	/// the bombing to finish. Otherwise the simulator picks the enemy action.
	/// </summary>
	IEnumerator CO_PrepareEnemyBattleRound(string [] _border) {
		string s = JsonCombatStatus.GetFirstUnit( _border );
		FieldUnit fu;
		if (fieldUnits_.TryGetValue (s, out fu)) {
			if (fu.isEnemy) {
				bool usedTactic = false;

				if (Mode.CurrentCombat.jvalue_.isCorpsCombat) {
					UT.CombatIssue issue = WarcloudApp.Main.Script.combatIssue;
					if (issue != null && issue.corpsCombat != null && issue.corpsCombat.enemyForce != null) {
						string tact = issue.corpsCombat.enemyForce.GetTactic ();
						if (!string.IsNullOrEmpty (tact)) {
							usedTactic = true;

							issue.corpsCombat.enemyForce.ClearTactic ();

							// The position seed is the ladder seed plus the current turn minus
							// one; for example, seed 100 on turn 5 gives 104.
							JsonPosition target = CorpsHelper.GetCorpsRandomPosition ("enemy", tact, issue.LadderRandomSeed + this.curTurn - 1);
							yield return StartCoroutine (TacticExecuter.BombingItem (tact, target, "enemy", string.Empty));
						}
					}
				}

				if (!usedTactic) {
					CombatSimulator.Instance.Auto ();
				}
			}
		}
	}

	/// <summary>
	/// Returns whether a stance icon is shown. Only "defense" and "dodge" show one; any other value
	/// hides the sprite and returns false. The sprite is kept at a fixed 40x40.
	/// </summary>
	public bool RefreshStance(string _stance, UISprite _target) {
		bool result = true;
		
		if ("defense" == _stance) {
			_target.gameObject.SetActive(true);
			_target.spriteName = "icon_battle_defence_Normal";
		}
		else if ("dodge" == _stance) {
			_target.gameObject.SetActive(true);
			_target.spriteName = "icon_battle_dodge_Normal";
		}
		else {
			_target.spriteName = string.Empty;
			_target.gameObject.SetActive(false);
			result = false;
		}
		
		_target.MarkAsChanged();
		
		Util.ResizeFixedSizeSprite(_target, new Vector3(40,40,1));
		
		return result;
	}

	/// <summary>
	/// Chooses the buff icon by category. For dot, evade and damage, a positive effect_value picks
	/// the up icon, and zero or negative picks the down icon. Unknown categories hide the sprite.
	/// </summary>
	public void RefreshBuffStatus(JsonBuff _jbuff, UISprite _target) {
		_target.gameObject.SetActive(true);
		
		// 버프 상태에 따른 아이콘 표시
		switch (_jbuff.category) {
		case "dot":
			if (0 < _jbuff.effect_value) {
						_target.spriteName = "icon_battle_buff_dot_up";
			}
			else {
						_target.spriteName = "icon_battle_buff_dot_down";
			}
			break;
		case "heal":
			_target.spriteName = "icon_battle_buff_heal";
			break;
		case "repair":
			_target.spriteName = "icon_battle_buff_repair";
			break;
		case "evade":
			if (0 < _jbuff.effect_value) {
						_target.spriteName = "icon_battle_buff_agility_up";
			}
			else {
						_target.spriteName = "icon_battle_buff_agility_down";
			}
			break;
		case "hit":
			// For "hit" the direction comes from the first character of the effect string, so
			// effect must be non-empty here.
			if (_jbuff.effect[0] == '-') {
				_target.spriteName = "icon_battle_buff_hit_up";
			}
			else {
				_target.spriteName = "icon_battle_buff_hit_down";
			}
			break;
		case "damage":
			if (0 < _jbuff.effect_value) {
				_target.spriteName = "icon_battle_buff_damage_up";
			}
			else {
				_target.spriteName = "icon_battle_buff_damage_down";
			}
			break;
		default:
			_target.spriteName = string.Empty;
			_target.gameObject.SetActive(false);
			break;
		}
		
		_target.MarkAsChanged();
		
		Util.ResizeFixedSizeSprite(_target, new Vector3(40, 40, 1));
	}

	/// <summary>
	/// Covers units that are on the field with a living battle unit, reading stance and buffs from
	/// that unit's own value, not from the force entry. Only the first buff is shown, because the
	/// loop breaks after one.
	/// </summary>
	public void RefreshBattleUnitStatus(JsonCombatForce[] _forces) {
		foreach (JsonCombatForce force in _forces) {
			if (force.units == null) {
				continue;
			}
			
			foreach (JsonCombatUnit ut in force.units) {
				if (fieldUnits_.ContainsKey(ut.key)) {

					FieldUnit owner = fieldUnits_[ut.key];

					if( owner.bunit == null ||
					    owner.bunit.jcvalue_.hp <= 0 )
					{
						continue;
					}

					if (null != owner.statusUI) {
						RefreshStance(owner.bunit.jcvalue_.stance, owner.statusUI.Stance);
					}
					
					if (owner.bunit.jcvalue_.buffs != null) {
						foreach (JsonBuff jbuff in owner.bunit.jcvalue_.buffs	) {
							if (null != owner.statusUI) {
								RefreshBuffStatus(jbuff, owner.statusUI.Buff);
							}
							break;
						}
					}
				}
			}
		}
	}

	public void ResetBattleUnitStatus_InFight(Fighter _fi) {
		if (_fi.FUnit != null) {
			bool isBuffState = _fi.HUnit.buffs != null && _fi.HUnit.buffs.Length > 0;
		}
	}
	
	/// <summary>
	/// When the first fighter's action is "buff", the second fighter's first buff is shown on its
	/// status UI.
	/// </summary>
	public void RefreshBattleUnitStatus_InFight(Fighter _fi1, Fighter _fi2) {
		if (null != _fi1.FUnit && null != _fi1.FUnit.statusUI) {
			RefreshStance(_fi1.HUnit.stance, _fi1.FUnit.statusUI.Stance);
		}
		
		if (_fi1.FUnit != null && ("buff" == _fi1.HUnit._action)) {
			if (null != _fi2.HUnit && null != _fi2.HUnit.buffs && 0 < _fi2.HUnit.buffs.Length) {
				if (null != _fi2.FUnit.statusUI) {
					RefreshBuffStatus(_fi2.HUnit.buffs[0], _fi2.FUnit.statusUI.Buff);
				}
			}
		}
	}

	/// <summary>
	/// Expose the cell grids of area 1, the player side, and area 2, the enemy side.
	/// </summary>
	public FieldUnit[,] Field1_ { get { return BFArea1_.FieldUnits;} }
	public FieldUnit[,] Field2_ { get { return BFArea2_.FieldUnits;} }

	/// <summary>
	/// Area 1 is parented to MyBorders with side -1, and area 2 to EnemyBorders with side 1. Any
	/// other nArea does nothing. The combat type comes from the current issue when there is one.
	/// </summary>
	private void InitField( int nArea, bool open, bool neighbor, bool deploy ) {
		UT.CombatIssue issue = WarcloudApp.Main.Script.combatIssue;
		JsonCombatType type = null;
		if (issue != null) {
			type = issue.JCombatType;
		}

		if (nArea == 1) {
			BFArea1_ = new BattleFieldArea (this, nArea, -1, 32, neighbor, type);
			BFArea1_.ResetParent (MyBorders);
			BFArea1_.ResetCategory ("cat-myunit");
			BFArea1_.ResetMaterial (materialTileB_);
		} else if (nArea == 2) {
			BFArea2_ = new BattleFieldArea (this, nArea, 1, 32, neighbor, type);
			BFArea2_.ResetParent (EnemyBorders);
			// During editor deploy, area 2 takes the same category that CreateDeployUnit forces on
			// editor units.
			if (DebugConfig.isBattleEditor && deploy != false) {
				BFArea2_.ResetCategory ("cat-myunit");
			}
			else {
				BFArea2_.ResetCategory ("enemy");
			}
			BFArea2_.ResetMaterial (materialTileB_);
		}
	}

	public void PrepareRelease() {
		HideTacticDialog();
		fieldMgr.HideAllTileMark ();

		// Targeted field units are hidden before Release tears the field down.
		foreach ( FieldUnitCheckInfo info in GetTargetFieldUnits())
		{
			HideFieldUnit (info.fu);
		}

		Release();
	}

	/// <summary>
	/// Runs every frame: it starts the next queued fight, checks for combat errors, and runs the
	/// boss chat when that combat is active.
	/// </summary>
	void Update() {
		Update_FightSimple();
		CheckCombatException();

		if (isPicnekoBossCombat) {
			ShowPicnekoBossRandomChat ();
		}
	}

	public void AddFightInfo(FightInfo _info) {
		// An entry marks a turn change when the previous battle order had at most one entry, which
		// includes the initial 0. For example, a previous length of 3 gives false. This entry's
		// order length is stored for the next call.
		_info.TurnChange_ = ((PreviousOrderCount > 1) ? false : true );
		listFightInfo.Add (_info);
		if( _info.border_ != null ) {
			PreviousOrderCount = _info.border_.Length;
		}
	}

	/// <summary>
	/// Waits while a fight is playing or a tactic is being selected. The queue is read first-in
	/// first-out, and inFight is set before playback starts.
	/// </summary>
	void Update_FightSimple() {
		if (null == listFightInfo || inFight) {
			return ;
		}

		if (null != tacticHandler && tacticHandler.isSelectingProgress) {			
			return ;
		}
		
		if (0 < listFightInfo.Count) {
			FightInfo _fi = listFightInfo[0];
			listFightInfo.RemoveAt(0);

			inFight = true;

			bool quickSimul = quickSimulForDebug;
			// Corps quick combat forces the fast path unless the current account owns either
			// force; participants always see the full scene.
			if( corpsQuickCombat ) {
				UT.CombatIssue issue = WarcloudApp.Main.Script.combatIssue;
				if( issue != null && 
				    issue.JCombatType != null && issue.JCombatType.isCorpsCombat ) {
					quickSimul = true;
					if( issue.corpsCombat != null ) {
						if( issue.corpsCombat.myForce.user_id == Mode.abs_me.account.id ) {
							quickSimul = false;
						}
						if( issue.corpsCombat.enemyForce.user_id == Mode.abs_me.account.id ) {
							quickSimul = false;
						}
					}
				}
			}

			if ( quickSimul ) {
				QuickSimulateScene(_fi);
			}
			else {
				Util.StartCoroutine(FightSimple(_fi));
			}
		}
	}
	
	void CheckCombatException()
	{
		// This flag latches, so the error dialog is shown only once, not every frame.
		if (combatErrorOccurred) {
			return ;
		}
	
		if (Mode.CurrentCombat == null || !Mode.CurrentCombat.IsProgressOrEnded()) {
			return ;
		}
	
		if (fightSceneErrorOccurred || CombatSimulator.Instance.errorOccurred) {
			combatErrorOccurred = true;
			
			if (DebugHelper.enableLog) {
				Debug.LogWarning("Combat Exception Occurred!");
			}
			
			UT.CombatNetworkHelper.ShowCompleteCombatErrorDialog(false, Mode.CurrentCombat.Type.id, "t");
		}	
	}

	public void Clear_FightList() {
		if (null == listFightInfo) {
			return ;
		}

		listFightInfo.Clear();
	}

	/// <summary>
	/// Editor mode records the combat type id. Units are placed before obstacles so that saved
	/// defense obstacles see which cells are occupied, and the clouds are added last.
	/// </summary>
	public void LoadCombatField_Deploy(UT.CombatIssue _issue) {
		
		JsonCombatType jct = _issue.JCombatType;
		
		if( DebugConfig.isBattleEditor )
		{
			DevUtil.curCombatType = jct.id;
		}
		
		InitField(1, true, false, true);
		InitField(2, false, false, true);
		
		LoadDeployUnits(_issue, jct.isTotalWar);

		BFArea1_.CheckLatticeDeploy ();
		BFArea2_.CheckLatticeDeploy ();

		BFArea1_.CreateEnvironmentVisual (jct.terrain);
		BFArea2_.CreateEnvironmentVisual (jct.terrain);
		LoadFieldComponents( jct, null, true, _issue );

		RefreshBattleClouds ();
	}
	
	/// <summary>
	/// Builds no areas itself and uses the ones already created by deploy.
	/// </summary>
	public void LoadCombatField_New(JsonCombatStatus _jcs) {

		LoadCombat (_jcs);
		
		fieldMgr.HideAllTileMark ();
		
		LoadFieldComponents( _jcs, false );
		
		RemoveUnusedLattice();
		
		InitExtraCombatUI( _jcs );
	}

	/// <summary>
	/// Rebuilds both areas without deploy before loading the combat, and takes the terrain from the
	/// current combat type.
	/// </summary>
	public void LoadCombatField_Continue(JsonCombatStatus _jcs) {

		InitField(1, false, false, false);
		InitField(2, false, false, false);
	
		LoadCombat (_jcs);

		BFArea1_.CheckLatticeDeploy ();
		BFArea2_.CheckLatticeDeploy ();
		
		string terrain = Mode.CurrentCombat.Type.terrain;
		BFArea1_.CreateEnvironmentVisual (terrain);		
		BFArea2_.CreateEnvironmentVisual (terrain);
			
		LoadFieldComponents( _jcs, false );
		
		RemoveUnusedLattice();
		
		InitExtraCombatUI( _jcs );
	}
	
	/// <summary>
	/// Opens the boss HP panel for secret-weapon combats, and in the battle editor when the enemy
	/// force, taken as forces[1], has a boss unit. Both predicates are cached in fields on first
	/// use.
	/// </summary>
	void InitExtraCombatUI(JsonCombatStatus _jcs) {
		
		bool isSecretWeaponCombat = TypeUtil.isSecretWeaponCombatGroup( Mode.CurrentCombat.Type.category );
		if( ! isSecretWeaponCombat ) {
			if( DebugConfig.isBattleEditor ) {
				JsonCombatForce enemy = _jcs.forces[ 1 ];
				if( enemy.units != null ) {
					isSecretWeaponCombat = Array.Find(enemy.units, sHasBossUnitPredicate ?? (sHasBossUnitPredicate=(JsonCombatUnit jcu) => {
						return TypeUtil.isBossUnit(jcu.unit_type);
					})) != null;
				}
			}
		}
		if( isSecretWeaponCombat ) {
			JsonCombatUnit boss = null;
			JsonCombatForce enemy = _jcs.forces[ 1 ];
			if( enemy.units != null ) {
				boss = Array.Find(enemy.units, sFindBossUnitPredicate ?? (sFindBossUnitPredicate=(JsonCombatUnit jcu) => {
					return TypeUtil.isBossUnit(jcu.unit_type);
				}));
			}
			if( boss != null ) {
				UT.CombatViewHelper.OpenBossHPPanel( boss );
			}
		}
	}

	void RefreshBattleClouds() {
		// The clouds prefab is added under the "WBF" environment only when hidden deploy is
		// enabled.
		if( ContentsConfig.combatHiddenDeploy ) {
			ObjectTag env = ObjectTag.Find (ObjectType.Environment, "WBF");
			if (env != null) {
				GameObject gobj = (GameObject)Resources.Load ("Prefabs/BattleClouds");
				NGUITools.AddChild (env.gameObject, gobj);
			}
		}
	}

	public void ClearBattleClouds() {
		ObjectTag clouds = ObjectTag.Find (ObjectType.Environment, "battle_clouds");
		if (clouds != null) {
			Destroy (clouds.gameObject);
		}
	}

	/// <summary>
	/// Turns off dummy units and removes any leftover FightSceneSimpleNew from the main camera. It
	/// clears the clouds and prepares the corps combat UI. A failure during removal is only logged,
	/// and only when logging is enabled.
	/// </summary>
	public void OnStartCombat() {

		showDummyUnit = false;

		try{	
			FightSceneSimpleNew fightSceneSimple = Camera.mainCamera.gameObject.GetComponent<FightSceneSimpleNew>(); 		
			if (fightSceneSimple != null) {
				Destroy(fightSceneSimple);
			}
		}catch(Exception ex) {
			if (DebugHelper.enableLog) {
				Debug.LogError(ex);
			}
		}

		if( ContentsConfig.combatHiddenDeploy ) {
			ClearBattleClouds ();
		}

		if (ContentsConfig.corpsCombatMode) {
			if (WarcloudApp.BF.UI.MenuProgress != null) {
				if( ! ContentsConfig.combatReplayMode ) {
					_B_MenuProgress_Anchor mp = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
					if (mp != null) {
						corpsQuickCombat = false;
						// Quick combat was just reset to false, so the fast-forward button is
						// shown. It is then hidden again if the current account owns either force.
						mp.ShowCombatFastForward( ! corpsQuickCombat );

						UT.CombatIssue issue = WarcloudApp.Main.Script.combatIssue;
						if( issue != null && 
						    issue.JCombatType != null && issue.JCombatType.isCorpsCombat ) {
							if( issue.corpsCombat != null ) {
								if( issue.corpsCombat.myForce.user_id == Mode.abs_me.account.id ) {
									mp.HideCombatFastFoward();
								}
								if( issue.corpsCombat.enemyForce.user_id == Mode.abs_me.account.id ) {
									mp.HideCombatFastFoward();
								}
							}
						}
					}
				}
			}
			
			if( WarcloudApp.BF.UI.CombatName != null ) {
				_B_CombatName_PC_Anchor cname = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor> ();
				if( cname != null ) {
					cname.UpdateCorpsNames();
				}
			}
		}
	}
	
}
