using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UT
{
	/// <summary>
	/// Static helpers for the combat screen: the checks that gate starting an operation, the
	/// coroutines that set up a new or continued combat, refreshes of turn and order UI, target
	/// selection, and the dialogs shown at the end of a combat. Coroutines are run through other
	/// objects' StartCoroutine, because a plain static class cannot host one.
	/// </summary>
	public class CombatViewHelper
	{
		#region FIELD
		/// <summary>
		/// Set true only while Co_CombatNew runs its opening camera pan and opening message, and
		/// set back to false once that sequence ends.
		/// </summary>
		public static bool showDeployVisual = false; // 배치가능좌표 표시
		#endregion FIELD

		/// <summary>
		/// The branches are tested in order and only the first match acts. The delegate is called
		/// directly only in the final else. In the low-supply branch it is handed to the supply
		/// prompt instead. Every other branch returns after showing a guide message, or after
		/// nothing at all.
		/// </summary>
		public static void CheckGoOperation( Helper.View.SimpleAskDialog.Delegate goOperationDelegate )
		{
			// With a minimum of 0, the low-supply branch fires only when supply is negative: a
			// supply of -1 shows the prompt, while 0 does not.
			int minimum_supply = 0;

			// The tutorial and low-supply branches apply only when this returns null. When it
			// returns an issue, those checks are skipped.
			CombatIssue issue = Util.CheckCombatsUnderway();
			// Visiting another basecamp with PVP disabled on visits ends here silently, and the
			// delegate is never called.
			if( Mode.IsVisitingBasecamp() && ContentsConfig.enable_pvp_on_visit == false )
			{
				return;
			}
			else if( ContentsConfig.basicTutorial == true && issue == null && Util.GetBasecampUnitCount() < ContentsValue.CombatMinUnitCount )
			{
				// The required unit count is inserted into the localized text, so the guide states
				// the exact minimum from ContentsValue.CombatMinUnitCount.
				string text = string.Format( LangConf.GetText("text_guide_combat_need_more_unit"), ContentsValue.CombatMinUnitCount );
				Util.AddGuidePanel( text, Tutorial.GetFirstUnitType() );
				return;
			}
			else if( Mode.AtHome == true && issue == null && Mode.abs_me.force.supply < minimum_supply )
			{
				Helper.View.Modal.ShowSupplyLowAsk( goOperationDelegate, null );
			}
			else if( Mode.AtHome == true && Util.GetBasecampUnitCount() == 0 )
			{
				// This separates a player who owns units that are not placed in the basecamp from
				// a player who owns no units at all, and picks the guide text to match.
				if( Mode.abs_me.units.Count > 0 )
				{
					string text = LangConf.GetText("text_guide_combat_no_unit_check_inventory");
					Util.AddGuidePanel( text, Tutorial.GetFirstUnitType() );
				}
				else
				{
					string text = LangConf.GetText("text_guide_combat_no_unit");
					Util.AddGuidePanel( text, Tutorial.GetFirstUnitType() );
				}
			}
			else if( Mode.AtHome == true && Util.GetBasecampUnitCount() == Util.GetBasecampDeadUnitCount() )
			{
				// The case where both counts are zero never reaches here, because the previous
				// branch catches an empty basecamp first. Here every basecamp unit is dead.
				string text = LangConf.GetText("text_guide_combat_need_more_alive_unit");
				Util.AddGuidePanel( text, Tutorial.GetFirstUnitType() );
			}
			else
			{
				// This is the only path that runs the operation without any prompt.
				goOperationDelegate.Invoke();
			}
		}

		#region InitCombat
		/// <summary>
		/// The coroutine is started on the main app script, because the static class has no
		/// MonoBehaviour of its own to run it.
		/// </summary>
		public static void InitCombatNew( CombatIssue _issue )
		{
			WarcloudApp.Main.Script.StartCoroutine( Co_CombatNew( _issue ) );
		}

		public static void InitCombatContinue( CombatIssue _issue )
		{
			WarcloudApp.Main.Script.StartCoroutine( Co_CombatContinue( _issue ) );
		}

		/// <summary>
		/// Setup order: load the background, wait for the battlefield to finish starting, darken
		/// the screen, load the deploy field, then show the objective, run the opening pan when it
		/// applies, and finally show the mode-specific UI. Each stage depends on the one before it.
		/// </summary>
		static IEnumerator Co_CombatNew( CombatIssue _issue )
		{
			WarcloudBattlefield wcbf = WarcloudApp.BF.CoreScript;

			// 전장 장식 먼저 로딩..대기시간 줄이기..ㅡ.,ㅡ
			try
			{
				// A failure to load the background is only logged, so setup still continues with
				// the default field.
				wcbf.LoadBackground( _issue.JCombatType.terrain );
			}
			catch( System.Exception e )
			{
				if( DebugHelper.enableLog )
					Debug.LogWarning( e );
			}
			// This waits frame by frame until the battlefield reports mCompleteStart, because the
			// deploy field cannot be loaded on a battlefield that has not started.
			while( wcbf.mCompleteStart == false )
			{
				yield return null;
			}

			UIControlCenter.DarkScreen_Attach();
			yield return null;

			// 전투 화면 및 포지션 설정
			if( DebugHelper.enableLog )
				Debug.Log( ">>> InitCombat New" );

			// Every player unit is deselected, so no earlier selection carries over into the
			// deploy phase.
			foreach( Unit unit in Mode.Player.Units.VCollection )
			{
				unit.Selected = false;
			}

			// 배치 화면 설정
			try
			{
				// When this throws, a confirm dialog offering a basecamp reload is queued, but the
				// coroutine does not stop and goes on through the steps below.
				wcbf.LoadCombatField_Deploy( _issue );
			}
			catch( System.Exception e )
			{
				if( DebugHelper.enableLog )
					Debug.LogError( e.ToString() );
				Helper.View.Modal.ShowSimpleConfirm( "MapDeployError:" + e, delegate
				{
					Helper.View.ReloadBasecamp();
				} );
			}

			// The top menu is hidden for the intro and shown again near the end of setup, and only
			// when it was found here.
			ObjectTag top = ObjectTag.Find( ObjectType.Environment, "topmenu" );
			if( top != null )
			{
				top.gameObject.SendMessage( "HideUnitCountPanel" );
				top.gameObject.SendMessage( "HideRankingButton" );
				UIHelper.ShowByLayer( top.gameObject, false );
			}

			Util.ShowLoadingWait( false );

			string objective;
			// Total war shows a fixed localized message for 2.5 seconds. Every other type shows
			// its own objective text with the default duration.
			if( _issue.JCombatType.isTotalWar == true )
			{
				objective = Localization.instance.Get( "TotalWarMainMessage" );
				UI.TooltipHelper.CenterHelp.ShowText( objective, 2.5f );
			}
			else
			{
				objective = _issue.JCombatType.objective;
				UI.TooltipHelper.CenterHelp.ShowText( objective );
			}
			// The intro pan runs only outside the battle, PVP and corps editors, and only on the
			// first attempt, when retryCombatCount is 0.
			if( false == DebugConfig.isBattleEditor && false == ContentsConfig.pvpMapEditor && false == ContentsConfig.corpsMapEditor && ContentsValue.retryCombatCount == 0 )
			{
				showDeployVisual = true;
				yield return new WaitForSeconds( 0.3f );
				// The camera pans to cell (4,0) of the enemy-side area, then to cell (2,1) of the
				// own area. With the waits of 0.3, 1.5 and 0.7 seconds, about 2.5 seconds pass
				// before the opening message appears.
				Util.FocusBattleUnit( wcbf.BFArea2_.At( 4, 0 ).latticeObject );
				yield return new WaitForSeconds( 1.5f );
				Util.FocusBattleUnit( wcbf.BFArea1_.At( 2, 1 ).latticeObject );
				yield return new WaitForSeconds( 0.7f );

				string ment = _issue.JCombatType.opening_ment;
				if( !string.IsNullOrEmpty( ment ) )
				{
					// For secret-weapon combats that have season data, the season's unit_hp fills
					// the placeholder in the opening text.
					if( _issue.JCombatType.isSecretWeapon == true && _issue.secretWeaponSeason != null )
					{
						ment = string.Format( ment, _issue.secretWeaponSeason.unit_hp );
					}

					Util.AddGuidePanel( ment, "img_operstart_enemy" );

					// The do-while yields at least one frame before checking, so the guide panel
					// has a chance to become active before the wait tests it.
					do
					{
						yield return null;
					}
					while( ObjectTag.IsActive( ObjectType.Dialog, "guide" ) );
				}

				showDeployVisual = false;
			}

			try
			{
				// Corps combats outside the corps editor skip the deploy menu. They switch the
				// battle state to Continue, load the battlefield UI and report the field units and
				// obstacles to the network at once.
				if( _issue.JCombatType.isCorpsCombat && !ContentsConfig.corpsMapEditor )
				{
					_issue.battleState.SetState( BattleState.State.Continue );

					WarcloudApp.Main.Script.LoadBattlefieldUI();
					System.GC.Collect();

					CombatNetworkHelper.NewCombat( _issue, wcbf.GetFieldUnitsString(), wcbf.GetDeployObstacleString( true ) );
				}
				else
				{
					NGUITools.SetActive( WarcloudApp.BF.UI.MenuNew, true ); // 다른 컴뱃 모드일 경우 처음부터 보여줌
				}

				// The deploy unit list is shown only when the battle state allows deploying units.
				if( _issue.battleState.IsEnable( BattleProperty.DeployUnit ) )
				{
					UIHelper.ShowByLayer( WarcloudApp.BF.UI.BattleUnits, true );
					Helper.View.Combat.ActivateBattleUnitList( true );
				}

				if( top != null )
				{
					UIHelper.ShowByLayer( top.gameObject, true );
				}

				if( _issue.JCombatType.isInvasion )
					PVPHelper.ShowNoDefenseEnemy( _issue.JCombatType );
			}
			catch( System.Exception e )
			{
				if( DebugHelper.enableLog )
					Debug.LogWarning( e.ToString() );
			}
		}

		static IEnumerator Co_CombatContinue( CombatIssue _issue )
		{
			CombatNetworkHelper.ContinueCombat( _issue );
			yield return null;
		}
		#endregion InitCombat

		#region TacticUI
		/// <summary>
		/// Each link from BF to MenuProgress is checked for null, so this can be called while no
		/// battlefield UI exists.
		/// </summary>
		public static void ShowTacticCancelButton( bool show )
		{
			if( WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.MenuProgress )
			{
				_B_MenuProgress_Anchor tacticUI = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
				if( tacticUI != null )
					tacticUI.ShowTacticCancelButton( show );
			}
		}

		/// <summary>
		/// Toggles the attack range panel through the MenuNew anchor, and only when MenuNew exists.
		/// </summary>
		public static void ShowAttackRangePanel( bool show )
		{
			if( null != WarcloudApp.BF.UI.MenuNew )
			{
				_B_MenuNew_Anchor tacticUI = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
				tacticUI.ShowAttackRangePanel( show );

				if( WarcloudApp.BF.UI.CombatName != null )
				{
					_B_CombatName_PC_Anchor nameUI = WarcloudApp.BF.UI.CombatName.GetComponent<_B_CombatName_PC_Anchor>();
					if( nameUI != null )
					{

					}
				}

			}
		}
		#endregion TacticUI

		/// <summary>
		/// Ends the deploy phase: it destroys the deploy UI objects, gives the battlefield object
		/// its battle mouse control and hides the top menu panels used outside combat.
		/// </summary>
		public static void DestroyDeployMenu()
		{
			if( null != WarcloudApp.BF.UI.BattleUnits )
			{
				NGUITools.Destroy( WarcloudApp.BF.UI.BattleUnits );
			}

			if( null != WarcloudApp.BF.UI.MenuNew )
			{
				NGUITools.Destroy( WarcloudApp.BF.UI.MenuNew );
			}

			GameObject battlefield = GameObject.Find( "WarcloudBattlefield" );
			// The component is added only when it is missing, so calling this again does not stack
			// a second controller.
			if( null == battlefield.GetComponent<MouseControl_Battle>() )
				battlefield.AddComponent<MouseControl_Battle>();

			ObjectTag.SendMessage( ObjectType.Environment, "topmenu", "HideUnitCountPanel" );
			ObjectTag.SendMessage( ObjectType.Environment, "topmenu", "HideRankingButton" );
			ObjectTag.SendMessage( ObjectType.Environment, "topmenu", "HideInCombatPanels" ); // M.11 통신상태 아이콘 숨기기.
		}

		public static void ShowCombatMenu( bool _show )
		{
			if( _show )
			{
			}
		}

		public static void ShowTacticCommandButton( bool _show )
		{
			if( _show )
			{
			}
		}

		/// <summary>
		/// Each total is a base value plus the amount calculated by CombatHelper. For example, a
		/// baseFuel of 100 with a calculated 20 gives a total of 120.
		/// </summary>
		public static void UpdateCapacityUI()
		{
			_B_Capacity_unit_PC_Anchor capacity = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
			if( capacity != null )
			{
				// This stays false when the capacity panel has no combat issue or type, so the
				// second argument then becomes true.
				bool isTotalWar = false;
				if( capacity.mCombatIssue != null && capacity.mCombatIssue.JCombatType != null )
				{
					isTotalWar = capacity.mCombatIssue.JCombatType.isTotalWar;
				}

				//내 자원양
				int totalFuel = capacity.baseFuel + CombatHelper.CalculateTotalFuel();
				int totalSupply = capacity.baseSupply + CombatHelper.CalculateTotalSupply();

				capacity.SetTotalFuel( totalFuel, !isTotalWar );
				capacity.SetTotalSupply( totalSupply, !isTotalWar );
				capacity.UpdateLeadership();
			}
		}

		/// <summary>
		/// Does nothing unless a current combat and the whole chain from BF to TurnCounter exist,
		/// and the counter has its anchor component.
		/// </summary>
		public static void RefreshTurn( int _turn )
		{
			if( Mode.CurrentCombat != null && WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.TurnCounter )
			{
				_B_Combat_Turn_Anchor _combat_Turn_Anchor = WarcloudApp.BF.UI.TurnCounter.GetComponent<_B_Combat_Turn_Anchor>();
				if( _combat_Turn_Anchor != null )
				{
					_combat_Turn_Anchor.ShowInBattle();

					JsonCombatType type = Mode.CurrentCombat.Type;
					// A max_turn of 0 or less means no turn limit. For example, max_turn 0 calls
					// ResetTurn(turn), while max_turn 20 calls ResetTurn(turn, 20).
					bool hasMaxTurn = type.max_turn > 0;
					if( !hasMaxTurn )
					{
						_combat_Turn_Anchor.ResetTurn( _turn );
					}
					else
					{
						_combat_Turn_Anchor.ResetTurn( _turn, type.max_turn );
					}
				}
			}
		}

		/// <summary>
		/// Order: turn counter, then active fighter, then the order-driven camera and menu, then
		/// filling empty lattice cells. _border reaches RefreshActiveFightor before its null check;
		/// only ResetBattleOrders is skipped when it is null.
		/// </summary>
		public static void RefreshOrders( string[] _border, bool _checkhp )
		{
			WarcloudBattlefield BF = WarcloudApp.BF.CoreScript;

			RefreshTurn( Mode.CurrentCombat.jvalue_.turn );

			if( BF != null )
			{
				BF.RefreshActiveFightor( _border );
			}

			if( _border != null )
			{
				ResetBattleOrders( _border );
			}
			else
			{
				Debug.LogWarning("_border is null");
			}

			if( BF != null )
			{
				BF.UpdateLattice_FillBlank();
			}
		}

		/// <summary>
		/// Reads the first unit of the order list. A missing field unit or a missing bunit logs an
		/// error and returns early, which also skips the tooltip hide at the end.
		/// </summary>
		private static void ResetBattleOrders( string[] _battleOrders )
		{
			string unitKey = JsonCombatStatus.GetFirstUnit( _battleOrders );

			WarcloudBattlefield BF = WarcloudApp.BF.CoreScript;
			if( null == BF )
				return;

			FieldUnit firstUnit = BF.GetFieldUnit(unitKey);
			bool haveTutorial = false;
			if( null == firstUnit )
			{
				if( DebugHelper.enableLog )
					Debug.LogError( "FieldUnit is NULL: FirstUnitKey = " + unitKey );
				return;
			}
			if( null == firstUnit.bunit )
			{
				if( DebugHelper.enableLog )
					Debug.LogError( "bunit is NULL: FirstUnitKey = " + unitKey );
				return;
			}
			string unit_type = firstUnit.bunit.jcvalue_.unit_type;
			if( DebugHelper.enableLog )
				Debug.Log( "FirstUnit unit_type = " + unit_type );

			// The camera focus and battle menu preparation happen only when the first unit is the
			// player's own. When an enemy acts first, only the tooltip is hidden.
			bool isMyUnit = firstUnit.isEnemy == false;
			if( isMyUnit )
			{
				haveTutorial = true;
				MoveCamera movecam = MoveCamera.Begin( firstUnit.latticeObject );
				// The MoveCamera started here is told to open the battle menu, and it is reused in
				// the focus call below.
				movecam.mOpenBattleMenu = true;
				UI.TooltipHelper.BattleCommand.PrepareTurn( firstUnit );

				// When a nearest target exists, the zoom is fitted so that both the acting unit
				// and that target are in view.
				FieldUnit nearestTarget = AIHelper.FindAnyNearestTarget( firstUnit );
				if( nearestTarget != null )
				{
					Util.FitBattleCameraZoom( firstUnit.unitObject, nearestTarget.unitObject );
				}

				Util.FocusBattleUnit( firstUnit.latticeObject, movecam, haveTutorial );
			}

			UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
		}

		#region BattleMenu
		/// <summary>
		/// Turns on target-select mode, marks the valid targets and returns how many
		/// UpdateLattice_TargetSelecting found. Area attacks also enable every collider in one
		/// area, so a tap anywhere in that area can register.
		/// </summary>
		public static int CombatTargetSelectReady( bool isFury )
		{
			WarcloudBattlefield BF = WarcloudApp.BF.CoreScript;

			bool isAreaAttack = BF.ActiveFighter.bunit.Type.jvalue_.IsAreaAttack;

			BF.SetTargetSelectMode( true );

			int target_count = 0;
			if( isAreaAttack == true )
			{
				target_count = BF.UpdateLattice_TargetSelecting( BF.ActiveFighter.bunit.jlink_.key_, isAreaAttack, isFury );

				bool isEnemy = true;
				// A buff category of "heal" makes the area attack aim at the own area, BFArea1_.
				// Every other category uses the enemy area, BFArea2_.
				string category = BF.ActiveFighter.bunit.Type.jvalue_.GetBuffCategory( isFury );
				if( "heal" == category )
					isEnemy = false;

				BattleFieldArea battleArea = isEnemy == true ? BF.BFArea2_ : BF.BFArea1_;
				battleArea.SetAllCollider( true );
			}
			else
			{
				target_count = BF.UpdateLattice_TargetSelecting( BF.ActiveFighter.bunit.jlink_.key_, false, isFury );
			}
			if( null != BF.ActiveFighter )
			{
				// The acting unit's own lattice collider is re-enabled, so it can still receive
				// clicks while targets are being chosen.
				BF.ActiveFighter.latticeObject.collider.enabled = true;
			}

			return target_count;
		}
		#endregion BattleMenu
		
		#region BOSS
		/// <summary>
		/// Spawns the boss HP panel under the UI camera and hands it the boss key, nickname and
		/// maximum HP, spread across 6 gauges.
		/// </summary>
		public static void OpenBossHPPanel( JsonCombatUnit boss_unit )
		{
			_Main main = WarcloudApp.Main.Script;
			GameObject hp_panel = main.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.BossHPPanelPrefab, "boss_hp_panel" );
			// The scale is reset to 1 after spawning, so the panel is shown at its normal size.
			hp_panel.transform.localScale = new Vector3( 1, 1, 1 );

			boss_hp_panel hpPanel = hp_panel.GetComponent<boss_hp_panel>();
			string key = boss_unit.key;
			int hpMax = boss_unit.hp_max;
			int maxHpGauge = 6;
			hpPanel.SetBoss( key, boss_unit.nickname, hpMax, maxHpGauge );
		}
		#endregion BOSS

		#region TOTALWAR_WAVECLEAR

		/// <summary>
		/// Spawns the wave-clear dialog with the score and status. The fuel and supply rewards come
		/// from the combat type, or are 0 when the type id is not found.
		/// </summary>
		public static void OpenTotalWarWaveClearDialog( CombatScore score, JsonCombatStatus combatStatus )
		{
			_Main main = WarcloudApp.Main.Script;
			GameObject wave_result = main.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.TotalWarWaveClearPrefab, "B_TotalWarClear_dialog_Anchor" );
			wave_result.transform.localScale = new Vector3( 1, 1, 1 );

			_B_TotalWarClear_dialog_Anchor result = wave_result.GetComponent<_B_TotalWarClear_dialog_Anchor>();
			result.combatScore = score;
			result.combatStatus = combatStatus;

			JsonCombatType combatType = CombatHelper.GetCombatTypeById( combatStatus.combat_type );
			if( combatType != null )
			{
				result.rewardValue_Fuel = combatType.reward.fuel;
				result.rewardValue_Supply = combatType.reward.supply;
			}
			else
			{
				result.rewardValue_Fuel = 0;
				result.rewardValue_Supply = 0;
			}
		}
		#endregion TOTALWAR_WAVECLEAR

		#region COMBAT_RESULT
		public static void OpenCombatResultDialog( JsonCombatStatus _combatStatus )	// for single combat
		{
			OpenCombatResultDialog( _combatStatus, null, string.Empty );
		}

		public static void OpenCombatResultDialog( CorpsCombat corpsCombat )		// for corps combat
		{
			OpenCombatResultDialog( null, corpsCombat, string.Empty );
		}

		/// <summary>
		/// Takes the replay path when the status is a replay, or when the global replay mode is on,
		/// even if the status is null.
		/// </summary>
		public static void OpenCombatResultDialog( JsonCombatStatus _combatStatus, CorpsCombat _corpsCombat, string param )
		{
			if( ( _combatStatus != null && _combatStatus.isReplay ) || ContentsConfig.combatReplayMode )
			{
				Util.StartCoroutine( CO_OpenReplayResultDialog( _combatStatus, _corpsCombat, param ) );
			}
			else
			{
				Util.StartCoroutine( CO_OpenCombatResultDialog( _combatStatus, _corpsCombat, param ) );
			}
		}

		/// <summary>
		/// In replay mode this only shows who won. The exit button replaces the pause button, and
		/// no rewards or looting follow.
		/// </summary>
		static IEnumerator CO_OpenReplayResultDialog( JsonCombatStatus _combatStatus, CorpsCombat _corpsCombat, string param )
		{
			if( WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.MenuProgress )
			{
				NGUITools.SetActive( WarcloudApp.BF.UI.MenuProgress, true );
				_B_MenuProgress_Anchor tacticUI = WarcloudApp.BF.UI.MenuProgress.GetComponent<_B_MenuProgress_Anchor>();
				if( tacticUI != null )
				{
					tacticUI.ShowCombatExitButton();
					tacticUI.HidePauseButton();
				}
			}
			GameObject go = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.ReplayResultPrefab, "replay_result_panel" );
			replay_result_panel comp = go.GetComponent<replay_result_panel>();
			if( comp != null )
			{
				string msgkey = _corpsCombat == null ? "LadderResultForceWin" : "CorpsResultForceWin";
				string winForce;
				if( _corpsCombat != null )
				{
					// For corps combats, a "win" status names the player's original corps as
					// winner. Any other status, including a null status, names the enemy corps.
					if( _combatStatus != null && _combatStatus.status == "win" )
						winForce = _corpsCombat.myOriginalCorps.name;
					else
						winForce = _corpsCombat.enemyOriginalCorps.name;
				}
				else
				{
					// Single combats take the force name by index: "win" uses forces[0], and any
					// other status, such as "lose", uses forces[1].
					winForce = _combatStatus.forces[ ( _combatStatus.status == "win") ? 0 : 1].name;
				}
				string text = string.Format(LangConf.GetText( msgkey ), winForce);
				comp.SetText( text );
			}

			yield return null;
		}

		/// <summary>
		/// Runs only while a current combat exists. Otherwise it ends without showing any dialog.
		/// </summary>
		static IEnumerator CO_OpenCombatResultDialog( JsonCombatStatus _combatStatus, CorpsCombat _corpsCombat, string param )
		{
			if( null != Mode.CurrentCombat )
			{
				string mode = string.Empty;
				bool isPVP = false;
				bool isPVPDefense = false;
				// These defaults survive a failure in the try block. For example, the corps
				// overload passes a null status, so reading _combatStatus.status throws, the error
				// is caught, and status stays "lose".
				string status = "lose";
				bool isNeighborPVP = false;
				try
				{
					mode = Mode.CurrentCombat.Type.mode;
					isPVP = Mode.CurrentCombat.Type.isInvasion;
					isPVPDefense = Mode.CurrentCombat.Type.isDefense;
					status = _combatStatus.status;
					isNeighborPVP = _combatStatus.is_neighbor;
				}
				catch( System.Exception e )
				{
					if( DebugHelper.enableLog )
						Debug.LogWarning( e );
				}

				// A status other than "win" or "lose" skips the guide message entirely but still
				// reaches the result popup below.
				bool isWin = "win" == status;
				bool isLose = "lose" == status;

				if( isWin == true )
				{
					WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
					if( wbf != null )
					{
						// On a win, the coroutine waits for every resource obstacle to be
						// destroyed before any message appears.
						yield return Util.StartCoroutine( wbf.DestroyAllResourceObstacles() );
					}
				}

				if( isWin == true || isLose == true )
				{
					string text = string.Empty;
					// The guide text key depends on the mode and then on the PVP flags. Invasion
					// is checked before defense, and only non-PVP defense and assault use the
					// plain keys.
					if( mode == "defense" || mode == "assault" )
					{
						if( isPVP == true )
						{
							text = ( isWin == true ) ? "text_guide_combat_pvp_invasion_win" : "text_guide_combat_pvp_invasion_lose";
						}
						else if( isPVPDefense == true )
						{
							text = ( isWin == true ) ? "text_guide_combat_pvp_defense_win" : "text_guide_combat_pvp_defense_lose";
						}
						else
						{
							if( mode == "defense" )
								text = ( isWin == true ) ? "text_guide_combat_defense_win" : "text_guide_combat_defense_lose";
							else
								text = ( isWin == true ) ? "text_guide_combat_assault_win" : "text_guide_combat_assault_lose";
						}
					}
					else if( mode == "assassination" )
					{
						text = ( isWin == true ) ? "text_guide_combat_assassination_win" : "text_guide_combat_assassination_lose";
					}
					else if( mode == "rescue" )
					{
						text = ( isWin == true ) ? "text_guide_combat_rescue_win" : "text_guide_combat_rescue_lose";
					}
					else if( mode == "totalwar" )
					{
						// 승리할 때만 대사 표시
						text = null;
						if( isWin )
						{
							text = "text_guide_all_out_war_win";
						}
					}

					if( !string.IsNullOrEmpty( text ) )
					{
						guide_panel panel = Util.AddGuidePanel( text );
						if( panel != null )
						{
							panel.NPC.SetEmotion( isWin == true ? NPCAdjutant.Emotion.Smile : NPCAdjutant.Emotion.Tearful, NPCAdjutant.InfinityEmotionTime );
						}

						// One frame is yielded before polling, so the guide dialog is registered
						// before the loop checks whether it is active.
						yield return null;

						while( ObjectTag.IsActive( ObjectType.Dialog, "guide" ) )
						{
							yield return null;
						}
					}
				}

				// The looting values are reset before any looting dialog opens. ResetLootingValue
				// is the method in this class that can overwrite them while that dialog is up.
				mRootingPVP = true;
				mMessagePVP = string.Empty;

				if( isNeighborPVP == true )
				{
					if( status == "win" )
					{
						OpenSetLootingPanel( _combatStatus, true );
						while( ObjectTag.IsActive( ObjectType.Dialog, "SetLootingDialog" ) )
						{
							yield return new WaitForEndOfFrame();
						}

						JsonInvasion ji;
						// The follow-up message prompt needs three things: a message set during
						// looting, a matching invasion record, and an enemy who is not an NPC.
						if( !string.IsNullOrEmpty( mMessagePVP ) && Mode.abs_me.invasions.TryGetValue( _combatStatus.id, out ji ) && !ji.isNPC )
						{
							Helper.View.Modal.ShowSimpleAsk( "text_pvp_facebook_aware_message", "img_main_icon_social", "invite",
							() => // Ok
							{
								// Sends the stored looting message to the enemy user, tagged
								// "winpvp".
								Helper.Net.SendKakaoMessageAndCounting( ji.enemy_user_id, mMessagePVP, "winpvp" );
							},
							() => // cancel
							{
							} );

							while( ObjectTag.IsActive( ObjectType.Dialog, "SimpleAskDialog" ) )
							{
								yield return new WaitForEndOfFrame();
							}
						}
					}
				}
				else if( isPVP == true && status == "win" )
				{
					OpenSetLootingPanel( _combatStatus, false );
					while( ObjectTag.IsActive( ObjectType.Dialog, "SetLootingDialog" ) )
					{
						yield return new WaitForEndOfFrame();
					}
				}

				// Only a neighbor PVP win passes the looting choice along, with an empty param.
				// Every other result passes false and the caller's param.
				if( isNeighborPVP == true && status == "win" )
				{
					PopupCombatResultDialog( _combatStatus, _corpsCombat, mRootingPVP, string.Empty );
				}
				else
				{
					PopupCombatResultDialog( _combatStatus, _corpsCombat, false, param ); //전투 결과 다이얼로그를 띄우기.
				}
			}
		}

		/// <summary>
		/// Static state shared by the looting dialog and PopupCombatResultDialog. Its values last
		/// until the next reset or until ResetLootingValue is called.
		/// </summary>
		static bool mRootingPVP = true;
		static string mMessagePVP = string.Empty;

		/// <summary>
		/// Stores the looting choice and the message that the result popup and the post-win message
		/// prompt read later.
		/// </summary>
		public static void ResetLootingValue( bool root, string message, bool isNeighborPVP )
		{
			mRootingPVP = root;
			mMessagePVP = message;

			if( DebugHelper.enableLog )
				Debug.Log( "===== " + root + " : " + message );
		}

		/// <summary>
		/// The dialog is tagged "SetLootingDialog", which is the tag the wait loops in
		/// CO_OpenCombatResultDialog poll to know when it has closed.
		/// </summary>
		public static void OpenSetLootingPanel( JsonCombatStatus combatStatus, bool isNeighborPVP )
		{
			mRootingPVP = true;
			mMessagePVP = string.Empty;

			_Main main = WarcloudApp.Main.Script;
			GameObject setLootingPanel = main.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.SetLootingDialogPrefab, "SetLootingDialog" );
			ObjectTag.Tagging( setLootingPanel, ObjectType.Dialog, "SetLootingDialog" );
			setLootingPanel.transform.localScale = new Vector3( 1, 1, 1 );
			pvp_looting_panel panel = setLootingPanel.GetComponent<pvp_looting_panel>();
			panel.isNeighborPVP = isNeighborPVP;
			panel.combatStatus = combatStatus;
		}

		static void PopupCombatResultDialog( JsonCombatStatus _combatStatus, CorpsCombat _corpsCombat, bool stealFromFriend, string param )
		{
			_Main main = WarcloudApp.Main.Script;
			GameObject result_battle = main.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.CombatResultDialogPrefab, "B_CombatResult_dialog_Anchor" );

			result_battle.transform.localScale = new Vector3( 1, 1, 1 );

			_B_CombatResult_dialog_Anchor result = result_battle.GetComponent<_B_CombatResult_dialog_Anchor>();
			// Whatever mMessagePVP holds at this moment is handed to the result dialog.
			result.ResetCombat( _combatStatus, _corpsCombat, stealFromFriend, mMessagePVP, param );
		}
		#endregion COMBAT_RESULT

		#region FIRST_TUTORIAL
		/// <summary>
		/// 첫 튜토리얼 컴뱃 완료
		/// </summary>
		public static void CompleteFirstCombat( JsonCombatStatus _combatStatus )
		{
			// Runs only until firstCombatComplete is set, and that flag is set in
			// CO_CompleteFirstCombat. The status is forced to "win" only when a current combat
			// exists; otherwise the incoming status is kept.
			if( ContentsConfig.firstCombatComplete == false )
			{
				if( Mode.CurrentCombat != null )
				{
					_combatStatus.status = "win";
					Mode.CurrentCombat.Update( _combatStatus );
				}

				CombatSimulator.Instance.OnComplete();

				Util.StartCoroutine( CO_CompleteFirstCombat( _combatStatus.status ) );
			}
		}

		/// <summary>
		/// Sequence: mark the tutorial complete, play the sound, show the guide and wait for it to
		/// close, show the fade title, reload the basecamp and wait for its script, then start the
		/// fade and queue events and the achievement.
		/// </summary>
		static IEnumerator CO_CompleteFirstCombat( string status )
		{
			TutorialHelper.instance.SetComplete();
			ContentsConfig.firstCombatComplete = true;
			yield return null;
			SFXTable.Play( SFX.CONGRATULATION_2 );

			// Nationality "us" selects the US text, and any other value selects the other text.
			string text = ( Mode.nationality == "us" ) ? "text_guide_first_tutorial_combat_complete_us" : "text_guide_first_tutorial_combat_complete_ger";
			guide_panel guidePanel = Util.AddGuidePanel( text );
			guidePanel.SetNPCType( guide_panel.NPCType.General ); // 준장으로 교체

			yield return null;
			while( ObjectTag.IsActive( ObjectType.Dialog, "guide" ) )
			{
				yield return null;
			}

			fade_title_panel fadePanel = Util.AddFadeTitlePanel( LangConf.GetText("fade_title_first_tutorial_combat_complete"), FirstTutorialCombatComplete );
			fadePanel.ShowBlackBG( true );
			yield return null;

			Helper.View.ReloadBasecamp( true, true );

			// This waits until the reloaded basecamp's CoreScript exists before clearing the
			// tutorial flag and starting the fade.
			while( WarcloudApp.BC.CoreScript == null )
			{
				yield return null;
			}

			ContentsConfig.firstTutorialBattle = false;
			fadePanel.StartShow();

			Util.StartCoroutine( Helper.Net.EventDisplayer() );

			JsonAchievement ja;
			// The achievement update is queued only when the player's missions contain the
			// first-tutorial mission id.
			if ( Mode.abs_me.missions.TryGetValue( Util.GetFirstTutorialMissionID(), out ja ) )
			{
				Helper.Net.UpdateAchievementQueue( ja );
			}
		}

		public static void FirstTutorialCombatComplete( )
		{
		}
		#endregion FIRST_TUTORIAL


		//================================================================================
		// Editor
		public static void CompleteEditorCombat( JsonCombatStatus _combatStatus )
		{
			CombatSimulator.Instance.OnComplete();

			// Unlike CompleteFirstCombat, this changes no status and sets no flag, so it can run
			// after every editor battle.
			Util.StartCoroutine( CO_CompleteEditorCombat( _combatStatus.status ) );
		}

		static IEnumerator CO_CompleteEditorCombat( string status )
		{
			yield return null;
			SFXTable.Play( SFX.CONGRATULATION_2 );

			UI.TooltipHelper.CenterHelp.ShowText( "Battle Complete!", 2 );

			// The 2-second wait matches the 2-second centre text, so the retry prompt appears
			// after that text is gone.
			yield return new WaitForSeconds( 2 );

			string text = ( status == "win" ) ? "You Win!\nRetry?" : "You Lose!\nRetry?";
			Helper.View.Modal.ShowSimpleAsk( text, string.Empty, string.Empty,
				delegate
				{
				// Choosing retry reloads the current editor battle; the other choice returns to
				// the basecamp.
				_B_MenuNew_Anchor.ReloadCurrentEditorBattle();
			}, 

				delegate
				{
					Helper.View.ReloadBasecamp();
				}
			);

			yield return null;
		}


		/// <summary>
		/// Both outputs start at 0, and item counts are added up by type id. For example, two
		/// revive-infantry stacks of 3 and 2 give _infantry = 5. Items whose type is missing from
		/// the metadata, or whose category is not "revive", are ignored.
		/// </summary>
		public static void GetReviveItemCount( out int _infantry, out int _mechanic )
		{
			_infantry = 0;
			_mechanic = 0;
			foreach( JsonGameItem ji in Mode.abs_me.items.Values )
			{
				JsonGameItemType jgit;
				if( Mode.meta.gameItemTypes.TryGetValue( ji.item_type, out jgit ) && "revive" == jgit.category )
				{
					if( "revive-infantry" == jgit.id )
						_infantry += ji.count;
					else if( "revive-mechanic" == jgit.id )
						_mechanic += ji.count;
				}
			}
		}

        /// <summary>
        /// 타겟 이동액션 ON or OFF
        /// </summary>
        /// <param name="show"></param>
        public static void ShowBattleMove(bool show)
        {
            // Showing passes the current move mode to the bottom help. Hiding happens only when no
            // tactic target is being selected, so the help stays up during that selection.
            WarcloudBattlefield BF = WarcloudApp.BF.CoreScript;

            if (show)
            {
                bool isMove = BF.activeFighterMoveMode;
                UI.TooltipHelper.BottomHelp.Show("BattleMoveHelp", isMove);
            }
            else
            {
                if (BF.selectTacticTarget == false)
                {
                    UI.TooltipHelper.BottomHelp.Hide();
                }
            }
        }        
    }
}
