/*
 * Drives the post-battle result dialog: it shows victory or defeat, lists rewards, animates
 * per-slot scores, shows the social ranking, offers a retry and returns to base. A caller passes
 * in the combat status through ResetCombat with arguments. That call fills mBattleUnits, picks the
 * score and rewards, and starts CO_ShowScore. Start hides the battlefield HUD and, outside replay,
 * ladder and corps modes, reports the result to the server and sets up the retry button from the
 * status stored there. CO_ShowScore keeps Close and Retry disabled until the score animation, the
 * wait for the server reply, the reward popups and the guides are done. Retry and close both tear
 * down the battlefield and destroy this dialog, through CO_RetryCombat and CO_CloseCombat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

namespace UI
{
	public class CombatResultDialogBase : ScriptBase
	{
		/// <summary>
		/// Reward slots filled in order by DisplayReward; slots after the last one used are cleared
		/// up to index 5.
		/// </summary>
		public			SpriteLabel[]	Rewards;
		public			UIPanel			VictoryPanel;
		public			UISprite		VictoryIcon;
		public			UIPanel			DefeatPanel;
		public			UISlicedSprite	BackgroundSprite;
		public			GameObject		UnitColumn_Prefab;
		public			GameObject		RewardResourceColumn_Prefab;
		public			GameObject		RewardWeaponColumn_Prefab;
		public			UIGrid			Units_Grid;
		public			UIGrid			Resources_Grid;
		public			UIGrid			Weapons_Grid;
		public			GameObject		Retry_Button;
		public			GameObject		Panel_RetryCost;
		public			UISprite		Sprite_RetryCost;
		public			UILabel			Label_RetryCost;
		public			GameObject		Close_Button;
		public			GameObject		TotalRevive_Button;
		public			UILabel			RewardLabel;
		public			UILabel			WoundedLabel;
		public			UILabel			TotalCashLabel;
		public			UILabel			TotalCureLabel;
		public			UILabel			TotalRepairLabel;
		public			UILabel			NoWoundedLabel;

		private			JsonCombatStatus			mCombatStatus;				// Mode.Battlefield current combat과 동시에 쓰기위해서 따로 저장함
		private			List<JsonCombatUnit>		mBattleUnits;
		private			CorpsCombat					mCorpsCombat;
		/// <summary>
		/// Number of the player's dead units counted by the latest UpdateWoundedUnits call, which
		/// resets it to zero first.
		/// </summary>
		[HideInInspector] public		int				DeadCount = 0;
		private			bool						mStealFromFriend = false;	// 친구에게 침략했는지를 결정함.
		private			string						mMessagePVP = string.Empty;
		/// <summary>
		/// Extra reason passed with ResetCombat; CO_ShowScore compares it with "lackofresource" to
		/// pick the total-war defeat help text.
		/// </summary>
		private			string						mCombatResultParam;
		/// <summary>
		/// True until the first LateUpdate, which starts ApplyStretch once and clears it.
		/// </summary>
		private			bool						applyStretch = true;
		public			GameObject					unitDragPanelObject;
		public			GameObject					pivotLeftTop;
		public			GameObject					pivotRightBottom;
		public			GameObject					stretchedView;
		public			GameObject	Panel_ReviveItem;							// Unit 전체 revive시 보이는 아이템들
		public			GameObject	Panel_ListUnit;
		public			GameObject					Panel_Scores;				// score panel
		public			GameObject					Panel_TotalScore;			// total 전쟁 & secret weapon 이 아닌 점수.
		public			GameObject					Panel_TotalScoreRight;		// total 전쟁 점수. 우측정렬
		public			CombatScoreColumn[]			scoreColumns;
		public			GameObject					Panel_Rank;					// S, A, B 들
		public			UISprite					Sprite_Rank;
		public			UILabel						Label_RankDesc;
		public			GameObject					Panel_SocialRanking;		// social ranking
		public			combat_result_ranking_column[]	rankingColumns;
		/// <summary>
		/// Where Panel_SocialRanking sat before CO_ShowScore moved it one screen height up.
		/// </summary>
		private 		Vector3						orgSocialRankingPanelPos;
		/// <summary>
		/// Item reward shown after scoring; set by SetCombatResult, or in Start to the combat's
		/// ladder_reward in ladder and corps modes.
		/// </summary>
		private 		JsonRewardType				completeReward;
		/// <summary>
		/// Set by SetCombatEvent when any event is a final shot; CO_ShowScore then shows the
		/// secret-weapon guide.
		/// </summary>
		private 		bool						isFinalShot = false;
		public			GameObject					Panel_PVPScore;				// PVP score
		public			UILabel						Label_PVPScoreUp;
		public			UILabel						Label_PVPScoreTotal;
		public			GameObject					Panel_TotalwarScore;        // Secret weapon Dialog 사용되는 Score Panel
		public			GameObject					Panel_ExtraScore;

		public			UIButtonEx				FacebookBtn;

		/// <summary>
		/// This combat's per-slot scores and rank, set through SetScore.
		/// </summary>
		private 		CombatScore					combatScore;
		/// <summary>
		/// Running total-war totals rebuilt by UpdateCumulativeScore; every slot is zero outside
		/// total war, so adding it to combatScore changes nothing there.
		/// </summary>
		private 		CombatScore					cumulativeScore;
		/// <summary>
		/// Campaign ranking read before the result is sent; -1 until Start reads it, and
		/// SetCombatResult subtracts the new rank from it.
		/// </summary>
		private			int							mPrevRanking = -1;
		/// <summary>
		/// Set by a background click; the score coroutine uses it to jump the current count to its
		/// end and to shorten later waits.
		/// </summary>
		private			bool						skipScorePhase = false;


		/// <summary>
		/// Each of the two try blocks logs and swallows its own exception, so a failure while
		/// hiding HUD parts still lets the result report below go out.
		/// </summary>
		void Start()
		{
			UIHelper.SetActive(FacebookBtn.gameObject, false);

			try
			{
				// retry버튼
				NGUITools.SetActive(Retry_Button, false);

				// close버튼
				{
					// The close handler also gets an ad hook from AdAttachAfterCombat, attached to
					// the same button.
					_CloseCombatResultDialog script = ClickHandler<CombatResultDialogBase>.AttachScript<_CloseCombatResultDialog>(Close_Button, this);
					script.adHandler = AdvertiseHandler.AdAttachAfterCombat( Close_Button );
				}


				// 화면 지우고 들어가자.
				NGUITools.SetActive(WarcloudApp.BF.UI.CombatName, false);
				NGUITools.SetActive(WarcloudApp.BF.UI.ReadyTurnBar, false);
				NGUITools.SetActive(WarcloudApp.BF.UI.TurnCounter, false);
				NGUITools.SetActive(WarcloudApp.BF.UI.MenuProgress, false);

				// Combat 데이터가 서버에 잘못 전송되서 터지면 여기서 Tooltip을 지우지 못함.
				// 그러면 현재 Basecamp에서 이름만 보임.
				UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();

				// The wounded-unit list, revive items and total-revive button all start hidden.
				foreach (GameObject obj in new GameObject[]{
						Panel_ReviveItem
						,TotalRevive_Button
						,Panel_ListUnit
		                ,WoundedLabel.gameObject
		                ,NoWoundedLabel.gameObject
					})
				{
					UIHelper.SetActive(obj, false);
				}
			}
			catch ( System.Exception ex )
			{
				if ( DebugHelper.enableLog )
				{ UnityEngine.Debug.LogWarning(ex); }
			}

			try
			{
				// Ranking texts and the rank description are blanked, so nothing stale shows
				// before SetCombatResult fills them.
				for ( int i = 0; i < rankingColumns.Length; i++ )
				{
					combat_result_ranking_column col = rankingColumns[ i ];
					col.Label_Ranking.text = string.Empty;
				}
				Label_RankDesc.text = string.Empty;
				string status = Mode.CurrentCombat.jvalue_.status;

				// Replay, ladder and corps modes never show retry and never send the complete or
				// retreat request here; only the normal path reports the result and then decides
				// on retry.
				if ( ContentsConfig.combatReplayMode )
				{
					NGUITools.SetActive(Retry_Button, false);
				}
				else if ( ContentsConfig.ladderCombatMode )
				{
					NGUITools.SetActive(Retry_Button, false);
					// Only a won ladder fight with a changed deployment offers to save it, and the
					// save request is sent only if the player agrees.
					if ( status == "win" && IsLadderFieldChanged() )
					{
						Helper.View.Modal.ShowSimpleAsk( "LadderDeploySaveAsk",
						                                 "icon_ladder", "ladder_deploy",
						                                 new Helper.View.SimpleAskDialog.Delegate( () => {
							UT.CombatNetworkHelper.SendUpdateLadderField( Mode.CurrentCombat.jvalue_ );
						} ) );
					}
					completeReward = Mode.CurrentCombat.ladder_reward;
				}
				else if (ContentsConfig.corpsCombatMode)
				{
					NGUITools.SetActive(Retry_Button, false);
					completeReward = Mode.CurrentCombat.ladder_reward;
				}
				else
				{
					if (status == "win" || status == "lose")
					{
						// The campaign rank is read before SendCompleteCombat, so SetCombatResult
						// can later show how many places were gained.
						mPrevRanking = Mode.GetMyRanking("campaign");

						bool isneighbor = Mode.CurrentCombat.jvalue_.is_neighbor;
						// Sends the status stored by ResetCombat, not the current combat, so
						// ResetCombat with arguments must have run before this point.
						UT.CombatNetworkHelper.SendCompleteCombat(mCombatStatus, this, isneighbor, mStealFromFriend, mMessagePVP);
					}
					else if ( status == "retreat" )
					{
						UT.CombatNetworkHelper.SendRetreatCombat(Mode.CurrentCombat.jvalue_);
					}

					// RefreshRetryButton applies further mode and category checks of its own.
					if ( Mode.CurrentCombat.Type.canRetry )
					{
						RefreshRetryButton(status);
					}
				}
			}
			catch ( System.Exception ex )
			{
				if ( DebugHelper.enableLog )
				{ UnityEngine.Debug.LogWarning(ex); }
			}
		}

		/// <summary>
		/// Returns true on any difference between the ladder deployment just fought and the one the
		/// server holds. A difference is a unit count, a count of obstacles with x below 5, a
		/// unit's x or y, or a server unit or obstacle with no local match. Returns false when the
		/// tag, component or server field is missing. Example: local obstacles at x 2, 3 and 7
		/// filter down to two, which matches a server list of two.
		/// </summary>
		private bool IsLadderFieldChanged()
		{
			ObjectTag combatNameTag = ObjectTag.Find(ObjectType.Dialog, "combat_name");
			if (combatNameTag != null)
			{
				// The tagged object is switched on only long enough to fetch its component, and is
				// then switched off again.
				combatNameTag.gameObject.active = true;
				_B_CombatName_PC_Anchor ladderTypeButton = combatNameTag.gameObject.GetComponent<_B_CombatName_PC_Anchor>();
				combatNameTag.gameObject.active = false;

				if (ladderTypeButton != null)
				{
					JsonLadderField fieldFromServer = ladderTypeButton.mCombatIssue.JLadderMyField;
					if (fieldFromServer != null)
					{
						var status = Mode.CurrentCombat.jvalue_;
						var type = Mode.CurrentCombat.Type;

						var localForce = status.forces[0];
						if (localForce.units.Length != fieldFromServer.units.Length)
							return true;

						List<JsonCombatObstacleInstance> localObstacles = new List<JsonCombatObstacleInstance>();
						foreach (var item in type.obstacles) {
							// x값이 5 미만인 장애물만 체크함.
							if (item.x < 5)
								localObstacles.Add(item);
						}
						if (localObstacles.Count != fieldFromServer.obstacles.Length)
							return true;

						// 유닛 위치가 변했는지 확인
						foreach (var diu in fieldFromServer.units)
						{
							bool found = false;
							foreach (var combatUnit in localForce.units)
							{
								// Server units are matched by id against each local unit's
								// original field; obstacles below are matched by type and both
								// coordinates.
								if (diu.id == combatUnit.original)
								{
									if ((diu.x != combatUnit.x) || (diu.y != combatUnit.y))
										return true; // 유닛 위치가 변경됨.
									found = true;
									break;
								}
							}
							if (!found)
								return true; // diu는 유닛 변경으로 사라짐.
						}

						// 장애물 위치가 변했는지 확인
						foreach (var diu in fieldFromServer.obstacles)
						{
							bool found = false;
							foreach (var obstacleInstance in localObstacles) {
								if (diu.id == obstacleInstance.obstacle_type && diu.x == obstacleInstance.x && diu.y == obstacleInstance.y) {
									found = true;
									break;
								}
							}
							if (!found)
								return true; // diu는 사라짐.
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Works out the retry price. Boss fights cost cash after a win and coin after a loss, each
		/// looked up with a flag for whether the meta difficulty equals the simulator's combat
		/// difficulty. Other fights leave NONE and 0. Returns true on every path, and an exception
		/// in the lookup leaves NONE and 0 after logging.
		/// </summary>
		private bool GetRetryCost(out CostValue costValue, out int cost)
		{
			string status = Mode.CurrentCombat.jvalue_.status;
			costValue = CostValue.NONE;
			cost = 0;
			bool isBoss = Mode.CurrentCombat.Type.isBoss;
			if (isBoss)
			{
				try	{
					string difficulty = Mode.meta.combatTypes[Mode.CurrentCombat.Type.id].difficulty;
					string hardDifficulty = CombatSimulator.Instance.combat.difficulty;
					bool isHardCondition = (difficulty == hardDifficulty);

					bool isWin = (status == "win");
					if (isWin)
					{
						int retryCash = Util_ServerValue.GetCashBossWinReplay(isHardCondition);
						costValue = CostValue.Cash;
						cost = retryCash;
					}
					else
					{
						int retryCoin = Util_ServerValue.GetCoinBossLoseReplay(isHardCondition);
						costValue = CostValue.Coin;
						cost = retryCoin;
					}
				}
				catch ( System.Exception ex )
				{
					if ( DebugHelper.enableLog )
					{ UnityEngine.Debug.LogWarning(ex); }
				}
				return true;
			}
			else
			{
				return true; // bossWin 또는 bossLose가 아니므로 free.
			}
		}

		/// <summary>
		/// Shows the retry button, disabled for now, only outside replay, ladder and corps modes
		/// and in one of three cases: a boss fight (with its price panel), a loss or retreat, or a
		/// win on a combat already won. Total war, group types that BossHelper.IsPicnekoBoss
		/// accepts, and status categories boss or campaign keep it hidden.
		/// </summary>
		private void RefreshRetryButton(string status)
		{
			bool isTotalWar = false;
			bool isPicnekoBoss = false;

			if (Mode.CurrentCombat != null && Mode.CurrentCombat.Type != null)
			{
				isTotalWar = Mode.CurrentCombat.Type.isTotalWar;

				// 피쿠네코 보스는 재시도 버튼을 표시하지 않는다
				JsonCombatGroupType groupType = UT.CombatHelper.GetCombatGroupTypeById(Mode.CurrentCombat.Type.combat_group_type);
				if (groupType != null)
				{
					isPicnekoBoss = BossHelper.IsPicnekoBoss(groupType);
				}
			}

			bool bShow = false;
			bool findPaidRetry = false;
			CostValue costValue = CostValue.NONE;
			int retryCost = 0;
			if ( GetRetryCost(out costValue, out retryCost)
				&& false == ContentsConfig.combatReplayMode
				&& false == ContentsConfig.ladderCombatMode
				&& false == ContentsConfig.corpsCombatMode 
				)
			{
				bool isBoss = (Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isBoss);
				if (isBoss)
				{
					// Scale is read before the sprite changes, so the new cost icon is fitted to
					// the same size.
					Vector3 iconScale = Sprite_RetryCost.transform.localScale;
					Sprite_RetryCost.spriteName = TooltipUtil.GetCostIcon(costValue);
					Util.ResizeFixedSizeSprite(Sprite_RetryCost, iconScale);
					Label_RetryCost.text = retryCost.ToString();
					bShow = true;
					findPaidRetry = true;
				}
				else if (status == "lose" || status == "retreat")
				{
					bShow = true;
				}
				else
				{
					JsonCombat jcType;
					// A win shows retry only if the player's record for this combat type has a
					// win_count above zero; no record hides it.
					if (Mode.abs_me.combats.TryGetValue(Mode.CurrentCombat.Type.id, out jcType))
					{
						if (jcType.win_count > 0)
							bShow = true;
					}
				}
			}

			if ( bShow && false == isTotalWar && false == isPicnekoBoss )
			{
				bool canShowRetry = true;

				if (Mode.CurrentCombat != null && Mode.CurrentCombat.Type != null)
				{
					// Even when all checks pass, a boss or campaign category on the status hides
					// retry and its price panel.
					if ("boss" == Mode.CurrentCombat.jvalue_.category || "campaign" == Mode.CurrentCombat.jvalue_.category) 
					{
						canShowRetry = false;
					}
				}
				
				if (canShowRetry)
				{
					NGUITools.SetActive(Retry_Button, true);
					NGUITools.SetActive(Panel_RetryCost, findPaidRetry);
					// Shown but disabled; CO_ShowScore enables it once the result sequence ends.
					UIHelper.EnableButton(Retry_Button, false);
				}
				else
				{
					NGUITools.SetActive(Retry_Button, false);
					NGUITools.SetActive(Panel_RetryCost, false);
				}
			}
			else
			{
				NGUITools.SetActive( Retry_Button, false );
			}
		}

		/// <summary>
		/// Defers the grid stretch to a coroutine that is started once, on the first LateUpdate.
		/// </summary>
		void LateUpdate()
		{
			if ( applyStretch )
			{
				StartCoroutine( ApplyStretch() );
				applyStretch = false;
			}
		}

		IEnumerator ApplyStretch()
		{
			// Waits one frame, then stretches the unit grid between the two pivot objects.
			yield return null;
			UIHelper.StretchGrid(unitDragPanelObject, Units_Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom );
		}

		/// <summary>
		/// Entry point for a new result: stores the status and options, rebuilds the dialog through
		/// ResetCombat(), and binds the total-revive handler to this status. param is stored after
		/// the score coroutine has started, which works because that coroutine reads it only in its
		/// defeat-help step, after many yields.
		/// </summary>
		public void ResetCombat(JsonCombatStatus _jcs, CorpsCombat _corpsCombat, bool stealFromFriend, string pvpMessage, string param)
		{
			mCombatStatus = _jcs;
			mCorpsCombat = _corpsCombat;
			mStealFromFriend = stealFromFriend;
			mMessagePVP = pvpMessage;
			ResetCombat();

			_BattleUnitReviveTotal script = ClickHandler<CombatResultDialogBase>.AttachScript<_BattleUnitReviveTotal>(TotalRevive_Button, this);
			script.combat_ = _jcs;

			mCombatResultParam = param;
		}

		/// <summary>
		/// Rebuilds the dialog from mCombatStatus. It copies force 0's units into mBattleUnits,
		/// sets the win or defeat panel, sound and frame, and computes the score and rewards. It
		/// then starts CO_ShowScore with Close disabled. It reads mCombatStatus.status directly, so
		/// a status must already be stored.
		/// </summary>
		public void ResetCombat()
		{
			// 내 유닛만 따로 골라냄.
			if(null == mBattleUnits)
			{
				// The list is reused across calls; clearing it keeps units from an earlier result
				// out.
				mBattleUnits = new List<JsonCombatUnit>(10);
			}
			else
			{
				mBattleUnits.Clear();
			}

			if(null != mCombatStatus && null != mCombatStatus.forces && 0 < mCombatStatus.forces.Length)
			{
				foreach (JsonCombatUnit unit in mCombatStatus.forces[0].units)
				{
					mBattleUnits.Add( unit );
				}
			}


			if ( "win" == mCombatStatus.status )
			{
				SFXTable.Play(SFX.CONGRATULATION_1);
				NGUITools.SetActive(DefeatPanel.gameObject, false);
				NGUITools.SetActive(VictoryPanel.gameObject, true);

				BackgroundSprite.spriteName = "frame_win";
				BackgroundSprite.MarkAsChanged();
			}
			else
			{
				SFXTable.Play(SFX.TOO_BAD_1);
				NGUITools.SetActive(DefeatPanel.gameObject, true);
				NGUITools.SetActive(VictoryPanel.gameObject, false);

				BackgroundSprite.spriteName = "frame_defeat";
				BackgroundSprite.MarkAsChanged();
			}

			if ( 0 < mBattleUnits.Count )
			{
				// The victory icon depends on nationality and is changed only when the player had
				// units.
				if ( "win" == mCombatStatus.status )
				{
					VictoryIcon.spriteName = (Mode.nationality == "us") ? "img_frame_battle" : "img_frame_battle_ger";
					VictoryIcon.MarkAsChanged();
				}
			}

			// For corps results, force 0's units and the summed stats come from mCorpsCombat
			// before scoring, so the score and rewards use the corps values.
			if (mCombatStatus.isCorpsCombat)
			{
				// 승리 패배 후 corps의 unit 갱신 & corps exp 갱신 후 mCombatStatus로 넘어오지 않기에
				// 강제로 여기서 units을 넣어준다.
				mCombatStatus.forces[0].units = mCorpsCombat.abs_me_force_combat_result.units;
				mCombatStatus.stat = CorpsHelper.SumStats(mCorpsCombat);
				SetScore( GameConfig.GetCombatScore( mCombatStatus, DefenseHelper.getTotalWarInProgress() ) );
			}
			else
			{
				SetScore( GameConfig.GetCombatScore( mCombatStatus, DefenseHelper.getTotalWarInProgress() ) );
                
			}


			// Rewards and the cumulative score are filled before the coroutine starts, because its
			// first counting pass reads cumulativeScore.
			UpdateRewards( mCombatStatus );
			UpdateCumulativeScore();

			// Panel_Scores is hidden here and reactivated as the first step of CO_ShowScore.
			NGUITools.SetActive( Panel_Scores, false );
			StartCoroutine( CO_ShowScore() );

			// close버튼 disable
			UIHelper.EnableButton( Close_Button, false );


		}

		/// <summary>
		/// Returns the app's UI state to Normal whenever this dialog is destroyed, whether by
		/// retry, close or anything else.
		/// </summary>
		void OnDestroy()
		{
			WarcloudApp.Main.Script.uiState.SetState( UIState.State.Normal );
		}

		/// <summary>
		/// Adds one revive column to Units_Grid per dead player unit and binds its cash and item
		/// revive handlers to that unit and the combat id. Each unit id also goes to the
		/// total-revive button. Units with hp above zero are skipped, and so are dead non-player
		/// units. The cash total sums each unit's cost, and the cash button twinkles when the
		/// player holds less than that total and any unit is dead.
		/// </summary>
		public void UpdateWoundedUnits()
		{
			int cash = 0;
			int itemRepairCount = 0;
			int itemCureCount = 0;

			UT.CombatViewHelper.GetReviveItemCount( out itemCureCount, out itemRepairCount );

			_BattleUnitReviveTotal script_totalrevive = TotalRevive_Button.GetComponent<_BattleUnitReviveTotal>();
			script_totalrevive.units_ = new List<int>();

			DeadCount = 0;

			foreach (JsonCombatUnit cu in mBattleUnits)
			{
				if(0 < cu.hp)
				{
				}
				else if(!cu.IsPlayerUnit) // 적 유닛들이면 무시한다.
				{
					continue;
				}
				else
				{
					// 부상자 유닛 갱신
					if(cu.hp <= 0) DeadCount++;
					
					JsonUnitType unit = Mode.meta.unitTypes[ cu.unit_type ];
					int cost = 0;
					if ( 0 < cu.hp )
						cost = 0;
					else
						cost = 0;
					
					cash += cost;
					_B_ReviveUnit_column script_column = AddReviveUnitColumn( Units_Grid.gameObject );
					script_column.InitWoundedUnit( cu );

					_BattleUnitReviveCash script_cash = ClickHandler<CombatResultDialogBase>.AttachScript<_BattleUnitReviveCash>(script_column.ReviveCashButton.mButton, this);
					script_cash.jcu_ = cu;
					script_cash.combatid_ = mCombatStatus.id;
					script_cash.reqcash_ = cost;

					_BattleUnitReviveItem script_item = ClickHandler<CombatResultDialogBase>.AttachScript<_BattleUnitReviveItem>(script_column.ReviveItemButton.mButton, this);
					script_item.jcu_ = cu;
					script_item.combatid_ = mCombatStatus.id;
					
					script_totalrevive.units_.Add( cu.id );
					// unit repair item
					if ( "infantry" == unit.category && itemCureCount <= 0 )
						NGUITools.SetActive(script_column.ReviveItemButton.mButton, false);
					else if ( "infantry" != unit.category && itemRepairCount <= 0 )
						NGUITools.SetActive(script_column.ReviveItemButton.mButton, false);
				}
			}

			// 전체 유닛 revive UI갱신
			Units_Grid.Reposition();

			TotalCashLabel.text = string.Empty + cash;
			TotalCureLabel.text = string.Empty + itemCureCount;
			TotalRepairLabel.text = string.Empty + itemRepairCount;

			script_totalrevive.reqcash_ = cash;

			if(0 < DeadCount)
			{
				if(Mode.abs_me.force.cash < cash)
				{
					Util.Twinkle(ObjectType.Button, "cash");
				}
			}
		}

		/// <summary>
		/// Instantiates a unit column prefab under the grid, resets its scale to one and returns
		/// its column script.
		/// </summary>
		_B_ReviveUnit_column AddReviveUnitColumn(GameObject _grid)
		{
			GameObject containerUnitColumn = AddPrefab(_grid, UnitColumn_Prefab, "wounded_unit_column");
			containerUnitColumn.transform.localScale = Vector3.one;
			_B_ReviveUnit_column script = containerUnitColumn.GetComponent<_B_ReviveUnit_column>();
			return script;
		}

		/// <summary>
		/// Fills reward slot _idx. An empty image hides both the icon and the decoration and leaves
		/// only the label. Otherwise the sprite, taken from _atlas when one is given, is resized to
		/// 46 by 34. The decoration shows only on gold and exp icons while the exp-gold event is
		/// active.
		/// </summary>
		void RefreshReward(int _idx, string _image, string _label, UIAtlas _atlas)
		{
			Rewards[_idx].mLabel.text = _label;
			if (string.Empty == _image)
			{
				Rewards[_idx].mSprite.enabled = false;
				Rewards[_idx].mDeco.enabled = false;
			}
			else
			{
				Rewards[_idx].mSprite.enabled = true;

				if (null != _atlas)
				{
					Rewards[_idx].mSprite.atlas = _atlas;
				}

				Rewards[_idx].mSprite.spriteName = _image;
				Util.ResizeFixedSizeSprite(Rewards[_idx].mSprite, new Vector3(46, 34, 1));
				Rewards[_idx].mSprite.MarkAsChanged();

				if (Util_ServerValue.IsActiveExpGoldEvent())
				{
					if (_image == "img_icon_gold" || _image == "img_main_icon_exp")
					{
						Rewards[_idx].mDeco.enabled = true;
					}
					else
					{
						Rewards[_idx].mDeco.enabled = false;
					}
				}
				else
				{
					Rewards[_idx].mDeco.enabled = false;
				}
			}
		}

		/// <summary>
		/// Builds the ladder reward from the reward listed for the player's rank, using DefaultRank
		/// when the rank is empty. It scales that reward by a win or lose ratio from server config,
		/// passing 1.0 and 0.1 as the fallback values. An unknown rank yields an empty reward.
		/// </summary>
		JsonRewardType CreateLadderRewards(JsonCombatStatus jcs)
		{
			JsonRewardType reward = new JsonRewardType();
			string rank = Mode.abs_me.force.rank;
			if ( string.IsNullOrEmpty(rank) )
				rank = Util_ServerValue.Ladder.DefaultRank;
	        
			JsonRankInfo info;
			if (Mode.meta.rankInfo.TryGetValue(rank, out info))
			{
				float multiply = 0;
				if (jcs.status == "win")
				{
					multiply = Util_ServerValue.GetConfigFloat("ladder_win_reward_ratio", 1.0f);
				}
				else
				{
					multiply = Util_ServerValue.GetConfigFloat("ladder_lose_reward_ratio", 0.1f);
				}
		        
				reward.AddReward(info.reward);
				reward.Multiply(multiply);
			}
	        
			return reward;
		}

		/// <summary>
		/// Builds the reward to show for this status and passes it to DisplayReward, together with
		/// jcs.reward and the status rank. Ladder fights use CreateLadderRewards. Wins use the
		/// combat type's reward plus invasion extras, or the adjusted reward for ordinary combats.
		/// Other results return part of the fuel and supply cost of the surviving units.
		/// </summary>
		public void UpdateRewards(JsonCombatStatus jcs)
		{
			string jcs_status = jcs.status;

			JsonRewardType reward = null;

			if (jcs.isLadder)
			{
				reward = CreateLadderRewards(jcs);
			}
			else if ("win" == jcs_status)
			{
				RewardLabel.text = LangConf.GetText("text_reward");

				JsonCombatType type = Mode.CurrentCombat.Type;
				// A copy of the combat type's own reward, so the AddReward calls below for invasions
				// leave the type's reward as it is.
				reward = new JsonRewardType();
				reward.AddReward(type.reward);
	        
				if (type.isInvasion)
				{
					JsonInvasion invasion;
					if (Mode.abs_me.invasions.TryGetValue(type.id, out invasion))
					{
						// Invading a neighbour without stealing gets DefenseReward, and every
						// other case gets DefenseAllReward. Both then get a system bonus built
						// from force level, the neighbour flag and the defense level.
						if (jcs.is_neighbor && !mStealFromFriend)
						{
							reward.AddReward(invasion.DefenseReward);
						}
						else
						{
							reward.AddReward(invasion.DefenseAllReward);
						}
	                    
						int ge_level = Mode.abs_me.force.level;
						int invasion_level = invasion.level;
	                    
						Util_ServerValue.PVP.DefenseLevel def_level = Util_ServerValue.PVP.GetDefenseLevel(jcs, invasion_level);
	                    
						JsonRewardType sysbonus = JsonInvasion.GetSystemBonus(ge_level, jcs.is_neighbor, def_level);

						reward.AddReward(sysbonus);
					}
				}
				else if(!type.isInvasion && !type.isDefense)
				{
					// For ordinary combats the copied reward is replaced by the server-adjusted
					// one when a record of this combat exists; without a record the plain copy
					// stays.
					JsonCombat abscts0 = UT.CombatHelper.GetCombatByType(type.id);
					if(null != abscts0)
					{
						reward = Util_ServerValue.GetAdjustCombatReward( type.reward, abscts0 );
					}
				}
	        
			}
			else
			{
				reward = new JsonRewardType();

				if (jcs != null && jcs.forces != null && jcs.forces.Length > 0)
				{
					// Each surviving player unit returns its combat cost in fuel and supply, and
					// each dead player unit adds 1 exp; enemy units are skipped.
					foreach (JsonCombatUnit unit in jcs.forces[0].units)
					{
						if(!unit.IsPlayerUnit)
						{
							continue;
						}

						if (0 < unit.hp)
						{
							JsonUnitType jut = Mode.meta.unitTypes[unit.unit_type];
							reward.fuel += jut.combat_cost.fuel;
							reward.supply += jut.combat_cost.supply;
						} 
						else
						{
							reward.exp += 1;
						}
					}
				}

				{
					// Fuel and supply are scaled by combat_lose_reward_ratio and floored; e.g.
					// survivors costing 30 and 25 fuel with a ratio of 0.5 give floor(27.5) = 27.
					float ratio = float.Parse(Mode.meta.GetConfig("combat_lose_reward_ratio"));
					reward.fuel = Mathf.FloorToInt(ratio * reward.fuel);
					reward.supply = Mathf.FloorToInt(ratio * reward.supply);
	                
					RewardLabel.text = LangConf.GetText("text_return");
				}

			}

			// The fame bonus is added before the server reward is merged in, so it appears in the
			// fame slot.
			ApplyPVPFameBonus(reward);

			{
				// The built reward is merged with the server's reward on the status, and the
				// status rank drives the campaign scaling in DisplayReward.
				JsonRewardType jrt = JsonRewardType.AddCombatReward(reward, jcs.reward);
				DisplayReward(jrt, jcs.stat.rank);
			}
		}

		/// <summary>
		/// Adds the PVP result fame bonus for invasion or defense combats, chosen by combat type
		/// and win or loss; a bonus of zero or below is ignored.
		/// </summary>
		private void ApplyPVPFameBonus(JsonRewardType reward)
		{
			bool isPVPInvasion = Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isInvasion;
			bool isPVPDefense = Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isDefense;
			if (isPVPDefense || isPVPInvasion)
			{
				bool win = "win" == mCombatStatus.status;
				int bonus = Util_ServerValue.PVP.GetResultFameBonus(isPVPInvasion, win);
				if (bonus > 0)
				{
					reward.fame += bonus;
				}
			}
		}

		/// <summary>
		/// Fills the reward slots in a fixed order: cash, coin, exp, landmark bonus exp, fuel,
		/// supply, fame. Zero amounts are skipped, and the remaining slots up to six are then
		/// cleared. Campaign combats scale cash, coin, fuel and supply by the rank rate and floor
		/// them. For example, rate 1.2 on 50 cash shows 60, while rate 0.5 on 1 cash floors to 0
		/// and that slot is skipped.
		/// </summary>
		private void DisplayReward(JsonRewardType reward, string rank)
		{
			int rewardCount = 0;

			if (reward != null)
			{
				bool isCampaign = Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isCampaign;
				
				if (isCampaign)
				{
					float adjustRankRate = Util_ServerValue.GetAdjustRankRate(rank);
					
					if (0 < Mathf.FloorToInt(adjustRankRate * reward.cash))
						RefreshReward(rewardCount++, "img_icon_money", string.Empty + Mathf.FloorToInt(adjustRankRate * reward.cash), null);
					if (0 < Mathf.FloorToInt(adjustRankRate * reward.coin))
						RefreshReward(rewardCount++, "img_icon_gold", string.Empty + Mathf.FloorToInt(adjustRankRate * reward.coin), null);
				}
				else
				{
					if (0 < reward.cash)
						RefreshReward(rewardCount++, "img_icon_money", string.Empty + reward.cash, null);
					if (0 < reward.coin)
						RefreshReward(rewardCount++, "img_icon_gold", string.Empty + reward.coin, null);
				}
				
				if (0 < reward.exp)
					RefreshReward(rewardCount++, "img_main_icon_exp", string.Empty + reward.exp, null);

				// add landmark combat reward.exp bonus
				if (isCampaign)
				{
					// The landmark bonus is based on the combat type's own exp, adjusted by the
					// player's record when one exists, and appears as an extra exp slot with a
					// plus sign.
					JsonRewardType combatReward = Mode.CurrentCombat.Type.reward;
					if (combatReward != null)
					{
						JsonCombat abscts0;
						if (Mode.abs_me.combats.TryGetValue(Mode.CurrentCombat.Type.id, out abscts0))
						{
							combatReward = Util_ServerValue.GetAdjustCombatReward(combatReward, abscts0);
						}

						float landmarkBonusExp = Util_ServerValue.GetLandmarkCombatBonusExp(combatReward.exp);
						if ( landmarkBonusExp > 0.0f)
						{
							RefreshReward(rewardCount++, "img_main_icon_exp", "+"+landmarkBonusExp, null);
						}
					}
				}
				
				if (isCampaign)
				{
					float adjustRankRate = Util_ServerValue.GetAdjustRankRate(rank);
					if (0 < Mathf.FloorToInt(adjustRankRate * reward.fuel))
						RefreshReward(rewardCount++, "img_icon_fuel", string.Empty + Mathf.FloorToInt(adjustRankRate * reward.fuel), null);
					if (0 < Mathf.FloorToInt(adjustRankRate * reward.supply))
						RefreshReward(rewardCount++, "img_icon_supply", string.Empty + Mathf.FloorToInt(adjustRankRate * reward.supply), null);
				}
				else
				{
					if (0 < reward.fuel)
						RefreshReward(rewardCount++, "img_icon_fuel", string.Empty + reward.fuel, null);
					if (0 < reward.supply)
						RefreshReward(rewardCount++, "img_icon_supply", string.Empty + reward.supply, null);
				}
				
				if (0 < reward.fame)
					RefreshReward(rewardCount++, "icon_fame", string.Empty + reward.fame, null);
			}
			else
			{
				if ( DebugHelper.enableLog )
				{ UnityEngine.Debug.LogWarning( "CombatResult - Reward is null" ); }
			}

			// Unused slots get an empty image and label, which hides their icon.
			if (rewardCount < 6)
			{
				for (int i=rewardCount; i<6; i++)
				{
					RefreshReward(i, string.Empty, string.Empty, null);
				}
			}
		}

		/// <summary>
		/// Adds a resource reward column under _grid that shows _sprite and _count, with the sprite
		/// fitted to its aspect ratio.
		/// </summary>
		private _B_Reward_column AddRewardResourceColumn(GameObject _grid, string _sprite, int _count)
		{
			GameObject containerResourceColumn = AddPrefab(_grid, RewardResourceColumn_Prefab, "reward_resource_column");
			containerResourceColumn.transform.localScale = Vector3.one;
			_B_Reward_column script = containerResourceColumn.GetComponent<_B_Reward_column>();
			script.mUISprite.spriteName = _sprite;
			script.mUISprite.MarkAsChanged();
			script.mUILabel.text = string.Empty + _count;
			
			ControlCenter.FitAspectRatio(script.mUISprite);
			return script;
		}

		/// <summary>
		/// Same as the resource column, but built from the weapon column prefab.
		/// </summary>
		private _B_Reward_column AddRewardWeaponColumn(GameObject _grid, string _sprite, int _count)
		{
			GameObject containerWeaponColumn = AddPrefab(_grid, RewardWeaponColumn_Prefab, "reward_weapon_column");
			containerWeaponColumn.transform.localScale = Vector3.one;
			_B_Reward_column script = containerWeaponColumn.GetComponent<_B_Reward_column>();
			script.mUISprite.spriteName = _sprite;
			script.mUISprite.MarkAsChanged();
			script.mUILabel.text = string.Empty + _count;
			
			ControlCenter.FitAspectRatio(script.mUISprite);
			return script;
		}

		/// <summary>
		/// Drops the first unit with the revived unit's id from mBattleUnits. The break right after
		/// Remove is needed, because continuing a foreach over a List that has just changed throws.
		/// </summary>
		public void RemoveUnit(JsonCombatUnit _revivedUnit)
		{
			foreach(JsonCombatUnit cu in mBattleUnits)
			{
				if ( cu.id == _revivedUnit.id )
				{
					mBattleUnits.Remove(cu);
					break;
				}
			}
		}

		/// <summary>
		/// Destroys the unit columns under Units_Grid: the child count is taken before the loop,
		/// and each pass takes the first child.
		/// </summary>
		public void ClearWoundedUnits()
		{
			int childrenCount = Units_Grid.transform.childCount;
			for ( int i = 0; i < childrenCount; ++i )
			{
				Transform child = Units_Grid.transform.GetChild(0);
				NGUITools.Destroy( child.gameObject );
			}
		}


		/// <summary>
		/// Resets every cumulative slot to zero. While a total war is in progress, it then fills
		/// the slots with the war's running totals. Slot 0 is combat, 1 survival, 2 turn, 3 and 4
		/// extra, 5 non-deploy, and 6 the remaining-resource bonus. Slot 7 is the sum of the five
		/// parts, and slot 8 is that sum plus the bonus.
		/// </summary>
		void UpdateCumulativeScore()
		{
			if (cumulativeScore == null)
				cumulativeScore = new CombatScore();

			for (int i = 0; i < cumulativeScore.scores.Length; ++i)
				cumulativeScore.scores[i] = 0;

			if (mCombatStatus != null && mCombatStatus.isTotalWar)
			{
				JsonTotalWar totalWar = DefenseHelper.getTotalWarInProgress();
				if (totalWar != null)
				{
					cumulativeScore.scores[0] = totalWar.score_combat;
					cumulativeScore.scores[1] = totalWar.score_survival;
					cumulativeScore.scores[2] = totalWar.score_turn;
					cumulativeScore.scores[3] = totalWar.score_extra;
					cumulativeScore.scores[4] = totalWar.score_extra;
					cumulativeScore.scores[5] = totalWar.score_non_deploy;
					cumulativeScore.scores[6] = GameConfig.GetTotalWarScoreBonusByRemainResources(totalWar);
					cumulativeScore.scores[7] = totalWar.score_combat + totalWar.score_survival + totalWar.score_turn + totalWar.score_extra + totalWar.score_non_deploy;
					cumulativeScore.scores[8] = totalWar.score_combat + totalWar.score_survival + totalWar.score_turn + totalWar.score_extra + totalWar.score_non_deploy + GameConfig.GetTotalWarScoreBonusByRemainResources(totalWar);
				}
			}
		}

		/// <summary>
		/// Stores the combat score and uses its rank string as the rank sprite name.
		/// </summary>
		public void SetScore( CombatScore j )
		{
			combatScore = j;
			Sprite_Rank.spriteName = j.rank;
		}

		/// <summary>
		/// Sets isFinalShot when any event has type final_shot; a null or empty array returns early
		/// and leaves the previous flag as it was.
		/// </summary>
		public void SetCombatEvent(JsonEvent[] events)
		{
			if (events == null || events.Length <= 0)
				return;

			isFinalShot = false;
			for (int i = 0; i < events.Length; ++i)
			{
				if (events[i].type == "final_shot")
					isFinalShot = true;
			}
		}

		/// <summary>
		/// Receives the item reward and the social ranking. Finds the player's index and rank in
		/// jr.rankings and shows the places gained as mPrevRanking minus the new rank. Fills the
		/// ranking columns with a window that starts one entry above the player. If the player is
		/// absent, the window starts at 0 and the new rank stays -1.
		/// </summary>
		public void SetCombatResult(JsonSocialRanking jr, JsonRewardType _completeReward)
		{
			completeReward = _completeReward;
            if (completeReward != null && completeReward.items != null)
                UnityEngine.Debug.Log(completeReward.items.Length.ToString());
			// 초기화.
			if ( null == jr )
			{
				if ( DebugHelper.enableLog )
				{ UnityEngine.Debug.LogWarning( "SetCombatResult - JsonSocialRanking is null" ); }
				jr = new JsonSocialRanking();
			}

			// 데이터가 없으면 표출하지 않는다.
			if ( null == jr.rankings || 0 == jr.rankings.Length )
				return;


			int maxIndex = 0;
			int listIndex = 0;
			int afterRanking = -1;

			foreach ( JsonSocialRankingItem item in jr.rankings )
			{
				if ( UIHelper.IsMyUserID( item.user_id ) )
				{
					maxIndex = listIndex;
					afterRanking = item.rank;
					break;
				}
				listIndex++;
			}

			// 위에로 갈수록 작아짐. 숫자는 커짐.
			int rankingUp = mPrevRanking - afterRanking;
			
			// Example: ranked 12 before and 8 now shows 4 places up.
			Label_RankDesc.text = string.Format(LangConf.GetText("text_combat_result_ranking_up"), rankingUp);

			// The window start is clamped between 0 and three from the end: the player at index 5
			// of 10 starts it at 4, index 0 starts it at 0, and index 9 starts it at 7.
			maxIndex = Mathf.Max( 0, Mathf.Min( maxIndex -1, jr.rankings.Length-3 ) );
			for ( int i = 0; i < rankingColumns.Length; i++ )
			{
				// Columns past the end of the list keep their blanked text.
				if ( (maxIndex + i) >= jr.rankings.Length )
					continue;

				JsonSocialRankingItem item = jr.rankings[maxIndex + i];

				combat_result_ranking_column col = rankingColumns[ i ];

				UIHelper.SetFace( item.user_id, col.FaceTexture );

				// The player's own column is tinted yellow.
				if ( UIHelper.IsMyUserID( item.user_id ) )
					col.Sprite_BG.color = Color.yellow;

				col.Label_Ranking.text = item.rank.ToString();
			}
		}

		/// <summary>
		/// Background click: asks the score coroutine to finish the current count and to shorten
		/// its remaining waits.
		/// </summary>
		void OnClickBG()
		{
			this.skipScorePhase = true;
		}

		/// <summary>
		/// Plays the result sequence. It counts up each score slot, slides in the total and stamps
		/// the rank, then waits for the server reply. Next come any item reward or mystery box and
		/// the final-shot guide. It then enables Close and Retry and shows the PVP score or the
		/// share button; after a loss it also shows a help panel. Each popup step yields one frame
		/// and then waits while its tagged dialog is active.
		/// </summary>
		IEnumerator CO_ShowScore()
		{

			UIHelper.SetActive( Panel_Scores, true );   
			UIHelper.SetActive( Panel_TotalScore, false );
			UIHelper.SetActive( Panel_TotalScoreRight, false );
			UIHelper.SetActive( Panel_Rank, false );
			UIHelper.SetActive( Panel_SocialRanking, false );
			UIHelper.SetActive( Panel_PVPScore, false );

			// The social ranking panel is parked one screen height above its place, and its
			// original position is saved.
			orgSocialRankingPanelPos = Panel_SocialRanking.transform.localPosition; 
			Vector3 awayPos = orgSocialRankingPanelPos;
			awayPos.y += Screen.height;
			Panel_SocialRanking.transform.localPosition = awayPos;

			bool isTotalWar = false;
			bool isSecretWeapon = (mCombatStatus != null && mCombatStatus.isSecretWeapon);

			if (null != Panel_TotalwarScore && mCombatStatus != null && mCombatStatus.isTotalWar)
			{
				isTotalWar = true;

				UIHelper.SetActive (Panel_TotalwarScore, true);
				UIHelper.SetActive (Panel_ExtraScore, false);
			}
			else
			{
				UIHelper.SetActive (Panel_TotalwarScore, false);
			}

			// Total war uses the right-aligned total panel.
			GameObject totalScorePanel = !isTotalWar ? Panel_TotalScore : Panel_TotalScoreRight;

			// In the battle editor, every timed step runs at a tenth of its length.
			float timeMulti = DebugConfig.isBattleEditor ? .1f : 1f;
            //score
			for ( int i = 0; i < 9; i++ )
			{
				if ( i >= scoreColumns.Length )
					break;

				CombatScoreColumn col = scoreColumns[ i ];
				col.score.text = string.Empty;
			}

			// One frame passes with all score texts blank before counting starts.
			yield return null;

			for ( int i = 0; i < 9; i++ )
			{
				if ( i >= scoreColumns.Length )
					break;

				// Outside total war, slots 0 to 3 are counted and then slot 7; in total war, slots
				// 0 to 2 and 4 to 6, then slot 8.
				if (!isTotalWar)
				{
					if(i == 5 || i== 6 || i == 4)
						continue;
				}
				else
				{
					if (i == 3)
						continue;
				}


				CombatScoreColumn col = scoreColumns[ i ];

				int score = combatScore.scores[i] + cumulativeScore.scores[i];

				// Slot 6 shows only the cumulative bonus; other slots add this combat's score to
				// the running total, which is zero outside total war.
				if (i == 6)
					score = cumulativeScore.scores[i];
                
				if (i == 7)
				{
					if(isTotalWar == false)
						score = combatScore.scores[7];
					else
						continue;
				}

				if (i == 8)
				{
					// Total-war grand total: this combat's total plus the running total plus the
					// bonus; e.g. 300 + 1200 + 150 = 1650.
					if(isTotalWar)
						score = combatScore.scores[7] + cumulativeScore.scores[7] + cumulativeScore.scores[6];
				}
                  

				// The total slides in from 1300 units to the left with a bounce, stamps and ends
				// the loop, so only one total is ever shown.
				if ( i == 7 || i == 8 )
				{
					const float totalScoreSlideDelay = 0.7f;
					float totalScoreSlideDelta = totalScoreSlideDelay * timeMulti;
                    
					Vector3 orgPos = totalScorePanel.transform.localPosition;
					totalScorePanel.transform.localPosition = new Vector3(orgPos.x - 1300, orgPos.y, orgPos.z);
					TweenPosition tp = TweenPosition.Begin(totalScorePanel, totalScoreSlideDelta, orgPos);
					tp.method = UITweener.Method.BounceOut;

					// A pending skip skips the slide wait, and the flag stays set for the waits
					// that follow.
					if ( false == skipScorePhase )
						yield return new WaitForSeconds( totalScoreSlideDelta );
					
					SFXTable.Play( SFX.STAMP );
					UIHelper.SetActive( totalScorePanel, true );
					col.score.text = score.ToString();
					break;
				}

				float curTime = 0;
				float soundDelay = 0.01f;


				float ratio = 0;
				// Counting takes one second for scores of 10 or more and 0.3 s otherwise; e.g. 250
				// over one second shows 125 after half a second. The typing sound repeats every
				// 0.2 s.
				float scoreTime = ( score >= 10 ? 1f : 0.3f ) * timeMulti;
				
				do
				{

					soundDelay -= Time.deltaTime;
					if ( soundDelay <= 0 )
					{
						SFXTable.Play( SFX.TYPING4 );
						soundDelay = 0.2f;
					}
					curTime += Time.deltaTime;
					ratio = Mathf.Clamp( curTime / scoreTime, 0, 1 );

					// A skip ends only this slot's count and clears the flag, so each column needs
					// its own click.
					if ( skipScorePhase )
					{
						ratio = 1;
						skipScorePhase = false;
					}
					
					int curScore = (int)( ratio * score );
					col.score.text = curScore.ToString();
					yield return null;
				} while ( ratio < 1 );
			}

			// A skip still pending after the loop cuts the remaining timed waits to a tenth.
			if ( skipScorePhase )
				timeMulti = .1f;
			yield return new WaitForSeconds( 1f * timeMulti );


			//ranking
			if (!isTotalWar)
			{
				// Outside total war, the rank panel flies in from (300, 400) at triple scale and
				// lands with a stamp.
				const float rankFlyingDelay = .5f;
				float rankFlyingDelta = rankFlyingDelay * timeMulti;
				// S~D rank panel.
				UIHelper.SetActive( Panel_Rank, true );
				Panel_Rank.transform.localScale = Vector3.one * 3;
				TweenScale ts = TweenScale.Begin( Panel_Rank, rankFlyingDelta, Vector3.one );
				ts.method = UITweener.Method.BounceIn;
				Vector3 orgRankPos = Panel_Rank.transform.localPosition;
				Panel_Rank.transform.localPosition = new Vector3( 300, 400, 1 );
				TweenPosition tpRank = TweenPosition.Begin( Panel_Rank, rankFlyingDelta, orgRankPos );
				tpRank.method = UITweener.Method.EaseInOut;
				
				yield return new WaitForSeconds( rankFlyingDelta );
				SFXTable.Play( SFX.STAMP );
			}

			// 서버 응답을 기다린다.
			while(UT.CombatNetworkHelper.isWaitingsCompleteCombat)
			{
				yield return null;
			}

			// Only the first item decides the popup. A mystery box opens its own dialog, and an
			// unknown id is only logged. Otherwise the common reward dialog shows the whole
			// reward.
			if ( completeReward != null && completeReward.items != null && 0 < completeReward.items.Length )
			{
				bool bOpened = false;

				string itemID = completeReward.items[0].id;
				JsonGameItemType jsonGameItemType;
				if( Mode.meta.gameItemTypes.TryGetValue( itemID , out jsonGameItemType ) )
				{
					if ( "mystery-box" == jsonGameItemType.category )
					{
						bOpened = true;
						Helper.View.PopupMysteryBoxDialog( itemID, true, MysteryBoxDialog.RepeatMode.None );
						yield return null;
						while ( ObjectTag.IsActive( ObjectType.Dialog, "mystery_box" ) )
							yield return null;

					}
				}
				else
				{
					UnityEngine.Debug.LogWarning("cannot find such item " + itemID);
				}

				// Total-war and other combats use different titles, and only the non-total-war
				// dialog checks for a mix when confirmed.
				if ( false == bOpened )
				{
					if (isTotalWar)
					{
						Helper.View.Modal.ShowCommonItemRewardDialog( LangConf.GetText("TotalWar_Reward"), LangConf.GetText("TotalWar_RewardDesc"), completeReward, null );

					}
					else
					{
						Helper.View.Modal.ShowCommonItemRewardDialog( LangConf.GetText("CombatReward"), LangConf.GetText("GetRewarded"), completeReward
		                                                             ,new CommonRewardDialog.OKDelegate( () =>
						{
							// 아이템으로 mix가 발생했다면 다이얼로그가 보여진다.
							Util.CheckRewardCanMix( completeReward );
						}));
					}

					yield return null;
					while ( ObjectTag.IsActive( ObjectType.Dialog, "commonItemReward" ) )
						yield return null;
				}
			}


			//guide final shot
			if ( isFinalShot ) {
				string guideText = LangConf.GetText("text_guide_secretweapon_final_shot");
				Util.AddGuidePanel(guideText, "main_button_secret");
				yield return null;
				while ( ObjectTag.IsActive( ObjectType.Dialog, "guide" ) )
				{
					yield return null;
				}
			}

			// close버튼
			{
				// Close is enabled only now, after every popup above has closed.
				UIHelper.EnableButton(Close_Button, true);
			}
			//retry버튼
			if(Retry_Button.active)
			{
				// Retry is enabled only if RefreshRetryButton left it active.
				UIHelper.EnableButton(Retry_Button, true);
			}
			
			//pvp일 경우 pvp점수.
			bool isPVPInvasion = Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isInvasion;
			bool isPVPDefense = Mode.CurrentCombat != null && Mode.CurrentCombat.Type.isDefense;
			if ( isPVPInvasion || isPVPDefense )
			{
				// Gains are shown with a plus sign, and losses keep their own minus sign.
				int pvpScoreUp = Util_ServerValue.PVP.GetPvpScore(Mode.CurrentCombat.jvalue_);
				UIHelper.SetActive( Panel_PVPScore, true );
				Label_PVPScoreTotal.text = Mode.abs_me.force.pvp_score.ToString();
				Label_PVPScoreUp.text = (pvpScoreUp < 0) ? pvpScoreUp.ToString() : "+" + pvpScoreUp.ToString();
			} 
			else if (Mode.CurrentCombat != null && mCombatStatus.status == "win")
			{
				// The share button appears after a win in total war, or after a win in a named
				// campaign combat that is neither ladder nor replay.
				if (isTotalWar)
				{
					UIHelper.SetActive(FacebookBtn.gameObject, true);
				}
				else if (Mode.CurrentCombat.Type.isCampaign && !Mode.CurrentCombat.Type.isLadder && !Mode.CurrentCombat.Type.isReplay && !string.IsNullOrEmpty(Mode.CurrentCombat.Type.name))
				{
					UIHelper.SetActive(FacebookBtn.gameObject, true);
				}
			}

			//help
			if (ContentsConfig.combatReplayMode || ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode)
			{
			}
			else
			{
				bool isLose = ( mCombatStatus.status == "lose" );
				if ( isLose )
				{
					if (isTotalWar || !isPVPInvasion) // pvp invasion 에서는 helper 비활성이다.
					{
						// An index from 0 to 2 picks one of three generic defeat help texts;
						// Random.Range with int bounds excludes the upper bound.
						int index = UnityEngine.Random.Range( 0, 3 );
						_help_panel helper = null;

						{
							// 이전의 helper가 종료될때까지 대기
							ObjectTag helperTag01 = ObjectTag.Find( ObjectType.Dialog, "help" );
							while ( null != helperTag01 )
							{
								yield return null;
								helperTag01 = ObjectTag.Find( ObjectType.Dialog, "help" );
							}
							
							if (isSecretWeapon)
							{
								// secretweapon
								helper = Util.AddHelpPanel( string.Empty, "text_guide_secretweapon_lose", null );
							}
							else if (isTotalWar)
							{
								if ("lackofresource" == mCombatResultParam)
								{
									helper = Util.AddHelpPanel( string.Empty, "text_guide_all_out_war_lose_lack_of_resource", null );
								}
								else
								{
									helper = Util.AddHelpPanel( string.Empty, "text_guide_totalwar_lose", null );
								}
							}
							else
							{							
								string helpDescKey = string.Format ("help_combat_lose{0}_desc", index);
								helper = Util.AddHelpPanel( string.Empty, helpDescKey, null );
							}
							
							if (null != helper)
							{
								helper.NPC.SetEmotion( NPCAdjutant.Emotion.Sad, NPCAdjutant.InfinityEmotionTime );
							}
							// 열리길 기다림
							yield return null;
		
							// help가 종료될때까지 대기
							while ( ObjectTag.IsActive( ObjectType.Dialog, "help" ) )
							{
								yield return null;
							}							

							// 패배 했고 Shop으로 연결이 되는 헬프창이 나타나는 경우..
							// combat shop을 띄우고 그 위로 헬프창이 나타나는 형태임.
							// 헬프창이 종료된 시점에 combat shop refresh해야 함으로 아래 코드 사용
							if (ContentsValue.popupShopDialogCategory >= 0)
							{
								StartCoroutine( CO_CloseCombat() );
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Retry click. It is refused while the complete-combat reply is pending, or when a priced
		/// retry cannot be paid. BossHelper's cost check must then pass. Boss retries go through
		/// the server, with a confirmation first when they cost cash; other retries reload
		/// directly.
		/// </summary>
		void OnRetryCombat()
		{
			if(UT.CombatNetworkHelper.isWaitingsCompleteCombat)
			{
				UnityEngine.Debug.LogError( "client is still waiting for response" );
				return;
			}

			Util.PushActionHistory( "RetryCombat" );
			if ( DebugHelper.enableLog )
			{ Debug.Log( "OnRetryCombat" ); }

			// 돈을 내야 하는 경우는 돈 내고 플레이 한다.
			CostValue costValue = CostValue.NONE;
			int retryCost = 0;
			if ( GetRetryCost(out costValue, out retryCost) )
			{
				if (costValue != CostValue.NONE && !TooltipUtil.HasEnoughCost(costValue, retryCost))
				{
					Helper.View.Modal.ShowSimpleConfirm( "text_combat_not_enough_retry_cost", null );
					return;
				}

				if ( null != Mode.CurrentCombat && Mode.CurrentCombat.Type.canRetry )
				{
					if(!BossHelper.CheckCombatCost(Mode.CurrentCombat.Type))
					{
						return;
					}

					bool isBoss = Mode.CurrentCombat.Type.isBoss;
					if ( isBoss )
					{
						{
							if ( costValue == CostValue.Cash && retryCost > 0 )
							{
								string desc = string.Format( LangConf.GetText("text_request_retry_combat"), retryCost );
								Helper.View.Modal.ShowSimpleAsk( desc, string.Empty, string.Empty,
							                           new Helper.View.SimpleAskDialog.Delegate( () => {
									RequestRetryCombat();
								} ) );
							}
							else
							{
								RequestRetryCombat();
							}
						}
					}
					else
					{
						// Started through Util because CO_RetryCombat destroys this dialog, and
						// Unity stops coroutines run by a component whose object is destroyed.
						Util.StartCoroutine( CO_RetryCombat() );
					}
				}
			}
		}

		/// <summary>
		/// Asks the server for a paid retry and reloads the battle only on success; the failure
		/// handler does nothing.
		/// </summary>
		void RequestRetryCombat()
		{
			Helper.Net.RequestRetryCombat(Mode.CurrentCombat.Type.id,
			                              new Helper.Net.SimpleHandler( () => {
				Util.StartCoroutine( CO_RetryCombat() );							
			}),
			                              new Helper.Net.SimpleHandler( () => {
			}));
		}

		/// <summary>
		/// Tears down this fight and loads the same combat type again. The type is read before
		/// CloseThis, and the loading runs through Util because this dialog is on its way out.
		/// </summary>
		IEnumerator CO_RetryCombat()
		{
			ContentsValue.retryCombatCount++;

			JsonCombatType combatType = null;
			if ( null != Mode.CurrentCombat )
			{
				combatType = Mode.CurrentCombat.Type;
			}

			WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
			wbf.Clear_FightList();

			CloseThis();

			WarcloudApp.Main.Script.PrepareReloadBattlefield();

			// combatIssue 생성
			UT.CombatIssue combatIssue = new UT.CombatIssue();
			combatIssue.Reset( combatType );
			if ( null != combatType && ! combatType.isInvasion && null != Mode.CurrentCombat && null != Mode.CurrentCombat.jvalue_ )
			{
				// When the played difficulty differs from the type's own, the retry is set to
				// expert; invasions keep their difficulty.
				if ( Mode.CurrentCombat.jvalue_.difficulty != combatType.difficulty )
				{
					combatIssue.adjustDifficulty = "expert";
				}
			}

			Util.PushActionHistory( "CO_RetryCombat_LoadBattlefield" );
			Util.StartCoroutine( WarcloudApp.Main.Script.CO_LoadBattlefield( combatIssue ) );

			yield return null;
		}
		
		/// <summary>
		/// Returns to base: resets the retry counter and shows the loading scene, waits 0.3 s and
		/// clears the fight list. It then waits 0.2 s, reloads the base and destroys this dialog.
		/// The two try blocks each catch and log their own exceptions, so the sequence carries on.
		/// </summary>
		public IEnumerator CO_CloseCombat()
		{
			Util.PushActionHistory( "CO_CloseCombat" );

			try
			{
				ContentsValue.retryCombatCount = 0;
				WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp();
			}
			catch ( System.Exception ex )
			{
				if ( DebugHelper.enableLog )
				{ Debug.LogWarning(ex); }
			}

			yield return new WaitForSeconds( .3f );

			try
			{
				WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
				if (null != wbf)
				{
					wbf.Clear_FightList();
				}
			}
			catch ( System.Exception ex )
			{
				if ( DebugHelper.enableLog )
				{ Debug.LogWarning(ex); }
			}

			// wait for a seconds to destroy units in battlefield
			yield return new WaitForSeconds( .2f );

			Helper.View.ReloadBasecamp( true, false );
			CloseThis();
		}
		
		void CloseThis()
		{
			// Unity's Destroy takes effect at the end of the frame, so code after a CloseThis call
			// still runs.
			if(null != gameObject)
			{
				Destroy( gameObject );
			}
		}

		/// <summary>
		/// Share click: logs in first if needed and posts from the login callback; a login error
		/// posts nothing.
		/// </summary>
		void OnFacebook()
		{
			if (!FB.IsLoggedIn)
			{
				ExternalAPIModule.FacebookLogin(FBCallback);
			}
			else
			{
				PostOnFacebook();
			}
		}
		private void FBCallback(FBResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
			}
			else
			{
				PostOnFacebook();
			}
		}
		/// <summary>
		/// Disables the share button first so only one post is made, then posts a total-war score
		/// or a combat win to the player's wall. The total-war score is the same sum that
		/// CO_ShowScore shows in slot 8.
		/// </summary>
		void PostOnFacebook()
		{
			FacebookBtn.isEnabled = false;

			if (!FB.IsLoggedIn)
				return;
				
			bool isTotalWar = false;
			if (mCombatStatus != null && mCombatStatus.isTotalWar)
			{
				isTotalWar = true;
			}

			if (isTotalWar)
			{
				JsonCombatGroupType jcgType = UT.CombatHelper.GetCombatGroupTypeById(Mode.CurrentCombat.Type.combat_group_type);
				int totalScore = (combatScore.scores[7] + cumulativeScore.scores[7] + cumulativeScore.scores[6]);


				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("name", Mode.abs_me.force.nickname);
				requestParams.Add("combat", jcgType.name);
				requestParams.Add("score", totalScore.ToString());

				StartCoroutine (FBHelper.CO_PostOnMyWall ("completetotalwar", requestParams));
			}
			else
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("name", Mode.abs_me.force.nickname);
				requestParams.Add("combat", Mode.CurrentCombat.Type.name);

				StartCoroutine (FBHelper.CO_PostOnMyWall ("wincombat", requestParams));
			}
		}


	}
}
