/*
 * Runs the in-battle tactic dialog on top of BuildDialogHandlerBase. It has five tabs:
 * InitSortedTacticTypes builds and sorts the four tactic lists, and the fifth tab lists the
 * player's supply or energy items, depending on ContentsConfig.tactic_require_supply. GetProduct
 * and AddColumn turn the current tab into rows with tooltip and select or use components, and
 * RefreshColumn redraws a row based on the current categoryIndex. Update runs a timer for random
 * unit chat and a static delay that slides the dialog up. Other methods move the battle camera as
 * the dialog slides, and manage a lazily built request overlay. Static helpers sort tactics,
 * suggest an attack tactic when the enemy outweighs the player in HP, and parse ammo target
 * strings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UI
{
	public class TacticHandler : BuildDialogHandlerBase
	{
		public bool isTacticExecute = false; // Only one tactic can be execute.
		public bool isSelectTactic = false;
		public static string fullAutoTactic = "full_auto";
		public static string quickSimulTactic = "quick_simul";
		public static string repeatSimulTactic = "repeat_simul";
		/// <summary>
		/// Static, so it is shared by all instances. Update counts it down only while the
		/// battlefield reports that tactic selection is in progress, and slides the dialog up when
		/// it reaches zero.
		/// </summary>
		public static float tacticPopupDelay = 0f;
		/// <summary>
		/// Backs isRequest. StartRequest sets it and EndRequest clears it.
		/// </summary>
		bool _isReqeust = false;
		/// <summary>
		/// Created on first use by CreateRequestUI and reused after that.
		/// </summary>
		_tooltip_build_state requestUI;

		public bool isRequest
		{
			get{ return _isReqeust; }
		}

		public bool isSelectingProgress
		{
			get
			{
				// True when this object is on any layer other than the one named "null", or while
				// a tactic is executing.
				return gameObject.layer != LayerMask.NameToLayer("null") || isTacticExecute;
			}
		}

		public int tacticCategoryCount
		{
			get
			{
				// This is the number of tacticTypes lists. categoryCount is one higher because it
				// adds the item tab at index 4.
				return 4;
			}
		}

		/// <summary>
		/// Index 0 holds default and auto tactics, 1 combat tactics and anything unmatched, 2
		/// bombing items, and 3 repair, heal and buff.
		/// </summary>
		List<JsonTacticType>[] tacticTypes = new List<JsonTacticType>[4];
		float minChatDelay = 2.5f;
		float maxChatDelay = 15f;
		/// <summary>
		/// The first chat fires after 3 seconds. After that each wait is re-rolled between
		/// minChatDelay and maxChatDelay.
		/// </summary>
		float chatDelay = 3f;
		public override int categoryCount
		{
			get
			{
				return 5;
			}
		}

		protected override string GetCategoryText (int _idx)
		{
			string r = string.Empty;
			if (_idx == 0)
				r = "text_category_tactic_basic";
			else if (_idx == 1)
				r = "text_category_tactic_combat";
			else if (_idx == 2)
				r = "text_category_tactic_bomb";
			else if (_idx == 3 )
				r = "text_category_tactic_help";
			else
			{
					// Index 4 and anything above it gets the supply or energy item label,
					// following the same flag as the item filter in GetProduct.
					if(ContentsConfig.tactic_require_supply)
						r = "text_category_tactic_supply";
					else
						r = "text_category_tactic_energy";
			}

			return r;
		}

		protected override void PrepareCategory ()
		{
			// The tactic lists must exist before any tab is filled, because GetProduct reads them
			// directly.
			InitSortedTacticTypes ();
			NGUITools.SetActive (Owner.Close_Button, false);

			Owner.Background_Sprite.SetActive (false);

			string[] icons;
			if(ContentsConfig.tactic_require_supply)
				icons = new string[] { "binoculars", "Granatwerfer-34", "icon_dora", "first-aid", "supply-1" };
			else
				icons = new string[] { "binoculars", "Granatwerfer-34", "icon_dora", "first-aid", "energy-1" };

			// Icons are read by tab index, so their order must follow the list layout used by
			// GetProduct.
			for (int i = 0; i < categoryCount; ++i)
			{
				var comp = Owner.Category_Buttons[i].AddComponent<_TacticCategory>();
				comp.SetOwner (this);
				comp.mIndex = i;

				var us = SetIcon( Owner.Category_Buttons[i], icons[i] );

				// 24 -> 48 -> 24, We requested 48 from UI but UI group convert it to 24 by itself.
				if(us != null)
				{
				if( i == 3 )	// heal need bigger touch to use
					Util.ResizeFixedSizeSprite( us, Vector3.one * 60 );
				else
					Util.ResizeFixedSizeSprite( us, Vector3.one * 48 );
				}
			}
		}
		void Update()
		{
				
			// While chatDelay is positive it counts down. On the frame it crosses zero, a random
			// unit chat is shown if selection is in progress and no tactic is running. On the next
			// frame chatDelay is no longer positive, so a new random delay is rolled.
			if (chatDelay > 0f) {
				chatDelay -= Time.deltaTime;
				if(  chatDelay <= 0 && isSelectingProgress && isTacticExecute == false )
				{
					WarcloudBattlefield battlefield = WarcloudApp.BF.CoreScript;
					battlefield.ShowUnitRandomChat();
				}
			} else {
				chatDelay = UnityEngine.Random.Range( minChatDelay, maxChatDelay );
			}

			if (tacticPopupDelay > 0f )
			{
				// The popup delay only counts down while the battlefield exists and reports that
				// tactic selection is in progress, so it pauses at other times.
				WarcloudBattlefield battlefield = WarcloudApp.BF.CoreScript;
				if(battlefield != null && battlefield.IsTacticSelectingProgress() == true )
				{
					tacticPopupDelay -= Time.deltaTime;

					if( tacticPopupDelay <= 0 )
						OnPressSlideUp();
				}
			}
		}

		void SetTacticCamera()
		{
			BattleCameraZoom _CBC = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
			// If the bottom max-zoom target is rejected, the battlefield boundary is updated
			// instead. Otherwise any ongoing camera movement is stopped.
			if(_CBC.SetTargetZoom( BattleCameraZoom.MaxZoomBottom ) == false)
				Util.UpdateBattlefieldBoundary(true, false);
			else
				MoveCamera.Stop();
		}

		void OnPressSlideDown()
		{
			// (fullscreen 하면서 오른쪽에 길게, 아래로 늘어나면)
			if( Util.IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock )
				Util.FitBattleCameraCustomZoom( BattleCameraZoom.MaxZoomCenter );
			else
				Util.FitBattleCameraMinZoom();
			// The open tooltip is closed after the camera refits.
			CloseTooltip();
		}

		void OnPressSlideUp()
		{
				SetTacticCamera ();
		}

		void OnReleaseUnitInfo()
		{
			// Clears the mouse controller's stored attack-range flag, hides the range marks and
			// unit info, shows the active fighter's turn marker again if there is one, then slides
			// the tactic dialog up.
			GameObject field = GameObject.Find("WarcloudBattlefield");
            if ((null != field) && (null != field.GetComponent<MouseControl_Battle>()))
            {
                var mouseCtrl = field.GetComponent<MouseControl_Battle>();
                if (mouseCtrl) mouseCtrl.prevShowAttackRange = false;
            }
			
			WarcloudBattlefield battlefield = WarcloudApp.Main.Object.GetComponent<WarcloudBattlefield>();
			battlefield.fieldMgr.HideAttackRangeMark();
			
			Helper.View.Combat.HideUnitInfo(false);
			
			if (battlefield.ActiveFighter != null)
				battlefield.fieldMgr.ShowTurnOwner(battlefield.ActiveFighter);

			BattleGroundHandler.IsUnitClicked();
			BattleGroundHandler.IsTacticRecovering();
			
            BattleGroundHandler.SlideUpTacticDialog();
		}
		
		void OnNameClick()
        {
			if (Owner.IsDialogSlideHide() ) {	// 보이지 않을 시 
				// After sliding up, OnReleaseUnitInfo clears the unit-info state, and that call
				// also requests a slide-up.
				BattleGroundHandler.SlideUpTacticDialog();
				
				OnReleaseUnitInfo();
			} else {
				BattleGroundHandler.SlideDownTacticDialog();
			}
		}
		
		public void CheckSlideUp() //refresh할 때 부른다
		{
			OnReleaseUnitInfo();
		}
		void OnShowByLayer(bool show)
		{
			// Only hiding does anything: the camera refits when fullscreen or zoom lock applies,
			// and the tooltip is closed. Showing is a no-op.
			if(show == false)	// hide
			{
				// (fullscreen 하면서 오른쪽에 길게, 아래로 늘어나면)
				if( Util.IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock )
					Util.FitBattleCameraCustomZoom( BattleCameraZoom.MaxZoomCenter );

				CloseTooltip();
			}
		}

		public override void ShowEmptyPanel()
		{
			string label;
			// Index 4 is the supply or energy item tab.
			if (categoryIndex == 4) {
				if (ContentsConfig.tactic_require_supply)
					label = "text_tactic_supply_item_empty";
				else
					label = "text_tactic_energy_item_empty";
			} else {
				label = "text_tactic_item_empty";
			}
			// This switch runs after the if-block, so tab 2 always ends with the bomb label and
			// overrides the generic one.
			switch (categoryIndex) {
			case 2:
				label = "text_tactic_bomb_empty";
				break;
			}
			// No description text is passed; the empty panel shows only the label.
			string description = string.Empty;
			Owner.ShowEmptyPanel(label, description);
		}

		/// <summary>
		/// A tactic is default only when it has zero cooltime and a listed category. For example,
		/// "manual" with cooltime 5 is not default, so it is hidden while locked.
		/// </summary>
		public static bool IsDefaultTactic ( JsonTacticType jtt )
		{
			string category = jtt.category;
			return jtt.cooltime == 0 && ( category == "auto" || category == "manual" || category == "ceasefire" || category == "retreat" || category == fullAutoTactic || category == quickSimulTactic || category == repeatSimulTactic);
		}

		void InitSortedTacticTypes()
		{
			// In the battle editor, three placeholder tactics with category "auto" and zero energy
			// and supply are registered when missing. They are added both to meta and to
			// TacticTypes so that the lookups below find them.
			if( DebugConfig.isBattleEditor )
			{
				if( Mode.meta.tacticTypes.ContainsKey( fullAutoTactic ) == false )
				{
					JsonTacticType jtt = new JsonTacticType();
					jtt.id = fullAutoTactic;
					jtt.name = "Full Auto";
					jtt.category = "auto";
					jtt.description = "Full Auto for BattleEditor only";
					jtt.sprite = "enigma";
					jtt.energy = 0;
					jtt.supply = 0;
					Mode.meta.tacticTypes.Add( jtt.id, jtt );
					TacticTypes.Instance.AddTacticForDebug( jtt );
				}

				if( Mode.meta.tacticTypes.ContainsKey( quickSimulTactic ) == false )
				{
					JsonTacticType jtt = new JsonTacticType();
					jtt.id = quickSimulTactic;
					jtt.name = "Quick Simul";
					jtt.category = "auto";
					jtt.description = "Quick Simulation for BattleEditor only";
					jtt.sprite = "enigma";
					jtt.energy = 0;
					jtt.supply = 0;
					Mode.meta.tacticTypes.Add( jtt.id, jtt );
					TacticTypes.Instance.AddTacticForDebug( jtt );
				}

				if( Mode.meta.tacticTypes.ContainsKey( repeatSimulTactic ) == false )
				{
					JsonTacticType jtt = new JsonTacticType();
					jtt.id = repeatSimulTactic;
					jtt.name = "Repeat Simul (100)";
					jtt.category = "auto";
					jtt.description = "Repeat Simulation(100) for BattleEditor only";
					jtt.sprite = "enigma";
					jtt.energy = 0;
					jtt.supply = 0;
					Mode.meta.tacticTypes.Add( jtt.id, jtt );
					TacticTypes.Instance.AddTacticForDebug( jtt );
				}
			}
			int i;
			// The lists are rebuilt from scratch, so calling this again does not stack entries.
			for (i = 0; i < tacticCategoryCount; ++i) {
				tacticTypes[i] = new List<JsonTacticType>();
			}

			// In the first tutorial battle, the tutorial bombing tactic is placed in tab 1 before
			// the version and unlock checks below are applied.
			if (ContentsConfig.firstTutorialBattle)
			{
				foreach( JsonTacticType jtt in Mode.meta.tacticTypes.Values )
				{
					if (jtt.id == FirstBattleTutorial.BOMBING_TACTIC)
					{
						tacticTypes[ 1 ].Add( jtt );
					}
				}
			}

			foreach( JsonTacticType jtt in Mode.meta.tacticTypes.Values )
			{
				if( jtt.IsVersionSupported() == false )
					continue;
				
				TacticType t = TacticTypes.Instance.GetById(jtt.id);
				bool isDefaultTactic = IsDefaultTactic( jtt );
				// Locked tactics are skipped unless they are default tactics.
				if ( t.unlocked == false && isDefaultTactic == false )
					continue;
				
				// The default and auto test comes first, so a default "ceasefire" or "retreat"
				// lands in tab 0 rather than the combat tab.
				if ( isDefaultTactic || jtt.category == "auto") {
					tacticTypes[0].Add( jtt );
				} else if ( jtt.category == "repair" || jtt.category == "heal" || jtt.category == "buff") {
					tacticTypes[ 3 ].Add( jtt );
				} else if ( jtt.category == "bombing-item") {
					tacticTypes[ 2 ].Add( jtt );
				} else {
					tacticTypes[1].Add( jtt );
				}
			}
			
			// The bomb tab is ordered by id. Every other tab is ordered by SortTactic.
			for ( i = 0; i < tacticCategoryCount; ++i ) {
				if(i == 2)
					tacticTypes[ i ].Sort( SortTacticById );
				else
					tacticTypes[ i ].Sort( SortTactic );
			}
		}

		private static int GetCategoryOrder( string category )
		{
			if( category == "auto" )
				return -2;

			if( category == "manual" )
				return -1;

			// Other categories get the absolute value of the string hash. This keeps each
			// category's tactics together but gives no meaningful order between categories.
			return Mathf.Abs( category.GetHashCode() );
		}

		public static int SortTactic( JsonTacticType _a, JsonTacticType _b )
		{
			// Category order decides first. For example, "auto" (-2) sorts before "manual" (-1).
			// Within the same category, tactics are ordered by cost: supply cost at the player's
			// force level when supply mode is on, energy otherwise.
			int ci1 = GetCategoryOrder( _a.category );
			int ci2 = GetCategoryOrder( _b.category );
			if ( ci1 > ci2 ) return 1;
			else if ( ci1 < ci2 ) return -1;

			if(ContentsConfig.tactic_require_supply)
			{
				// In supply mode, both sides are compared by their level-adjusted supply cost.
				int supplyA = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, _a);
				int supply = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, _b);
				return supplyA.CompareTo( supply );
			}

			return _a.energy.CompareTo( _b.energy );
		}
		public static int SortTacticById( JsonTacticType _a, JsonTacticType _b ) { return _a.id.CompareTo( _b.id ); }

		protected override IEnumerable GetProduct (int _idx)
		{
			// Tabs 0..3 yield the prepared lists. Tab 4 yields the player's items whose type is
			// known and whose category is "supply" or "energy", following the flag. Items with an
			// unknown type are skipped, and indices above 4 yield nothing.
			if ( _idx <= 3 ) {
				foreach ( JsonTacticType jtt  in tacticTypes[ _idx ] ) {
					yield return jtt;
				}
			} else if( _idx == 4 ) {
				foreach( JsonGameItem gi in Mode.abs_me.items.Values ) {
					JsonGameItemType  gt;
					if( Mode.meta.gameItemTypes.TryGetValue( gi.item_type, out gt ) )
					{
						if(ContentsConfig.tactic_require_supply)
						{
							if( gt.category == "supply") yield return gi;
						}
						else
						{
							if( gt.category == "energy") yield return gi;
						}
					}
				}
			}
		}

		protected override void AddColumn (int _idx, object _pt)
		{
			// Tactic tabs get a tactic tooltip and a _SelectTactic on the normal button. The item
			// tab gets an item tooltip and a _UseItemForTactic.
			if ( _idx <= 3 ) {

				JsonTacticType jtt = (JsonTacticType)_pt;
				
				_dialog_column comp = AddColumn (Owner.Products_Grid);
				TacticSelectTypes.ResetTactic(comp, jtt, false);

				var compProductTactic = comp.Product.Button.AddComponent<_TooltipTactic>();
				compProductTactic.tacticType = jtt;
				compProductTactic.SetOwner(this);

				var compNormal = comp.Normal.Button.AddComponent<_SelectTactic>();
				compNormal.column = comp;
				compNormal.tacticType = jtt;
				compNormal.SetOwner(this);
				ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, jtt.id));

			} else if ( _idx == 4 ) {
				
				JsonGameItem gi = (JsonGameItem)_pt;
				// A direct indexer lookup is enough here because GetProduct only yields items
				// whose type is present.
				JsonGameItemType gt = Mode.meta.gameItemTypes[ gi.item_type ];
				
				_dialog_column comp = AddColumn (Owner.Products_Grid);
				InventoryList.ResetInventoryItem(comp, gi, gt);

				var compProduct = comp.Product.Button.AddComponent<_TooltipInvenItemForTactic>();
				compProduct.gameItemType = gt;
				compProduct.SetOwner(this);
				
				var compNormal = comp.Normal.Button.AddComponent<_UseItemForTactic>();
				compNormal.mJsonGameItem = gi;
				compNormal.SetOwner(this);
				compNormal.column = comp;

			}
		}

		void RefreshAll()
		{
			// Every row goes through RefreshColumn, which skips null rows and rows without data.
			foreach (_dialog_column comp in Owner.columns_)
			{
				RefreshColumn(comp);
			}
		}

		public void RefreshColumn(_dialog_column comp)
		{
			if (comp != null && comp.ownerData != null)
			{
				// The cast follows the current categoryIndex, so rows must belong to the tab that
				// is shown. Item rows are redrawn only when ownerData2 holds their item type.
				if (categoryIndex <= 3)
				{
					JsonTacticType jtt = (JsonTacticType)comp.ownerData;
					TacticSelectTypes.ResetTactic(comp, jtt, true);
				}
				else
				{
					if (comp.ownerData2 != null)
					{
						JsonGameItem gi = (JsonGameItem)comp.ownerData;
						JsonGameItemType gt = (JsonGameItemType)comp.ownerData2;
						InventoryList.ResetInventoryItem(comp, gi, gt);
					}
				}
			}

		}

		private void CreateRequestUI()
        {
             // Built once under the name panel with zero local position and unit scale, then left
             // inactive until StartRequest shows it.
             if ( requestUI == null )
             {
                 GameObject obj = WarcloudApp.BF.UI.TacticRequestPrefab;
                 GameObject new_obj = ( GameObject )GameObject.Instantiate( obj );
                 new_obj.transform.parent = Owner.Dialog_NamePanel.transform;
                 new_obj.transform.localPosition = Vector3.zero;
                 new_obj.transform.localScale = Vector3.one;

                 requestUI = new_obj.GetComponent< _tooltip_build_state >();
                 requestUI.Init();
                 requestUI.SetActive(false);
             }
        }	

		#region API
		public void StartRequest()
		{
			CreateRequestUI();
			UIHelper.SetActive( requestUI.gameObject, true );
			_isReqeust = true;
			
			// Moves the overlay and its children to the "Default" layer.
			NGUITools.SetLayer(requestUI.gameObject, LayerMask.NameToLayer("Default"));
		}
		
		public void EndRequest()
		{
			// If EndRequest runs before any StartRequest, requestUI is null. The resulting
			// exception is caught and logged when logging is on, and the flag below is still
			// cleared.
			try
			{
				UIHelper.SetActive( requestUI.gameObject, false );
			}
			catch(System.Exception _e)
			{
				if( DebugHelper.enableLog )
					Debug.LogWarning(_e);
			}
			_isReqeust = false;
		}
		#endregion
		
		public static void CheckTacticAdvice()
		{
			// No advice is given when the feature is off, when there is no current combat, or for
			// secret-weapon combats.
			if (!ContentsConfig.battleAdviceTactic) return;
			if (Mode.CurrentCombat == null || Mode.CurrentCombat.jvalue_ == null) return;
			if ( Mode.CurrentCombat.jvalue_.isSecretWeapon ) return;
			
			if (TypeUtil.isSecretWeaponCombatGroup(Mode.CurrentCombat.jvalue_.category) ) 
				return;
			
			WarcloudBattlefield battlefield = WarcloudApp.BF.CoreScript;
			JsonCombatStatus combat= Mode.CurrentCombat.jvalue_;
			int myHp = 0;
			int enemyHp = 0;
			// Sums unit HP per force. A force with no nationality takes it from its first unit's
			// type. Each assignment overwrites, so myHp and enemyHp hold the last matching force's
			// total.
			foreach (var force in combat.forces) {
				int totalHp = 0;
				string nationality = force.nationality;
				foreach (var u in force.units)
				{
					totalHp += u.hp;
					if (nationality == null)
						nationality = Mode.meta.unitTypes[ u.unit_type ].nationality;
				}
				if (nationality == Mode.abs_me.force.nationality) {
					myHp = totalHp;
				} else {
					enemyHp = totalHp;
				}
			}
			float ratio = 1.3f;
			// Advice applies only when the enemy has at least 1.3 times the player's HP. With myHp
			// 100 the threshold is 130: enemyHp 120 returns here, and enemyHp 130 continues.
			if (myHp * ratio > enemyHp) return;

			// Picks the first unlocked grenade, bombing or bombing-item tactic, in dictionary
			// order, that is enabled, affordable and passes its requirement. It shows one guide
			// panel and stops.
			foreach (var tt in Mode.meta.tacticTypes.Values) {
				var item = TacticTypes.Instance.GetById(tt.id);
				if (!item.unlocked) continue;
				if (tt.category != "grenade" && tt.category != "bombing" && tt.category != "bombing-item") continue;

				bool enoughEnergy = false;
				if (ContentsConfig.tactic_require_supply)
				{
					int neededSupply = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, tt);
					enoughEnergy = (neededSupply <= Mode.abs_me.force.supply);
				}
				else
				{
					enoughEnergy = (tt.energy <= Mode.abs_me.force.energy.current);
				}

				var ui = battlefield.GetTacticUseInfo(tt.id);
				if(ui == null) continue;
				if (!ui.isEnable) continue;
				
				if (!enoughEnergy) continue;
				// Set when the energy cost exceeds current energy. Otherwise it is set when the
				// tactic has required_cost and Util.CheckReq fails for it.
				bool noEnemyInRange = (tt.energy > Mode.abs_me.force.energy.current);
				if (!noEnemyInRange && tt.required_cost != null) {
					noEnemyInRange = !Util.CheckReq(tt.required_cost);
				}
				if (noEnemyInRange) continue;
				
				string text = string.Format(LangConf.GetText("text_guide_advice_tactic_attack"), tt.name);
				
				Util.AddGuidePanel(text, tt.sprite);
				break;
			}
		}

		/// <summary>
		/// Matches "x(" followed by digits and ")" anywhere in a target string, capturing the
		/// digits as "pos".
		/// </summary>
		static Regex _re_x = new Regex( "x\\((?<pos>\\d+)\\)" );
		static Regex _re_y = new Regex( "y\\((?<pos>\\d+)\\)" );
		public static Vector2 GetAmmoTargetPosition ( JsonTacticType jtt )
		{
			// An axis with no matching target stays 0. "random_x" or "random_y" sets that axis to
			// -1, and later targets override earlier ones. For example, {"x(3)", "random_y"} gives
			// (3, -1), and one string "x(2)y(5)" sets both axes.
			int x = 0;
			int y = 0;

			for ( int i = 0; i < jtt.targets.Length; ++i ) {

				if( jtt.targets[ i ] == "random_x" )
					x = -1;
				else if( jtt.targets[ i ] == "random_y" )
					y = -1;
				else {
					
					Match match = _re_x.Match( jtt.targets[ i ] );
					if ( match.Success ) {
						x = int.Parse( match.Groups["pos"].Value );
					}
					match = _re_y.Match( jtt.targets[ i ] );
					if ( match.Success ) {
						y = int.Parse( match.Groups["pos"].Value );
					}
				}
			}
		
			return new Vector2( x, y );
		}
	}
}
