/*
 * On click, does nothing while SimpleAskDialog is active; otherwise has the owner finish the PVP
 * or corps map edit, or start combat.
 */
using System.Collections;
using UnityEngine;
using UI;
using Menu = UI.ClickHandler<_B_MenuNew_Anchor>;

public class _CombatStart : Menu {
	protected override IEnumerator OnClickTarget()
	{
		if (ObjectTag.IsActive(ObjectType.Dialog, "SimpleAskDialog"))
			yield break;

		if(ContentsConfig.pvpMapEditor)
			Owner.PVPEditComplete();
		else if(ContentsConfig.corpsMapEditor)
			Owner.CorpsEditComplete();
		else
			Owner.CombatStart();

		yield return null;
	}
}
