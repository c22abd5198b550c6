/*
 * When a user id has been set, a click asks the modal view helper to show the scout base camp for
 * that nickname and id.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// _LadderItem click.
/// </summary>
public class _LadderRankingItemClick : UI.ClickHandler<ladder_tab_ranking> {
	
	public string nickname;
	public string userid;
	
	protected override IEnumerator OnClickTarget ()
		{
		if (!string.IsNullOrEmpty(this.userid)) {
			Helper.View.Modal.ShowScoutBasecamp(nickname, userid);
		}
		yield return null;
	}
}
