/*
 * Click handlers for ranking dialog rows: a player row scouts that player's base camp, and a corps
 * row opens that corps' info. A row with no id does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets a tab's three parts be set in the Inspector as one field.
/// </summary>
[Serializable]
public class ranking_tab
{
	public GameObject		Button;
	public UILabel			Label;
	public UISlicedSprite	BG;
}

internal class _RankingItemClick : UI.ClickHandler<ranking_dialog>
{
	public string nickname;
	public string userid;
	
	protected override System.Collections.IEnumerator OnClickTarget()
	{
		if (string.IsNullOrEmpty(userid) == false) {
			Helper.View.Modal.ShowScoutBasecamp(nickname, userid);
		}
		yield return null;
	}
}

internal class _CorpsItemClick : UI.ClickHandler<ranking_dialog>
{
	public string corpsid;
	
	protected override System.Collections.IEnumerator OnClickTarget()
	{
		if (string.IsNullOrEmpty(corpsid) == false)	{
			Helper.View.PopupInfoCorpsDialog(corpsid);
		}
		yield return null;
	}
}
