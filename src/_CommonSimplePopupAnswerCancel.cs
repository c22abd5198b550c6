/*
 * Click handler that passes a cancel click to the owning ask dialog's AnswerCancel.
 */
using System.Collections;
using UI;

public class _CommonSimplePopupAnswerCancel : ClickHandler< _modal_common_simple_ask>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.AnswerCancel();
		yield return null;
	}
}
