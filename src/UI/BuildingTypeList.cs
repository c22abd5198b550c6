using UnityEngine;

namespace UI
{
	/// <summary>
	/// Fills construction dialog rows: a building type, how many the player has and what building
	/// it takes.
	/// </summary>
	class BuildingTypeList
	{
		/// <summary>
		/// construct_limits gives the most buildings of the type for each headquarters level, from
		/// level 1; a type without limits can be built any number of times, and a headquarters above
		/// the list keeps its last entry.
		/// </summary>
		public static bool IsEnableBuildCount(JsonBuildingType _jbt)
		{
			if (_jbt.construct_limits == null || _jbt.construct_limits.Length == 0)
			{
				return true;
			}

			int hqLevel = 1;
			JsonBuilding hq = GetHeadquarter();
			if (hq != null)
			{
				hqLevel = Mathf.Max(1, hq.level);
			}
			int limit = int.Parse(_jbt.construct_limits[Mathf.Min(hqLevel, _jbt.construct_limits.Length) - 1]);

			return GetBuildingCount(_jbt.id) < limit;
		}

		public static int GetBuildingCount(string buildingTypeId)
		{
			int count = 0;
			foreach (JsonBuilding jb in Mode.me.buildings.Values)
			{
				if (jb.building_type == buildingTypeId)
				{
					count++;
				}
			}
			return count;
		}

		static JsonBuilding GetHeadquarter()
		{
			GameObject go = Util.GetHeadquarter();
			if (go != null)
			{
				BuildingControl bc = Util.GetBuildingControl(go);
				if (bc != null)
				{
					return bc.building_.jvalue_;
				}
			}
			return null;
		}

		/// <summary>
		/// A level or item that is missing locks the row; a cost that is short only disables the
		/// button. A cash price shows the cash button.
		/// </summary>
		public static void ResetBuilding(_dialog_column _col, BuildingType _bt, bool isRefresh)
		{
			JsonBuildingType jbt = _bt.jvalue_;

			_col.Sync();
			_col.ownerData = _bt;

			if (!isRefresh)
			{
				ProductHelper.ResetButton(_col);
			}
			UIHelper.SetActive(_col.Product.Button, true);
			UIHelper.SetActive(_col.NeighborImage.spriteObject, false);

			_col.ProductImage.SetBuildingSprite(jbt.sprite);
			_col.Product.Label.label_.text = jbt.name;

			_col.Have.SetCount(GetBuildingCount(jbt.id), -1);
			_col.Have.SetActive(true);
			_col.Cash.SetActive(false);

			JsonBuildCost cost = _bt.BuildCashSaleReqs;
			JsonBuilding hq = GetHeadquarter();
			Util.ReqStruct reqStr = (hq != null && jbt.build_costs.Length > 0)
				? Util.CheckBuildReqStr(jbt, hq, cost)
				: Util.CheckReqStr(cost);

			bool bConstruct = reqStr == null && IsEnableBuildCount(jbt);

			if (reqStr != null && (reqStr.reqname_.IndexOf("level") >= 0 || reqStr.reqname_.IndexOf("item") >= 0))
			{
				_col.Lock.SetActiveEx(true, _col.Lock.NeedLevel);
				_col.Lock.NeedLevel.SetActive(true);
				_col.Lock.NeedLevel.label_.SetReqLevelText(reqStr);
				_col.Have.SetActive(false);
			}

			if (cost.cash > 0)
			{
				_col.SetCashButton(bConstruct, cost.cash);
			}
			else
			{
				_col.SetButton(bConstruct, LangConf.GetText("text_subbutton_construct"));
				ProductHelper.SetButtonCost(_col, cost);
			}
		}
	}
}
