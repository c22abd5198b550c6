/*
 * Fills a building's upgrade dialog with the player's units of one category, and gives each unit's
 * column a tooltip handler and a selection handler. GetProduct supplies the units. AddColumn
 * builds each column and configures it through UpgradeTypes.ResetUnit, passing whether the
 * building is busy. RefreshAll re-runs that reset on every existing column. Clicking a product
 * button shows unit info for the upgrade. Clicking the column's main button either opens the
 * level-up dialog or, when that button is inactive, shows the column's tooltip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
    public class _TooltipUpgrade : ClickTooltipHandler<UpgradeHandler>
    {
        public Unit unit;

        protected override IEnumerator OnClickTarget()
        {
            // A tooltip of another kind is closed before the unit info tooltip is added on this
            // button.
            if (Owner.tooltip != null && Owner.tooltip.GetComponent<_tooltip_unit_info>() == null)
            {
                Owner.CloseTooltip();
            }

            _tooltip_unit_info comp = Owner.AddUnitTooltip(gameObject);

            if (unit != null)
            {
                comp.UpdateInfoUpgrade(unit.jvalue_, unit.Type.jvalue_);
            }

            yield return null;
        }        
    }

    public class _SelectUpgrade : ClickHandler<UpgradeHandler>
    {
        public _dialog_column column;
        public Unit unit;

        protected override IEnumerator OnClickTarget()
        {
            yield return null;
            PopupUpgradePanel();
        }

        public void PopupUpgradePanel()
        {
            // While the column button is inactive, a click only shows the column's tooltip instead
            // of opening the level-up dialog.
            if (!column.buttonActive)
            {
                column.ClickTooltip();
                return;
            }

            TooltipHelper.UnitInfoDialog.ShowForLevelUpFromUpgradeDialog(unit);
            WCSlideWindow.SlideDown(Owner.Owner.gameObject, TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip.gameObject, WCSlideWindow.HideStyle.LayerNull, WCWindowMessage.Event.Deactive);
        }
    }

    public class UpgradeHandler : BuildDialogHandlerBase
    {
        public string unitCategory = "infantry";

        public override int categoryCount
        {
            get
            {
                return 1;
            }
        }

        protected override string GetCategoryText(int _idx)
        {
            string ret = string.Empty;
            // Any category other than these three gives an empty text key.
            if ("armor" == unitCategory)
                ret = "text_category_tank";
            else if ("artillery" == unitCategory)
                ret = "text_category_artillery";
            else if ("infantry" == unitCategory)
                ret = "text_category_infantry";
            return ret;
        }

        protected override void PrepareCategory()
        {
            Owner.HideCategoryMenu();
        }

        private void Update()
        {
        }

        protected override IEnumerable GetProduct(int _idx)
        {
            // The index is ignored because there is only one category, so each call lists every
            // matching unit except inventory units.
            foreach (Unit unit in Mode.Player.Units.VCollection)
            {
                if (unit.Type.category_ == unitCategory)
                {
                    // exclude inventory unit
                    if (Util.IsInventoryUnit(unit.jvalue_))
                        continue;

                    yield return unit;
                }
            }
            yield break;
        }

	    protected override void AddColumn(int index, object ownerData)
	    {
            // The building counts as busy when it has a current item or a construction remain
            // time, and every column's reset receives this.
            bool remained = Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null;
            Unit unit = (Unit)ownerData;
            _dialog_column column = AddColumn(Owner.Products_Grid);

            UpgradeTypes.ResetUnit(column, unit, Owner.building, remained);

            _TooltipUpgrade ttu = column.Product.Button.AddComponent<_TooltipUpgrade>();
            ttu.unit = unit;
            ttu.SetOwner(this);

            _SelectUpgrade pbh = column.Normal.Button.AddComponent<_SelectUpgrade>();
            pbh.column = column;
            pbh.unit = unit;
            pbh.SetOwner(this);
	    }

        private void RefreshAll()
        {
            Owner.RefreshInProgressPanel();

            bool remained = Owner.building.jvalue_.current_item != null || Owner.building.jvalue_.construct_remain_time != null;
            foreach (_dialog_column column in Owner.columns_)
            {
                if (column != null)
                {
                    // Unlike the reset in AddColumn, this one passes an extra true argument, and
                    // null column slots are skipped.
                    UpgradeTypes.ResetUnit(column, (Unit)column.ownerData, Owner.building, remained, true);
                }
            }
        }
	}
}
