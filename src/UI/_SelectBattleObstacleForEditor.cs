using System.Collections;

namespace UI
{
    /// <summary>
    /// Places any obstacle type on the field in the battle editor.
    /// </summary>
    public class _SelectBattleObstacleForEditor : ClickHandler<BattleUnitHandler>
    {
        public _dialog_column column;
        public JsonCombatObstacleType mObstacle;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("SelectBattleObstacleForEditor");
            Owner.CreateObstacleForEditor(mObstacle);
            yield return null;
        }
    }
}
