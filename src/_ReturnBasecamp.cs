/*
 * On click, reloads the basecamp view: at once when at a neighbor or visiting a basecamp, or after
 * a yes/no prompt during an invasion. In any other mode it does nothing.
 */
using UnityEngine;
using System.Collections;

public class _ReturnBasecamp : UI.ClickHandler {
    protected override IEnumerator TurnOnTarget()
    {
        yield return null;

        if (Mode.AtNeighbor || Mode.IsVisitingBasecamp())
        {
            ReturnHome();
        } else if (Mode.AtInvasion)
        {
            Helper.View.Modal.ShowSimpleAsk("text_invasion_return_ask", "img_oper_reward_Genemy", "invasion", delegate () {
                ReturnHome();
            }, delegate () { });
        }
    }

    private void ReturnHome()
    {
        Helper.View.ReloadBasecamp(true, false);
    }
}
