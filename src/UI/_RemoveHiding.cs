using System.Collections;

namespace UI
{
    /// <summary>
    /// Uses the remove-hiding item: one or two of the enemy's hidden units are revealed.
    /// </summary>
    public class _RemoveHiding : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonGameItem mItem;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("RemoveHiding");
            if (column != null && column.buttonActive == false)
            {
                column.ClickTooltip();
                yield break;
            }
            if (mItem == null || mItem.count <= 0)
            {
                yield break;
            }
            WarcloudApp.BF.CoreScript.UseRemoveHiding(false);
            yield return null;
        }
    }
}
