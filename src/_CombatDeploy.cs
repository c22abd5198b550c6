using System.Collections;
using UI;

public class _CombatDeploy : ClickHandler<_B_MenuNew_Anchor> {
    public _CombatDeploy() {
    }

    protected override IEnumerator OnClickTarget() {
        // Unlike cancel, deploy has no dialog check and runs even while SimpleAskDialog is open.
        Owner.CombatDeploy();
        yield return null;
    }
}
