/*
 * A click handler that destroys the result dialog's game object, unless combat completion is still
 * pending.
 */
using System.Collections;

namespace UI
{
	public class _CancelCombatResultDialog : ClickHandler<CombatResultDialogBase>
	{
        protected override IEnumerator OnClickTarget()
        {
            if (UT.CombatNetworkHelper.isWaitingsCompleteCombat)
                yield break;

            Destroy(owner_.gameObject);

            yield return null;
        }
	}
}
