/*
 * Fills the construction dialog's two categories, facilities at index 0 and decorations at index
 * 1, from the building types that pass the disabled, version, nationality, category and id
 * filters. The types are sorted by the level their build requirements name. Each row gets a
 * tooltip handler on its product image and a construct handler on its button. Category buttons
 * reload the list for their index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class _BuildingCategory : ClickHandler<BuildingHandler>
	{
		public int mIndex;

		protected override IEnumerator OnClickTarget()
		{
			yield return null;
			StartCoroutine(Owner.UpdateProducts(mIndex));
		}
	}

	public class _TooltipBuilding : ClickTooltipHandler<BuildingHandler>
	{
		public BuildingType buildingType;

		protected override IEnumerator OnClickTarget()
		{
			_tooltip_building_info comp = Owner.AddBuildingTooltip(gameObject);
			comp.UpdateInfo(buildingType.jvalue_);
			yield return null;
		}
	}

	/// <summary>
	/// The construction dialog: the building types of the player's side that can be placed, the
	/// facilities and the decorations, cheapest first.
	/// </summary>
	public class BuildingHandler : BuildDialogHandlerBase
	{
		public override int categoryCount
		{
			get
			{
				return 2;
			}
		}

		protected override string GetCategoryText(int _idx)
		{
			// Index 0 is facilities and 1 decorations, matching the IsDecoration test in
			// GetProduct.
			return _idx == 0 ? "text_category_facility" : "text_category_decoration";
		}

		protected override void PrepareCategory()
		{
			for (int i = 0; i < categoryCount; i++)
			{
				// Owner.Category_Buttons must hold at least categoryCount buttons; each one gets
				// its own handler carrying its index.
				_BuildingCategory _cat = Owner.Category_Buttons[i].AddComponent<_BuildingCategory>();
				_cat.SetOwner(this);
				_cat.mIndex = i;
			}
		}

		/// <summary>
		/// Ground, roads, texts and decorations are decorations; the headquarters, natural oil,
		/// battle marks and mixed ("-up") types are never built from here.
		/// </summary>
		static bool IsDecoration(JsonBuildingType jbt)
		{
			return jbt.category == "decoration" || Util.IsGround(jbt) || jbt.id.StartsWith("road") || jbt.id.StartsWith("text-");
		}

		static bool IsConstructable(JsonBuildingType jbt)
		{
			if (jbt.disabled || !jbt.IsVersionSupported())
				return false;
			// A type with no nationality is open to every side; one with a nationality shows only
			// when it equals Mode.nationality.
			if (!string.IsNullOrEmpty(jbt.nationality) && jbt.nationality != Mode.nationality)
				return false;
			if (jbt.category == "headquarter" || jbt.category == "oil")
				return false;
			if (jbt.id.EndsWith("-up") || jbt.id.EndsWith("flag") || jbt.id == "tomb")
				return false;
			return true;
		}

		protected override IEnumerable GetProduct(int _idx)
		{
			var list = new List<BuildingType>();
			foreach (BuildingType bt in BuildingTypes.Instance.LDict.ValueCollection)
			{
				JsonBuildingType jbt = bt.jvalue_;
				// Comparing IsDecoration with (_idx == 1) sends decorations only to index 1 and
				// every other constructable type only to index 0; for example, an id starting with
				// "road" lands in the decoration list.
				if (IsConstructable(jbt) && IsDecoration(jbt) == (_idx == 1))
				{
					list.Add(bt);
				}
			}

			// List.Sort is not stable, so types of equal level can come out in any order.
			list.Sort((BuildingType a, BuildingType b) => a.BuildReqs.level.CompareTo(b.BuildReqs.level));

			foreach (BuildingType bt in list)
			{
				yield return bt;
			}
		}

		protected override void AddColumn(int _idx, object _pt)
		{
			BuildingType bt = (BuildingType)_pt;

			_dialog_column dc = AddColumn(Owner.Products_Grid);
			BuildingTypeList.ResetBuilding(dc, bt, false);

			// The tooltip handler sits on the product image button and the construct handler on
			// the normal button, and both are given the column's building type.
			_TooltipBuilding _tb = dc.Product.Button.AddComponent<_TooltipBuilding>();
			_tb.buildingType = bt;
			_tb.SetOwner(this);

			_ConstructBuilding _cb = dc.Normal.Button.AddComponent<_ConstructBuilding>();
			_cb.column = dc;
			_cb.buildingType = bt;
			_cb.SetOwner(this);

			ObjectTag.Tagging(dc.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, bt.id_));
		}

		private void RefreshAll()
		{
			foreach (_dialog_column dc in Owner.columns_)
			{
				if (dc != null)
				{
					// Redraws each live column from the type kept in its ownerData; isRefresh true
					// skips ResetButton, so the lock and button are not reset first.
					BuildingTypeList.ResetBuilding(dc, (BuildingType)dc.ownerData, true);
				}
			}
		}
	}
}
