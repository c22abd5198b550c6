/*
 * Opens the information tooltip for a unit in the battle unit list.
 */
using System.Collections;

namespace UI
{
    public class _TooltipBattleUnit : ClickTooltipHandler<BattleUnitHandler>
    {
        public JsonUnit mUnit;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("BattleUnitTooltip");
            _tooltip_unit_info tooltip = Owner.AddUnitTooltip(gameObject);
            // The tooltip shows the unit's current battle values.
            if (mUnit != null && tooltip != null)
            {
                tooltip.UpdateInfoBattle(mUnit);
            }
            yield return null;
        }
    }
}
