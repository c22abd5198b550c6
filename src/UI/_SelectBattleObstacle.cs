using System.Collections;

namespace UI
{
    /// <summary>
    /// Places an obstacle item from the battle unit list on the field.
    /// </summary>
    public class _SelectBattleObstacle : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonGameItem mObstacleItem;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("SelectBattleObstacle");
            // An inactive column only opens its tooltip.
            if (column != null && column.buttonActive == false)
            {
                column.ClickTooltip();
                yield break;
            }
            Owner.CreateObstacle(mObstacleItem, null);
            yield return null;
        }
    }
}
