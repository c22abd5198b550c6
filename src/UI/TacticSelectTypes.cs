/*
 * Fills a battle dialog column for a tactic the player may use. It shows the tactic's sprite, name
 * and cooldown, and decides whether the button can be pressed from the player's supply or energy,
 * any required build items, the tactic's remaining cooldown and whether a tactic was already used
 * this turn. It also drives a fill gauge on the button that shows cooldown progress.
 */
using UnityEngine;

namespace UI
{
    class TacticSelectTypes
    {
        public static void ResetTactic(_dialog_column _col, JsonTacticType _jtt, bool isRefresh)
        {
            _col.ownerData = _jtt;
            _col.Sync();
            if (!isRefresh)
            {
                ProductHelper.ResetButton(_col);
            }
            UIHelper.SetActive(_col.Product.Button, true);
            UIHelper.SetActive(_col.NeighborImage.spriteObject, false);

            _col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
            _col.ProductImage.SetSprite(_jtt.sprite);
            _col.Product.Label.label_.text = _jtt.name;

            _col.Cash.SetActive(false);

            if (_jtt.cooltime > 0)
            {
                _col.Have.CountTitleLabel.text = LangConf.GetText("text_tactic_cooltime_title");
                _col.Have.CountTitleLabel.transform.localScale = new Vector3(13f, 13f, 1);
                _col.Have.Count.label_.text = TooltipUtil.GetTacticCooltimeString(_jtt.cooltime);
                // Longer cooldown strings get a smaller label: a 9-character string is drawn at
                // scale 15, one of 8 or fewer characters at 17.
                if (_col.Have.Count.label_.text.Length > 8)
                {
                    _col.Have.Count.label_.transform.localScale = new Vector3(15f, 15f, 1);
                }
                else
                {
                    _col.Have.Count.label_.transform.localScale = new Vector3(17f, 17f, 1);
                }
                _col.Have.SetActive(true);
            }
            else
            {
                _col.Have.SetActive(false);
            }
            bool isButtonEnable = true;
            Util.ReqStruct requirements = null;
            if (requirements != null)
            { // there are requirements : level, money, items
                isButtonEnable = false;
            }
            if (requirements != null)
            {
                if (requirements.reqname_.IndexOf("level") >= 0 || requirements.reqname_.IndexOf("item") >= 0)
                { // or only requirements
                    _col.Lock.SetActiveEx(true, _col.Lock.NeedLevel);

                    _col.Lock.NeedLevel.SetActive(true);
                    Util.SetReqLevelText(_col.Lock.NeedLevel.label_, requirements);
                    isButtonEnable = false;
                }
            }

			// The config flag chooses which resource pays for tactics; the supply cost depends on
			// the force level, and the same flag later decides which cost is drawn on the button.
			if (ContentsConfig.tactic_require_supply)
			{
				int supply = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, _jtt);
				if (Mode.me.force.supply < supply)
				{
					isButtonEnable = false;
				}
			}
			else
			{
				if (Mode.me.force.energy.current < _jtt.energy)
				{
					isButtonEnable = false;
				}
			}

			bool totalwar_need_build_items = false;
			// A non-null required_cost that CheckReq rejects marks missing build items, which also
			// changes the button label below.
			if (_jtt.required_cost != null && Util.CheckReq(_jtt.required_cost) == false)
			{
				totalwar_need_build_items = true;
				isButtonEnable = false;
			}

			// Searches inactive children too, so a gauge added on an earlier call is reused
			// instead of adding a second one.
			tactic_button_gauge[] tbgs = _col.Normal.Button.GetComponentsInChildren<tactic_button_gauge>(true);
			tactic_button_gauge tbg = null;
			if (tbgs != null && tbgs.Length > 0)
			{
				tbg = tbgs[0];
			}
			if (tbg == null)
			{
				// The new gauge gets the prefab's own local scale and position copied onto it
				// after being added as a child.
				GameObject gb_gauge =  (GameObject) Resources.Load("Prefabs_UI/tactic_button_gauge");
				GameObject obj_gauge = NGUITools.AddChild(_col.Normal.Button, gb_gauge);				
				tbg = obj_gauge.GetComponent<tactic_button_gauge>();
				tbg.transform.localScale = gb_gauge.transform.localScale;
				tbg.transform.localPosition = gb_gauge.transform.localPosition;
			}

			WarcloudBattlefield cs = WarcloudApp.BF.CoreScript;
			WarcloudBattlefield.TacticUseInfo suse = cs.GetTacticUseInfo(_jtt.id);
			// Outside the first tutorial battle, a tactic the battlefield reports as not enabled
			// shows its cooldown and its button is always disabled.
			if (!ContentsConfig.firstTutorialBattle && suse != null && !suse.isEnable)
			{
				int usableTurn = suse.remainRound;
				int _cache_cooltime = suse.isUsed ? _jtt.cooltime : _jtt.prepare_cooltime  ;
				// The gauge fills as turns pass: with a cooldown of 4 and 1 turn remaining the
				// ratio is (4 - 1) / 4 = 0.75; a cooldown of 0 or less counts as full.
				float ratio =  ( _cache_cooltime <= 0 ) ? 1.0f : (_cache_cooltime - usableTurn) /  (float)_cache_cooltime;
				string btnLabel = null;
				bool isTotalWar = false;

				if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.combatIssue != null && WarcloudApp.Main.Script.combatIssue.JCombatType != null)
				{
					isTotalWar = WarcloudApp.Main.Script.combatIssue.JCombatType.isTotalWar;
				}

				// Missing build items take label priority, then tactics barred in a total war,
				// then the plain cooldown count.
				if (totalwar_need_build_items)
				{
					btnLabel = LangConf.GetText("text_subbutton_need_build_item");
				}
				else if ((
					isTotalWar
					&& _jtt.energy > 0
					&& !Util_ServerValue.IsEnableConfig("enable_use_energy_in_totalwar", true)
				) || (
					isTotalWar && _jtt.id == "airborne"
				))
				{
					btnLabel = string.Format(LangConf.GetText("text_subbutton_unable_use"), usableTurn);
				}
				else
				{
					btnLabel = string.Format(LangConf.GetText("text_subbutton_tactic_cooltime"), usableTurn);
				}
				_col.SetButton(false, btnLabel);
				tbg.ratio = Mathf.Clamp(ratio, 0.0f, 1.0f);
			}
			else
			{

				bool onTactic = cs.IsUseTacticAtTurn(cs.curTurn);
				// Once any tactic has been used on the current turn, only default tactics stay
				// enabled.
				isButtonEnable = isButtonEnable && (TacticHandler.IsDefaultTactic(_jtt) || onTactic == false );
				string str =  !totalwar_need_build_items ? LangConf.GetText( "text_subbutton_tactic" ) : LangConf.GetText("text_subbutton_need_build_item");
				_col.SetButton( isButtonEnable, str);

				if (ContentsConfig.tactic_require_supply)
				{
					int supply = Util_ServerValue.Combat.GetTacticSupplyCost(Mode.abs_me.force.level, _jtt);
					ProductHelper.SetButtonCost(_col, CostValue.Supply, supply);
				}
				else
				{
					ProductHelper.SetButtonCost(_col, CostValue.Energy, _jtt.energy);
				}
				// The gauge is shown full only when the button ends up enabled, and empty
				// otherwise.
				tbg.ratio = isButtonEnable == false ? 0 : 1.0f;
			}
        }
    }
}
