/*
 * Waits one frame after a click, then has the request row reject.
 */
using UnityEngine;
using System.Collections;

public class _RejectRequest : UI.ClickHandler<_request_column>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.RejectRequest();
	}
}
