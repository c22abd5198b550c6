/*
 * Fills one dialog column for an ammo build entry. It binds the build type, resets the button
 * unless refreshing, and shows the ammo sprite and name with the owned line hidden. The production
 * button is enabled only when the building has no current item and, outside the map editor, every
 * requirement is met.
 */
using System;

using UnityEngine;


namespace UI
{
	//-------------------------------------------------------------------------------
	class BuildItemTypes
	{
		public static void ResetAmmoItem(
			_dialog_column	_col,
			BuildType	 	_bt,
			Building		_b,
			bool			isProduce,
			bool            isRefresh
			)
		{


			var jai = _bt.AmmoType;


			_col.Sync();


			_col.ownerData = _bt;


			if(!isRefresh) {
				ProductHelper.ResetButton(_col);
			}
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);



			if(DebugHelper.enableLog) { Debug.Log (jai + " :  : " + jai.name); }
			_col.ProductImage.nsprite.atlas	= WarcloudApp.Main.Script.atlasBasecamp;

			_col.ProductImage.SetSprite( jai.sprite );

			// 프로덕트 텍스트
			_col.Product.Label.label_.text = jai.name;


			bool bHave			= false;
			bool bProduce		= true;

			_col.Have.SetCount( 0, -1 );
						

			_col.Cash.SetActive( false );

			// Production stays disabled while the building has a current item, whatever the
			// requirement check finds.
			if(_b.jvalue_.current_item != null) { bProduce = false; }


			if ( !DebugConfig.isMapEditor )
			{
				Util.ReqStruct reqStr	= Util.CheckReqStr( _bt, _b.jvalue_, _bt.AmmoType.build_cost );
				if ( reqStr != null )
				{
					// Only unmet requirements whose name contains "level" or "item" show the
					// need-level lock and its text. Any other unmet requirement just disables the
					// button without a lock.
					if ( reqStr.reqname_.IndexOf( "level" ) >= 0 || reqStr.reqname_.IndexOf( "item" ) >= 0 )
					{
						_col.Lock.SetActiveEx( true, _col.Lock.NeedLevel );
						_col.Lock.NeedLevel.SetActive(true);
						_col.Lock.NeedLevel.label_.SetReqLevelText( reqStr );
						bHave = false;
						bProduce = false;
					}
					else
					{
						bProduce = false;
					}
				}
			}
			// texts.
			_col.Have.SetActive( bHave );
					
			//
			string normalText = LangConf.GetText("text_subbutton_production");
			_col.SetButton( bProduce, normalText );
			ProductHelper.SetButtonCost( _col, jai.build_cost );
		}
	}
}
