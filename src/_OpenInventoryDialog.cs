/*
 * Waits one frame after a click, then has the owning main menu open the inventory dialog.
 */
using UnityEngine;
using System.Collections;

using UI;

/** Items
 */
public class _OpenInventoryDialog : ClickHandler<_main_menu_btns_Anchor> {
	
	protected override IEnumerator OnClickTarget() {
		yield return null;
		
		// open the inventory dialog
		Owner.OpenInventoryDialog();
	}
}
