using UnityEngine;

/// <summary>
/// The rank insignia and rank name shown beside a player.
/// </summary>
public class user_decoration_panel : MonoBehaviour {
	public UISprite Sprite_Rank;
	public UILabel Label_Rank;

	public void SetRank(string rank) {
		UIHelper.SetRank(rank, Sprite_Rank, Label_Rank);
	}
}
