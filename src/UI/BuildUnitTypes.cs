/*
 * Fills one dialog column for a unit build entry: it binds the build type, resets the button
 * unless refreshing, and shows the unit sprite, name and how many of this type the player owns. It
 * then decides whether the training or production button is enabled. Outside the map editor it
 * applies, in order, the requirement check, a level or item lock, a research lock and the force
 * level against the unit's unlock level, and each lock hides the owned count.
 */
using System;

using UnityEngine;


namespace UI
{
	//-------------------------------------------------------------------------------
	class BuildUnitTypes
	{
        public static void ResetUnitItem(
            _dialog_column _col,
            BuildType _bt,
            Building _b,
            bool isProduce,
            bool isRefresh
            )
        {
			var jut = _bt.UnitType.jvalue_;

			_col.Sync();


			_col.ownerData = _bt;

            if(!isRefresh)
            {
                ProductHelper.ResetButton(_col);
            }            
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);
			

			if(DebugHelper.enableLog) { Debug.Log (jut + " :  : " + jut.name); }

			_col.ProductImage.SetUnitSprite( jut.id );

			// 프로덕트 텍스트
			_col.Product.Label.label_.text = jut.name;


			bool bHave			= true;

			_col.Have.SetCount( 0, -1 );
			

			_col.Cash.SetActive( false );

			bool bProduce		= true;

			#region foreach crnt units
			int crntCount	= 0;
			// Counts every unit of this type among the player's units. With three of them the Have
			// line shows 3, and -1 is passed as the max, as in the reset just above.
			foreach(var uu in Mode.me.units.Values)
			{
				if (uu.unit_type == jut.id) crntCount++;
			}
			#endregion

			_col.Have.SetCount( crntCount, -1 );


			if ( !DebugConfig.isMapEditor )
			{
				bool isUnlimit	= !Util.IsEnableAddLeadership( jut );

				Util.ReqStruct reqStr	= Util.CheckReqStr( _bt, _b.jvalue_, jut.build_cost );
				// Any unmet requirement, a true isProduce or a failed IsEnableAddLeadership check
				// disables production, but only level and item requirements draw a lock below.
				if ( reqStr != null || isProduce || isUnlimit )
				{
					bProduce	= false;
				}

				if ( reqStr != null && ( reqStr.reqname_.IndexOf("level") >= 0 || reqStr.reqname_.IndexOf("item") >= 0 ) )
				{
					_col.Lock.SetActiveEx( true, _col.Lock.NeedLevel );
					_col.Lock.NeedLevel.SetActive(true);
					// Infantry columns move the lock label to y 14, while other categories restore
					// its original position so a reused column does not keep the infantry offset.
					if(jut.category == "infantry")
					{
						_col.Lock.NeedLevel.labelObject.transform.localPosition = _col.Lock.NeedLevel.labelObject.transform.localPosition.SetY(14);
					}
					else
					{
						_col.Lock.NeedLevel.ResetToOrigPos();
					}
					_col.Lock.NeedLevel.label_.SetReqLevelText( reqStr );
					bHave = false;
					bProduce = false;
				}
				else
				{
					#region if its locked for research
					// When no level or item lock applies, a unit still locked in the unit table
					// gets the research lock instead, unless TypeUtil.isSovietUnionUnit holds for
					// it.
					var j_Constructable	= UnitTypes.Instance.LDict.Get(jut.id);

					// 연구 관련 별도.
					if(!j_Constructable.unlocked && !TypeUtil.isSovietUnionUnit (jut.id))
					{
						_col.Lock.SetActiveEx( true, _col.Lock.NeedResearch );
						_col.Lock.NeedResearch.SetActive(true);
						if(jut.category == "infantry")
						{
							if (j_Constructable.unlocked == false)
								_col.Lock.NeedResearch.label_.text = LangConf.GetText("text_need_research_unit_infantry");
							else
								_col.Lock.NeedResearch.label_.text = LangConf.GetText("text_build_not_prepared");
							
							_col.Lock.NeedResearch.labelObject.transform.localPosition = _col.Lock.NeedResearch.labelObject.transform.localPosition.SetY(14);
						}
						else
						{
							if (j_Constructable.unlocked == false)
								_col.Lock.NeedResearch.label_.text = LangConf.GetText("text_need_research_unit");
							else
								_col.Lock.NeedResearch.label_.text = LangConf.GetText("text_build_not_prepared");
							_col.Lock.NeedResearch.ResetToOrigPos();
						}

						bHave = false;
						bProduce	= false;
					}
					#endregion
				}

				// Checked last, and only when nothing else disabled production: a force at level 4
				// with a unit whose unlock level is 5 still gets the need-level lock.
				if ( bProduce && Mode.me.force.level < jut.unlock_cost.level )
				{
					_col.Lock.SetActiveEx( true, _col.Lock.NeedLevel );
					_col.Lock.NeedLevel.SetActive(true);
					_col.Lock.NeedLevel.label_.SetReqLevelText( jut.unlock_cost.level );
					bHave = false;
					bProduce = false;
				}
			}

			
			// texts.
			_col.Have.SetActive( bHave );
			// Infantry gets the training label, every other category the production label.
			string normalText	= jut.category == "infantry"
				? LangConf.GetText("text_subbutton_training")
				: LangConf.GetText("text_subbutton_production");

			_col.SetButton( bProduce, normalText );
			ProductHelper.SetButtonCost( _col, jut.build_cost );
		}		
	}
}
