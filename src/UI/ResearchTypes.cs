/*
 * Fills one dialog column for a research entry, either a unit type or a tactic type, picking the
 * handler from the build type's kind_ string. Both handlers follow the same order: store the owner
 * data, Sync the column, reset the button unless refreshing, and set the sprite and name. They
 * then set the button state and label from three checks: whether the item is unlocked, whether it
 * is already being researched in one of the player's research buildings, and whether unmet unlock
 * costs or an ongoing production block it.
 */
using UnityEngine;

namespace UI
{
	class ResearchTypes
	{
		/// <summary>
		/// Any kind other than the two handled strings only logs a warning when logging is on,
		/// leaving the column untouched apart from ownerData.
		/// </summary>
		public static void ResetItem(_dialog_column _col, BuildType _bt, Building _b, bool isProduce, bool isRefresh)
		{
			_col.ownerData = _bt;
			if (_bt.kind_ == "UnitType")
			{
				ResetUnitItem (_col, _bt, _b, isProduce, isRefresh);
			}
			else if ( _bt.kind_ == "TacticType" )
			{
				ResetTactic( _col, _bt, _b, isProduce, isRefresh );
			}
			else
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning("Not Implemented: ResearchTypes for " + _bt.kind_);
				}
			}
		}

		/// <summary>
		/// Returns true as soon as one of the player's buildings whose building type category is
		/// "research" has a current item with the given id. Buildings with no current item are
		/// skipped, and an empty building list yields false.
		/// </summary>
		private static bool CheckInResearching(string research_id)
		{
			foreach(JsonBuilding b in Mode.abs_me.buildings.Values)
			{
				JsonBuildingType bt = Mode.meta.buildingTypes [b.category];
				if ("research" == bt.category)
				{
					if (b.current_item != null)
					{
						if (b.current_item.id == research_id)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public static void ResetTactic( _dialog_column _col, BuildType _bt, Building _b, bool isProduce, bool isRefresh )
		{
			_col.ownerData = _bt;
			JsonTacticType jtt = _bt.TacticType;

			_col.Sync();
			if (!isRefresh)
			{
				ProductHelper.
				 ResetButton (_col);
			}
			UIHelper.SetActive (_col.Product.Button, true);
			UIHelper.SetActive (_col.NeighborImage.spriteObject, false);

			if (DebugHelper.enableLog) Debug.Log (jtt + " :  : " + jtt.name);
			_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
			_col.ProductImage.SetSprite(jtt.sprite);
			_col.Product.Label.label_.text = jtt.name;
			_col.Have.SetActive( false );

			_col.Cash.SetActive( false );

		    bool isResearching = CheckInResearching(jtt.id);
			bool isButtonEnable = true;
			TacticType jt = TacticTypes.Instance.GetById(jtt.id);
			// Default tactics count as researched even when not unlocked, so they never show a
			// research cost.
			bool isResearched = jt.unlocked || TacticHandler.IsDefaultTactic(jtt);
			if (isResearched || isResearching)
            {
				isButtonEnable = false;
			}
			else
			{
				// check the unlock_cost for builds or commands
				Util.ReqStruct requirements = Util.CheckReqStr (_bt, _b.jvalue_, jtt.unlock_cost);
				// A non-null result from CheckReqStr is treated as unmet requirements and disables
				// the button; isProduce disables it too even when the result is null.
				if (requirements != null || isProduce)
				{ // there are requirements : level, money, items
					isButtonEnable = false;
				}
				if (requirements != null)
				{
					// Only level or item shortfalls, found by substring in reqname_, show the lock
					// overlay with the required level text; other shortfalls just leave the button
					// disabled.
					if (requirements.reqname_.IndexOf("level") >= 0 || requirements.reqname_.IndexOf("item") >= 0)
					{ // or only requirements
						_col.Lock.SetActiveEx(true, _col.Lock.NeedLevel);

						_col.Lock.NeedLevel.SetActive(true);
						Util.SetReqLevelText(_col.Lock.NeedLevel.label_, requirements);
						isButtonEnable = false;
					}
				}
			}
          
			// Label priority is researched, then researching, then the research offer; the cost is
			// only drawn in the last case.
			if (isResearched)
			{
				string str = LangConf.GetText("text_subbutton_researched");
				_col.SetButton (isButtonEnable, str);
			}
			else if (isResearching)
			{
				string str = LangConf.GetText ("text_subbutton_researching");
				_col.SetButton (isButtonEnable, str);
			}
			else
			{
				string str = LangConf.GetText("text_subbutton_tactic");
				_col.SetButton (isButtonEnable, str);

                ProductHelper.SetButtonCost(_col, jtt.unlock_cost);
            }
		}

		private static void ResetUnitItem(_dialog_column _col, BuildType _bt, Building _b, bool isProduce, bool isRefresh)
		{
			JsonUnitType jut = _bt.UnitType.jvalue_;
			_col.Sync ();

			UnitType ut = UnitTypes.Instance.LDict.Get(jut.id);

			// An unknown unit id returns after Sync, before the button, sprite and label are set.
			if (ut == null)
            {
				if (DebugHelper.enableLog)
                {
					Debug.LogWarning("UnitType not exits: " + jut.id);
				}
				return;
			}

			if (!isRefresh)
			{
				ProductHelper.
				 ResetButton (_col);
			}



			UIHelper.SetActive (_col.Product.Button, true);
			UIHelper.SetActive (_col.NeighborImage.spriteObject, false);

			if (DebugHelper.enableLog) Debug.Log (jut + " : " + jut.id + " : " + jut.name);
			_col.ProductImage.SetUnitSprite(jut.id);
			_col.Product.Label.label_.text = jut.name;

			bool isHave = false;

			_col.Cash.SetActive( false );

			bool isResearching = CheckInResearching(jut.id);


			bool isButtonEnable = true;
			bool isResearched = ut.unlocked;
			if (isResearched || isResearching)
			{
				isButtonEnable = false;
			}
			else
			{
				// check the unlock_cost for builds or commands
				Util.ReqStruct requirements = Util.CheckReqStr (_bt, _b.jvalue_, jut.unlock_cost);
				if (requirements != null || isProduce)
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
						isHave = false;
						isButtonEnable = false;
					}
				}
			}

			_col.Have.SetActive( isHave );

			if( isResearched )
			{
				string str = LangConf.GetText("text_subbutton_researched");
				_col.SetButton (isButtonEnable, str);
			}
			else if( isResearching )
			{
				string str = LangConf.GetText ("text_subbutton_researching");
				_col.SetButton (isButtonEnable, str);
			}
			else
			{
				// Units use the research label where tactics use the tactic label; otherwise the
				// decision flow matches ResetTactic.
				string str = LangConf.GetText( "text_subbutton_research" );
				_col.SetButton (isButtonEnable, str);

				ProductHelper.SetButtonCost(_col, jut.unlock_cost);
			}
		}
	}
}
