/*
 * Opens the information tooltip for an obstacle item in the battle unit list.
 */
using System.Collections;

namespace UI
{
    public class _TooltipBattleObstacle : ClickTooltipHandler<BattleUnitHandler>
    {
        public JsonGameItem mObstacleItem;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("BattleObstacleTooltip");
            _tooltip_hq_info tooltip = Owner.AddProductTooltip(gameObject);
            JsonGameItemType itemType;
            // If the item's type is missing from the meta table, the tooltip is still added but
            // left unfilled.
            if (mObstacleItem != null && tooltip != null && Mode.meta.gameItemTypes.TryGetValue(mObstacleItem.item_type, out itemType))
            {
                tooltip.UpdateInfoInven(itemType);
            }
            yield return null;
        }
    }
}
