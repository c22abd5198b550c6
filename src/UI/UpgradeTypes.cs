
/*
 * Fills a dialog column for upgrading a unit, using the building atlas for the unit's sprite and
 * the upgrade label on the button.
 */
using UnityEngine;

namespace UI
{
	class UpgradeTypes
	{
		/// <summary>
		/// isRefresh defaults to false, so the button is reset unless a caller asks to keep it.
		/// </summary>
		public static void ResetUnit (_dialog_column _col, Unit _unit, Building _b, bool isProduce, bool isRefresh = false)
		{
			_col.ownerData = _unit;
			JsonUnitType jut = _unit.Type.jvalue_;

			_col.Sync ();

            if (!isRefresh)
            {
                ProductHelper.
                 ResetButton (_col);
            }

			UIHelper.SetActive (_col.Product.Button, true);
			UIHelper.SetActive (_col.NeighborImage.spriteObject, false);

			if (DebugHelper.enableLog) Debug.Log (jut + " :  : " + jut.name);
			_col.ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBuilding;
			_col.ProductImage.SetSprite (jut.sprite);
			_col.Product.Label.label_.text = jut.name;
			_col.Have.SetActive (false);

			_col.Cash.SetActive (false);

			
			bool isButtonEnable = true;
			Util.ReqStruct requirements = null;
			// The button is disabled while isProduce is true; otherwise it stays enabled.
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
					isButtonEnable = false;
				}
			}



			// No cost is set here, only the enable state and the upgrade label.
			string str = LangConf.GetText( "text_subbutton_upgrade" );
			_col.SetButton( isButtonEnable, str );
		}
	}
}
