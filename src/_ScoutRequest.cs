/*
 * Waits one frame after a click, then has the request row scout.
 */
using UnityEngine;
using System.Collections;

public class _ScoutRequest : UI.ClickHandler<_request_column>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.Scout();
	}
}
