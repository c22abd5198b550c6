/*
 * Two click handlers of the operation map dialog: one closes the dialog, the other selects the
 * combat group named by combatGroupType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UT;
using UI;

public class _CloseOperationDialog : ClickHandler<_dialog_operation_map_Anchor>
{
    protected override IEnumerator OnClickTarget()
    {
        // While the pvp_start dialog is active, the close click is ignored and the operation map
        // stays open beneath it.
        if (ObjectTag.IsActive(ObjectType.Dialog, "pvp_start"))
        {        	
            yield break;
        }

        Owner.CloseDialog();
        yield return null;
    }
}

public class _CombatGroupSelectHandler : ClickHandler<_dialog_operation_map_Anchor>
{
	public string combatGroupType;

	protected override IEnumerator OnClickTarget()
	{
		Owner.SelectCombatGroup(combatGroupType);
		yield return null;
	}
}
