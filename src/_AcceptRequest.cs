/*
 * Waits one frame after a click, then has the request row accept.
 */
using UnityEngine;
using System.Collections;
public class _AcceptRequest : UI.ClickHandler<_request_column>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.AcceptRequest();
	}

}
