/*
 * Click handler that passes an OK click to the owning ask dialog's AnswerOK.
 */
using System.Collections;
using UI;

public class _CommonSimplePopupAnswerOK : ClickHandler< _modal_common_simple_ask>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.AnswerOK();
		yield return null;
	}
}
