using System.Collections;
using UI;

public class _CombatCancel : ClickHandler<_B_MenuNew_Anchor> {
    public _CombatCancel() {
    }

    protected override IEnumerator OnClickTarget() {
        // Clicks are ignored while SimpleAskDialog is active, so the open question is answered
        // first.
        if (ObjectTag.IsActive(ObjectType.Dialog, "SimpleAskDialog")) {
            yield break;
        }
        Owner.CombatCancel();
        yield return null;
    }
}
