using System.Collections;

namespace UI
{
    /// <summary>
    /// A category button of the battle unit list: shows that category's units or items.
    /// </summary>
    public class _BattleUnitCategory : ClickHandler<BattleUnitHandler>
    {
        public int mIndex;

        protected override IEnumerator OnClickTarget()
        {
            Util.PushActionHistory("BattleUnitCategory");
            Owner.CheckSlideUp();
            StartCoroutine(Owner.UpdateProducts(mIndex));
            yield return null;
        }
    }
}
