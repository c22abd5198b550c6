using UnityEngine;
using System.Collections;

using UI;

/** Construct
 */
public class _OpenConstructionDialog : ClickHandler<_main_menu_btns_Anchor> {

	/// <summary>
	/// Waits one frame before opening the construction dialog.
	/// </summary>
	protected override IEnumerator OnClickTarget() {
		yield return null;
		
		// open the selected construction dialog
		Owner.OpenConstructionDialog();		
	}
}
