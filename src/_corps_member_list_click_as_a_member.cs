using UnityEngine;

/// <summary>
/// A member row of the player's own corps: a click opens that member's base for scouting.
/// </summary>
public class _corps_member_list_click_as_a_member : MonoBehaviour
{
	public JsonCorps corps;
	public string userid;

	void OnClick()
	{
		if (string.IsNullOrEmpty(userid) || userid == Mode.abs_me.account.user_id)
		{
			return;
		}

		foreach (JsonCorpsMember m in corps.members)
		{
			if (m.user_id == userid)
			{
				Helper.View.Modal.ShowScoutBasecamp(m.nickname, userid);
				return;
			}
		}
	}
}
