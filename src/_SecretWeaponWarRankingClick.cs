/*
 * Ranking row click that opens the listed player's base for scouting; a row with an empty or null
 * userid does nothing.
 */
using System.Collections;

public class _SecretWeaponWarRankingClick : UI.ClickHandler<_modal_secretweapon_start>
{
	public string nickname;
	public string userid;

	protected override IEnumerator OnClickTarget()
	{
		if(!string.IsNullOrEmpty(userid))
		{
			Helper.View.Modal.ShowScoutBasecamp(this.nickname, this.userid);
		}
		yield return null;
	}
}
