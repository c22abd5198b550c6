/*
 * Click handler for a fame-tab entry: when a user id is set, it opens that user's scout base camp
 * view with the nickname.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _LadderFameItemClick : UI.ClickHandler<ladder_tab_fame>
{
	public string nickname;
	public string userid;
	
	protected override IEnumerator OnClickTarget()
	{
		if(string.IsNullOrEmpty(userid) == false)
		{
            Helper.View.Modal.ShowScoutBasecamp(nickname, userid);
		}
		yield return null;
	}
}
