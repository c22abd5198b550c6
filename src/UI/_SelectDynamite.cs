using System.Collections;

namespace UI
{
    /// <summary>
    /// Arms the dynamite: the next cell picked on the player's side is blown clear of obstacles.
    /// </summary>
    public class _SelectDynamite : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonGameItem mObstacleItem;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("SelectDynamite");
            if (column != null && column.buttonActive == false)
            {
                column.ClickTooltip();
                yield break;
            }
            if (mObstacleItem == null || mObstacleItem.count <= 0)
            {
                yield break;
            }
            WarcloudApp.BF.CoreScript.SetDynamiteMode(true);
            yield return null;
        }
    }
}
