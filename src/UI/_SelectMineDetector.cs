using System.Collections;

namespace UI
{
    /// <summary>
    /// Arms the mine detector: the next cell picked on the player's side is searched for mines.
    /// </summary>
    public class _SelectMineDetector : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonGameItem mObstacleItem;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("SelectMineDetector");
            if (column != null && column.buttonActive == false)
            {
                column.ClickTooltip();
                yield break;
            }
            if (mObstacleItem == null || mObstacleItem.count <= 0)
            {
                yield break;
            }
            WarcloudApp.BF.CoreScript.SetMineDetectMode(true);
            yield return null;
        }
    }
}
